/*
 * Reads and writes child, schema and prayer-list data for a partial MySQL database class: children
 * by row id, by person id or by name prefix, the nullable person_id link and its foreign key, the
 * startup chain that creates every feature table, the Sunday School roster tables, and class or
 * group prayer requests. Each public method runs in the same order: ensure its tables, open the
 * shared MelronorConnection, run parameterized commands, then disconnect. Because every method
 * opens and closes that one connection field, one method must disconnect before another connects.
 * Failures are logged, sometimes also shown in a dialog, and come back as a blank Child, a short
 * list or -1 rather than an exception.
 */
using System;
using MySqlConnector;
using System.Data;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Data.Common;
using System.Text;
using System.Text.Json;
using System.Windows.Forms;
using QRCoder;

namespace PrineZo
{
    public partial class PrineZoDatabase
    {
        /// <summary>
        /// Returns a blank Child when the id is zero or negative, the connection fails, no row
        /// matches or the read throws. Passing includePhoto false drops the photo column, so the
        /// columns after creation_date shift left by one ordinal.
        /// </summary>
        public Child ReturnChildById(int childId, bool includePhoto = true)
        {
            var child = new Child();
            // Returns before creating the table or connecting, so an invalid id costs no database
            // work.
            if (childId <= 0) return child;

            // The table is ensured before this method opens its own connection, so the SELECT
            // below has a table to read.
            CreateChildrenTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return child;

            try
            {
                // With the photo the trailing ordinals are photo 17, sunday_school_class_id 18, id
                // 19, person_id 20; without it they are sunday_school_class_id 17, id 18,
                // person_id 19.
                var photoColumn = includePhoto ? "photo, sunday_school_class_id, id, person_id" : "sunday_school_class_id, id, person_id";
                var query = "SELECT child_first_name, child_last_name, child_birth_date, " +
                    "child_gender, authorized_pickup_ids, checked_in, checked_out, date_checked_in, date_checked_out, room_name, room_location, " +
                    "teacher_first_name, teacher_last_name, allergies, medical, matching_number, creation_date, " + photoColumn +
                    " FROM children WHERE id = @childId;";
                using (var myCommand = new MySqlCommand(query, MelronorConnection))
                {
                    myCommand.Parameters.AddWithValue("@childId", childId);
                    using (var reader = myCommand.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            if (!reader.IsDBNull(0)) child.ChildFirstName = reader.GetString(0);
                            if (!reader.IsDBNull(1)) child.ChildLastName = reader.GetString(1);
                            if (!reader.IsDBNull(2)) child.ChildBirthDate = reader.GetDateTime(2);
                            if (!reader.IsDBNull(3)) child.ChildGender = reader.GetString(3);
                            if (!reader.IsDBNull(4)) child.AuthorizedPickupIds = reader.GetString(4);
                            if (!reader.IsDBNull(5)) child.CheckedIn = reader.GetBoolean(5);
                            if (!reader.IsDBNull(6)) child.CheckedOut = reader.GetBoolean(6);
                            if (!reader.IsDBNull(7)) child.DateCheckedIn = reader.GetDateTime(7);
                            if (!reader.IsDBNull(8)) child.DateCheckedOut = reader.GetDateTime(8);
                            if (!reader.IsDBNull(9)) child.RoomName = reader.GetString(9);
                            if (!reader.IsDBNull(10)) child.RoomLocation = reader.GetString(10);
                            if (!reader.IsDBNull(11)) child.TeacherFirstName = reader.GetString(11);
                            if (!reader.IsDBNull(12)) child.TeacherLastName = reader.GetString(12);
                            if (!reader.IsDBNull(13)) child.Allergies = reader.GetString(13);
                            if (!reader.IsDBNull(14)) child.Medical = reader.GetString(14);
                            if (!reader.IsDBNull(OverdueClaimMinutes)) child.MatchingNumber = reader.GetInt32(OverdueClaimMinutes);
                            if (!reader.IsDBNull(16))
                            {
                                child.CreationDate = reader.GetDateTime(16);
                            }
                            // The fixed ordinals 17 and 18 fit only the layout with the photo, so
                            // they are read only on that path; without the photo, the class id
                            // comes from the lookup by name below.
                            if (includePhoto)
                            {
                                if (!reader.IsDBNull(17))
                                {
                                    // The stored blob is turned into an image here, and this is
                                    // the only place in the method that decodes image data.
                                    child.Photo = ByteArrayToJpegImage((byte[])reader.GetValue(17));
                                }

                                if (!reader.IsDBNull(18))
                                {
                                    child.SundaySchoolClassId = reader.GetInt32(18);
                                }
                            }

                            // Finds id, person_id and sunday_school_class_id by column name, so it
                            // fills them correctly under either column layout.
                            ApplyChildLinkColumns(reader, ref child);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // The exception is swallowed here, so the caller may get a Child that is blank or
                // only partly filled.
                SimpleFileLogger.LogError("Return child by id Error", exception);
                OwnedDialog.ShowMessage("Return child by id Error: " + exception.Message);
            }

            // Runs after both success and a caught exception, because the catch block does not
            // rethrow.
            DisconnectFromMySqlDatabase();

            return child;
        }

        /// <summary>
        /// Same column mapping as ReturnChildById, but the photo is always selected, so the
        /// trailing ordinals are fixed at photo 17 and class 18.
        /// </summary>
        public Child ReturnChildByPersonId(int personId)
        {
            Child child = new Child();
            if (personId <= 0) return child;

            CreateChildrenTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return child;

            try
            {
                // ORDER BY id LIMIT 1 makes the result deterministic: if several children rows
                // share one person_id, the one with the lowest id is returned.
                var query = "SELECT child_first_name, child_last_name, child_birth_date, " +
                    "child_gender, authorized_pickup_ids, checked_in, checked_out, date_checked_in, date_checked_out, room_name, room_location, " +
                    "teacher_first_name, teacher_last_name, allergies, medical, matching_number, creation_date, photo, sunday_school_class_id, id, person_id " +
                    "FROM children WHERE person_id = @personId ORDER BY id LIMIT 1;";
                using (MySqlCommand myCommand = new MySqlCommand(query, MelronorConnection))
                {
                    myCommand.Parameters.AddWithValue("@personId", personId);
                    using (MySqlDataReader reader = myCommand.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            if (!reader.IsDBNull(0)) child.ChildFirstName = reader.GetString(0);
                            if (!reader.IsDBNull(1)) child.ChildLastName = reader.GetString(1);
                            if (!reader.IsDBNull(2)) child.ChildBirthDate = reader.GetDateTime(2);
                            if (!reader.IsDBNull(3)) child.ChildGender = reader.GetString(3);
                            if (!reader.IsDBNull(4)) child.AuthorizedPickupIds = reader.GetString(4);
                            if (!reader.IsDBNull(5)) child.CheckedIn = reader.GetBoolean(5);
                            if (!reader.IsDBNull(6)) child.CheckedOut = reader.GetBoolean(6);
                            if (!reader.IsDBNull(7)) child.DateCheckedIn = reader.GetDateTime(7);
                            if (!reader.IsDBNull(8)) child.DateCheckedOut = reader.GetDateTime(8);
                            if (!reader.IsDBNull(9)) child.RoomName = reader.GetString(9);
                            if (!reader.IsDBNull(10)) child.RoomLocation = reader.GetString(10);
                            if (!reader.IsDBNull(11)) child.TeacherFirstName = reader.GetString(11);
                            if (!reader.IsDBNull(12)) child.TeacherLastName = reader.GetString(12);
                            if (!reader.IsDBNull(13)) child.Allergies = reader.GetString(13);
                            if (!reader.IsDBNull(14)) child.Medical = reader.GetString(14);
                            if (!reader.IsDBNull(OverdueClaimMinutes)) child.MatchingNumber = reader.GetInt32(OverdueClaimMinutes);
                            if (!reader.IsDBNull(16)) child.CreationDate = reader.GetDateTime(16);
                            if (!reader.IsDBNull(17))
                            {
                                child.Photo = ByteArrayToJpegImage((byte[])reader.GetValue(17));
                            }

                            if (!reader.IsDBNull(18))
                            {
                                child.SundaySchoolClassId = reader.GetInt32(18);
                            }

                            ApplyChildLinkColumns(reader, ref child);
                        }
                    }
                }

                CloseActiveReader(MelronorConnection);
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Return child by person id Error", exception);
                OwnedDialog.ShowMessage("Return child by person id Error: " + exception.Message);
            }
            finally
            {
                // The finally block closes any open reader and disconnects on both paths,
                // including after an exception that was already logged and shown.
                CloseActiveReader(MelronorConnection);
                DisconnectFromMySqlDatabase();
            }

            return child;
        }

        /// <summary>
        /// Returns at most 40 lightweight children holding only ID, first name, last name and
        /// PersonId, sorted by last name and then first name.
        /// </summary>
        public List<Child> SearchChildrenByNamePrefix(string firstPrefix, string lastPrefix)
        {
            var children = new List<Child>();
            var first = firstPrefix?.Trim() ?? string.Empty;
            var last = lastPrefix?.Trim() ?? string.Empty;
            // At least one trimmed prefix must have two or more characters; otherwise the method
            // returns an empty list without connecting.
            if (first.Length < 2 && last.Length < 2) return children;

            CreateChildrenTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return children;

            try
            {
                // An empty parameter turns its condition into true, so a short or missing prefix
                // places no filter on that name column.
                const string query = @"
                    SELECT id, child_first_name, child_last_name, person_id
                    FROM children
                    WHERE (@First = '' OR child_first_name LIKE @First)
                      AND (@Last = '' OR child_last_name LIKE @Last)
                    ORDER BY child_last_name, child_first_name
                    LIMIT 40;";
                using (var myCommand = new MySqlCommand(query, MelronorConnection))
                {
                    // For example, first "Jo" and last "S" give @First "Jo%" and @Last "", which
                    // matches first names starting with Jo and any last name.
                    myCommand.Parameters.AddWithValue("@First", first.Length >= 2 ? first + "%" : string.Empty);
                    myCommand.Parameters.AddWithValue("@Last", last.Length >= 2 ? last + "%" : string.Empty);
                    using (var reader = myCommand.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var child = new Child();
                            if (!reader.IsDBNull(0)) child.ID = reader.GetInt32(0);
                            if (!reader.IsDBNull(1)) child.ChildFirstName = reader.GetString(1);
                            if (!reader.IsDBNull(2)) child.ChildLastName = reader.GetString(2);
                            if (!reader.IsDBNull(3)) child.PersonId = reader.GetInt32(3);
                            children.Add(child);
                        }
                    }
                }

                CloseActiveReader(MelronorConnection);
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Search children by name Error", exception);
                OwnedDialog.ShowMessage("Search children by name Error: " + exception.Message);
            }
            finally
            {
                CloseActiveReader(MelronorConnection);
                DisconnectFromMySqlDatabase();
            }

            return children;
        }

        /// <summary>
        /// Adds a nullable person_id column and a foreign key to the children or authorized_pickup
        /// table when they are missing; a null connection or any other table name returns without
        /// change. Running it again changes nothing once both exist.
        /// </summary>
        private void EnsureNullablePersonIdColumn(MySqlConnection connection, string tableName, string foreignKeyName)
        {
            if (connection == null || tableName != "children" && tableName != "authorized_pickup") return;

            // Reads information_schema for the current database, so only the schema the connection
            // points at is checked.
            int hasColumn = ReadSchemaCount(connection,
                "SELECT COUNT(*) FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE() " +
                "AND TABLE_NAME = @tableName AND COLUMN_NAME = 'person_id';",
                command => command.Parameters.AddWithValue("@tableName", tableName));
            // The column is added as INT NULL so existing rows stay valid with no linked person.
            if (hasColumn == 0) TryAddColumn(connection, tableName, "person_id", "INT NULL");

            // Checks for the foreign key by name; if a key with that name exists, nothing more is
            // done.
            int hasConstraint = ReadSchemaCount(connection,
                "SELECT COUNT(*) FROM information_schema.TABLE_CONSTRAINTS WHERE TABLE_SCHEMA = DATABASE() " +
                "AND TABLE_NAME = @tableName AND CONSTRAINT_NAME = @keyName;",
                command =>
                {
                    command.Parameters.AddWithValue("@tableName", tableName);
                    command.Parameters.AddWithValue("@keyName", foreignKeyName);
                });
            if (hasConstraint > 0) return;

            try
            {
                // ON DELETE SET NULL means that deleting a person clears the link on the child or
                // pickup row instead of deleting that row.
                using (var myCommand = new MySqlCommand(
                    "ALTER TABLE " + tableName + " ADD CONSTRAINT " + foreignKeyName +
                    " FOREIGN KEY (person_id) REFERENCES people(PersonId) ON DELETE SET NULL",
                    connection))
                {
                    TryRunSchemaStatement(myCommand, "Schema step failed while adding " + foreignKeyName + ".");
                }
            }
            catch (Exception exception)
            {
                // A failed constraint is only logged, because the column added above works without
                // it.
                SimpleFileLogger.LogError("Could not add " + foreignKeyName + ". The person_id column is still usable.", exception);
            }
        }

        /// <summary>
        /// Copies the link columns by name, and skips any column the query did not select or that
        /// holds NULL.
        /// </summary>
        private static void ApplyChildLinkColumns(MySqlDataReader reader, ref Child child)
        {
            int idOrdinal = ColumnOrdinal(reader, "id");
            if (idOrdinal >= 0 && !reader.IsDBNull(idOrdinal)) child.ID = reader.GetInt32(idOrdinal);

            int personOrdinal = ColumnOrdinal(reader, "person_id");
            if (personOrdinal >= 0 && !reader.IsDBNull(personOrdinal)) child.PersonId = reader.GetInt32(personOrdinal);

            int classOrdinal = ColumnOrdinal(reader, "sunday_school_class_id");
            if (classOrdinal >= 0 && !reader.IsDBNull(classOrdinal)) child.SundaySchoolClassId = reader.GetInt32(classOrdinal);
        }

        /// <summary>
        /// Works like ApplyChildLinkColumns but only for id and person_id, since pickups carry no
        /// class link.
        /// </summary>
        private static void ApplyPickupLinkColumns(MySqlDataReader reader, ref AuthorizedPickup authorizedPickup)
        {
            int idOrdinal = ColumnOrdinal(reader, "id");
            if (idOrdinal >= 0 && !reader.IsDBNull(idOrdinal)) authorizedPickup.ID = reader.GetInt32(idOrdinal);

            int personOrdinal = ColumnOrdinal(reader, "person_id");
            if (personOrdinal >= 0 && !reader.IsDBNull(personOrdinal)) authorizedPickup.PersonId = reader.GetInt32(personOrdinal);
        }

        /// <summary>
        /// Scans every column name without regard to case and returns the first match, or -1 when
        /// the reader has no such column.
        /// </summary>
        private static int ColumnOrdinal(MySqlDataReader reader, string columnName)
        {
            for (int index = 0; index < reader.FieldCount; index++)
            {
                if (string.Equals(reader.GetName(index), columnName, StringComparison.OrdinalIgnoreCase)) return index;
            }

            return -1;
        }

        /// <summary>
        /// Creates or upgrades every feature schema in a fixed order, with each step wrapped by
        /// Step so a failing step is logged and the next one still runs.
        /// </summary>
        public void EnsureAllFeatureTables()
        {
            Step("People and families", EnsurePeopleAndFamilySchema);
            Step("Offerings", EnsureOfferingSchema);
            // This step runs through another database object's singleton instead of this class.
            Step("Giving features", () => { OfferingDatabase.Instance.EnsureGivingFeatureTables(); });
            Step("Expenses", EnsureExpensesSchema);
            Step("Media library", EnsureMediaLibrarySchema);
            Step("Worship planner", EnsureWorshipPlannerSchema);
            Step("Contact requests", () => { EnsureContactRequestsSchema(); });
            Step("Notification PC", () => { EnsureNotificationPrimarySchema(); });
            Step("Visitor welcome", EnsureVisitorWelcomeSchema);
            Step("Users", () => { new UsersDatabase().CreateUsersTable(); });
            Step("Roles", () => { new RolesDatabase().CreateRolesTables(); });
            Step("Prayer requests", CreatePrayerRequestsTable);
            Step("Website forms", EnsureWebsiteFormTable);
            Step("Family info", EnsureFamilyInfoTables);
            // Events link to facilities and their rooms, so those come first.
            Step("Facilities", () => { new FacilitiesDatabase().CreateFacilitiesTable(); });
            Step("Facility rooms", () => { new FacilitiesDatabase().CreateFacilityRoomsTable(); });
            Step("Events", () => { EventsDatabase.Instance.CreateChurchEventsTable(); });
            Step("Reservations", () => { new ReservationsDatabase().CreateReservationTables(); });
            Step("Conference minutes", () => { new ConferenceMinutesDatabase().CreateConferenceMinutesTable(); });
            Step("Deacon assignments", () => { DeaconsDatabase.Instance.CreateDeaconAssignmentsTable(); });
            Step("Deacon rotation", () => { DeaconsDatabase.Instance.CreateDeaconMonthRotationTable(); });
            Step("Staff", () => { new StaffDatabase().CreateStaffAssignmentsTable(); });
            Step("Trustees", () => { new TrusteesDatabase().CreateTrusteeAssignmentsTable(); });
            Step("Notifications", () => { NotificationsDatabase.Instance.CreateNotificationTables(); });
            Step("Birthdays", CreateBirthdaysTable);
            Step("Anniversaries", CreateAnniversariesTable);
            // Placed after the birthday and anniversary tables, which are created in the two steps
            // just before it.
            Step("Unknown years", MigrateUnknownYears);
            // Children come before the pickup and check-in steps that follow.
            Step("Children", CreateChildrenTable);
            Step("Authorized pickup", CreateAuthorizedPickupTable);
            Step("Authorized pickups", () => { new AuthorizedPickupsDatabase().CreateAuthorizedPickupsTable(); });
            Step("Child check-in", EnsureChildCheckInSchema);
            Step("Child check-in history", () => { new ChildCheckInsDatabase().CreateChildCheckInsTable(); });
            Step("Rooms", CreateRoomsTable);
            Step("Teachers", CreateTeachersTable);
            // The three link steps come after the teacher, birthday and anniversary tables are
            // created.
            Step("Teacher links", EnsureTeacherPersonLink);
            Step("Birthday links", EnsureBirthdayPersonLink);
            Step("Anniversary links", EnsureAnniversaryPersonLink);
            Step("Visitors", CreateVisitorsTable);
            Step("Visitor attendance", () => { new VisitorAttendanceDatabase().CreateVisitorAttendanceTable(); });
            Step("Visitation", () => { new VisitationRequestsDatabase().CreateVisitationRequestsTable(); });
            Step("Authorization levels", () => { new AuthorizationLevelsDatabase().CreateAuthorizationLevelsTable(); });
            Step("Member authorization", () => { new MemberAuthorizationDatabase().CreateMemberAuthorizationTable(); });
            Step("Sunday School", EnsureSundaySchoolRosterSchema);
            Step("Worship attendance", EnsureWorshipAttendanceTables);
            Step("Worship headcount", () => new WorshipHeadcountDatabase().CreateTable());
            Step("Teams", () => { TeamsDatabase.Instance.Ensure(); });
            Step("Volunteers", () => { VolunteerDatabase.Instance.Ensure(); });
            Step("Nursery schedule", () => { new NurseryScheduleDatabase().CreateNurseryScheduleTable(); });
            Step("Security schedule", () => { new SecurityScheduleDatabase().CreateSecurityScheduleTable(); });
            Step("Serving", () => { new ServingDatabase().CreateServingTables(); });
            Step("Military", () => { new MilitaryMembersDatabase().CreateMilitaryMembersTable(); });
            Step("Milestones", () => { new MilestonesDatabase().CreateMilestonesTables(); });
            Step("Year plan", () => { new YearPlanDatabase().CreateYearPlanTables(); });
            Step("VBS", EnsureVbsSchema);
            Step("Overdue alerts", EnsureOverdueAlertSchema);
            Step("Follow-up tasks", EnsureFollowUpTaskSchema);
            Step("Benevolence", EnsureBenevolenceSchema);
            Step("Feedback", EnsureFeedbackSchema);
            Step("Missed weeks", EnsureMissedWeeksTables);
            Step("Phone check-in", () => { PhoneCheckInDatabase.Instance.EnsureTables(); });
            Step("Sunday School counts", () => { SundaySchoolClassCountDatabase.Instance.EnsureTables(); });
            Step("Background checks", () => { BackgroundCheckDatabase.Instance.Ensure(); });
            Step("Second sign-in", () => { new SecondSignInDatabase().EnsureTables(); });
            Step("Sign-in security", SignInSecurityDatabase.EnsureTables);
            Step("Restricted documents", () => { RestrictedDocumentDatabase.Instance.EnsureSchema(); });
            Step("Clerk documents", EnsureClerkDocumentsSchema);
            Step("Outreach", () => { PeopleDatabase.Instance.EnsureOutreachColumns(); });
            Step("Newsletter", EnsureMonthlyNewsletterTable);
            Step("Sign-up pages", EnsureSignupPages);
            Step("Slide notes", () => new AnnouncementSlideNotesDatabase().CreateTable());
            Step("Month calendars", () => FamilyDatabase.Instance.EnsureChurchMonthCalendarTable());
            Step("ProPresenter", EnsureProPresenterTables);
            Step("Church membership", () => { PrineZo.Database.ChurchMembers.Instance.EnsureTables(); });
            // Uses the active tenant's connection string directly instead of this class's
            // connection.
            Step("Person tags", () => { ImportTagWriter.EnsureTables(ChurchTenantService.Instance.ActiveConnectionString); });
            Step("Email tracking", MySqlEmailTrackingStore.EnsureSchema);
            Step("Email polls", EmailPollStore.EnsureTables);
            Step("Church alerts", ChurchAlertStore.EnsureTables);
            Step("Canvass", () => { CanvassDatabase.Instance.Ensure(); });
            Step("Backup log", BackupLog.EnsureChurchTable);
        }

        /// <summary>
        /// Creates the class table, then the teachers table, then the enrollment, session and
        /// attendance tables on one connection. The roster-ready flag is set only when all three
        /// create calls return without throwing.
        /// </summary>
        public void EnsureSundaySchoolRosterSchema()
        {
            EnsureSundaySchoolClassesTable();
            // The teachers table has its own try block, so its failure is logged and the roster
            // tables are still attempted.
            try
            {
                new SundaySchoolTeachersDatabase().CreateSundaySchoolTeachersTable();
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Sunday School teachers were not created.", exception);
            }

            // If the connection fails, the method returns and leaves _sundaySchoolRosterReady as
            // it was.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;

            try
            {
                using (var myCommand = new MySqlCommand(SundaySchoolEnrollmentCreateSql, MelronorConnection))
                {
                    TryEnsureTable(myCommand);
                }

                using (var myCommand = new MySqlCommand(SundaySchoolSessionCreateSql, MelronorConnection))
                {
                    TryEnsureTable(myCommand);
                }

                using (var myCommand = new MySqlCommand(SundaySchoolAttendanceCreateSql, MelronorConnection))
                {
                    TryEnsureTable(myCommand);
                }

                // Reached only after all three TryEnsureTable calls return without throwing.
                _sundaySchoolRosterReady = true;
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Sunday School roster tables were not created.", exception);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        public void EnsureFamilyInfoTables()
        {
            EnsureFamilyChangeTable();
            EnsureMemberInviteTable();
        }

        /// <summary>
        /// Each Open call is made for its effect; when it reports success the connection is closed
        /// right away, and a false result leaves nothing to close.
        /// </summary>
        public void EnsureProPresenterTables()
        {
            if (OpenProPresenter()) DisconnectFromMySqlDatabase();
            if (OpenSlideLog()) DisconnectFromMySqlDatabase();
            if (OpenStageUrgentAlerts()) DisconnectFromMySqlDatabase();
        }

        /// <summary>
        /// Runs one named startup step through StartupSteps.RunReported with a caption key built
        /// from the name. Exceptions are logged and not rethrown, so one failed step never stops
        /// EnsureAllFeatureTables.
        /// </summary>
        private void Step(string name, Action action)
        {
            try
            {
                StartupSteps.RunReported(StartupSchemaCaption.Key(name), name, action);
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Startup schema step " + name + " did not finish.", exception);
            }
        }

        /// <summary>
        /// The church-wide choice is always first and is returned even when the database cannot be
        /// reached. After it come the active Sunday School classes and then the active notification
        /// groups, each sorted by name and then id.
        /// </summary>
        public List<PrayerListChoice> ListPrayerListChoices()
        {
            var choices = new List<PrayerListChoice>
            {
                new PrayerListChoice { Kind = "Church", Name = Strings.Get("ClassPrayer_ChurchList") }
            };
            // The approval columns are ensured before this method connects, in the same order the
            // other prayer methods use.
            EnsurePrayerApprovalColumns();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return choices;
            try
            {
                using (var command = new MySqlCommand(
                    "SELECT id, class_name FROM sunday_school_classes WHERE is_active <> 0 ORDER BY class_name, id",
                    MelronorConnection))
                using (var reader = command.ExecuteReader())
                    while (reader.Read())
                        choices.Add(new PrayerListChoice
                        {
                            Kind = "Class", OwnerId = reader.GetInt32("id"), Name = ReadPrayerText(reader, "class_name")
                        });
                // If the class query throws, this query is skipped, but the church choice and any
                // classes already read are still returned.
                using (var command = new MySqlCommand(
                    "SELECT NotificationId, GroupName FROM notification_groups WHERE IsActive <> 0 ORDER BY GroupName, NotificationId",
                    MelronorConnection))
                using (var reader = command.ExecuteReader())
                    while (reader.Read())
                        choices.Add(new PrayerListChoice
                        {
                            Kind = "Group", OwnerId = reader.GetInt32("NotificationId"),
                            Name = ReadPrayerText(reader, "GroupName")
                        });
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogWarning("Class and group names for a prayer list could not be read.", exception);
            }
            finally { DisconnectFromMySqlDatabase(); }
            return choices;
        }

        /// <summary>
        /// Passes false as the pending flag to ListOwnedPrayers, so it lists the approved lines for
        /// that owner.
        /// </summary>
        public List<ClassGroupPrayerLine> ListApprovedOwnedPrayers(string kind, int ownerId)
        {
            return ListOwnedPrayers(kind, ownerId, false);
        }

        /// <summary>
        /// Lists pending lines, then flags them by comparing them with DuplicateSummaries for the
        /// same kind and owner.
        /// </summary>
        public List<ClassGroupPrayerLine> ListWaitingOwnedPrayers(string kind, int ownerId)
        {
            var waiting = ListOwnedPrayers(kind, ownerId, true);
            ClassGroupPrayerRules.ApplyFlags(waiting, DuplicateSummaries(kind, ownerId));
            return waiting;
        }

        /// <summary>
        /// Saves a class or group prayer request and returns its new row id. It returns -1 when
        /// ownerId is not positive, when kind is not exactly "Class" or "Group", when the
        /// connection fails, or when the insert throws.
        /// </summary>
        public int InsertOwnedPrayer(PrayerRequest prayer, string kind, int ownerId, bool classPrivate)
        {
            if (ownerId <= 0 || kind != "Class" && kind != "Group") return -1;
            EnsurePrayerApprovalColumns();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return -1;
            try
            {
                // The church-copy slide flag is derived from the request's PowerPoint and
                // staff-only settings together with classPrivate.
                bool slideOnChurch = ClassGroupPrayerRules.SlidesOnChurchCopy(
                    prayer.IncludeInPowerPoint, prayer.StaffOnly, classPrivate);
                using (var command = new MySqlCommand(InsertOwnedSql(), MelronorConnection))
                {
                    // New rows are written with status "Pending" and the fixed values 0 and false,
                    // so approval happens as a separate step.
                    AddOwnedParameters(command, prayer, kind, ownerId, classPrivate, slideOnChurch, 0, false, "Pending");
                    command.ExecuteNonQuery();
                    // Narrows the driver's 64-bit LastInsertedId to int; the finally block still
                    // disconnects after this return.
                    return (int)command.LastInsertedId;
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogWarning("A class or group prayer request could not be saved.", exception);
                return -1;
            }
            finally { DisconnectFromMySqlDatabase(); }
        }
    }
}
