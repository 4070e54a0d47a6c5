/*
 * Holds the plain data shapes for recurring announcement slides: label formats, the content built
 * for one slide, and source rows for military, nursery, security and deacon slides. Every property
 * is init-only, so values are set once in object initializers. String members default to empty and
 * list members to empty arrays rather than null. RecurringSlideLabels holds composite format
 * strings with {0} and {1} placeholders, and its Current property fills them from the Strings
 * resources.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace PrineZo
{
    public sealed class RecurringSlideLabels
    {
        /// <summary>
        /// Each read builds a new object from the Strings values available at that moment. The
        /// literal defaults below apply only to instances made with a plain new
        /// RecurringSlideLabels().
        /// </summary>
        public static RecurringSlideLabels Current
        {
            get
            {
                return new RecurringSlideLabels
                {
                    StayInTouch = Strings.Gen_Ppt_StayInTouch,
                    Website = Strings.Gen_Ppt_ChurchWebsite,
                    Phone = Strings.Gen_Ppt_ChurchPhone,
                    CalloutWebsite = Strings.Gen_Ppt_CalloutWebsite,
                    CalloutPhone = Strings.Gen_Ppt_CalloutPhone,
                    MilitaryHeading = Strings.Gen_Ppt_Military,
                    NurseryHeading = Strings.Gen_Ppt_Nursery,
                    SecurityHeading = Strings.Gen_Ppt_Security,
                    DeaconMonth = Strings.Gen_Ppt_DeaconMonth,
                    DeaconNamed = Strings.Gen_Ppt_DeaconNamed,
                    TrusteesHeading = Strings.Gen_Ppt_Trustees,
                    StaffHeading = Strings.Gen_Ppt_Staff
                };
            }
        }

        public string StayInTouch { get; init; } = "Stay in touch";
        /// <summary>
        /// Website and Phone take one argument: string.Format(Website, "X") gives "Website: X".
        /// </summary>
        public string Website { get; init; } = "Website: {0}";
        public string Phone { get; init; } = "Phone: {0}";
        public string CalloutWebsite { get; init; } = "Website";
        public string CalloutPhone { get; init; } = "Phone";
        /// <summary>
        /// These headings embed "\n", so string.Format(NurseryHeading, "X") puts "Nursery" on one
        /// line and "X" on the next.
        /// </summary>
        public string MilitaryHeading { get; init; } = "Military\n{0}";
        public string NurseryHeading { get; init; } = "Nursery\n{0}";
        public string SecurityHeading { get; init; } = "Security\n{0}";
        public string DeaconMonth { get; init; } = "Deacon of the Month - {0}";
        /// <summary>
        /// DeaconNamed takes two arguments, filled as {0} then {1}, while DeaconMonth takes only
        /// one.
        /// </summary>
        public string DeaconNamed { get; init; } = "Deacon of the Month: {0} - {1}";
        public string TrusteesHeading { get; init; } = "Trustees\n{0}";
        public string StaffHeading { get; init; } = "Staff\n{0}";
    }

    public sealed class SlideCallout
    {
        /// <summary>
        /// Label and Value start as empty strings, so a callout built without them formats without
        /// null checks.
        /// </summary>
        public string Label { get; init; } = string.Empty;
        public string Value { get; init; } = string.Empty;
    }

    public sealed class RecurringSlideLine
    {
        public string Key { get; init; } = string.Empty;
        public string Name { get; init; } = string.Empty;
        public string Caption { get; init; } = string.Empty;
    }

    public sealed class RecurringSlideContent
    {
        public RecurringSlideKind Kind { get; init; }
        public string Title { get; init; } = string.Empty;
        public string Body { get; init; } = string.Empty;
        /// <summary>
        /// Lines and Callouts default to empty arrays, so callers can enumerate them without a null
        /// check.
        /// </summary>
        public IReadOnlyList<RecurringSlideLine> Lines { get; init; } = Array.Empty<RecurringSlideLine>();
        public IReadOnlyList<SlideCallout> Callouts { get; init; } = Array.Empty<SlideCallout>();
        public string Period { get; init; } = string.Empty;
    }

    public sealed class MilitarySlideSource
    {
        public int Id { get; init; }
        public string Name { get; init; } = string.Empty;
        public string Branch { get; init; } = string.Empty;
        public string Rank { get; init; } = string.Empty;
        public string Relationship { get; init; } = string.Empty;
        public DateTime? EndDate { get; init; }
        public int SortOrder { get; init; }
        /// <summary>
        /// This defaults to true, so a row created without setting it is included.
        /// </summary>
        public bool ShowOnSlide { get; init; } = true;
    }

    public sealed class NurserySlideSource
    {
        public DateTime ServiceDate { get; init; }
        public int PersonId { get; init; }
        public string Name { get; init; } = string.Empty;
        public int SortOrder { get; init; }
    }

    public sealed class SecuritySlideSource
    {
        public DateTime ServiceDate { get; init; }
        public int PersonId { get; init; }
        public string Name { get; init; } = string.Empty;
        public string Post { get; init; } = string.Empty;
        public int SortOrder { get; init; }
    }

    public sealed class DeaconSlideSource
    {
        public int PersonId { get; init; }
        public string Name { get; init; } = string.Empty;
        public int SortOrder { get; init; }
        public int AnchorYear { get; init; }
        public int AnchorMonth { get; init; }
    }
}
