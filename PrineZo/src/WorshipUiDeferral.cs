using System;
using System.Collections.Generic;

namespace PrineZo
{
    /// <summary>
    /// The shell's "don't move things under a drag" rule, as one testable value:
    /// Enter raises a depth, work asked for while busy waits in a list, and the
    /// Leave that brings the depth back to zero hands that list back to run.
    /// Each concern keeps its own instance, so nothing is shared between them.
    /// </summary>
    public sealed class WorshipUiDeferral
    {
        private readonly List<Action> _waiting = new List<Action>();
        private int _depth;

        /// <summary>True while at least one Enter has not been matched by Leave.</summary>
        public bool Busy { get { return _depth > 0; } }

        /// <summary>Start holding work back. Stacks — two busy things at once need
        /// two Leaves, or the earlier one releases work still in the way.</summary>
        public void Enter() { _depth++; }

        /// <summary>Balance one Enter. Returns the actions to run NOW, in the order
        /// they were held (empty when others are still busy, or when nothing was
        /// waiting). Over-Leaving is harmless.</summary>
        public Action[] Leave()
        {
            // The depth never drops below zero, so an extra Leave does not make a later Enter
            // release work early.
            if (_depth > 0) _depth--;
            // Held work is handed back only by the Leave that reaches zero; the caller runs it,
            // this class never does.
            if (_depth > 0) return System.Array.Empty<Action>();
            var waiting = _waiting.ToArray();
            _waiting.Clear();
            return waiting;
        }

        /// <summary>Run now when free; otherwise hold until the current depth
        /// reaches zero. Returns true when it was held.</summary>
        public bool RunOrQueue(Action work)
        {
            if (work == null) return false;
            if (_depth == 0)
            {
                // Work runs at once, on the caller's thread, when nothing is busy.
                work();
                return false;
            }
            _waiting.Add(work);
            return true;
        }
    }
}
