using System;
using System.Threading.Tasks;

namespace PrineZo
{
    //.USAGE
    //Puts a nursery pickup code on the ProPresenter screen, straight away or as a request that
    //waits for the booth (the approval mode decides), and clears it again. Every request is a row
    //in the church database, so the booth's request list and the check-in screen see the same
    //state. Nothing here throws for an unreachable ProPresenter: the note says what happened.
    // ---
    public static class NurseryProPresenter
    {
        public const string Kind = "NurseryPickup";
        public const string Pending = "Pending";
        public const string Shown = "Shown";
        public const string Rejected = "Rejected";
        public const string Cleared = "Cleared";

        /// <summary>
        /// Asks for the pickup code on screen. <paramref name="userAsked"/> is false when the
        /// request follows a parent page on its own; then a display that is turned off stays quiet.
        /// </summary>
        public static async Task<NurseryScreenResult> RequestShowAsync(string pickupCode, bool userAsked)
        {
            NurseryScreenPlan plan = ProPresenterSettings.Plan(ProPresenterSettings.NurseryPickupEnabled,
                ProPresenterSettings.ApprovalMode, pickupCode);
            if (plan == NurseryScreenPlan.Skip)
            {
                return new NurseryScreenResult { StaffNote = userAsked ? Strings.ProPresenter_NurseryOff : string.Empty };
            }
            if (plan == NurseryScreenPlan.NeedCode)
            {
                return new NurseryScreenResult { StaffNote = Strings.ProPresenter_NeedCode };
            }

            string text = ProPresenterSettings.ApplyTemplate(ProPresenterSettings.Template, pickupCode);
            int id = PrineZoDatabase.Instance.AddProPresenterRequest(Kind, pickupCode.Trim(), text, ProPresenterSettings.ActorName());
            if (id <= 0)
            {
                return new NurseryScreenResult { Attempted = true, StaffNote = Strings.ProPresenter_QueueFailed };
            }
            if (plan == NurseryScreenPlan.Queue)
            {
                return new NurseryScreenResult { Attempted = true, Ok = true, RequestId = id, Status = Pending, StaffNote = Strings.ProPresenter_Queued };
            }
            return await ShowQueuedAsync(id).ConfigureAwait(true);
        }

        /// <summary>Shows a waiting request's message on ProPresenter and marks it shown.</summary>
        public static async Task<NurseryScreenResult> ShowQueuedAsync(int requestId)
        {
            ProPresenterRequestRow row = PrineZoDatabase.Instance.FindProPresenterRequest(requestId);
            if (row == null || row.Status != Pending)
            {
                return new NurseryScreenResult { RequestId = requestId, Status = row?.Status ?? string.Empty, StaffNote = Strings.ProPresenter_ShowFailed };
            }
            string problem = await SendAsync(target => target.ShowMessageAsync(row.MessageText)).ConfigureAwait(true);
            if (problem.Length > 0)
            {
                return new NurseryScreenResult { Attempted = true, RequestId = requestId, Status = Pending, StaffNote = problem };
            }
            PrineZoDatabase.Instance.ResolveProPresenterRequest(requestId, Shown, ProPresenterSettings.ActorName());
            return new NurseryScreenResult { Attempted = true, Ok = true, RequestId = requestId, Status = Shown, StaffNote = Strings.ProPresenter_ShownOk };
        }

        /// <summary>Takes a waiting request off the list without showing it.</summary>
        public static NurseryScreenResult Reject(int requestId)
        {
            bool done = PrineZoDatabase.Instance.ResolveProPresenterRequest(requestId, Rejected, ProPresenterSettings.ActorName());
            return new NurseryScreenResult
            {
                Attempted = true,
                Ok = done,
                RequestId = requestId,
                Status = done ? Rejected : string.Empty,
                StaffNote = done ? Strings.ProPresenter_RejectedNote : Strings.ProPresenter_ClearFailed
            };
        }

        /// <summary>Clears the message from ProPresenter and closes the request.</summary>
        public static async Task<NurseryScreenResult> ClearQueuedAsync(int requestId)
        {
            NurseryScreenResult cleared = await ClearAsync().ConfigureAwait(true);
            if (cleared.Ok)
            {
                PrineZoDatabase.Instance.ResolveProPresenterRequest(requestId, Cleared, ProPresenterSettings.ActorName());
            }
            return new NurseryScreenResult
            {
                Attempted = true,
                Ok = cleared.Ok,
                RequestId = requestId,
                Status = cleared.Ok ? Cleared : string.Empty,
                StaffNote = cleared.StaffNote
            };
        }

        /// <summary>Clears the nursery message from ProPresenter.</summary>
        public static async Task<NurseryScreenResult> ClearAsync()
        {
            string problem = await SendAsync(target => target.ClearMessageAsync()).ConfigureAwait(true);
            return problem.Length > 0
                ? new NurseryScreenResult { Attempted = true, StaffNote = problem }
                : new NurseryScreenResult { Attempted = true, Ok = true, StaffNote = Strings.ProPresenter_ClearedOk };
        }

        /// <summary>A stored request status in words; an unknown status is shown as stored.</summary>
        public static string StatusText(string status)
        {
            switch ((status ?? string.Empty).Trim())
            {
                case Pending: return Strings.ProPresenter_StatusPending;
                case Shown: return Strings.ProPresenter_StatusShown;
                case Rejected: return Strings.ProPresenter_StatusRejected;
                case Cleared: return Strings.ProPresenter_StatusCleared;
                default: return (status ?? string.Empty).Trim();
            }
        }

        // Runs one call against the configured ProPresenter message; returns empty on success,
        // else the note to show.
        private static async Task<string> SendAsync(Func<ProPresenterTarget, Task> call)
        {
            if (!ProPresenterClient.TryNormalizeHost(ProPresenterSettings.Host, out string host))
            {
                return Strings.ProPresenter_NoHost;
            }
            if (ProPresenterSettings.MessageId.Length == 0)
            {
                return Strings.ProPresenter_ChooseProPresenter;
            }
            try
            {
                using (var target = new ProPresenterTarget(host, ProPresenterSettings.Port, ProPresenterSettings.MessageId, ProPresenterSettings.TokenName))
                {
                    await call(target).ConfigureAwait(true);
                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("The nursery message could not reach ProPresenter.", ex);
                return Strings.ProPresenter_Unreachable;
            }
        }
    }
}
