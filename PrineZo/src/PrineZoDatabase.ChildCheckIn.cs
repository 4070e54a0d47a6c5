/*
 * Reads and writes the MySQL records behind children's check-in. It covers anniversaries by name
 * or date range, check-in and check-out updates on children rows, matching-number lookups,
 * per-child details, family check-in codes, one kiosk secret, authorized pickups, and links from
 * check-in rows to People records. Each public method first calls its table-creation helpers, then
 * opens the shared MelronorConnection through ConnectToMySqlDatabase, runs parameterized commands,
 * and disconnects before returning. Failures are logged; the anniversary, check-in and
 * matching-number methods also show a dialog, while the others return false, null, zero or an
 * empty string. Successful check-in and check-out updates request a stage headcount refresh.
 */
namespace PrineZo
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Linq;
	using System.Security.Cryptography;
	using System.Windows.Forms;
	using MySqlConnector;
	using Newtonsoft.Json;
	using OBSWebsocketDotNet;
	using Serve;
	using Serve.Logs;
	using Serve.Sql;
	using static System.ComponentModel.Design.ObjectSelectorEditor;

    public partial class PrineZoDatabase
	{
        /// <summary>
        /// Looks up one couple by exact last name and both first names and returns an Anniversary
        /// filled from the match. When nothing matches, the connection fails or the query throws,
        /// the caller gets a default Anniversary rather than null. NULL columns leave the matching
        /// property at its default.
        /// </summary>
        public Anniversary GetAnniversary( string lastName, string husbandFirstName, string wifeFirstName )
        {
            Anniversary anniversary = new Anniversary();
            CreateAnniversariesTable();
            if ( !ConnectToMySqlDatabase( ConnectionAuthorization ) ) return anniversary;
            try
            {
                string query = @"SELECT last_name, first_name_husband, first_name_wife, anniversary_date, include_in_calendar FROM anniversaries WHERE last_name = @lastName AND first_name_husband = @husbandFirstName AND first_name_wife = @wifeFirstName;";
                MySqlCommand command = new MySqlCommand( query, MelronorConnection );
                command.Parameters.AddWithValue( "@lastName", lastName );
                command.Parameters.AddWithValue( "@husbandFirstName", husbandFirstName );
                command.Parameters.AddWithValue( "@wifeFirstName", wifeFirstName );
                MySqlDataReader reader = command.ExecuteReader();
                // If several rows match, each pass overwrites the same object, so the fields of
                // the last row read win.
                while ( reader.Read() )
                {
                    if ( !reader.IsDBNull( 0 ) ) anniversary.LastName = reader.GetString( 0 );
                    if ( !reader.IsDBNull( 1 ) ) anniversary.HusbandFirstName = reader.GetString( 1 );
                    if ( !reader.IsDBNull( 2 ) ) anniversary.WifeFirstName = reader.GetString( 2 );
                    if ( !reader.IsDBNull( 3 ) ) anniversary.AnniversaryDate = reader.GetDateTime( 3 );
                    if ( !reader.IsDBNull( 4 ) ) anniversary.IncludeInCalendar = reader.GetBoolean( 4 );
                }
                reader.Close();
            }
            catch ( System.Exception ex )
            {
                // Errors are written to the file log and also shown in a dialog; the method still
                // disconnects and returns whatever was filled before the failure.
                SimpleFileLogger.LogError( "Get anniversary by name from database Error", ex );
                OwnedDialog.ShowMessage( "Get anniversary by name from database Error: " + ex.Message );
            }
            DisconnectFromMySqlDatabase();
            return anniversary;
        }

        /// <summary>
        /// Returns the anniversaries whose stored anniversary_date lies between startDate and
        /// endDate, both ends included as SQL BETWEEN does. The collected list is passed through
        /// PersonStatus.AnniversariesForCalendar, and that result is returned.
        /// </summary>
        public List<Anniversary> GetAnniversaries( DateTime startDate, DateTime endDate )
        {
            List<Anniversary> anniversaries = new List<Anniversary>();
            CreateAnniversariesTable();
            // A failed connection returns the raw empty list without going through
            // PersonStatus.AnniversariesForCalendar.
            if ( !ConnectToMySqlDatabase( ConnectionAuthorization ) ) return anniversaries;
            try
            {
                string query = @"SELECT last_name, first_name_husband, first_name_wife, anniversary_date, include_in_calendar, husband_person_id, wife_person_id FROM anniversaries WHERE anniversary_date BETWEEN @startDate AND @endDate;";
                MySqlCommand command = new MySqlCommand( query, MelronorConnection );
                command.Parameters.AddWithValue( "@startDate", startDate );
                command.Parameters.AddWithValue( "@endDate", endDate );
                MySqlDataReader reader = command.ExecuteReader();
                while ( reader.Read() )
                {
                    Anniversary anniversary = new Anniversary();
                    if ( !reader.IsDBNull( 0 ) ) anniversary.LastName = reader.GetString( 0 );
                    if ( !reader.IsDBNull( 1 ) ) anniversary.HusbandFirstName = reader.GetString( 1 );
                    if ( !reader.IsDBNull( 2 ) ) anniversary.WifeFirstName = reader.GetString( 2 );
                    if ( !reader.IsDBNull( 3 ) ) anniversary.AnniversaryDate = reader.GetDateTime( 3 );
                    if ( !reader.IsDBNull( 4 ) ) anniversary.IncludeInCalendar = reader.GetBoolean( 4 );

                    // The SELECT names seven columns, so both FieldCount guards pass for this
                    // query; NULL person ids stay at their defaults.
                    if( reader.FieldCount > 5 && !reader.IsDBNull( 5 ) ) anniversary.HusbandPersonId = reader.GetInt32( 5 );
                    if( reader.FieldCount > 6 && !reader.IsDBNull( 6 ) ) anniversary.WifePersonId = reader.GetInt32( 6 );

                    anniversaries.Add( anniversary );
                }
                reader.Close();
            }
            catch ( System.Exception ex )
            {
                SimpleFileLogger.LogError( "Get all anniversaries by date from database Error", ex );
                OwnedDialog.ShowMessage( "Get all anniversaries by date from database Error: " + ex.Message );
            }
            // After a query error the rows read so far still go through AnniversariesForCalendar
            // below.
            DisconnectFromMySqlDatabase();
            return PersonStatus.AnniversariesForCalendar( anniversaries );
        }

        /// <summary>
        /// Marks an existing children row as checked in with the child's teacher, room, matching
        /// number and class. It then records the check-in and requests a headcount update, but only
        /// if the UPDATE ran.
        /// </summary>
        public void CheckInChild( Child child )
        {
            CreateChildrenTable();
            if ( !ConnectToMySqlDatabase( ConnectionAuthorization ) ) return;
            bool updated = false;
            try
            {
                int childId = child.ID;
                // An ID of zero or below exits here inside the try, so the finally still
                // disconnects and updated stays false, skipping the follow-up calls.
                if ( childId <= 0 ) return;

                // Closes any reader left open on the shared connection, since MySqlConnector
                // rejects a new command while that connection has an open data reader.
                CloseActiveReader( MelronorConnection );
                // Sets the check-in time from the server's NOW() and clears every check-out field
                // from an earlier visit. A child checked out last week starts fresh with
                // checked_out = 0 and date_checked_out and checked_out_by both NULL.
                using ( MySqlCommand command = new MySqlCommand( @"UPDATE children SET checked_in = 1, checked_out = 0, date_checked_in = NOW(), date_checked_out = NULL, teacher_first_name = @teacherFirstName, teacher_last_name = @teacherLastName, room_name = @roomName, room_location = @roomLocation, checked_in_by = @checkedInBy, matching_number = @matchingNumber, checked_out_by = NULL, sunday_school_class_id = @classId WHERE id = @childId;", MelronorConnection ) )
                {
                    command.Parameters.AddWithValue( "@teacherFirstName", child.TeacherFirstName );
                    command.Parameters.AddWithValue( "@teacherLastName", child.TeacherLastName );
                    command.Parameters.AddWithValue( "@roomName", child.RoomName );
                    command.Parameters.AddWithValue( "@roomLocation", child.RoomLocation );
                    command.Parameters.AddWithValue( "@checkedInBy", child.CheckedInBy );
                    command.Parameters.AddWithValue( "@matchingNumber", child.MatchingNumber );
                    // A class id of zero or below is stored as NULL, the same rule SaveChildDetail
                    // uses.
                    command.Parameters.AddWithValue( "@classId", child.SundaySchoolClassId > 0 ? (object)child.SundaySchoolClassId : DBNull.Value );
                    command.Parameters.AddWithValue( "@childId", childId );
                    command.ExecuteNonQuery();
                    // updated becomes true once the UPDATE runs without throwing, even if no row
                    // had that id, because the affected-row count is not checked.
                    updated = true;
                }
            }
            catch ( System.Exception ex )
            {
                SimpleFileLogger.LogError( "Check in child database Error", ex );
                OwnedDialog.ShowMessage( "Check in child database Error: " + ex.Message );
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            // These calls run after the connection is released and outside the try, so an
            // exception from them is not caught here.
            if ( updated )
            {
                RememberChildCheckIn( child );
                StageHeadcount.RequestUpdate();
            }
        }

        /// <summary>
        /// Reports whether any other children row already carries matchingNumber. It ignores the
        /// row whose id is exceptChildId, so a child being checked in again does not collide with
        /// its own number.
        /// </summary>
        public bool MatchingNumberIsInUse( int matchingNumber, int exceptChildId )
        {
            // Zero and negative numbers are never reported as in use; CheckOutChild writes 0 to
            // free a number, so 0 never counts as a collision.
            if ( matchingNumber <= 0 )
                return false;
            CreateChildrenTable();
            if ( !ConnectToMySqlDatabase( ConnectionAuthorization ) )
                return false;
            // Stays false if the query throws, so after an error the number is reported as free.
            var isFound = false;
            try
            {
                CloseActiveReader( MelronorConnection );
                using ( var command = new MySqlCommand( @"SELECT id FROM children WHERE matching_number = @matchingNumber AND id <> @exceptChildId LIMIT 1;", MelronorConnection ) )
                {
                    command.Parameters.AddWithValue( "@matchingNumber", matchingNumber );
                    command.Parameters.AddWithValue( "@exceptChildId", exceptChildId );
                    using ( var reader = command.ExecuteReader() )
                    {
                        // Read() returning true means at least one other row has the number; LIMIT
                        // 1 stops after the first.
                        isFound = reader.Read();
                        reader.Close();
                    }
                }
            }
            catch ( System.Exception ex )
            {
                SimpleFileLogger.LogError( "Matching number lookup Error", ex );
                OwnedDialog.ShowMessage( "Matching number lookup Error: " + ex.Message );
            }
            finally
            {
                // Closes any reader an exception left behind before disconnecting.
                CloseActiveReader( MelronorConnection );
                DisconnectFromMySqlDatabase();
            }
            return isFound;
        }

        /// <summary>
        /// Marks a children row as checked out and records who took the child. A successful UPDATE
        /// then triggers a headcount update.
        /// </summary>
        public void CheckOutChild( Child child )
        {
            CreateChildrenTable();
            if ( !ConnectToMySqlDatabase( ConnectionAuthorization ) ) return;
            bool updated = false;
            try
            {
                int childId = child.ID;
                // As in CheckInChild, this early return still passes through the finally, so the
                // connection is released.
                if ( childId <= 0 ) return;

                CloseActiveReader( MelronorConnection );
                // Resets matching_number to 0, which frees it for MatchingNumberIsInUse.
                // date_checked_in and the teacher and room fields keep their check-in values.
                using ( MySqlCommand command = new MySqlCommand( @"UPDATE children SET checked_in = 0, checked_out = 1, date_checked_out = NOW(), matching_number = 0, checked_out_by = @checkedOutBy WHERE id = @childId;", MelronorConnection ) )
                {
                    command.Parameters.AddWithValue( "@checkedOutBy", child.CheckedOutBy );
                    command.Parameters.AddWithValue( "@childId", childId );
                    command.ExecuteNonQuery();
                    updated = true;
                }
            }
            catch ( System.Exception ex )
            {
                SimpleFileLogger.LogError( "Check out child database Error", ex );
                OwnedDialog.ShowMessage( "Check out child database Error: " + ex.Message );
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            // Unlike CheckInChild, check-out refreshes only the stage headcount and does not call
            // RememberChildCheckIn.
            if( updated )
            {
                StageHeadcount.RequestUpdate();
            }
        }

        /// <summary>
        /// Calls the families, people and children creation helpers, then issues CREATE TABLE IF
        /// NOT EXISTS for four check-in tables. Because these statements can be repeated, every
        /// detail, code and kiosk method below runs this first. Failures are only logged and
        /// nothing is returned, so callers learn of a problem only when their own command fails.
        /// </summary>
        public void EnsureChildCheckInSchema()
        {
            FamilyDatabase.Instance.CreateFamiliesTableWithoutHeadFk();
            PeopleDatabase.Instance.CreatePeopleTable();
            CreateChildrenTable();
            if ( !ConnectToMySqlDatabase( ConnectionAuthorization ) ) return;
            try
            {
                // child_details has one row per person_id; SaveChildDetail's upsert depends on
                // this primary key.
                using ( var command = new MySqlCommand( @"
                    CREATE TABLE IF NOT EXISTS child_details (
                        person_id INT NOT NULL PRIMARY KEY,
                        allergies VARCHAR(255) NULL,
                        medical VARCHAR(255) NULL,
                        grade_or_class VARCHAR(100) NULL,
                        sunday_school_class_id INT NULL,
                        room VARCHAR(100) NULL,
                        photo LONGBLOB NULL
                    )", MelronorConnection ) )
                {
                    TryEnsureTable( command );
                }
                // family_id is the primary key, so a family holds one code at a time and saving a
                // new one replaces the old.
                using ( var command = new MySqlCommand( @"
                    CREATE TABLE IF NOT EXISTS family_checkin_codes (
                        family_id INT NOT NULL PRIMARY KEY,
                        code VARCHAR(12) NOT NULL,
                        issued_at DATETIME NOT NULL
                    )", MelronorConnection ) )
                {
                    TryEnsureTable( command );
                }
                // Keyed by the last four phone digits, so only one code can be stored per
                // four-digit ending.
                using ( var command = new MySqlCommand( @"
                    CREATE TABLE IF NOT EXISTS checkin_phone_codes (
                        phone_last4 VARCHAR(4) NOT NULL PRIMARY KEY,
                        code VARCHAR(8) NOT NULL,
                        expires_at DATETIME NOT NULL
                    )", MelronorConnection ) )
                {
                    TryEnsureTable( command );
                }
                // This code reads and writes checkin_kiosk only with id = 1, so the table holds a
                // single secret.
                using ( var command = new MySqlCommand( @"
                    CREATE TABLE IF NOT EXISTS checkin_kiosk (
                        id INT NOT NULL PRIMARY KEY,
                        secret VARCHAR(64) NOT NULL
                    )", MelronorConnection ) )
                {
                    TryEnsureTable( command );
                }
            }
            catch ( Exception ex )
            {
                SimpleFileLogger.LogError( "Child check-in schema was not created.", ex );
            }
            DisconnectFromMySqlDatabase();
        }

        /// <summary>
        /// Inserts or overwrites the detail row for detail.PersonId and returns true on success. An
        /// id of zero or below, a failed connection or any exception returns false, and errors are
        /// logged without a dialog.
        /// </summary>
        public bool SaveChildDetail( ChildDetail detail )
        {
            if ( detail.PersonId <= 0 ) return false;
            EnsureChildCheckInSchema();
            if ( !ConnectToMySqlDatabase( ConnectionAuthorization ) ) return false;
            try
            {
                // ON DUPLICATE KEY UPDATE on person_id turns a repeated save into an overwrite of
                // every column, so saving with an empty photo clears a stored one.
                using ( var command = new MySqlCommand( @"
                    INSERT INTO child_details (person_id, allergies, medical, grade_or_class, sunday_school_class_id, room, photo)
                    VALUES (@personId, @allergies, @medical, @grade, @classId, @room, @photo)
                    ON DUPLICATE KEY UPDATE
                        allergies = VALUES(allergies),
                        medical = VALUES(medical),
                        grade_or_class = VALUES(grade_or_class),
                        sunday_school_class_id = VALUES(sunday_school_class_id),
                        room = VALUES(room),
                        photo = VALUES(photo)", MelronorConnection ) )
                {
                    command.Parameters.AddWithValue( "@personId", detail.PersonId );
                    // Null text fields are stored as empty strings, which LoadChildDetail returns
                    // unchanged.
                    command.Parameters.AddWithValue( "@allergies", detail.Allergies ?? string.Empty );
                    command.Parameters.AddWithValue( "@medical", detail.Medical ?? string.Empty );
                    command.Parameters.AddWithValue( "@grade", detail.GradeOrClass ?? string.Empty );
                    command.Parameters.AddWithValue( "@classId", detail.SundaySchoolClassId > 0 ? (object)detail.SundaySchoolClassId : DBNull.Value );
                    command.Parameters.AddWithValue( "@room", detail.Room ?? string.Empty );
                    // An empty photo array is stored as NULL; LoadChildDetail turns NULL back into
                    // an empty array, so a save and load round trip gives a non-null Photo.
                    command.Parameters.AddWithValue( "@photo", detail.Photo.Length > 0 ? (object)detail.Photo : DBNull.Value );
                    command.ExecuteNonQuery();
                    return true;
                }
            }
            catch ( Exception ex )
            {
                SimpleFileLogger.LogError( "Child details were not saved.", ex );
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Returns null for an id of zero or below, a failed connection, a missing row or an
        /// exception, so callers must treat null as having no stored details.
        /// </summary>
        public ChildDetail LoadChildDetail( int personId )
        {
            if ( personId <= 0 ) return null;
            EnsureChildCheckInSchema();
            if ( !ConnectToMySqlDatabase( ConnectionAuthorization ) ) return null;
            try
            {
                using ( var command = new MySqlCommand( "SELECT person_id, allergies, medical, grade_or_class, sunday_school_class_id, room, photo FROM child_details WHERE person_id = @personId LIMIT 1", MelronorConnection ) )
                {
                    command.Parameters.AddWithValue( "@personId", personId );
                    using ( var reader = command.ExecuteReader() )
                    {
                        if ( !reader.Read() ) return null;
                        var photo = Array.Empty<byte>();
                        var photoOrdinal = reader.GetOrdinal( "photo" );
                        // The blob is read through the column indexer and cast to byte[]; NULL
                        // leaves the empty array.
                        if ( !reader.IsDBNull( photoOrdinal ) ) photo = (byte[])reader["photo"];
                        // Each NULL column maps back to the value SaveChildDetail writes for
                        // missing data: empty string for text and 0 for the class id, which was
                        // stored as NULL.
                        return new ChildDetail
                        {
                            PersonId = reader.GetInt32( "person_id" ),
                            Allergies = reader.IsDBNull( reader.GetOrdinal( "allergies" ) ) ? string.Empty : reader.GetString( "allergies" ),
                            Medical = reader.IsDBNull( reader.GetOrdinal( "medical" ) ) ? string.Empty : reader.GetString( "medical" ),
                            GradeOrClass = reader.IsDBNull( reader.GetOrdinal( "grade_or_class" ) ) ? string.Empty : reader.GetString( "grade_or_class" ),
                            SundaySchoolClassId = reader.IsDBNull( reader.GetOrdinal( "sunday_school_class_id" ) ) ? 0 : reader.GetInt32( "sunday_school_class_id" ),
                            Room = reader.IsDBNull( reader.GetOrdinal( "room" ) ) ? string.Empty : reader.GetString( "room" ),
                            Photo = photo
                        };
                    }
                }
            }
            catch ( Exception ex )
            {
                SimpleFileLogger.LogError( "Child details could not be loaded.", ex );
                return null;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Stores code for familyId, replacing any earlier code and issue time for that family. An
        /// id of zero or below, or a blank code, returns false without touching the database.
        /// </summary>
        public bool SaveFamilyCheckInCode( int familyId, string code )
        {
            if ( familyId <= 0 || string.IsNullOrWhiteSpace( code ) ) return false;
            EnsureChildCheckInSchema();
            if ( !ConnectToMySqlDatabase( ConnectionAuthorization ) ) return false;
            try
            {
                using ( var command = new MySqlCommand( @"
                    INSERT INTO family_checkin_codes (family_id, code, issued_at)
                    VALUES (@familyId, @code, @issued)
                    ON DUPLICATE KEY UPDATE code = VALUES(code), issued_at = VALUES(issued_at)", MelronorConnection ) )
                {
                    command.Parameters.AddWithValue( "@familyId", familyId );
                    // The code is trimmed before storage, so "  AB12 " is saved as "AB12".
                    command.Parameters.AddWithValue( "@code", code.Trim() );
                    // issued_at uses this machine's local clock, not the server's NOW() used by
                    // check-in.
                    command.Parameters.AddWithValue( "@issued", DateTime.Now );
                    command.ExecuteNonQuery();
                    return true;
                }
            }
            catch ( Exception ex )
            {
                SimpleFileLogger.LogError( "Family check-in code was not saved.", ex );
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Returns the stored code for familyId. It returns an empty string when the id is zero or
        /// below, no code is stored, the connection fails or the read throws.
        /// </summary>
        public string LoadFamilyCheckInCode( int familyId )
        {
            if ( familyId <= 0 ) return string.Empty;
            EnsureChildCheckInSchema();
            if ( !ConnectToMySqlDatabase( ConnectionAuthorization ) ) return string.Empty;
            try
            {
                using ( var command = new MySqlCommand( "SELECT code FROM family_checkin_codes WHERE family_id = @familyId LIMIT 1", MelronorConnection ) )
                {
                    command.Parameters.AddWithValue( "@familyId", familyId );
                    // A null result from MemberFieldRead.Text becomes an empty string.
                    return MemberFieldRead.Text( command ) ?? string.Empty;
                }
            }
            catch ( Exception ex )
            {
                SimpleFileLogger.LogError( "Family check-in code could not be loaded.", ex );
                return string.Empty;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        public string LoadOrCreateKioskSecret()
        {
            // The secret is generated the first time it is asked for and never
            // changes after that.
            EnsureChildCheckInSchema();
            // Callers get an empty string when the secret could not be read or created.
            if ( !ConnectToMySqlDatabase( ConnectionAuthorization ) ) return string.Empty;
            try
            {
                using ( var command = new MySqlCommand( "SELECT secret FROM checkin_kiosk WHERE id = 1 LIMIT 1", MelronorConnection ) )
                {
                    var existing = MemberFieldRead.Text( command );
                    // A stored, non-blank secret is returned unchanged.
                    if ( !string.IsNullOrWhiteSpace( existing ) ) return existing;
                }
                // 16 random bytes from the cryptographic generator become 32 lowercase hex
                // characters, which fit the VARCHAR(64) column.
                var secret = Convert.ToHexString( RandomNumberGenerator.GetBytes( 16 ) ).ToLowerInvariant();
                // id 1 is the primary key, so if a row with id 1 already exists, for example one
                // holding a blank secret, this INSERT throws and the catch returns an empty
                // string.
                using ( var command = new MySqlCommand( "INSERT INTO checkin_kiosk (id, secret) VALUES (1, @secret)", MelronorConnection ) )
                {
                    command.Parameters.AddWithValue( "@secret", secret );
                    command.ExecuteNonQuery();
                    return secret;
                }
            }
            catch ( Exception ex )
            {
                SimpleFileLogger.LogError( "Kiosk secret could not be stored.", ex );
                return string.Empty;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

		/// <summary>
		/// Saves a pickup person without showing a dialog and returns the new authorized_pickup id.
		/// It also returns 0 when the pickup is queued for staff, the connection fails or the
		/// insert throws, so 0 alone does not tell these cases apart.
		/// </summary>
		public int SaveAuthorizedPickupQuiet( AuthorizedPickup pickup )
		{
            // When SignedInPickupMustWait reports true, the pickup goes to QueuePickupForStaff
            // instead of the table. The method returns 0 whether or not queuing worked.
            if ( SignedInPickupMustWait() )
            {
                // The queue path calls the family change table helper, not
                // CreateAuthorizedPickupTable.
                EnsureFamilyChangeTable();
                if ( ConnectToMySqlDatabase( ConnectionAuthorization ) )
                {
                    try
                    {
                        QueuePickupForStaff( pickup );
                    }
                    catch ( Exception ex )
                    {
                        SimpleFileLogger.LogError( "A pickup person could not be sent for approval.", ex );
                    }
                    finally
                    {
                        DisconnectFromMySqlDatabase();
                    }
                }
                return 0;
            }
			CreateAuthorizedPickupTable();
			if ( ! ConnectToMySqlDatabase( ConnectionAuthorization ) ) return 0;
			try
			{
				string query = @"
					INSERT INTO authorized_pickup (first_name, last_name, phone, email, relationship, child_ids, creation_date, photo, person_id)
					VALUES (@firstName, @lastName, @phone, @email, @relationship, @childIds, @created, @photo, @personId)";
				using ( MySqlCommand command = new MySqlCommand( query, MelronorConnection ) )
				{
					// Null text fields are stored as empty strings, so ChildHouseholdText's blank
					// checks treat them as missing.
					command.Parameters.AddWithValue( "@firstName", pickup.FirstName ?? string.Empty );
					command.Parameters.AddWithValue( "@lastName", pickup.LastName ?? string.Empty );
					command.Parameters.AddWithValue( "@phone", pickup.Phone ?? string.Empty );
					command.Parameters.AddWithValue( "@email", pickup.Email ?? string.Empty );
					command.Parameters.AddWithValue( "@relationship", pickup.Relationship ?? string.Empty );
					command.Parameters.AddWithValue( "@childIds", pickup.ChildIDs ?? string.Empty );
					command.Parameters.AddWithValue( "@created", DateTime.Now );
					command.Parameters.AddWithValue( "@photo", ImageToByteArray( pickup.Photo, 90L ) );
                    // A person id of zero or below leaves person_id NULL, which makes the row a
                    // candidate for LinkCheckInRowsToUniquePeople.
                    command.Parameters.AddWithValue( "@personId", pickup.PersonId > 0 ? (object)pickup.PersonId : DBNull.Value );
					command.ExecuteNonQuery();
					// LastInsertedId is a long, and it is narrowed to int for the return value.
					return (int)command.LastInsertedId;
				}
			}
			catch ( Exception ex )
			{
				SimpleFileLogger.LogError( "Authorized pickup was not saved.", ex );
				return 0;
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}
		}

        /// <summary>
        /// Fills in person_id for children and authorized_pickup rows that have none, using
        /// TryUniquePerson against all People records. It returns how many rows were linked. A
        /// person already linked to any row, or linked earlier in this pass, is passed to
        /// TryUniquePerson inside claimed.
        /// </summary>
        public int LinkCheckInRowsToUniquePeople()
        {
            CreateChildrenTable();
            CreateAuthorizedPickupTable();
            var people = PeopleDatabase.Instance.GetAllPeople();
            var childRows = ReadChildNameLinks();
            var pickupRows = ReadPickupNameLinks();
            var claimed = new HashSet<int>();
            // claimed is built from both tables before any linking, so a person linked as a pickup
            // is also claimed when child rows are checked, and the other way round.
            foreach ( var row in childRows )
                if ( row.PersonId > 0 ) claimed.Add( row.PersonId );
            foreach ( var row in pickupRows )
                if ( row.PersonId > 0 ) claimed.Add( row.PersonId );
            var fixedCount = 0;
            // Child rows are processed before pickup rows, so a child row gets the first chance at
            // any person.
            foreach ( var row in childRows )
            {
                if ( row.PersonId > 0 ) continue;
                // A row counts only when TryUniquePerson succeeds and the UPDATE reports exactly
                // one row; if the update fails, the person stays unclaimed for later rows. With
                // three unlinked child rows where two match and save, fixedCount is 2.
                if ( TryUniquePerson( people, claimed, row, out var personId ) && SetChildPersonId( row.Id, personId ) )
                {
                    // Claiming at once keeps a later row in the same pass from being given this
                    // person.
                    claimed.Add( personId );
                    fixedCount++;
                }
            }
            foreach ( var row in pickupRows )
            {
                if ( row.PersonId > 0 ) continue;
                if ( TryUniquePerson( people, claimed, row, out var personId ) && SetAuthorizedPickupPersonId( row.Id, personId ) )
                {
                    claimed.Add( personId );
                    fixedCount++;
                }
            }
            return fixedCount;
        }

        /// <summary>
        /// Builds one UnmatchedCheckInPerson for each child row and then each pickup row that lacks
        /// a person_id, using the same claimed set as LinkCheckInRowsToUniquePeople. It writes
        /// nothing, and unlike that method it does not call the table-creation helpers.
        /// </summary>
        public List<UnmatchedCheckInPerson> ListUnmatchedCheckInPeople()
        {
            var people = PeopleDatabase.Instance.GetAllPeople();
            var childRows = ReadChildNameLinks();
            var pickupRows = ReadPickupNameLinks();
            var claimed = new HashSet<int>();
            foreach ( var row in childRows )
                if ( row.PersonId > 0 ) claimed.Add( row.PersonId );
            foreach ( var row in pickupRows )
                if ( row.PersonId > 0 ) claimed.Add( row.PersonId );
            var unmatched = new List<UnmatchedCheckInPerson>();
            // claimed does not grow inside these loops, so every unmatched row is described
            // against the same set.
            foreach ( var row in childRows )
            {
                if ( row.PersonId > 0 ) continue;
                unmatched.Add( DescribeUnmatched( people, claimed, row, isPickup: false ) );
            }
            foreach ( var row in pickupRows )
            {
                if ( row.PersonId > 0 ) continue;
                unmatched.Add( DescribeUnmatched( people, claimed, row, isPickup: true ) );
            }
            return unmatched;
        }

        /// <summary>
        /// Builds the multi-line text shown for a child: a first part on the People link and
        /// household, then optional Allergies, Medical and Authorized pickups lines. Every branch
        /// of the first part appends text, so each later section starts with AppendLine and the
        /// result never opens with a blank line.
        /// </summary>
        public string ChildHouseholdText( int personId, string allergies, string medical, IReadOnlyList<AuthorizedPickup> pickups )
        {
            var text = new System.Text.StringBuilder();
            if ( personId <= 0 )
            {
                text.Append( "Not linked to People. Open Unmatched children to resolve this record. Nothing is guessed." );
            }
            else
            {
                var person = PeopleDatabase.Instance.GetPersonById( personId );
                // GetPersonById returning a person id of zero or below is treated as the linked
                // record no longer existing.
                if ( person.PersonId <= 0 )
                {
                    text.Append( "Linked person #" + personId + " is no longer in People." );
                }
                else if ( person.FamilyId <= 0 )
                {
                    text.Append( "Linked to " + PersonLine( person ) + ". No household is stored for this person." );
                }
                else
                {
                    var family = FamilyDatabase.Instance.GetFamilyById( person.FamilyId );
                    // A blank family name falls back to "Household"; otherwise the name is
                    // trimmed.
                    var familyName = string.IsNullOrWhiteSpace( family.FamilyName ) ? "Household" : family.FamilyName.Trim();
                    text.Append( "Household: " + familyName );
                    if ( !string.IsNullOrWhiteSpace( family.HomePhone ) )
                    {
                        text.Append( "  Home " + family.HomePhone.Trim() );
                    }
                    var members = PeopleDatabase.Instance.GetPeopleByFamilyId( person.FamilyId );
                    var adults = new List<string>();
                    var others = new List<string>();
                    // The child is skipped. Other members are split by IsGuardianRole into
                    // guardians and everyone else, each shown through PersonLine and joined with
                    // "; ".
                    foreach ( var member in members )
                    {
                        if ( member.PersonId == person.PersonId ) continue;
                        if ( IsGuardianRole( member.FamilyRole ) ) adults.Add( PersonLine( member ) );
                        else others.Add( PersonLine( member ) );
                    }
                    if ( adults.Count > 0 ) text.AppendLine().Append( "Parents or guardians: " + string.Join( "; ", adults ) );
                    if ( others.Count > 0 ) text.AppendLine().Append( "Also in the household: " + string.Join( "; ", others ) );
                }
            }
            // Allergies and medical text come from the parameters, not from child_details, and
            // appear only when non-blank.
            if ( !string.IsNullOrWhiteSpace( allergies ) )
            {
                text.AppendLine().Append( "Allergies: " + allergies.Trim() );
            }
            if ( !string.IsNullOrWhiteSpace( medical ) )
            {
                text.AppendLine().Append( "Medical: " + medical.Trim() );
            }
            if ( pickups.Count > 0 )
            {
                var names = new List<string>();
                foreach ( var pickup in pickups )
                {
                    // Entries with no id and no first name are skipped.
                    if ( pickup.ID <= 0 && string.IsNullOrWhiteSpace( pickup.FirstName ) ) continue;
                    // Each entry reads "First Last Phone (Relationship)" with blank parts left
                    // out; Trim removes the space a missing last name leaves, so an empty last
                    // name and no relationship gives "First Phone".
                    var line = ( pickup.FirstName + " " + pickup.LastName ).Trim();
                    if ( !string.IsNullOrWhiteSpace( pickup.Phone ) ) line += " " + pickup.Phone.Trim();
                    if ( !string.IsNullOrWhiteSpace( pickup.Relationship ) ) line += " (" + pickup.Relationship.Trim() + ")";
                    // A pickup with an id but blank names, phone and relationship gives an empty
                    // line and is dropped.
                    if ( line.Length > 0 ) names.Add( line );
                }
                // The header is written only if at least one line remains, so a list whose entries
                // were all skipped adds nothing.
                if ( names.Count > 0 ) text.AppendLine().Append( "Authorized pickups: " + string.Join( "; ", names ) );
            }
            return text.ToString();
        }

        // Points one check-in child row at a People-database person, or clears the
        // link when personId is zero.
        public bool SetChildPersonId( int childId, int personId )
        {
            if ( childId <= 0 ) return false;
            CreateChildrenTable();
            if ( !ConnectToMySqlDatabase( ConnectionAuthorization ) ) return false;
            try
            {
                using ( var command = new MySqlCommand( "UPDATE children SET person_id = @PersonId WHERE id = @Id", MelronorConnection ) )
                {
                    command.Parameters.AddWithValue( "@PersonId", personId > 0 ? (object)personId : DBNull.Value );
                    command.Parameters.AddWithValue( "@Id", childId );
                    // True only when the UPDATE reports exactly one row, so an unknown childId
                    // gives false.
                    return command.ExecuteNonQuery() == 1;
                }
            }
            catch ( Exception ex )
            {
                SimpleFileLogger.LogError( "Could not link a child to People", ex );
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Does for authorized_pickup what SetChildPersonId does for children: a personId of zero
        /// or below sets person_id to NULL. True means the UPDATE reported exactly one row.
        /// </summary>
        public bool SetAuthorizedPickupPersonId( int pickupId, int personId )
        {
            if ( pickupId <= 0 ) return false;
            CreateAuthorizedPickupTable();
            if ( !ConnectToMySqlDatabase( ConnectionAuthorization ) ) return false;
            try
            {
                using ( var command = new MySqlCommand( "UPDATE authorized_pickup SET person_id = @PersonId WHERE id = @Id", MelronorConnection ) )
                {
                    command.Parameters.AddWithValue( "@PersonId", personId > 0 ? (object)personId : DBNull.Value );
                    command.Parameters.AddWithValue( "@Id", pickupId );
                    return command.ExecuteNonQuery() == 1;
                }
            }
            catch ( Exception ex )
            {
                SimpleFileLogger.LogError( "Could not link an authorized pickup to People", ex );
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

    }
}
