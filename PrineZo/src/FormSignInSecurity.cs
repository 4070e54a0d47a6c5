/*
 * Lets an administrator view and change sign-in security limits and unlock people who are locked
 * out. The constructor stacks six number rows, a note, a people list and action buttons in a
 * scrolling body, and puts Save, Help and Close in a bottom bar. In live mode, LoadLive runs when
 * the form is first shown: it turns away anyone who is not an admin, fills the boxes from
 * SignInSecurityDatabase and lists people through Fill, which stores each person in its row's Tag.
 * Saving and unlocking write through the same database class and reload the list on success.
 * Sample mode shows fixed rows and blocks both writes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using PrineZo.HelpForms;
using PrineZo.Security;
using PrineZo.UI;

namespace PrineZo
{
    public sealed class FormSignInSecurity : Form
    {
        /// <summary>
        /// Help and Close sit at fixed spots in the 72-pixel bottom bar. Close spans x 908 to 1068,
        /// leaving 12 pixels to the 1080-wide client edge, and Help ends at 896, 12 pixels before
        /// Close.
        /// </summary>
        public static readonly Rectangle HelpBounds = new Rectangle(776, 12, 120, 48);
        public static readonly Rectangle CloseBounds = new Rectangle(908, 12, 160, 48);

        /// <summary>
        /// True for the screenshot sample: nothing is loaded from the database, and SaveSettings
        /// and UnlockSelected return at once.
        /// </summary>
        private readonly bool _sample;
        private readonly NumericUpDown _wrongTries;
        private readonly NumericUpDown _lockMinutes;
        private readonly NumericUpDown _graceDays;
        private readonly NumericUpDown _passwordLength;
        private readonly NumericUpDown _tempHours;
        private readonly NumericUpDown _rememberDays;
        private readonly ListView _list;
        private readonly RockPillButton _unlock;

        public FormSignInSecurity(bool sample = false)
        {
            LorleVelToolTips.Attach(this);
            _sample = sample;
            Text = Strings.Get("SignInSecurity_Title");
            ClientSize = new Size(1080, 820);
            StartPosition = FormStartPosition.CenterParent;
            Font = new Font("Segoe UI", 12f);
            BackColor = RockTheme.Page;
            MinimumSize = new Size(1080, 720);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;

            RockHeaderBar header = new RockHeaderBar
            {
                Dock = DockStyle.Top,
                Height = 64,
                BackColor = RockTheme.Header,
                ForeColor = RockTheme.HeaderText
            };
            Label title = new Label
            {
                Name = "LabelPageTitle",
                Text = Strings.Get("SignInSecurity_Title"),
                Font = new Font("Segoe UI Semibold", 16f),
                ForeColor = RockTheme.HeaderText,
                AutoEllipsis = false,
                Location = new Point(20, 16),
                Size = new Size(900, 32)
            };
            header.Controls.Add(title);

            // AutoScroll lets the rows, list and buttons scroll if the body becomes shorter than
            // their bottom edge at y 640.
            Panel body = new Panel
            {
                Name = "PanelBody",
                Dock = DockStyle.Fill,
                AutoScroll = true,
                BackColor = RockTheme.Page
            };
            // Running y position: each AddNumber row advances it by 48, so after six rows it is 16
            // + 6 × 48 = 304, where the roles note starts.
            int topY = 16;
            // The arguments are minimum, maximum and starting value, e.g. wrong tries from 3 to 10
            // starting at 5; the starting values show until LoadLive replaces them.
            _wrongTries = AddNumber(body, "WrongTries", Strings.Get("SignInSecurity_WrongTries"), 3, 10, 5, ref topY);
            _lockMinutes = AddNumber(body, "LockMinutes", Strings.Get("SignInSecurity_LockMinutes"), 5, 120, 30, ref topY);
            _graceDays = AddNumber(body, "GraceDays", Strings.Get("SignInSecurity_GraceDays"), 0, 60, 14, ref topY);
            _passwordLength = AddNumber(body, "PasswordLength", Strings.Get("SignInSecurity_MinPassword"), 8, 64, 8, ref topY);
            _tempHours = AddNumber(body, "TempHours", Strings.Get("SignInSecurity_TempHours"), 24, 168, 72, ref topY);
            _rememberDays = AddNumber(body, "RememberDays", Strings.Get("SignInSecurity_RememberDays"), 1, 90, 30, ref topY);

            Label roles = new Label
            {
                Name = "LabelRolesNote",
                Text = Strings.Get("SignInSecurity_RolesNote"),
                Font = new Font("Segoe UI", 12f),
                ForeColor = RockTheme.Label,
                AutoEllipsis = false,
                Location = new Point(24, topY),
                Size = new Size(1020, 56)
            };
            body.Controls.Add(roles);
            // The note is 56 high plus an 8-pixel gap, which puts the list title at 368, the list
            // at 400 and the buttons at 400 + 192 = 592.
            topY += 64;

            Label listTitle = new Label
            {
                Name = "LabelListTitle",
                Text = Strings.Get("SignInSecurity_ListTitle"),
                Font = new Font("Segoe UI Semibold", 13f),
                ForeColor = RockTheme.Label,
                AutoEllipsis = false,
                Location = new Point(24, topY),
                Size = new Size(1020, 28)
            };
            body.Controls.Add(listTitle);
            topY += 32;

            _list = new ListView
            {
                Name = "ListSignInPeople",
                Location = new Point(24, topY),
                Size = new Size(1032, 180),
                View = View.Details,
                FullRowSelect = true,
                GridLines = false,
                HideSelection = false,
                MultiSelect = false,
                Font = new Font("Segoe UI", 12f)
            };
            LorleVelToolTips.Set(_list, "SignInSecurity_ListSignInPeople_ToolTip");
            _list.Columns.Add(Strings.Get("SignInSecurity_ColumnName"), 420);
            _list.Columns.Add(Strings.Get("SignInSecurity_ColumnStatus"), 560);
            // Unlock is enabled only while the selected row's person is locked; no selection, or a
            // Tag that is not a person, disables it.
            _list.SelectedIndexChanged += delegate { _unlock.Enabled = SelectedPerson() != null && SelectedPerson().Locked; };
            body.Controls.Add(_list);
            topY += 192;

            _unlock = new RockPillButton
            {
                Name = "ButtonUnlock",
                Text = Strings.Get("SignInSecurity_Unlock"),
                Font = new Font("Segoe UI Semibold", 12f),
                Location = new Point(24, topY),
                Size = new Size(280, 48),
                CenterText = true,
                IsLight = true,
                Enabled = false
            };
            LorleVelToolTips.Set(_unlock, "SignInSecurity_ButtonUnlock_ToolTip");
            _unlock.Click += delegate { UnlockSelected(); };
            body.Controls.Add(_unlock);

            RockPillButton grant = new RockPillButton
            {
                Name = "ButtonFixWebsitePermissions",
                Text = Strings.Get("WebsiteGrant_ButtonFix"),
                Font = new Font("Segoe UI Semibold", 12f),
                Location = new Point(320, topY),
                Size = new Size(420, 48),
                CenterText = true
            };
            LorleVelToolTips.Set(grant, "WebsiteGrant_ButtonFix_ToolTip");
            // Passes this form to SelfHostedWebsiteGrantSync.FixNow as the owner.
            grant.Click += delegate { SelfHostedWebsiteGrantSync.FixNow(this); };
            body.Controls.Add(grant);

            RockBottomBar bottom = new RockBottomBar
            {
                Name = "RockBottomBar",
                Dock = DockStyle.Bottom,
                Height = 72,
                BackColor = RockTheme.Header
            };
            RockPillButton save = new RockPillButton
            {
                Name = "ButtonSave",
                Text = Strings.Get("SignInSecurity_ButtonSave"),
                Bounds = new Rectangle(16, 12, 180, 48),
                CenterText = true,
                IsPrimary = true,
                Font = new Font("Segoe UI Semibold", 12f)
            };
            LorleVelToolTips.Set(save, "SignInSecurity_ButtonSave_ToolTip");
            save.Click += delegate { SaveSettings(); };
            RockPillButton help = new RockPillButton
            {
                Name = "ButtonHelp",
                Text = Strings.Get("Vbs_ButtonHelp"),
                Bounds = HelpBounds,
                CenterText = true,
                IsDanger = true,
                Font = new Font("Segoe UI Semibold", 12f)
            };
            LorleVelToolTips.Set(help, "SignInSecurity_ButtonHelp_ToolTip");
            help.Click += delegate
            {
                FormGeneralHelp.Show(this, Strings.Get("SignInSecurity_Title"), Strings.Get("SignInSecurity_Help"), "App Settings", null, null);
            };
            RockPillButton close = new RockPillButton
            {
                Name = "ButtonClose",
                Text = Strings.Get("Vbs_ButtonClose"),
                Bounds = CloseBounds,
                CenterText = true,
                IsLight = true,
                Font = new Font("Segoe UI Semibold", 12f),
                DialogResult = DialogResult.Cancel
            };
            LorleVelToolTips.Set(close, "SignInSecurity_ButtonClose_ToolTip");
            // Close both carries DialogResult Cancel and calls Close, and as CancelButton it also
            // answers Esc.
            close.Click += delegate { Close(); };
            bottom.Controls.Add(save);
            bottom.Controls.Add(help);
            bottom.Controls.Add(close);
            CancelButton = close;

            // The Fill-docked body is added first, so WinForms, which docks in reverse z-order,
            // lays it out last and gives it only the space the header and bottom bar leave.
            Controls.Add(body);
            Controls.Add(bottom);
            Controls.Add(header);
            if (_sample)
            {
                ShowSampleRows();
            }
            else
            {
                // Loading waits for Shown so that the not-admin message has a visible owner and
                // Close can end a form that is already showing.
                Shown += delegate { LoadLive(); };
            }
        }

        /// <summary>
        /// Opens the window with sample rows and no database access, and hands it to
        /// ScreenshotSampleWindow.Show.
        /// </summary>
        public static void ShowSample(Form owner)
        {
            FormSignInSecurity dialog = new FormSignInSecurity(true);
            ScreenshotSampleWindow.Show(dialog, owner);
        }

        private void LoadLive()
        {
            // A missing current user makes the ?. chain yield null, which also fails the != true
            // test, so the message shows and the form closes.
            if (UserContext.Current?.IsAdmin != true)
            {
                OwnedDialog.ShowMessage(this, Strings.Get("SignInSecurity_NotAdmin"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                Close();
                return;
            }
            // Each loaded value must lie within the range its box was built with; NumericUpDown
            // throws ArgumentOutOfRangeException otherwise, e.g. for a stored wrong-tries count of
            // 2.
            var settings = SignInSecurityDatabase.Load();
            _wrongTries.Value = settings.WrongTries;
            _lockMinutes.Value = settings.LockMinutes;
            _graceDays.Value = settings.GraceDays;
            _passwordLength.Value = settings.MinPasswordLength;
            _tempHours.Value = settings.TempPasswordHours;
            _rememberDays.Value = settings.RememberDays;
            Fill(SignInSecurityDatabase.List());
        }

        private void SaveSettings()
        {
            // Sample windows never write.
            if (_sample) return;
            // NumericUpDown.Value is decimal, so each field is cast to int.
            var settings = new SignInSecuritySettings
            {
                WrongTries = (int)_wrongTries.Value,
                LockMinutes = (int)_lockMinutes.Value,
                GraceDays = (int)_graceDays.Value,
                MinPasswordLength = (int)_passwordLength.Value,
                TempPasswordHours = (int)_tempHours.Value,
                RememberDays = (int)_rememberDays.Value
            };
            bool saved = SignInSecurityDatabase.Save(settings);
            OwnedDialog.ShowMessage(
                this,
                Strings.Get(saved ? "SignInSecurity_Saved" : "SignInSecurity_SaveFailed"),
                Text,
                MessageBoxButtons.OK,
                saved ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
            // The list is reloaded only after a successful save; a failure leaves the boxes as the
            // user edited them.
            if (saved)
            {
                Fill(SignInSecurityDatabase.List());
            }
        }

        private void UnlockSelected()
        {
            SignInSecurityPerson person = SelectedPerson();
            // Does nothing in sample mode, with no selection, or when the selected person is not
            // locked.
            if (_sample || person == null || !person.Locked) return;
            string answer = FormPromptResponse.Show(
                Strings.Get("SignInSecurity_UnlockTitle"),
                string.Format(CultureInfo.CurrentCulture, Strings.Get("SignInSecurity_UnlockConfirm"), person.Name),
                Strings.Get("SignInSecurity_Unlock"),
                false,
                "",
                Strings.Get("Common_Cancel"),
                true,
                "",
                false,
                this);
            // Only an answer that equals the Unlock caption under ordinal comparison goes ahead;
            // Cancel or any other returned text leaves the person locked.
            if (!string.Equals(answer, Strings.Get("SignInSecurity_Unlock"), StringComparison.Ordinal)) return;
            // Unlocking works by UserId, not by the row, so the list is fetched again afterwards
            // to show the new state.
            bool unlocked = SignInSecurityDatabase.Unlock(person.UserId);
            OwnedDialog.ShowMessage(
                this,
                Strings.Get(unlocked ? "SignInSecurity_Unlocked" : "SignInSecurity_UnlockFailed"),
                Text,
                MessageBoxButtons.OK,
                unlocked ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
            if (unlocked)
            {
                Fill(SignInSecurityDatabase.List());
            }
        }

        private void ShowSampleRows()
        {
            // Fixed sample data: one locked person with a lockout end time, and one who needs the
            // second step with 9 days left.
            DateTime until = new DateTime(2026, 10, 14, 23, 35, 0, DateTimeKind.Utc);
            Fill(new[]
            {
                new SignInSecurityPerson { UserId = 1, Name = "Helen Marlowe", Locked = true, LockoutUntilUtc = until },
                new SignInSecurityPerson { UserId = 2, Name = "Alex Rivera", NeedsSecondStep = true, DaysLeft = 9 }
            });
        }

        private void Fill(IReadOnlyList<SignInSecurityPerson> people)
        {
            // Clearing removes any selection, so Unlock is disabled again at the end until a new
            // row is picked.
            _list.Items.Clear();
            foreach (SignInSecurityPerson person in people)
            {
                // The person object is kept in Tag so SelectedPerson can recover it without a
                // lookup.
                ListViewItem row = new ListViewItem(person.Name) { Tag = person };
                row.SubItems.Add(Status(person));
                _list.Items.Add(row);
            }
            _unlock.Enabled = false;
        }

        private static string Status(SignInSecurityPerson person)
        {
            // The lockout end is formatted as a local short time ("t") only for locked people with
            // a stored end. Otherwise it stays null, which string.Format renders as empty text.
            string until = person.Locked && person.LockoutUntilUtc.HasValue
                ? TimeZoneInfo.ConvertTimeFromUtc(LoginLockout.AsUtc(person.LockoutUntilUtc.Value), TimeZoneInfo.Local).ToString("t", CultureInfo.CurrentCulture)
                : null;
            // Order matters: locked and needing the second step gives the combined message, then
            // locked alone, then the grace messages by DaysLeft.
            if (person.Locked && person.NeedsSecondStep)
            {
                return string.Format(CultureInfo.CurrentCulture, Strings.Get("SignInSecurity_StatusBoth"), until, person.DaysLeft);
            }
            if (person.Locked)
            {
                return string.Format(CultureInfo.CurrentCulture, Strings.Get("SignInSecurity_StatusLocked"), until);
            }
            // Reached by anyone who is not locked, whether or not NeedsSecondStep is set. DaysLeft
            // of 0 or below gives the due text, 1 gives the singular text, and e.g. 9 formats as
            // the plural grace text with 9.
            if (person.DaysLeft <= 0)
            {
                return Strings.Get("SignInSecurity_StatusGraceDue");
            }
            if (person.DaysLeft == 1)
            {
                return Strings.Get("SignInSecurity_StatusGraceOne");
            }
            return string.Format(CultureInfo.CurrentCulture, Strings.Get("SignInSecurity_StatusGrace"), person.DaysLeft);
        }

        private SignInSecurityPerson SelectedPerson()
        {
            // The list is single-select, so the first selected item is the only one; a Tag that is
            // not a SignInSecurityPerson yields null.
            return _list.SelectedItems.Count == 0 ? null : _list.SelectedItems[0].Tag as SignInSecurityPerson;
        }

        /// <summary>
        /// Adds a caption label at x 24 and a number box at x 900 on the same row, then moves y
        /// down 48 for the next row.
        /// </summary>
        private static NumericUpDown AddNumber(Panel body, string name, string caption, int minimum, int maximum, int value, ref int y)
        {
            Label label = new Label
            {
                Name = "Label" + name,
                Text = caption,
                Font = new Font("Segoe UI", 13f),
                ForeColor = RockTheme.Label,
                AutoEllipsis = false,
                Location = new Point(24, y),
                Size = new Size(860, 36)
            };
            body.Controls.Add(label);
            NumericUpDown box = new NumericUpDown
            {
                Name = "Number" + name,
                Font = new Font("Segoe UI", 13f),
                Location = new Point(900, y),
                Size = new Size(140, 36),
                Minimum = minimum,
                Maximum = maximum,
                Value = value,
                ThousandsSeparator = false
            };
            // Every number box shares one tooltip key.
            LorleVelToolTips.Set(box, "SignInSecurity_Number_ToolTip");
            body.Controls.Add(box);
            y += 48;
            return box;
        }
    }
}
