/*
 * Async roll capture calls: issue by meeting and user, then poll and release by token.
 */
namespace PrineZo;

public interface IClerkRollCaptureSite
{
    Task<ClerkRollCaptureIssue> IssueAsync(int meetingId, int userId);
    Task<ClerkRollCapturePoll> PollAsync(string token);
    Task<bool> ReleaseAsync(string token, IReadOnlyList<int> ids);
}
