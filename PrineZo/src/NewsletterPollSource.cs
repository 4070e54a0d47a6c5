/*
 * Builds the e-mail poll audience from the person ids of every saved notification group. It
 * removes duplicates, then loads those people and keeps only those with a valid address. Members
 * of a group linked to an existing team count only when their id is in the e-mail opt-in set. Any
 * exception is logged and yields an empty list.
 */
namespace PrineZo;

/// <summary>
/// Supplies e-mail poll recipients drawn from every saved notification group. Members of
/// groups linked to a team are included only when they opted in to e-mail.
/// </summary>
public sealed class NewsletterPollSource : Polls.INewsletterSubscriberSource
{
    public static readonly NewsletterPollSource Instance = new();

    /// <summary>
    /// Always reports true.
    /// </summary>
    public bool IsConnected => true;

    public IReadOnlyList<Polls.EmailPollPerson> Subscribers()
    {
        try
        {
            // Loaded once, before the loop, so each person costs one set lookup.
            HashSet<int> optIns = EmailPollStore.EmailOptInIds();
            HashSet<int> ids = new();
            foreach (string group in NotificationsDatabase.Instance.ReturnAllGroups())
            {
                NotificationsDatabase.NotificationGroup? saved = NotificationsDatabase.Instance.GetNotificationGroup(group);
                if (saved == null) continue;
                // A link to a team that no longer exists counts as unlinked, so that group's
                // members need no opt-in.
                bool linked = saved.Value.LinkedTeamId > 0
                    && TeamsDatabase.Instance.TeamExists(saved.Value.LinkedTeamId);
                foreach (int personId in NewsletterAudience.EmailPersonIds(
                    saved.Value,
                    id => TeamsDatabase.Instance.TeamExists(id),
                    id => TeamsDatabase.Instance.RosterIds(id)))
                {
                    // Non-positive ids are dropped, and the set keeps someone once even if several
                    // groups list them.
                    if (personId <= 0 || (linked && !optIns.Contains(personId))) continue;
                    ids.Add(personId);
                }
            }

            List<Polls.EmailPollPerson> recipients = new();
            foreach (Polls.EmailPollPerson candidate in EmailPollStore.People(ids.ToList()))
            {
                if (!Polls.EmailPollAudience.IsEmail(candidate.Email)) continue;
                // Every returned copy has EmailOptIn set to true.
                recipients.Add(new Polls.EmailPollPerson
                {
                    PersonId = candidate.PersonId,
                    Name = candidate.Name,
                    Email = candidate.Email,
                    EmailOptIn = true
                });
            }
            return recipients;
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Could not read newsletter subscribers for a poll", ex);
            return Array.Empty<Polls.EmailPollPerson>();
        }
    }
}
