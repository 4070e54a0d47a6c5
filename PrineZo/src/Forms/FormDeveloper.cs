/*
 * Builds a developer tools window entirely in code: a roster list, a solution path box with browse
 * and save, two restart buttons and a status label that reports refusals. The roster is read from
 * UsersDatabase when the form loads and again after every role change, so the list shows what the
 * database holds rather than what was clicked. A role change passes whether the current user is a
 * developer to TrySetDeveloper and turns the returned ChangeResult into a status message. Test run
 * and test walk both hand this form to TestModeLaunch.Restart, and only the walk passes the
 * skip-screenshots check box.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PrineZo.Security;

namespace PrineZo.Forms
{
    /// <summary>
    /// Developer tools: who holds the developer role (given and taken by developers only, see
    /// <see cref="DeveloperRoleRules"/>), the solution this PC builds, and restarting in the
    /// sample database (test run) or through every screen (test walk).
    /// </summary>
    public sealed class FormDeveloper : Form
    {
        /// <summary>
        /// Holds DeveloperRosterEntry objects rather than strings; the Format handler in the
        /// constructor decides how each is shown.
        /// </summary>
        private readonly ListBox ListBoxRoster = new ListBox();
        private readonly Button ButtonAssign = new Button();
        private readonly Button ButtonRemove = new Button();
        private readonly TextBox TextBoxSolution = new TextBox();
        private readonly Button ButtonBrowse = new Button();
        private readonly Button ButtonSave = new Button();
        private readonly Button ButtonTestRun = new Button();
        private readonly Button ButtonTestWalk = new Button();
        private readonly CheckBox CheckSkipScreenshots = new CheckBox();
        private readonly Label LabelStatus = new Label();
        private readonly Button ButtonClose = new Button();

        public FormDeveloper()
        {
            Name = "FormDeveloper";
            Text = Strings.Get("Developer_Form_Text");
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(720, 500);

            ListBoxRoster.Name = "ListBoxRoster";
            ListBoxRoster.Location = new Point(20, 20);
            ListBoxRoster.Size = new Size(300, 300);
            // Only the shown text changes, adding a check mark after each developer's name; the
            // items stay entries so SetDeveloper can read UserId from the selection.
            ListBoxRoster.Format += (_, e) =>
            {
                if (e.ListItem is DeveloperRosterEntry entry)
                {
                    e.Value = entry.IsDeveloper ? entry.Username + " ✓" : entry.Username;
                }
            };

            // Place adds each button to Controls itself, which is why no button appears in the
            // AddRange call below.
            Place(ButtonAssign, "ButtonAssign", "Developer_ButtonAssign_Text", new Point(20, 330));
            Place(ButtonRemove, "ButtonRemove", "Developer_ButtonRemove_Text", new Point(180, 330));
            ButtonAssign.Click += (_, _) => SetDeveloper(true);
            ButtonRemove.Click += (_, _) => SetDeveloper(false);

            var labelSolution = new Label { Text = Strings.Get("Developer_LabelSolution_Text"), Location = new Point(340, 20), AutoSize = true };
            TextBoxSolution.Name = "TextBoxSolution";
            TextBoxSolution.Location = new Point(340, 44);
            TextBoxSolution.Width = 360;
            Place(ButtonBrowse, "ButtonBrowse", "Developer_ButtonBrowse_Text", new Point(340, 76));
            Place(ButtonSave, "ButtonSave", "Developer_ButtonSave_Text", new Point(500, 76));
            ButtonBrowse.Click += ButtonBrowse_Click;
            ButtonSave.Click += ButtonSave_Click;

            Place(ButtonTestRun, "ButtonTestRun", "Developer_ButtonTestRun_Text", new Point(340, 150));
            Place(ButtonTestWalk, "ButtonTestWalk", "Developer_ButtonTestWalk_Text", new Point(500, 150));
            CheckSkipScreenshots.Name = "CheckSkipScreenshots";
            CheckSkipScreenshots.Text = Strings.Get("Developer_CheckSkipScreenshots_Text");
            CheckSkipScreenshots.Location = new Point(500, 192);
            CheckSkipScreenshots.AutoSize = true;
            // A test run always passes false for skipping screenshots; the check box only reaches
            // the walk.
            ButtonTestRun.Click += (_, _) => TestModeLaunch.Restart(this, walk: false, skipScreenshots: false);
            ButtonTestWalk.Click += (_, _) => TestModeLaunch.Restart(this, walk: true, skipScreenshots: CheckSkipScreenshots.Checked);

            LabelStatus.Name = "LabelStatus";
            LabelStatus.Location = new Point(20, 380);
            LabelStatus.Size = new Size(680, 60);

            Place(ButtonClose, "ButtonClose", "Developer_ButtonClose_Text", new Point(560, 450));
            ButtonClose.Click += (_, _) => Close();

            Controls.AddRange(new Control[] { ListBoxRoster, labelSolution, TextBoxSolution, CheckSkipScreenshots, LabelStatus });
            // The saved path and the roster are read when the form loads, not while it is being
            // built.
            Load += (_, _) =>
            {
                TextBoxSolution.Text = DeveloperSettingsStore.SolutionBrowse;
                LoadRoster();
            };
        }

        /// <summary>A separate copy for the screen check.</summary>
        public static FormDeveloper OpenForScreenCheck()
        {
            return new FormDeveloper();
        }

        private void LoadRoster()
        {
            // Keeps the selected user's id so the same person is selected again after Items.Clear
            // drops the selection; 0 when nothing was selected.
            int selected = ListBoxRoster.SelectedItem is DeveloperRosterEntry current ? current.UserId : 0;
            ListBoxRoster.Items.Clear();
            foreach (DeveloperRosterEntry entry in new UsersDatabase().ListDeveloperRoster())
            {
                int index = ListBoxRoster.Items.Add(entry);
                if (entry.UserId == selected)
                {
                    ListBoxRoster.SelectedIndex = index;
                }
            }
        }

        private void SetDeveloper(bool makeDeveloper)
        {
            // Without a selected entry there is nothing to change.
            if (!(ListBoxRoster.SelectedItem is DeveloperRosterEntry target))
            {
                return;
            }
            // With no current user the actor is passed as not a developer.
            bool actorIsDeveloper = UserContext.Current?.IsDeveloper ?? false;
            bool changed = new UsersDatabase().TrySetDeveloper(actorIsDeveloper, target.UserId, makeDeveloper, out DeveloperRoleRules.ChangeResult result);
            // LastDeveloper and ActorIsNotDeveloper have their own messages; any other result
            // clears the status when the change was made and shows the denied message when it was
            // not.
            switch (result)
            {
                case DeveloperRoleRules.ChangeResult.LastDeveloper:
                    LabelStatus.Text = Strings.Get("Developer_MsgLastDeveloper");
                    break;
                case DeveloperRoleRules.ChangeResult.ActorIsNotDeveloper:
                    LabelStatus.Text = Strings.Get("Developer_MsgAssignDenied");
                    break;
                default:
                    LabelStatus.Text = changed ? string.Empty : Strings.Get("Developer_MsgAssignDenied");
                    break;
            }
            // Reloads after every attempt, made or refused, so the check marks match the stored
            // roles.
            LoadRoster();
        }

        private void ButtonBrowse_Click(object sender, EventArgs e)
        {
            // The filter offers only .sln files, and CheckFileExists makes the dialog reject a
            // name of a file that does not exist.
            using (var dialog = new OpenFileDialog { Filter = "Solution (*.sln)|*.sln", CheckFileExists = true })
            {
                if (OwnedDialog.ShowFileDialog(this, dialog) == DialogResult.OK)
                {
                    TextBoxSolution.Text = dialog.FileName;
                }
            }
        }

        private void ButtonSave_Click(object sender, EventArgs e)
        {
            // The store decides whether the typed path is kept; on false the text stays in the box
            // and the no-solution message is shown.
            LabelStatus.Text = DeveloperSettingsStore.TrySaveSolutionBrowse(TextBoxSolution.Text)
                ? string.Empty
                : Strings.Get("Developer_MsgNoSolution");
        }

        /// <summary>
        /// Gives a button its name, its text looked up by key, a fixed 150 by 34 size and the given
        /// position, then adds it to the form.
        /// </summary>
        private void Place(Button button, string name, string textKey, Point location)
        {
            button.Name = name;
            button.Text = Strings.Get(textKey);
            button.Location = location;
            button.Size = new Size(150, 34);
            Controls.Add(button);
        }
    }
}
