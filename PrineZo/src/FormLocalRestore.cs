/*
 * A dialog that restores a church database from an encrypted backup file chosen elsewhere. The
 * user types the backup password and previews the file's manifest, then restores into the current
 * database or a newly named one. The restore button previews first if needed and validates the new
 * name. It then applies the remember-password toggle, asks for an administrator sign-in and checks
 * for other connected sessions. Finally it hands the work to a progress window while this form is
 * hidden. A sample mode fills the labels with made-up values and turns every button except Cancel
 * into a no-op.
 */
using System.ComponentModel;
using System.Globalization;
using MySqlConnector;
using PrineZo.Security;
using PrineZo.UI;

namespace PrineZo;

public class FormLocalRestore : Form
{
   private readonly string _path;

   /// <summary>
   /// Set only by ShowSample; the Shown, Preview, Restore and Forget handlers return at once while
   /// it is true, so the sample never touches the database or the saved password.
   /// </summary>
   private bool _sample;
   /// <summary>
   /// True only after a preview that returned a non-website manifest. A password edit, a failed
   /// preview or Forget clears it, and Restore runs a preview first while it is false.
   /// </summary>
   private bool _previewed;
   private IContainer components = null;

   private RockHeaderBar HeaderBar;
   private Label LabelHeader;
   private RockCardPanel CardRestore;
   private Label LabelFile;
   private Label LabelPassword;
   private TextBox TextBoxPassword;
   private RockToggle CheckBoxRemember;
   private Label LabelWriteDown;
   private RockPillButton ButtonPreview;
   private Label LabelChurch;
   private Label LabelChurchValue;
   private Label LabelDate;
   private Label LabelDateValue;
   private Label LabelVersion;
   private Label LabelVersionValue;
   private Label LabelTables;
   private Label LabelTablesValue;
   private RadioButton RadioCurrent;
   private RadioButton RadioNew;
   private Label LabelNewName;
   private TextBox TextBoxNewName;
   private Label LabelStatus;
   private RockBottomBar BottomBar;
   private RockPillButton ButtonRestore;
   private RockPillButton ButtonCancel;
   private RockPillButton ButtonForget;

   public FormLocalRestore(string path)
   {
      // A null path becomes empty so the length checks below work; the file label then stays
      // blank.
      _path = path ?? string.Empty;

      // Must run before the lines below, which read controls that are null until it has built
      // them.
      InitializeComponent();

      LorleVelToolTips.Attach(this);
      RockMnemonic.Apply(this);

      // Restoring over the current database is the default choice.
      RadioCurrent.Checked = true;
      LabelFile.Text = _path.Length == 0 ? string.Empty : Path.GetFileName(_path);

      // A changed password needs a fresh preview.
      TextBoxPassword.TextChanged += delegate { _previewed = false; };
   }

   /// <summary>A window filled with a made-up backup, shown to people who will never restore one.</summary>
   public static void ShowSample(Form owner)
   {
      FormLocalRestore form = new FormLocalRestore(string.Empty);

      form._sample = true;
      form.LabelFile.Text = "church-2026-10-11-1430.swbak";
      form.LabelChurchValue.Text = "Grace Community Church";
      form.LabelDateValue.Text = "2026-10-11 14:30";
      form.LabelVersionValue.Text = "1.0";
      form.LabelTablesValue.Text = "2 tables, 3 rows";
      form.TextBoxNewName.Text = "grace_restore";

      ScreenshotSampleWindow.Show(form, owner);
   }

   private void FormLocalRestore_Shown(object sender, EventArgs e)
   {
      if (_sample)
      {
         return;
      }

      PrefillSavedPassword();

      ActiveControl = TextBoxPassword;
      TextBoxPassword.Focus();
   }

   /// <summary>A remembered password is filled in so it need not be typed again.</summary>
   private void PrefillSavedPassword()
   {
      string saved = BackupPasswordMemory.ReadActive();

      if (saved.Length > 0)
      {
         TextBoxPassword.Text = saved;
      }

      // Whether the toggle starts on depends on both the backup schedule setting and whether a
      // saved password was found.
      CheckBoxRemember.Checked = BackupPasswordMemory.StartsChecked(
         BackupPasswordMemory.ScheduleEnabled(),
         saved.Length > 0);
   }

   /// <summary>
   /// Keeps or drops the typed password according to the toggle; a failure is shown
   /// and stops the restore.
   /// </summary>
   private bool RememberIfChecked()
   {
      if (BackupPasswordMemory.TryKeep(CheckBoxRemember.Checked, TextBoxPassword.Text))
      {
         return true;
      }

      LabelStatus.Text = Strings.Backup_Failed;

      return false;
   }

   private void ButtonPreview_Click(object sender, EventArgs e)
   {
      if (_sample)
      {
         return;
      }

      if (TextBoxPassword.Text.Length == 0)
      {
         LabelStatus.Text = Strings.Backup_PasswordNeeded;

         return;
      }

      BackupWorkResult result = DatabaseBackupService.Preview(_path, TextBoxPassword.Text);

      // A null manifest means the file could not be read with this password, so the flag is
      // cleared and nothing is shown.
      if (result.Manifest is null)
      {
         _previewed = false;

         LabelStatus.Text = Strings.Backup_PreviewFailed;

         return;
      }

      // A website backup has a manifest too, but it is not restored here.
      if (string.Equals(result.Manifest.Kind, "website", StringComparison.OrdinalIgnoreCase))
      {
         _previewed = false;

         LabelStatus.Text = Strings.WebsiteBackup_NotRestored;

         return;
      }

      ShowManifest(result.Manifest);

      _previewed = true;
      // An empty text here also clears a message left by an earlier failed attempt.
      LabelStatus.Text = result.Manifest.SchemaIncomplete ? Strings.Backup_RoutinesNote : string.Empty;
   }

   private async void ButtonRestore_Click(object sender, EventArgs e)
   {
      if (_sample)
      {
         return;
      }

      if (TextBoxPassword.Text.Length == 0)
      {
         LabelStatus.Text = Strings.Backup_PasswordNeeded;

         return;
      }

      if (!_previewed)
      {
         // Calls the preview handler directly; it sets _previewed and the status text itself.
         ButtonPreview_Click(sender, e);

         // The preview prints why it failed, so do not print it again here.
         if (!_previewed)
         {
            return;
         }
      }

      bool intoNew = RadioNew.Checked;
      string newName = TextBoxNewName.Text.Trim();

      // The name is checked only when a new database was chosen; a restore over the current
      // database ignores it.
      if (intoNew && !SqlScript.IsSafeDatabaseName(newName))
      {
         LabelStatus.Text = Strings.Backup_NewNameNeeded;

         return;
      }

      // This runs before the administrator sign-in, so the password is kept or dropped even if the
      // sign-in is then refused.
      if (!RememberIfChecked())
      {
         return;
      }

      // A cancelled dialog says nothing; a refused sign-in says why.
      string? refused = await FormRestoreConfirm.AskAdministratorAsync(this);
      // Null means go ahead, empty means the dialog was cancelled, and any other text is the
      // reason for the refusal.
      if (refused != null)
      {
         if (refused.Length > 0) LabelStatus.Text = refused;

         return;
      }

      string connection = ChurchTenantService.Instance.ActiveConnectionString;

      if (connection.Length == 0)
      {
         LabelStatus.Text = Strings.Backup_Failed;

         return;
      }

      // A restore replaces the church's data under whoever is using it, so find out whether
      // someone else is connected; if the check cannot finish, ask before going on.
      try
      {
         // Pooled and shared connections of this application are released first, so its own idle
         // connections are closed before the session check.
         MySqlConnection.ClearAllPools();
         PrineZoDatabase.ReleaseSharedConnection();

         // The check runs on a session of its own, opened with the application's settings.
         using MySqlConnection session = TestRun.OpenConnection(connection);

         session.Open();

         // Any finding other than OthersConnected or Unknown lets the restore go on.
         OtherSessionFinding finding = ChurchSqlDump.FindOtherSessions(session);

         if (finding == OtherSessionFinding.OthersConnected)
         {
            LabelStatus.Text = Strings.Backup_OtherUsers;

            return;
         }

         // An unknown answer is not taken as a clean one.
         if (finding == OtherSessionFinding.Unknown
             && OwnedDialog.ShowMessage(
                   this,
                   Strings.Backup_OtherUsersUnknown,
                   Text,
                   MessageBoxButtons.YesNo,
                   MessageBoxIcon.Warning) != DialogResult.Yes)
         {
            return;
         }
      }
      catch (Exception ex)
      {
         SimpleFileLogger.LogError("Could not see who is connected before a restore. " + BackupPrivacy.PublicError(ex));

         if (OwnedDialog.ShowMessage(
                this,
                Strings.Backup_OtherUsersUnknown,
                Text,
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Warning) != DialogResult.Yes)
         {
            return;
         }
      }

      // A hosted copy restores through the upload link, so the key that link was built with
      // travels in the same run as the file.
      bool hosted = LocalDatabaseChoice.IsHostedChoice(LocalDatabaseChoice.ReadTrimmedText(LocalDatabaseSettings.PlacementPath));
      // The key is null when the placement is not hosted or when no hosted settings could be read.
      string? apiKey = hosted ? HostedDatabaseSettings.Read()?.ApiKey : null;

      string typed = TextBoxPassword.Text;

      // Not wanted sitting in a control once the work is done.
      TextBoxPassword.Text = string.Empty;

      string church = ChurchTenantService.Instance.ChurchNameOrDefault;
      string safetyFolder = BackupFolder();

      Form? owner = Owner;

      // The progress window is owned by this form's owner, or by this form when it has none.
      Form progressOwner = owner is not null ? owner : this;

      // The form is hidden during the run and shown again afterwards so the result sentence can be
      // read.
      Hide();

      BackupWorkResult result = FormBackupProgress.RunWithPassword(
         progressOwner,
         typed,
         (typed, progress, token) => DatabaseBackupService.RestoreAsync(
            connection, church, _path, typed, intoNew, newName, hosted, apiKey, safetyFolder, progress, token));

      Show();

      LabelStatus.Text = DatabaseBackupText.RestoreSentence(result);

      // Only a successful restore closes the form with OK; any other result leaves it open showing
      // the sentence.
      if (result.Kind is BackupWorkKind.Restored or BackupWorkKind.RestoredIntoNew)
      {
         DialogResult = DialogResult.OK;
         Close();
      }
   }

   private void ButtonForget_Click(object sender, EventArgs e)
   {
      if (_sample)
      {
         return;
      }

      // On failure nothing is cleared, so the field and the toggle still match what is stored.
      if (!BackupPasswordMemory.TryForget())
      {
         LabelStatus.Text = Strings.Backup_Failed;

         return;
      }

      TextBoxPassword.Text = string.Empty;
      CheckBoxRemember.Checked = false;
      _previewed = false;

      LabelStatus.Text = Strings.Backup_PasswordForgotten;
      ActiveControl = TextBoxPassword;
   }

   private void ButtonCancel_Click(object sender, EventArgs e)
   {
      // Also reached with Esc, since this button is the form's CancelButton.
      DialogResult = DialogResult.Cancel;
      Close();
   }

   private void ShowManifest(BackupManifest manifest)
   {
      LabelChurchValue.Text = manifest.Church;

      if (DateTime.TryParse(
             manifest.CreatedUtc,
             CultureInfo.InvariantCulture,
             DateTimeStyles.RoundtripKind,
             out DateTime created))
      {
         // RoundtripKind keeps a trailing Z as UTC, so ToLocalTime converts it, and "g" prints a
         // short date and time in the user's culture. A string that does not parse is shown as it
         // stands.
         LabelDateValue.Text = created.ToLocalTime().ToString("g", CultureInfo.CurrentCulture);
      }
      else
      {
         LabelDateValue.Text = manifest.CreatedUtc;
      }

      LabelVersionValue.Text = manifest.AppVersion;

      // Sums rows over all tables; for tables of 2 and 1 rows the label gets a count of 2 and a
      // total of 3.
      long rows = 0;

      foreach (BackupTableCount table in manifest.Tables)
      {
         rows += table.Rows;
      }

      LabelTablesValue.Text = string.Format(CultureInfo.CurrentCulture, Strings.Backup_TableCount, manifest.Tables.Count, rows);

      // Offer a dated name only when none has been typed yet.
      if (TextBoxNewName.Text.Length == 0)
      {
         // Produces "restore_" followed by twelve digits of year, month, day, hour and minute, in
         // invariant culture so the digits never change with the locale.
         TextBoxNewName.Text = "restore_" + DateTime.Now.ToString("yyyyMMddHHmm", CultureInfo.InvariantCulture);
      }
   }

   /// <summary>Where the safety copy is kept - the schedule's folder, or the default one when none is set.</summary>
   private static string BackupFolder()
   {
      // The schedule is read for the active tenant; an empty folder falls back to the default
      // folder.
      BackupSchedule schedule = BackupScheduleStore.Read(ChurchTenantService.Instance.ActiveTenantId);

      if (schedule.Folder.Length > 0)
      {
         return schedule.Folder;
      }

      return BackupNames.DefaultFolder();
   }

   protected override void Dispose(bool disposing)
   {
      if (disposing && components != null)
      {
         components.Dispose();
      }

      base.Dispose(disposing);
   }

   /// <summary>
   /// Lays out the header, the restore card and the bottom bar. It also masks the password field
   /// and wires the four button clicks and the Shown event that drive the flow above.
   /// </summary>
   private void InitializeComponent()
   {
      this.HeaderBar = new PrineZo.UI.RockHeaderBar();
      this.LabelHeader = new System.Windows.Forms.Label();
      this.CardRestore = new PrineZo.UI.RockCardPanel();
      this.LabelFile = new System.Windows.Forms.Label();
      this.LabelPassword = new System.Windows.Forms.Label();
      this.TextBoxPassword = new System.Windows.Forms.TextBox();
      this.CheckBoxRemember = new PrineZo.UI.RockToggle();
      this.LabelWriteDown = new System.Windows.Forms.Label();
      this.ButtonPreview = new PrineZo.UI.RockPillButton();
      this.LabelChurch = new System.Windows.Forms.Label();
      this.LabelChurchValue = new System.Windows.Forms.Label();
      this.LabelDate = new System.Windows.Forms.Label();
      this.LabelDateValue = new System.Windows.Forms.Label();
      this.LabelVersion = new System.Windows.Forms.Label();
      this.LabelVersionValue = new System.Windows.Forms.Label();
      this.LabelTables = new System.Windows.Forms.Label();
      this.LabelTablesValue = new System.Windows.Forms.Label();
      this.RadioCurrent = new System.Windows.Forms.RadioButton();
      this.RadioNew = new System.Windows.Forms.RadioButton();
      this.LabelNewName = new System.Windows.Forms.Label();
      this.TextBoxNewName = new System.Windows.Forms.TextBox();
      this.LabelStatus = new System.Windows.Forms.Label();
      this.BottomBar = new PrineZo.UI.RockBottomBar();
      this.ButtonRestore = new PrineZo.UI.RockPillButton();
      this.ButtonCancel = new PrineZo.UI.RockPillButton();
      this.ButtonForget = new PrineZo.UI.RockPillButton();
      this.HeaderBar.SuspendLayout();
      this.CardRestore.SuspendLayout();
      this.BottomBar.SuspendLayout();
      this.SuspendLayout();
      // 
      // HeaderBar
      // 
      this.HeaderBar.BackColor = System.Drawing.Color.FromArgb(15, 37, 71);
      this.HeaderBar.Controls.Add(this.LabelHeader);
      this.HeaderBar.Dock = System.Windows.Forms.DockStyle.Top;
      this.HeaderBar.ForeColor = System.Drawing.Color.White;
      this.HeaderBar.Location = new System.Drawing.Point(0, 0);
      this.HeaderBar.Name = "HeaderBar";
      this.HeaderBar.Size = new System.Drawing.Size(760, 72);
      // 
      // LabelHeader
      // 
      this.LabelHeader.Font = new System.Drawing.Font("Segoe UI Semibold", 20F, System.Drawing.FontStyle.Bold);
      this.LabelHeader.ForeColor = System.Drawing.Color.White;
      this.LabelHeader.Location = new System.Drawing.Point(24, 16);
      this.LabelHeader.Name = "LabelHeader";
      this.LabelHeader.Size = new System.Drawing.Size(712, 40);
      this.LabelHeader.Text = global::PrineZo.Strings.LocalRestore_LabelHeader_Text;
      // 
      // CardRestore
      // 
      this.CardRestore.BackColor = System.Drawing.Color.FromArgb(243, 247, 254);
      this.CardRestore.Controls.Add(this.LabelFile);
      this.CardRestore.Controls.Add(this.LabelPassword);
      this.CardRestore.Controls.Add(this.TextBoxPassword);
      this.CardRestore.Controls.Add(this.CheckBoxRemember);
      this.CardRestore.Controls.Add(this.LabelWriteDown);
      this.CardRestore.Controls.Add(this.ButtonPreview);
      this.CardRestore.Controls.Add(this.LabelChurch);
      this.CardRestore.Controls.Add(this.LabelChurchValue);
      this.CardRestore.Controls.Add(this.LabelDate);
      this.CardRestore.Controls.Add(this.LabelDateValue);
      this.CardRestore.Controls.Add(this.LabelVersion);
      this.CardRestore.Controls.Add(this.LabelVersionValue);
      this.CardRestore.Controls.Add(this.LabelTables);
      this.CardRestore.Controls.Add(this.LabelTablesValue);
      this.CardRestore.Controls.Add(this.RadioCurrent);
      this.CardRestore.Controls.Add(this.RadioNew);
      this.CardRestore.Controls.Add(this.LabelNewName);
      this.CardRestore.Controls.Add(this.TextBoxNewName);
      this.CardRestore.Controls.Add(this.LabelStatus);
      this.CardRestore.Location = new System.Drawing.Point(16, 84);
      this.CardRestore.Name = "CardRestore";
      this.CardRestore.Size = new System.Drawing.Size(728, 468);
      this.CardRestore.Title = global::PrineZo.Strings.LocalRestore_Card_Title;
      // 
      // LabelFile
      // 
      this.LabelFile.AutoEllipsis = true;
      this.LabelFile.Font = new System.Drawing.Font("Segoe UI", 12F);
      this.LabelFile.Location = new System.Drawing.Point(16, 40);
      this.LabelFile.Name = "LabelFile";
      this.LabelFile.Size = new System.Drawing.Size(696, 24);
      this.LabelFile.Text = "";
      // 
      // LabelPassword
      // 
      this.LabelPassword.Font = new System.Drawing.Font("Segoe UI", 12F);
      this.LabelPassword.Location = new System.Drawing.Point(16, 76);
      this.LabelPassword.Name = "LabelPassword";
      this.LabelPassword.Size = new System.Drawing.Size(160, 28);
      this.LabelPassword.Text = global::PrineZo.Strings.LocalRestore_LabelPassword_Text;
      // 
      // TextBoxPassword
      // 
      this.TextBoxPassword.Font = new System.Drawing.Font("Segoe UI", 12F);
      this.TextBoxPassword.Location = new System.Drawing.Point(184, 76);
      this.TextBoxPassword.Name = "TextBoxPassword";
      this.TextBoxPassword.Size = new System.Drawing.Size(360, 29);
      this.TextBoxPassword.UseSystemPasswordChar = true;
      // 
      // CheckBoxRemember
      // 
      this.CheckBoxRemember.Font = new System.Drawing.Font("Segoe UI", 12F);
      this.CheckBoxRemember.Location = new System.Drawing.Point(16, 112);
      this.CheckBoxRemember.Name = "CheckBoxRemember";
      this.CheckBoxRemember.Size = new System.Drawing.Size(696, 28);
      this.CheckBoxRemember.Text = global::PrineZo.Strings.Backup_RememberPassword;
      // 
      // LabelWriteDown
      // 
      this.LabelWriteDown.Font = new System.Drawing.Font("Segoe UI", 11F);
      this.LabelWriteDown.Location = new System.Drawing.Point(16, 144);
      this.LabelWriteDown.Name = "LabelWriteDown";
      this.LabelWriteDown.Size = new System.Drawing.Size(696, 28);
      this.LabelWriteDown.Text = global::PrineZo.Strings.Backup_WriteDownPassword;
      // 
      // ButtonPreview
      // 
      this.ButtonPreview.AutoSize = false;
      this.ButtonPreview.CenterText = true;
      this.ButtonPreview.Font = new System.Drawing.Font("Segoe UI Semibold", 11F);
      this.ButtonPreview.IsLight = true;
      this.ButtonPreview.Location = new System.Drawing.Point(556, 72);
      this.ButtonPreview.Name = "ButtonPreview";
      this.ButtonPreview.Size = new System.Drawing.Size(150, 36);
      this.ButtonPreview.Text = global::PrineZo.Strings.LocalRestore_ButtonPreview_Text;
      this.ButtonPreview.Click += new System.EventHandler(this.ButtonPreview_Click);
      // 
      // LabelChurch
      // 
      this.LabelChurch.Font = new System.Drawing.Font("Segoe UI", 12F);
      this.LabelChurch.Location = new System.Drawing.Point(16, 176);
      this.LabelChurch.Name = "LabelChurch";
      this.LabelChurch.Size = new System.Drawing.Size(160, 22);
      this.LabelChurch.Text = global::PrineZo.Strings.LocalRestore_LabelChurch_Text;
      // 
      // LabelChurchValue
      // 
      this.LabelChurchValue.AutoEllipsis = true;
      this.LabelChurchValue.Font = new System.Drawing.Font("Segoe UI", 12F);
      this.LabelChurchValue.Location = new System.Drawing.Point(184, 176);
      this.LabelChurchValue.Name = "LabelChurchValue";
      this.LabelChurchValue.Size = new System.Drawing.Size(520, 22);
      this.LabelChurchValue.Text = "";
      // 
      // LabelDate
      // 
      this.LabelDate.Font = new System.Drawing.Font("Segoe UI", 12F);
      this.LabelDate.Location = new System.Drawing.Point(16, 202);
      this.LabelDate.Name = "LabelDate";
      this.LabelDate.Size = new System.Drawing.Size(160, 22);
      this.LabelDate.Text = global::PrineZo.Strings.LocalRestore_LabelDate_Text;
      // 
      // LabelDateValue
      // 
      this.LabelDateValue.AutoEllipsis = true;
      this.LabelDateValue.Font = new System.Drawing.Font("Segoe UI", 12F);
      this.LabelDateValue.Location = new System.Drawing.Point(184, 202);
      this.LabelDateValue.Name = "LabelDateValue";
      this.LabelDateValue.Size = new System.Drawing.Size(520, 22);
      this.LabelDateValue.Text = "";
      // 
      // LabelVersion
      // 
      this.LabelVersion.Font = new System.Drawing.Font("Segoe UI", 12F);
      this.LabelVersion.Location = new System.Drawing.Point(16, 228);
      this.LabelVersion.Name = "LabelVersion";
      this.LabelVersion.Size = new System.Drawing.Size(160, 22);
      this.LabelVersion.Text = global::PrineZo.Strings.LocalRestore_LabelVersion_Text;
      // 
      // LabelVersionValue
      // 
      this.LabelVersionValue.AutoEllipsis = true;
      this.LabelVersionValue.Font = new System.Drawing.Font("Segoe UI", 12F);
      this.LabelVersionValue.Location = new System.Drawing.Point(184, 228);
      this.LabelVersionValue.Name = "LabelVersionValue";
      this.LabelVersionValue.Size = new System.Drawing.Size(520, 22);
      this.LabelVersionValue.Text = "";
      // 
      // LabelTables
      // 
      this.LabelTables.Font = new System.Drawing.Font("Segoe UI", 12F);
      this.LabelTables.Location = new System.Drawing.Point(16, 254);
      this.LabelTables.Name = "LabelTables";
      this.LabelTables.Size = new System.Drawing.Size(160, 22);
      this.LabelTables.Text = global::PrineZo.Strings.LocalRestore_LabelTables_Text;
      // 
      // LabelTablesValue
      // 
      this.LabelTablesValue.Font = new System.Drawing.Font("Segoe UI", 12F);
      this.LabelTablesValue.Location = new System.Drawing.Point(184, 254);
      this.LabelTablesValue.Name = "LabelTablesValue";
      this.LabelTablesValue.Size = new System.Drawing.Size(520, 36);
      this.LabelTablesValue.Text = "";
      // 
      // RadioCurrent
      // 
      this.RadioCurrent.Font = new System.Drawing.Font("Segoe UI", 12F);
      this.RadioCurrent.Location = new System.Drawing.Point(16, 296);
      this.RadioCurrent.Name = "RadioCurrent";
      this.RadioCurrent.Size = new System.Drawing.Size(680, 26);
      this.RadioCurrent.Text = global::PrineZo.Strings.LocalRestore_RadioCurrent_Text;
      // 
      // RadioNew
      // 
      this.RadioNew.Font = new System.Drawing.Font("Segoe UI", 12F);
      this.RadioNew.Location = new System.Drawing.Point(16, 326);
      this.RadioNew.Name = "RadioNew";
      this.RadioNew.Size = new System.Drawing.Size(680, 26);
      this.RadioNew.Text = global::PrineZo.Strings.LocalRestore_RadioNew_Text;
      // 
      // LabelNewName
      // 
      this.LabelNewName.Font = new System.Drawing.Font("Segoe UI", 12F);
      this.LabelNewName.Location = new System.Drawing.Point(16, 360);
      this.LabelNewName.Name = "LabelNewName";
      this.LabelNewName.Size = new System.Drawing.Size(160, 28);
      this.LabelNewName.Text = global::PrineZo.Strings.LocalRestore_LabelNewName_Text;
      // 
      // TextBoxNewName
      // 
      this.TextBoxNewName.Font = new System.Drawing.Font("Segoe UI", 12F);
      this.TextBoxNewName.Location = new System.Drawing.Point(184, 356);
      this.TextBoxNewName.Name = "TextBoxNewName";
      this.TextBoxNewName.Size = new System.Drawing.Size(360, 29);
      // 
      // LabelStatus
      // 
      this.LabelStatus.Font = new System.Drawing.Font("Segoe UI", 12F);
      this.LabelStatus.Location = new System.Drawing.Point(16, 396);
      this.LabelStatus.Name = "LabelStatus";
      this.LabelStatus.Size = new System.Drawing.Size(696, 56);
      this.LabelStatus.Text = "";
      // 
      // BottomBar
      // 
      this.BottomBar.BackColor = System.Drawing.Color.FromArgb(15, 37, 71);
      this.BottomBar.Controls.Add(this.ButtonRestore);
      this.BottomBar.Controls.Add(this.ButtonCancel);
      this.BottomBar.Controls.Add(this.ButtonForget);
      this.BottomBar.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.BottomBar.Location = new System.Drawing.Point(0, 568);
      this.BottomBar.Name = "BottomBar";
      this.BottomBar.Size = new System.Drawing.Size(760, 72);
      // 
      // ButtonRestore
      // 
      this.ButtonRestore.AutoSize = false;
      this.ButtonRestore.CenterText = true;
      this.ButtonRestore.Font = new System.Drawing.Font("Segoe UI Semibold", 14F);
      this.ButtonRestore.IsPrimary = true;
      this.ButtonRestore.Location = new System.Drawing.Point(16, 12);
      this.ButtonRestore.Name = "ButtonRestore";
      this.ButtonRestore.Size = new System.Drawing.Size(180, 48);
      this.ButtonRestore.Text = global::PrineZo.Strings.LocalRestore_ButtonRestore_Text;
      this.ButtonRestore.Click += new System.EventHandler(this.ButtonRestore_Click);
      // 
      // ButtonCancel
      // 
      this.ButtonCancel.AutoSize = false;
      this.ButtonCancel.CenterText = true;
      this.ButtonCancel.Font = new System.Drawing.Font("Segoe UI Semibold", 14F);
      this.ButtonCancel.IsLight = true;
      this.ButtonCancel.Location = new System.Drawing.Point(584, 12);
      this.ButtonCancel.Name = "ButtonCancel";
      this.ButtonCancel.Size = new System.Drawing.Size(160, 48);
      this.ButtonCancel.Text = global::PrineZo.Strings.LocalRestore_ButtonCancel_Text;
      this.ButtonCancel.Click += new System.EventHandler(this.ButtonCancel_Click);
      // 
      // ButtonForget
      // 
      this.ButtonForget.AutoSize = false;
      this.ButtonForget.CenterText = true;
      this.ButtonForget.Font = new System.Drawing.Font("Segoe UI Semibold", 12F);
      this.ButtonForget.IsLight = true;
      this.ButtonForget.Location = new System.Drawing.Point(292, 12);
      this.ButtonForget.Name = "ButtonForget";
      this.ButtonForget.Size = new System.Drawing.Size(280, 48);
      this.ButtonForget.Text = global::PrineZo.Strings.Backup_ForgetPassword;
      this.ButtonForget.Click += new System.EventHandler(this.ButtonForget_Click);
      // 
      // FormLocalRestore
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.BackColor = System.Drawing.Color.FromArgb(233, 239, 248);
      this.CancelButton = this.ButtonCancel;
      this.ClientSize = new System.Drawing.Size(760, 640);
      this.Controls.Add(this.CardRestore);
      this.Controls.Add(this.HeaderBar);
      this.Controls.Add(this.BottomBar);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "FormLocalRestore";
      this.ShowIcon = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = global::PrineZo.Strings.LocalRestore_Form_Text;
      this.Shown += new System.EventHandler(this.FormLocalRestore_Shown);
      this.HeaderBar.ResumeLayout(false);
      this.CardRestore.ResumeLayout(false);
      this.CardRestore.PerformLayout();
      this.BottomBar.ResumeLayout(false);
      this.ResumeLayout(false);
   }
}
