using System;
using System.Collections.Generic;
using System.Globalization;

namespace PrineZo
{
    /// <summary>
    /// Prints the labels for children checked in by phone.
    /// </summary>
    public static class PhoneCheckInPrint
    {
        /// <summary>
        /// Blank-named or code-less slips are skipped one by one, and an empty or null list prints
        /// nothing.
        /// </summary>
        public static void Print(IReadOnlyList<PhoneCheckInSlip> slips)
        {
            if (slips == null || slips.Count == 0)
            {
                return;
            }

            // One failure is logged and ends the whole run, so slips after the failing one are
            // neither checked in nor printed.
            try
            {
                FormLabelPrinter labels = FormLabelPrinter.Instance;
                foreach (PhoneCheckInSlip slip in slips)
                {
                    if (string.IsNullOrWhiteSpace(slip.Name) || string.IsNullOrWhiteSpace(slip.Code))
                    {
                        continue;
                    }

                    string notes = VbsRules.LabelNotes(slip.Allergies, slip.Medical);
                    // The check-in is written before the labels go out, so the row already reads
                    // as checked in while they print.
                    CheckInOnThisComputer(slip);
                    labels.PrintEventChildTag(slip.Name, slip.Pickup, slip.Code, notes);
                    labels.PrintEventPickupTag(slip.Name, slip.Pickup, slip.Code);
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("A phone check-in label could not be printed.", ex);
            }
        }

        /// <summary>
        /// A slip made by this computer must read as checked in here too — otherwise the row keeps its Check In
        /// button and the labels just printed would print twice. The slip carries the code, so it becomes the
        /// matching number. VBS slips are left alone.
        /// </summary>
        private static void CheckInOnThisComputer(PhoneCheckInSlip slip)
        {
            if (slip.ChildId <= 0 || string.Equals(slip.Kind, "vbs", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            // A code that is not a positive whole number cannot be a matching number, so the child
            // is left unchecked.
            if (!int.TryParse(slip.Code, NumberStyles.Integer, CultureInfo.InvariantCulture, out int code) || code <= 0)
            {
                return;
            }

            // An ID of zero or less on the returned row means no child was found for the slip's
            // id.
            PrineZoDatabase.Child row = PrineZoDatabase.Instance.ReturnChildById(slip.ChildId, false);
            // A child already checked in is left as it stands.
            if (row.ID <= 0 || row.CheckedIn)
            {
                return;
            }

            row.CheckedIn = true;
            row.CheckedOut = false;
            row.DateCheckedIn = DateTime.Now;
            row.MatchingNumber = code;
            PrineZoDatabase.Instance.CheckInChild(row);
        }
    }
}
