using System;
using System.Collections.Generic;

namespace PrineZo
{
    /// <summary>
    /// Tracks which keys are being worked on in this process and parks the callers that ask for a
    /// busy key until its owner releases it.
    /// </summary>
    public sealed class PlanAssetGate
    {
        /// <summary>
        /// Keys compare without regard to case, so two spellings of one path share one owner.
        /// </summary>
        readonly HashSet<string> _busy = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, List<Action<PlanAssetNotice>>> _waiting = new Dictionary<string, List<Action<PlanAssetNotice>>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>True when this key was free and is now owned; false when it is busy and the
        /// notice is parked until the owner releases it.</summary>
        public bool TryOwn(string key, Action<PlanAssetNotice> done)
        {
            // The first caller for a key becomes its owner and does the work; later callers only
            // wait for its result.
            if (_busy.Add(key))
            {
                return true;
            }
            // A busy key with no callback is simply refused; nothing is parked and the caller
            // hears nothing.
            if (done != null)
            {
                if (!_waiting.TryGetValue(key, out List<Action<PlanAssetNotice>> list))
                {
                    list = new List<Action<PlanAssetNotice>>();
                    _waiting[key] = list;
                }
                list.Add(done);
            }
            return false;
        }

        /// <summary>Releases the key and hands back every caller that waited, in arrival order.</summary>
        public IReadOnlyList<Action<PlanAssetNotice>> Release(string key)
        {
            _busy.Remove(key);
            // Removing the waiters together with the busy mark means the next TryOwn starts a
            // fresh owner rather than joining a finished one.
            return _waiting.Remove(key, out List<Action<PlanAssetNotice>> list) && list != null
                ? list
                : Array.Empty<Action<PlanAssetNotice>>();
        }
    }
}
