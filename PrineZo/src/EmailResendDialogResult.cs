/*
 * Holds the outcome of the resend-choice dialog: a send flag and optional plan.
 */
namespace PrineZo
{
    public sealed class EmailResendDialogResult
    {
        public bool Send { get; init; }
        public EmailResendPlan Plan { get; init; }
    }
}
