namespace PrineZo;

// When each step goes, relative to the day of the visit.
//
// A step's own delay is measured from the visit, or, when its anchor says
// "Previous", from the moment the step just before it went.
public static class VisitorWelcomeSchedule {
   public const string AnchorVisit = "Visit";
   public const string AnchorPrevious = "Previous";

   // 4 steps. Step 1 lands straight away. Steps 2-4 land 3, 7 and 14 days
   // after the visit, each at 9:00.
   public static IReadOnlyList<VisitorWelcomeStepTiming> DefaultTiming { get; } = new[] {
      new VisitorWelcomeStepTiming(1, true, 0, 0, AnchorVisit, false, 0, 0),
      new VisitorWelcomeStepTiming(2, true, 3, 0, AnchorVisit, true, 9, 0),
      new VisitorWelcomeStepTiming(3, true, 7, 0, AnchorVisit, true, 9, 0),
      new VisitorWelcomeStepTiming(4, true, 14, 0, AnchorVisit, true, 9, 0),
   };

   public static VisitorWelcomeStepTiming DefaultFor(int stepNumber) {
      // A step number outside 1-4 takes step 1's timing and number. E.g. DefaultFor(7) returns
      // step 1, which goes at once.
      var index = stepNumber >= 1 && stepNumber <= 4 ? stepNumber - 1 : 0;
      var d = DefaultTiming[index];
      // A copy, so editing the result leaves the shared defaults unchanged.
      return new VisitorWelcomeStepTiming(d.StepNumber, d.Enabled, d.DelayDays, d.DelayHours,
         d.Anchor, d.HasSendTime, d.SendHour, d.SendMinute);
   }

   // When a step is due. A missing step goes with the person's enrolment
   // rather than waiting forever.
   public static DateTime DueAt(DateTime visit, DateTime? previousSent, DateTime enrolled,
         VisitorWelcomeStepTiming step) {
      if (step == null) {
         return enrolled;
      }
      // A step meant to go at once goes at enrolment, not at the visit.
      if (step.StepNumber == 1 && step.DelayDays == 0 && step.DelayHours == 0 && !step.HasSendTime) {
         return enrolled;
      }
      // A Previous anchor with nothing sent yet falls back to the visit.
      var basis = string.Equals(step.Anchor, AnchorPrevious, StringComparison.OrdinalIgnoreCase)
                  && previousSent.HasValue
         ? previousSent.Value
         : visit;
      var days = Math.Max(0, step.DelayDays);
      var hours = Math.Max(0, step.DelayHours);
      // The send time applies only when there are no delay hours. E.g. a visit on Sunday at 18:30
      // with 3 days at 9:00 is due Wednesday at 9:00.
      if (step.HasSendTime && hours <= 0) {
         var hour = Math.Clamp(step.SendHour, 0, 23);
         var minute = Math.Clamp(step.SendMinute, 0, 59);
         var at = basis.Date.AddDays(days).AddHours(hour).AddMinutes(minute);
         // With 0 days and a time earlier than the basis, the step moves to the next day. E.g.
         // basis 10:00, send at 9:00, due 9:00 the following day.
         return at < basis ? at.AddDays(1) : at;
      }
      var due = basis.AddDays(days).AddHours(hours);
      // Only step 1 is moved up to enrolment. A later step may come out due before the person was
      // enrolled.
      return due < enrolled && step.StepNumber == 1 ? enrolled : due;
   }
}
