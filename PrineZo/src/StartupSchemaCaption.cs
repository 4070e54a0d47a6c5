/*
 * Maps the English names of database bootstrap steps to the resource keys that label them on the
 * startup splash. Each Line pairs a name with a key, and All lists the pairs in the order the
 * database is prepared. Key searches All for an exact name and returns its key. When the name is
 * empty or unlisted, it returns the generic PreparingDatabase key from StartupSplash instead, so a
 * caller always gets a key to show.
 */
using System;

namespace PrineZo
{
    /// <summary>
    /// Turns database bootstrap notices into readable names.
    /// </summary>
    public static class StartupSchemaCaption
    {
        /// <summary>
        /// A bootstrap name shown during startup.
        /// </summary>
        public readonly struct Line
        {
            /// <summary>
            /// Stores both values as given with no checks, so a default Line holds null for both. A
            /// Line whose Name is null or empty can never be found by Key. Key rejects empty input
            /// before it searches, and an ordinal compare of null with a non-empty name is false.
            /// </summary>
            public Line(string name, string key)
            {
                // Name is the value Key compares against, so it must match the caller's text
                // exactly, case included.
                Name = name;
                // This is the string Key hands back on a match; nothing here checks it against a
                // resource table.
                Key = key;
            }

            /// <summary>The English bootstrap name.</summary>
            public string Name { get; }

            /// <summary>The resource string key.</summary>
            public string Key { get; }
        }

        /// <summary>
        /// Bootstrap names in the order the database is prepared.
        /// </summary>
        public static readonly Line[] All = new[]
        {
            new Line("People and families", "Splash_StepPeople"),
            new Line("Offerings", "Splash_StepOfferings"),
            new Line("Giving features", "Splash_StepGiving"),
            new Line("Expenses", "Splash_StepExpenses"),
            new Line("Media library", "Splash_StepMedia"),
            new Line("Worship planner", "Splash_StepWorshipPlans"),
            new Line("Contact requests", "Splash_StepContact"),
            new Line("Notification PC", "Splash_StepNotificationPc"),
            new Line("Visitor welcome", "Splash_StepVisitorWelcome"),
            new Line("Users", "Splash_StepUsers"),
            new Line("Roles", "Splash_StepRoles"),
            new Line("Prayer requests", "Splash_StepPrayer"),
            new Line("Website forms", "Splash_StepWebsiteForms"),
            new Line("Family info", "Splash_StepFamilyInfo"),
            new Line("Events", "Splash_StepEvents"),
            new Line("Facilities", "Splash_StepFacilities"),
            new Line("Facility rooms", "Splash_StepFacilityRooms"),
            new Line("Reservations", "Splash_StepReservations"),
            new Line("Conference minutes", "Splash_StepMinutes"),
            new Line("Deacon assignments", "Splash_StepDeacons"),
            new Line("Deacon rotation", "Splash_StepDeaconRotation"),
            new Line("Staff", "Splash_StepStaff"),
            new Line("Trustees", "Splash_StepTrustees"),
            new Line("Notifications", "Splash_StepNotifications"),
            new Line("Birthdays", "Splash_StepBirthdays"),
            new Line("Anniversaries", "Splash_StepAnniversaries"),
            new Line("Children", "Splash_StepChildren"),
            new Line("Authorized pickup", "Splash_StepPickup"),
            new Line("Authorized pickups", "Splash_StepPickups"),
            new Line("Child check-in", "Splash_StepCheckIn"),
            new Line("Child check-in history", "Splash_StepCheckInHistory"),
            new Line("Rooms", "Splash_StepRooms"),
            new Line("Teachers", "Splash_StepTeachers"),
            new Line("Teacher links", "Splash_StepTeacherLinks"),
            new Line("Birthday links", "Splash_StepBirthdayLinks"),
            new Line("Anniversary links", "Splash_StepAnniversaryLinks"),
            new Line("Visitors", "Splash_StepVisitors"),
            new Line("Visitor attendance", "Splash_StepVisitorAttendance"),
            new Line("Visitation", "Splash_StepVisitation"),
            new Line("Authorization levels", "Splash_StepAuthLevels"),
            new Line("Member authorization", "Splash_StepMemberAuth"),
            new Line("Sunday School", "Splash_StepSundaySchool"),
            new Line("Worship attendance", "Splash_StepWorshipAttendance"),
            new Line("Worship headcount", "Splash_StepHeadcount"),
            new Line("Teams", "Splash_StepTeams"),
            new Line("Volunteers", "Splash_StepVolunteers"),
            new Line("Nursery schedule", "Splash_StepNursery"),
            new Line("Security schedule", "Splash_StepSecurity"),
            new Line("Serving", "Splash_StepServing"),
            new Line("Military", "Splash_StepMilitary"),
            new Line("Milestones", "Splash_StepMilestones"),
            new Line("Year plan", "Splash_StepYearPlan"),
            new Line("VBS", "Splash_StepVbs"),
            new Line("Overdue alerts", "Splash_StepOverdue"),
            new Line("Follow-up tasks", "Splash_StepFollowUp"),
            new Line("Benevolence", "Splash_StepBenevolence"),
            new Line("Feedback", "Splash_StepFeedback"),
            new Line("Missed weeks", "Splash_StepMissedWeeks"),
            new Line("Phone check-in", "Splash_StepPhoneCheckIn"),
            new Line("Sunday School counts", "Splash_StepClassCounts"),
            new Line("Background checks", "Splash_StepBackground"),
            new Line("Second sign-in", "Splash_StepSecondSignIn"),
            new Line("Sign-in security", "Splash_StepSignInSecurity"),
            new Line("Restricted documents", "Splash_StepPrivateDocs"),
            new Line("Outreach", "Splash_StepOutreach"),
            new Line("Newsletter", "Splash_StepNewsletter"),
            new Line("Sign-up pages", "Splash_StepSignUp"),
            new Line("Slide notes", "Splash_StepSlideNotes"),
            new Line("Month calendars", "Splash_StepCalendars"),
            new Line("ProPresenter", "Splash_StepProPresenter"),
            new Line("Church membership", "Splash_StepMembership"),
            new Line("Person tags", "Splash_StepTags"),
            new Line("Email tracking", "Splash_StepEmailTracking"),
            new Line("Email polls", "Splash_StepPolls"),
            new Line("Church alerts", "Splash_StepAlerts"),
            new Line("Canvass", "Splash_StepCanvass"),
            new Line("Backup log", "Splash_StepBackupLog"),
            new Line("First administrator", "Splash_StepFirstAdmin"),
            new Line("Private documents", "Splash_StepPrivateDocsReady"),
            new Line("Website plugin grants", "Splash_StepWebsiteGrants"),
        };

        /// <summary>The resource key for a step, or the generic preparing line.</summary>
        public static string Key(string name)
        {
            // Null or empty input skips the search and goes straight to the fallback. Whitespace
            // is not trimmed, so " Users" is searched for as written, matches nothing and also
            // falls back.
            if (!string.IsNullOrEmpty(name))
            {
                // The scan runs over All in list order, and the first entry whose name matches
                // wins. A name listed twice would therefore always yield its earlier key.
                for (int i = 0; i < All.Length; i++)
                {
                    // The ordinal comparison is exact, case-sensitive and independent of the
                    // current culture. "Users" matches the entry for Splash_StepUsers, while
                    // "users" matches nothing and gets the fallback.
                    if (string.Equals(All[i].Name, name, StringComparison.Ordinal))
                    {
                        // The method returns on the first hit, so later entries are never
                        // compared. For "Roles" the loop stops at that entry and yields
                        // Splash_StepRoles.
                        return All[i].Key;
                    }
                }
            }

            // Any name not in All lands here and gets StartupSplash.PreparingDatabase. For
            // example, Key("Unknown step") compares every entry, finds no match and returns
            // "Splash_PreparingDatabase".
            return StartupSplash.PreparingDatabase;
        }
    }
}
