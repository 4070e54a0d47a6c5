using System.Globalization;
using Twilio;
using Twilio.Exceptions;
using Twilio.Rest.Api.V2010.Account;
using Twilio.Types;

namespace PrineZo;

public sealed class PhoneNotTextableException : Exception
{
    public PhoneNotTextableException(string message)
        : base(message)
    {
    }
}

/// <summary>
/// One place that sends a Twilio text.
///
/// It keeps test runs off Twilio (<see cref="TestRun.IsActive"/>) and, on a failure, works out what
/// Twilio said.
/// </summary>
public static class TwilioTextSend
{
    /// <summary>Messaged a number that cannot receive a text.</summary>
    public const int InvalidTo = 21211;

    /// <summary>A number that is not a mobile one.</summary>
    public const int NotMobile = 21614;

    /// <summary>Unsubscribed.</summary>
    public const int Unsubscribed = 21610;

    /// <summary>Twilio answered and the answer means the recipient cannot be reached, not that we are broken.</summary>
    public static bool IsExpectedFailure(Exception ex)
    {
        var code = Code(ex);
        return code == InvalidTo || code == Unsubscribed || code == NotMobile;
    }

    public static bool IsUnsubscribe(Exception ex)
    {
        return Code(ex) == Unsubscribed;
    }

    public static Result Send(string to, string body, int personId = 0, string failureLabel = null)
    {
        // Keep test sends off Twilio even if a caller forgot its own TestRun check.
        if (TestRun.IsActive)
        {
            var blocked = Strings.Get("TestRun_TextBlocked");
            LogSkip(blocked);
            return new Result(false, notTextable: false, optedOut: false, noInternet: false, string.Empty, blocked);
        }

        if (string.IsNullOrWhiteSpace(body))
        {
            return new Result(false, notTextable: false, optedOut: false, noInternet: false, string.Empty, "No message.");
        }

        if (!TryDestination(to, personId, out var e164))
        {
            return new Result(false, notTextable: true, optedOut: false, noInternet: false, string.Empty, "Check this phone number.");
        }

        // Missing settings skip the send with a warning only; nothing is marked on the person.
        if (string.IsNullOrWhiteSpace(MelronorIntegrationDefaults.EffectiveTwilioAccountSid)
            || string.IsNullOrWhiteSpace(MelronorIntegrationDefaults.EffectiveTwilioAuthToken)
            || string.IsNullOrWhiteSpace(MelronorIntegrationDefaults.EffectiveTwilioFromPhoneNumber))
        {
            LogSkip("A text was not sent. Twilio is not set up.");
            return new Result(false, notTextable: false, optedOut: false, noInternet: false, string.Empty, "Twilio is not set up.");
        }

        try
        {
            // The client is set up again on every send, so changed settings take effect on the
            // next text.
            TwilioClient.Init(MelronorIntegrationDefaults.EffectiveTwilioAccountSid, MelronorIntegrationDefaults.EffectiveTwilioAuthToken);
            var options = new CreateMessageOptions(new PhoneNumber(e164))
            {
                From = new PhoneNumber(MelronorIntegrationDefaults.EffectiveTwilioFromPhoneNumber),
                Body = body.Trim(),
            };
            var message = MessageResource.Create(options);
            return new Result(true, notTextable: false, optedOut: false, noInternet: false, message.Sid, string.Empty);
        }
        catch (Exception ex)
        {
            // Known refusals come first. They mark the phone and are returned as not textable,
            // never reported as errors.
            if (NoteIfExpected(ex, to, personId))
            {
                var optedOut = IsUnsubscribe(ex);
                return new Result(false, notTextable: true, optedOut: optedOut, noInternet: false, string.Empty, ex.Message ?? string.Empty);
            }

            // No internet: not a bug to report.
            if (InternetReachability.IsNetworkFailure(ex))
            {
                // Records that there was no internet for InternetReachability to use later.
                InternetReachability.Remember(false);
                SimpleFileLogger.LogWarning("A text was not sent. There is no internet.", ex);
                return new Result(false, notTextable: false, optedOut: false, noInternet: true, string.Empty, ex.Message ?? string.Empty);
            }

            SimpleFileLogger.LogError(failureLabel ?? "A text was not sent.", ex);
            return new Result(false, notTextable: false, optedOut: false, noInternet: false, string.Empty, ex.Message ?? string.Empty);
        }
    }

    public static bool TryDestination(string to, int personId, out string e164)
    {
        e164 = string.Empty;
        var check = PhoneNumbers.Examine(to);
        // A blank number returns false before any person lookup, so nothing is marked and no
        // warning is written.
        if (check.Empty || string.IsNullOrWhiteSpace(to))
        {
            // Blank means no one to text, which is ordinary rather than a problem to mark or report.
            return false;
        }

        var person = PersonId(personId, to);
        if (!check.Textable)
        {
            MarkNotTextable(person);
            LogSkip("A text was not sent. The phone number needs to be checked, so LorleVel did not text it. " + check.Reason);
            return false;
        }

        // A phone already marked not textable is not re-marked; it is only skipped.
        if (person > 0 && !PeopleDatabase.Instance.CellPhoneIsTextable(person))
        {
            LogSkip("A text was not sent. This phone is marked not textable, so LorleVel did not text it.");
            return false;
        }

        e164 = check.E164;
        return true;
    }

    /// <summary>
    /// Remember a known Twilio refusal on the person's cell, so the next send backs off first.
    /// </summary>
    public static bool NoteIfExpected(Exception ex, string phone, int personId)
    {
        // IsExpectedFailure already finds no code on a null exception, so a null returns false
        // either way.
        if (!IsExpectedFailure(ex) || ex == null)
        {
            return false;
        }

        MarkNotTextable(PersonId(personId, phone));
        var code = Code(ex);
        SimpleFileLogger.LogWarning(
            "Twilio refused a text (" + code.ToString(CultureInfo.InvariantCulture) + "). The phone was marked not textable. No support email was sent.",
            ex);
        return true;
    }

    static void LogSkip(string message)
    {
        // The exception is attached so the log shows the skip type next to the message.
        SimpleFileLogger.LogWarning(message, new PhoneNotTextableException(message));
    }

    static void MarkNotTextable(int personId)
    {
        if (personId > 0)
        {
            PeopleDatabase.Instance.SetCellPhoneTextable(personId, textable: false);
        }
    }

    static int PersonId(int personId, string phone)
    {
        if (personId > 0)
        {
            return personId;
        }

        try
        {
            // The lookup by phone is best effort. A failure gives 0, which makes MarkNotTextable
            // do nothing.
            return PrineZoDatabase.Instance.FindPersonIdByPhone(phone);
        }
        catch (Exception e)
        {
            SimpleFileLogger.LogWarning("A person could not be found for a phone that was not texted.", e);
            return 0;
        }
    }

    /// <summary>The Twilio code buried anywhere in the chain, including inside aggregate exceptions.</summary>
    static int Code(Exception ex)
    {
        // Only the first ApiException along the chain is used. A code of 0 means none was found.
        for (var inst = ex; inst != null; inst = inst.InnerException)
        {
            if (inst is ApiException api)
            {
                return api.Code;
            }

            if (inst is AggregateException aggregate)
            {
                // Each child of an aggregate is searched in order, and the first non-zero code
                // wins.
                foreach (var child in aggregate.InnerExceptions)
                {
                    var found = Code(child);
                    if (found != 0)
                    {
                        return found;
                    }
                }
            }
        }

        return 0;
    }

    public readonly struct Result
    {
        public Result(bool sent, bool notTextable, bool optedOut, bool noInternet, string providerId, string detail)
        {
            Sent = sent;
            NotTextable = notTextable;
            OptedOut = optedOut;
            NoInternet = noInternet;
            ProviderId = providerId ?? string.Empty;
            Detail = detail ?? string.Empty;
        }

        public bool Sent { get; }

        /// <summary>The number cannot be texted.</summary>
        public bool NotTextable { get; }

        /// <summary>The recipient unsubscribed.</summary>
        public bool OptedOut { get; }

        /// <summary>The machine had no internet, so Twilio could not be reached at all.</summary>
        public bool NoInternet { get; }

        /// <summary>Twilio's message id.</summary>
        public string ProviderId { get; }

        /// <summary>Twilio's own wording, for a caller that reports it to someone.</summary>
        public string Detail { get; }
    }
}
