/*
 * Enums and a section interface for email polls. The zero values are NotificationGroup, YesNo,
 * None and Recorded, so an unset vote outcome reads as Recorded.
 */
using System.Collections.Generic;

namespace PrineZo.Polls;

public enum EmailPollAudienceKind
{
  NotificationGroup,
  Team,
  SelectedPeople,
  Newsletter,
  AllMembers,
}

public enum EmailPollKind
{
  YesNo,
  MultipleChoice,
}

public enum EmailPollScreenMode
{
  None,
  Staff,
  Leader,
}

public enum EmailPollVoteOutcome
{
  Recorded,
  Closed,
  BadOption,
  BadPerson,
  NotOpen,
}

public interface INewsletterPollSection
{
  string Html(string question, IReadOnlyList<EmailPollLink> links);
}
