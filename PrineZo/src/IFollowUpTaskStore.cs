/*
 * Task storage by integer id: get, list all, insert returning an int, update returning a bool, and
 * per-task history.
 */
namespace PrineZo;

public interface IFollowUpTaskStore
{
    FollowUpTaskRecord Get(int taskId);
    IReadOnlyList<FollowUpTaskRecord> ListAll();
    int Insert(FollowUpTaskRecord task);
    bool Update(FollowUpTaskRecord task);
    void AddHistory(FollowUpTaskEvent row);
    IReadOnlyList<FollowUpTaskEvent> History(int taskId);
}
