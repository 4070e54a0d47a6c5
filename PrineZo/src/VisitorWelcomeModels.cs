namespace PrineZo;

/// <summary>
/// By default both channels are on and the mode is Both.
/// </summary>
public sealed class VisitorWelcomeSettings {
   public bool EmailEnabled { get; set; } = true;
   public bool SmsEnabled { get; set; } = true;
   public string ChannelMode { get; set; } = VisitorWelcomePolicy.Both;
   public string ServiceTimes { get; set; } = string.Empty;
   public string StaffName { get; set; } = string.Empty;
   public string PostalAddress { get; set; } = string.Empty;
   public string UnsubscribeNote { get; set; } = string.Empty;
   public bool RepeatFollowUp { get; set; } = true;
}

// One step as it is sent. Step 1 has no delay and no send time, so it goes
// right away.
public sealed class VisitorWelcomeStepTiming {
   /// <summary>
   /// Values are not range-checked here. DueAt treats a negative delay as 0 and clamps the hour to
   /// 0-23 and the minute to 0-59.
   /// </summary>
   public VisitorWelcomeStepTiming(int stepNumber, bool enabled, int delayDays, int delayHours,
         string anchor, bool hasSendTime, int sendHour, int sendMinute) {
      StepNumber = stepNumber;
      Enabled = enabled;
      DelayDays = delayDays;
      DelayHours = delayHours;
      // A null anchor is measured from the visit.
      Anchor = anchor ?? VisitorWelcomeSchedule.AnchorVisit;
      HasSendTime = hasSendTime;
      SendHour = sendHour;
      SendMinute = sendMinute;
   }

   public int StepNumber { get; }
   public bool Enabled { get; set; }
   public int DelayDays { get; set; }
   public int DelayHours { get; set; }
   public string Anchor { get; set; }
   public bool HasSendTime { get; set; }
   public int SendHour { get; set; }
   public int SendMinute { get; set; }
}

// One step as shown in the settings screen: the message seen and the timing
// it is sent under.
public sealed class VisitorWelcomeTemplate {
   public int StepNumber { get; set; }
   public bool IsCustom { get; set; }
   // What carries this step: "email", "sms" or "call".
   public string Channel { get; set; } = VisitorWelcomePolicy.Email;
   /// <summary>
   /// This default is the same object as DefaultTiming[0], and its setters are public.
   /// DefaultFor(1) returns a separate copy.
   /// </summary>
   public VisitorWelcomeStepTiming Timing { get; set; } = VisitorWelcomeSchedule.DefaultTiming[0];
   public string Subject { get; set; } = string.Empty;
   public string Body { get; set; } = string.Empty;
   public int TemplateVersion { get; set; } = 1;
}

public sealed class VisitorWelcomeFields {
   public string FirstName { get; set; } = string.Empty;
   public string LastName { get; set; } = string.Empty;
   public string VisitDate { get; set; } = string.Empty;
   public string ChurchName { get; set; } = string.Empty;
   public string ServiceTimes { get; set; } = string.Empty;
   public string WebsiteUrl { get; set; } = string.Empty;
   public string StaffName { get; set; } = string.Empty;
}

public sealed class VisitorWelcomeEnrollment {
   public int EnrollmentId { get; set; }
   public int PersonId { get; set; }
   public string Channel { get; set; } = VisitorWelcomePolicy.Email;
   public string ContactKey { get; set; } = string.Empty;
   /// <summary>
   /// Holds one of the VisitorWelcomePolicy status values. Removed or completed blocks a
   /// re-enrolment, while paused or stopped does not.
   /// </summary>
   public string Status { get; set; } = VisitorWelcomePolicy.StatusActive;
   public string StopReason { get; set; } = string.Empty;
   public int NextStep { get; set; } = 1;
   public DateTime? NextSendAt { get; set; }
   public DateTime VisitAt { get; set; }
   public DateTime EnrolledAt { get; set; }
   public DateTime? LastSentAt { get; set; }
   public int FailCount { get; set; }
   public string Source { get; set; } = string.Empty;
   public string DisplayName { get; set; } = string.Empty;
}

// What the sent-mail log and a person's profile show for one send, joined to
// the person it went to. RenderedBody is what the person was sent, read out
// of the log that kept it.
public sealed class VisitorWelcomeSendRow {
   public int SendId { get; set; }
   public int EnrollmentId { get; set; }
   public int PersonId { get; set; }
   public int StepNumber { get; set; }
   public int TemplateVersion { get; set; }
   public string Channel { get; set; } = string.Empty;
   public string RenderedSubject { get; set; } = string.Empty;
   public string RenderedBody { get; set; } = string.Empty;
   public string Recipient { get; set; } = string.Empty;
   public string Status { get; set; } = string.Empty;
   public string ProviderId { get; set; } = string.Empty;
   public string Detail { get; set; } = string.Empty;
   public DateTime SentAt { get; set; }
   public string DisplayName { get; set; } = string.Empty;
}

// What was last decided for one person and one channel.
public sealed class VisitorConsentRow {
   public int PersonId { get; set; }
   public string Channel { get; set; } = string.Empty;
   public bool OptedIn { get; set; }
   public DateTime? ConsentedAt { get; set; }
   public DateTime? RevokedAt { get; set; }
   public string Source { get; set; } = string.Empty;
}

public sealed class VisitorFollowUpRecipient {
   public int RecipientId { get; set; }
   public string DisplayName { get; set; } = string.Empty;
   public string Email { get; set; } = string.Empty;
   public bool IsPastor { get; set; }
}

// One person's place in today's follow-up list.
public sealed class VisitorFollowUpItem {
   public int FollowUpId { get; set; }
   public int PersonId { get; set; }
   public string PlaceLine { get; set; } = string.Empty;
   public string Status { get; set; } = "open";
   public int? AssignedUserId { get; set; }
   public string AssignedName { get; set; } = string.Empty;
   public DateTime? SnoozeUntil { get; set; }
   public string SnoozeKind { get; set; } = string.Empty;
   public DateTime? CallDoneAt { get; set; }
   public string CallDoneBy { get; set; } = string.Empty;
   public string CallNote { get; set; } = string.Empty;
   public string DoneChannel { get; set; } = string.Empty;
   public DateTime CreatedAt { get; set; }
   public string FirstName { get; set; } = string.Empty;
   public string LastName { get; set; } = string.Empty;
   public string Phone { get; set; } = string.Empty;
   public string Email { get; set; } = string.Empty;
   public bool CallOptIn { get; set; }
   public bool TextOptIn { get; set; }
   public bool EmailOptIn { get; set; }
   public string Source { get; set; } = string.Empty;
   public string Thoughts { get; set; } = string.Empty;

   // A website card carries a placeholder where a walk-in's own words go, so
   // that placeholder is shown as there being nothing to read. Any other text
   // is the person's own.
   public static string ShownThoughts(string comments) {
      var text = (comments ?? string.Empty).Trim();
      // Ordinal and exact after trimming. "Website visitor form." is what CreatePerson writes into
      // a new person's comments, so that note never shows as the person's thoughts.
      return text.Equals("Website visitor card", StringComparison.Ordinal)
         || text.Equals("Website visitor form.", StringComparison.Ordinal)
            ? string.Empty
            : text;
   }
}

public sealed class VisitorFollowUpHistoryRow {
   public DateTime HappenedAt { get; set; }
   public string Channel { get; set; } = string.Empty;
   public string Kind { get; set; } = string.Empty;
   public string Note { get; set; } = string.Empty;
   public string Actor { get; set; } = string.Empty;
   public int FollowUpId { get; set; }
}

// The outcome of trying to send one message.
public readonly struct VisitorWelcomeSendOutcome {
   /// <summary>
   /// A null provider id or detail becomes empty. The flags default to false, so a plain refusal is
   /// simply not accepted and carries neither flag.
   /// </summary>
   public VisitorWelcomeSendOutcome(bool accepted, string providerId, string detail, bool optedOut = false, bool notTextable = false) {
      Accepted = accepted;
      ProviderId = providerId ?? string.Empty;
      Detail = detail ?? string.Empty;
      OptedOut = optedOut;
      NotTextable = notTextable;
   }

   public bool Accepted { get; }
   public string ProviderId { get; }
   public string Detail { get; }
   public bool OptedOut { get; }
   public bool NotTextable { get; }
}
