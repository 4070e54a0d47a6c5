namespace PrineZo;

// Reading recorded outcomes for the printed minutes: confirmed snapshots, earlier
// meetings, the wording to print, vote counts, approval stamps and the attendance line.
public static partial class ClerkAgendaRules
{
    /// <summary>
    /// One motion's recorded outcome as confirmed for the minutes, with the quorum state that stood
    /// when it was confirmed.
    /// </summary>
    public sealed class ConfirmSnapshot
    {
        public string OriginalText { get; init; } = string.Empty;
        public string FinalText { get; init; } = string.Empty;
        public int MadeByPersonId { get; init; }
        public string MadeByText { get; init; } = string.Empty;
        public int SecondedByPersonId { get; init; }
        public string SecondedByText { get; init; } = string.Empty;
        public bool NoSecond { get; init; }
        public string Discussion { get; init; } = string.Empty;
        public int VoteMethod { get; init; }
        public int Result { get; init; }
        public string ReferredTo { get; init; } = string.Empty;
        public int? VotesYes { get; init; }
        public int? VotesNo { get; init; }
        public int? VotesAbstain { get; init; }
        public int QuorumState { get; init; }
        public int? QuorumVotingPresent { get; init; }
        public int? QuorumNeeded { get; init; }
        public int Source { get; init; }
        public bool Confirmed { get; init; }
    }

    /// <summary>
    /// Every field is copied from the stored snapshot except the three quorum values, which come
    /// from the caller, and Confirmed, which is always set true.
    /// </summary>
    public static ConfirmSnapshot ApplyConfirm(ConfirmSnapshot stored, int quorum,
        int? present, int? needed)
    {
        return new ConfirmSnapshot
        {
            OriginalText = stored.OriginalText,
            FinalText = stored.FinalText,
            MadeByPersonId = stored.MadeByPersonId,
            MadeByText = stored.MadeByText,
            SecondedByPersonId = stored.SecondedByPersonId,
            SecondedByText = stored.SecondedByText,
            NoSecond = stored.NoSecond,
            Discussion = stored.Discussion,
            VoteMethod = stored.VoteMethod,
            Result = stored.Result,
            ReferredTo = stored.ReferredTo,
            VotesYes = stored.VotesYes,
            VotesNo = stored.VotesNo,
            VotesAbstain = stored.VotesAbstain,
            QuorumState = quorum,
            QuorumVotingPresent = present,
            QuorumNeeded = needed,
            Source = stored.Source,
            Confirmed = true,
        };
    }

    // True when a meeting falls on an earlier day, or on the same day with a lower id.
    public static bool IsEarlierMeeting(DateTime candidateDay, int candidateId,
        DateTime currentDay, int currentId)
    {
        var day = candidateDay.Date;
        var current = currentDay.Date;
        if (day < current)
        {
            return true;
        }

        // On the same day the id decides, and an id of zero or less is never earlier, so an
        // unsaved row cannot be picked.
        return day == current && candidateId > 0 && candidateId < currentId;
    }

    public sealed class EarlierMeetingPick
    {
        public int MeetingId { get; init; }
        public DateTime Day { get; init; }
    }

    // The latest meeting that is earlier than the current one; ties in the day are
    // broken by the later id.
    public static EarlierMeetingPick LatestEarlierMeeting(
        IReadOnlyList<(DateTime Day, int MeetingId)>? rows, DateTime currentDay,
        int currentId)
    {
        // Zero means nothing has been picked yet, and it is also what an empty or null list
        // returns.
        var best = 0;
        var bestDay = DateTime.MinValue;
        if (rows is null)
        {
            return new EarlierMeetingPick();
        }

        foreach (var (day, id) in rows)
        {
            if (!IsEarlierMeeting(day, id, currentDay, currentId))
            {
                continue;
            }

            var date = day.Date;
            // The first qualifying row is always taken; after that a later day wins, and on the
            // same day the higher id wins.
            if (best == 0 || date > bestDay || (date == bestDay && id > best))
            {
                best = id;
                bestDay = date;
            }
        }

        return new EarlierMeetingPick
        {
            MeetingId = best,
            Day = best == 0 ? DateTime.MinValue : bestDay,
        };
    }

    // The final wording when there is one, otherwise the original.
    public static string WordingToPrint(string? original, string? finalText)
    {
        var final = (finalText ?? string.Empty).Trim();
        // A final text made only of spaces counts as none, so the original is printed.
        return final.Length > 0 ? final : (original ?? string.Empty).Trim();
    }

    /// <summary>
    /// The amendment's wording replaces the original only when the amendment carried and has text;
    /// a failed or empty amendment leaves the original.
    /// </summary>
    public static string WordingAfterAmendment(string? original, string? amendment,
        bool carried)
    {
        var amended = (amendment ?? string.Empty).Trim();
        return carried && amended.Length > 0 ? amended : (original ?? string.Empty).Trim();
    }

    public static string VoteCountText(int? yes, int? no)
    {
        // Both counts are needed. A yes of 12 with no "no" prints nothing, not "12-".
        if (!yes.HasValue || !no.HasValue)
        {
            return string.Empty;
        }

        // Invariant digits keep the count as "12-3" whatever the machine's culture is.
        return yes.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) +
               "-" + no.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    // MinutesApprovalNone when the line is left as it was printed.
    public static int MinutesApprovalEffect(bool confirmed, bool amendment, bool minutesLine,
        bool carried)
    {
        // Only a confirmed, unamended motion on the minutes line may mark or clear the approval.
        if (!confirmed || amendment || !minutesLine)
        {
            return MinutesApprovalNone;
        }

        return carried ? MinutesApprovalMark : MinutesApprovalClear;
    }

    // A failed correction clears an approval stamp that was put on the strength of one
    // that carried; otherwise the stamp is left exactly as it was.
    public static bool ClearsStoredApproval(int storedMotionId, int changedMotionId,
        bool stillCarried)
    {
        // An id of zero or less never matches, so an unsaved motion cannot clear a stamp.
        return storedMotionId > 0 && storedMotionId == changedMotionId && !stillCarried;
    }

    // What the printed quorum line says. Until the attendance is approved, the
    // unconfirmed text is returned unchanged.
    public static string AttendanceLine(int present, int voting, int needed, bool approved,
        bool met, string? unconfirmed, string? metLine, string? shortLine)
    {
        if (!approved)
        {
            return unconfirmed ?? string.Empty;
        }

        // The template takes {0} present, {1} voting and {2} needed. A null template prints empty,
        // and a placeholder above {2} throws FormatException.
        var template = met ? metLine : shortLine;
        return string.Format(System.Globalization.CultureInfo.InvariantCulture,
            template ?? string.Empty, present, voting, needed);
    }
}
