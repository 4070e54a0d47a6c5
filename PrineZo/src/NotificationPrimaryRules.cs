/*
 * Holds the decision rules for the mailbox lock, which marks the one PC that should watch the
 * forms mailbox. Decide takes the current row, this PC's id and name, a time and an intent, and
 * returns the row to keep, an effect and whether the row should be written back. Other helpers
 * answer whether a PC holds the row, whether its holder has gone quiet, whether to listen, what to
 * offer at startup and what text to show. No method reads the clock: each takes the time as an
 * argument, which the coordinator takes from the database's AsOfUtc.
 */
using System;
using System.Globalization;

namespace PrineZo
{
    //.USAGE
    //One row in NotificationPrimary. Which computer watches the forms mailbox for new and changed rows.
    // ---
    public sealed class NotificationPrimaryRecord
    {
        public string MachineId { get; init; } = string.Empty;
        public string MachineName { get; init; } = string.Empty;
        /// <summary>
        /// ClaimedAtUtc is set when a PC takes the row and is kept across heartbeats. Staleness is
        /// measured only from LastSeenUtc.
        /// </summary>
        public DateTime ClaimedAtUtc { get; init; }
        public DateTime LastSeenUtc { get; init; }
    }

    //.USAGE
    //One answer from the database for one request, with when the database said now.
    // ---
    public sealed class NotificationPrimaryDecision
    {
        /// <summary>
        /// Null means no PC holds the lock: the row was empty, or it has just been released.
        /// </summary>
        public NotificationPrimaryRecord Row { get; init; }
        public NotificationPrimaryEffect Effect { get; init; }
        /// <summary>
        /// Decide sets this true only for outcomes that change the row (heartbeat, release, claim,
        /// already held, take over). Reads and refusals leave it false.
        /// </summary>
        public bool Persist { get; init; }
        /// <summary>
        /// The time the decision was made for. Staleness checks in the coordinator use this instead
        /// of the local clock.
        /// </summary>
        public DateTime AsOfUtc { get; init; }
    }

    //.USAGE
    //Words the screen shows about the forms mailbox PC. Only true warnings use the warning tone.
    // ---
    public sealed class NotificationPrimaryStatus
    {
        public NotificationPrimaryStatus(string text, bool warning, bool thisPcWatches, bool known)
        {
            // A null text becomes empty. Warning is true only for the nobody-watching and
            // unreadable texts, and Known is false only for the Checking and Unreadable statuses.
            Text = text ?? string.Empty;
            Warning = warning;
            ThisPcWatches = thisPcWatches;
            Known = known;
        }

        public string Text { get; }
        public bool Warning { get; }
        public bool ThisPcWatches { get; }
        public bool Known { get; }
    }

    //.USAGE
    //Feature off, this PC already holds the lock, offer this PC, or leave it to another live PC.
    // ---
    public enum NotificationPrimaryStartup
    {
        FeatureOff,
        ResumeThisPc,
        /// <summary>
        /// ChooseStartup returns this value only when Notifications is on, this PC does not hold
        /// the row, and the row is empty or stale. It is the only value that leads the coordinator
        /// to ask.
        /// </summary>
        OfferThisPc,
        LeaveToOther
    }

    //.USAGE
    //Pure rules and sentences for which PC watches the forms mailbox.
    // ---
    public static class NotificationPrimaryRules
    {
        public const string OfferAccept = "This PC";
        public const string OfferDecline = "Not now";
        public const string ReleaseAccept = "Turn off";
        public const string ReleaseDecline = "Keep watching";
        public const string PromptTitle = "Forms mailbox";
        public const string OfferMessage = "No PC is watching the forms mailbox. LorleVel™ sends automatic notices only while one PC is watching. Make this PC that one?";
        public const string ReleaseMessage = "If you turn this off, no PC will watch the forms mailbox until another PC takes it. Turn it off?";
        public const string NobodyWatchingMessage = "No PC is watching the forms mailbox.";

        //.USAGE
        //The watcher checks in every 15 minutes. A watcher that missed three check-ins has gone quiet. The next PC may take over.
        // ---
        public static readonly TimeSpan HeartbeatInterval = TimeSpan.FromMinutes(15);
        /// <summary>
        /// Three missed check-ins: 3 × 15 minutes = 45 minutes.
        /// </summary>
        public static readonly TimeSpan StaleAfter = TimeSpan.FromTicks(HeartbeatInterval.Ticks * 3);

        //.USAGE
        //Minutes after the last check-in before a watcher counts as gone quiet.
        // ---
        public static int StaleAfterMinutes
        {
            // With the values above this gives 45.
            get { return (int)StaleAfter.TotalMinutes; }
        }

        public static bool IsStale(DateTime lastSeenUtc, DateTime utcNow)
        {
            // A last check-in later than now, as with clocks that disagree, counts as live instead
            // of stale.
            if (utcNow < lastSeenUtc)
            {
                return false;
            }

            // The test is inclusive. With a last check-in at 10:00, the row is live at 10:44 and
            // stale from 10:45.
            return utcNow - lastSeenUtc >= StaleAfter;
        }

        public static string NormalizeMachineId(string value)
        {
            // A null id becomes empty, which Decide rejects. Longer ids are cut to 64 characters
            // after trimming.
            string id = (value ?? string.Empty).Trim();
            if (id.Length > 64)
            {
                return id.Substring(0, 64);
            }

            return id;
        }

        public static string NormalizeMachineName(string value)
        {
            string name = (value ?? string.Empty).Trim();
            if (name.Length == 0)
            {
                // A blank name is stored as the OfferAccept label text. Longer names are cut to
                // 128 characters.
                return OfferAccept;
            }

            if (name.Length > 128)
            {
                return name.Substring(0, 128);
            }

            return name;
        }

        public static bool Holds(NotificationPrimaryRecord row, string machineId)
        {
            // An empty row or a blank id never holds the lock.
            if (row == null || string.IsNullOrWhiteSpace(machineId))
            {
                return false;
            }

            // The ids are trimmed and compared without case, so stored spacing or casing does not
            // hide this PC's own row.
            return string.Equals(row.MachineId.Trim(), machineId.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Applies one intent to the current row. Only the holder can heartbeat or release, and a
        /// non-holder gets NotHeld with the row unchanged. Claim takes an empty row, refreshes this
        /// PC's own row, or replaces a stale holder. Example: another PC last seen 50 minutes
        /// before utcNow gives TookOverStale, with a new row whose claim time and last check-in are
        /// both utcNow.
        /// </summary>
        public static NotificationPrimaryDecision Decide(NotificationPrimaryRecord current, string machineId, string machineName, DateTime utcNow, NotificationPrimaryIntent intent)
        {
            string id = NormalizeMachineId(machineId);
            string name = NormalizeMachineName(machineName);
            // The check runs after trimming and cutting, so an id made only of spaces also throws.
            if (id.Length == 0)
            {
                throw new ArgumentException("A notification PC needs a stable id.", nameof(machineId));
            }

            bool ours = Holds(current, id);
            // An empty row counts as stale, so each branch can treat no holder the same as a
            // holder that has gone quiet.
            bool stale = current == null || IsStale(current.LastSeenUtc, utcNow);

            switch (intent)
            {
                case NotificationPrimaryIntent.Observe:
                    return Observe(current, ours, stale, utcNow);
                case NotificationPrimaryIntent.Heartbeat:
                    if (!ours || current == null)
                    {
                        return Copy(current, utcNow, NotificationPrimaryEffect.NotHeld, false);
                    }

                    return Copy(Touch(current, name, utcNow), utcNow, NotificationPrimaryEffect.Heartbeated, true);
                case NotificationPrimaryIntent.Release:
                    if (!ours)
                    {
                        return Copy(current, utcNow, NotificationPrimaryEffect.NotHeld, false);
                    }

                    // A release stores no row at all, so the next Observe reports Vacant.
                    return Copy(null, utcNow, NotificationPrimaryEffect.Released, true);
                case NotificationPrimaryIntent.Claim:
                    if (current == null)
                    {
                        return Copy(NewRow(id, name, utcNow), utcNow, NotificationPrimaryEffect.Claimed, true);
                    }

                    if (ours)
                    {
                        // The row is already this PC's, so Touch keeps the original claim time and
                        // moves only the name and last check-in.
                        return Copy(Touch(current, name, utcNow), utcNow, NotificationPrimaryEffect.AlreadyHeld, true);
                    }

                    if (stale)
                    {
                        return Copy(NewRow(id, name, utcNow), utcNow, NotificationPrimaryEffect.TookOverStale, true);
                    }

                    // A live holder keeps the row, and the returned decision carries that holder's
                    // row so the caller can name it.
                    return Copy(current, utcNow, NotificationPrimaryEffect.BlockedByLiveHolder, false);
                default:
                    // An intent not handled above is treated as a refused request and changes
                    // nothing.
                    return Copy(current, utcNow, NotificationPrimaryEffect.NotHeld, false);
            }
        }

        public static NotificationPrimaryStartup ChooseStartup(NotificationPrimaryRecord current, string machineId, DateTime utcNow, bool notificationsEnabled)
        {
            // The order matters: with Notifications off even the holder gets FeatureOff, and the
            // holder gets ResumeThisPc before staleness is checked.
            if (!notificationsEnabled)
            {
                return NotificationPrimaryStartup.FeatureOff;
            }

            if (Holds(current, machineId))
            {
                return NotificationPrimaryStartup.ResumeThisPc;
            }

            if (current != null && !IsStale(current.LastSeenUtc, utcNow))
            {
                return NotificationPrimaryStartup.LeaveToOther;
            }

            return NotificationPrimaryStartup.OfferThisPc;
        }

        public static bool ShouldListen(bool notificationsEnabled, NotificationPrimaryRecord row, string machineId, DateTime utcNow)
        {
            // Besides Notifications being on, the row must exist and belong to this PC.
            if (!notificationsEnabled || row == null || !Holds(row, machineId))
            {
                return false;
            }

            // A holder that has gone quiet does not listen either. Example: this PC's own row last
            // seen 50 minutes before utcNow gives false.
            return !IsStale(row.LastSeenUtc, utcNow);
        }

        //.USAGE
        //Notifications turned on and this PC holds the lock. Only then ask before giving it up.
        // ---
        public static bool ReleaseNeedsConfirm(bool notificationsEnabled, NotificationPrimaryRecord row, string machineId)
        {
            return notificationsEnabled && Holds(row, machineId);
        }

        public static NotificationPrimaryStatus Describe(NotificationPrimaryRecord row, string machineId, DateTime utcNow, bool notificationsEnabled)
        {
            // Holds is worked out before any other check, so this PC's ownership is reported even
            // when the row is stale.
            bool thisPc = Holds(row, machineId);

            if (!notificationsEnabled)
            {
                // With Notifications off, a holder is still reported as the watcher, even though
                // ShouldListen keeps its listener off.
                if (thisPc && row != null)
                {
                    return new NotificationPrimaryStatus("Notifications are turned off. This PC (" + DisplayName(row) + ") will watch the mailbox when Notifications is turned on.", false, true, true);
                }

                return new NotificationPrimaryStatus("Notifications are turned off.", false, false, true);
            }

            // An empty or stale row is the only case with a warning, and ThisPcWatches is still
            // true when the stale row is this PC's.
            if (row == null || IsStale(row.LastSeenUtc, utcNow))
            {
                return new NotificationPrimaryStatus(NobodyWatchingMessage, true, thisPc, true);
            }

            string last = FormatCheckIn(row.LastSeenUtc);
            if (thisPc)
            {
                return new NotificationPrimaryStatus("This PC (" + DisplayName(row) + ") is watching the forms mailbox. Last check-in " + last + ".", false, true, true);
            }

            return new NotificationPrimaryStatus(DisplayName(row) + " is watching the forms mailbox. Last check-in " + last + ".", false, false, true);
        }

        public static NotificationPrimaryStatus CheckingStatus()
        {
            return new NotificationPrimaryStatus("Checking which PC watches the forms mailbox.", false, false, false);
        }

        public static NotificationPrimaryStatus UnreadableStatus()
        {
            return new NotificationPrimaryStatus("LorleVel™ could not check which PC watches the forms mailbox.", true, false, false);
        }

        public static string BlockedMessage(NotificationPrimaryRecord row)
        {
            // With no row, the text names another PC and leaves the time blank.
            string who = row == null ? "Another PC" : DisplayName(row);
            string last = row == null ? string.Empty : FormatCheckIn(row.LastSeenUtc);
            return who + " is watching the forms mailbox. Last check-in " + last + ". This PC cannot take over while that computer is running.";
        }

        public static string FormatCheckIn(DateTime lastSeenUtc)
        {
            // The stored time is marked as UTC whatever kind it was read with, so ToLocalTime
            // always shifts it. The "g" format gives the short date and short time in the user's
            // culture.
            DateTime utc = DateTime.SpecifyKind(lastSeenUtc, DateTimeKind.Utc);
            return utc.ToLocalTime().ToString("g", CultureInfo.CurrentCulture);
        }

        public static string DisplayName(NotificationPrimaryRecord row)
        {
            // A missing or blank name falls back to the OfferAccept label text.
            if (row == null || string.IsNullOrWhiteSpace(row.MachineName))
            {
                return OfferAccept;
            }

            return row.MachineName.Trim();
        }

        /// <summary>
        /// Checks in this order: empty row, this PC's row, stale holder, live holder. It never asks
        /// for a write.
        /// </summary>
        private static NotificationPrimaryDecision Observe(NotificationPrimaryRecord current, bool ours, bool stale, DateTime utcNow)
        {
            if (current == null)
            {
                return Copy(null, utcNow, NotificationPrimaryEffect.Vacant, false);
            }

            if (ours)
            {
                return Copy(current, utcNow, NotificationPrimaryEffect.HeldByThisPc, false);
            }

            if (stale)
            {
                return Copy(current, utcNow, NotificationPrimaryEffect.HeldByOtherStale, false);
            }

            return Copy(current, utcNow, NotificationPrimaryEffect.HeldByOtherLive, false);
        }

        /// <summary>
        /// A new claim starts with the claim time and the last check-in both set to utcNow.
        /// </summary>
        private static NotificationPrimaryRecord NewRow(string machineId, string machineName, DateTime utcNow)
        {
            return new NotificationPrimaryRecord
            {
                MachineId = machineId,
                MachineName = machineName,
                ClaimedAtUtc = utcNow,
                LastSeenUtc = utcNow
            };
        }

        /// <summary>
        /// The record's properties are init-only, so a heartbeat builds a new record. It keeps the
        /// id and claim time and moves the name and last check-in.
        /// </summary>
        private static NotificationPrimaryRecord Touch(NotificationPrimaryRecord current, string machineName, DateTime utcNow)
        {
            return new NotificationPrimaryRecord
            {
                MachineId = current.MachineId,
                MachineName = machineName,
                ClaimedAtUtc = current.ClaimedAtUtc,
                LastSeenUtc = utcNow
            };
        }

        /// <summary>
        /// Wraps a row, effect and write flag together with the time the decision used.
        /// </summary>
        private static NotificationPrimaryDecision Copy(NotificationPrimaryRecord row, DateTime utcNow, NotificationPrimaryEffect effect, bool persist)
        {
            return new NotificationPrimaryDecision
            {
                Row = row,
                Effect = effect,
                Persist = persist,
                AsOfUtc = utcNow
            };
        }
    }
}
