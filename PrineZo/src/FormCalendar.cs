/*
 * Drives the church calendar window: it builds the form, adds extra buttons to the bottom bar and
 * the email card, attaches tooltips, and shows a preview of the current month's calendar. The
 * preview comes from one of two sources. Real tenants get the first page of the newest calendar
 * PDF in the tenant's calendar folder. Demo tenants get a month image drawn from demo entries.
 * Swapping preview images always disposes the old bitmap after the new one is assigned. Helpers
 * also cover matching a typed name to a single birthday row, clamping progress values and finding
 * the month of Easter.
 */
using System;
using System.IO;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using Word = Microsoft.Office.Interop.Word;
using Office = Microsoft.Office.Core;
using PrineZo.CustomControls;
using PrineZo.Security;
using PrineZo.UI;

namespace PrineZo
{
    public partial class FormCalendar : Form
    {
        /// <summary>Mini calendar fields — no year column, always 1900.</summary>
        public const int DefaultYear = 1900;
        private PersonNameContactControl _birthdayNames;
        private bool _applyingBirthdayName;
        private TextBox _birthdayNameCaret;
        private int _birthdayRowId;
        private int _birthdayPersonId;
        private int _anniversaryRowId;
        private int _anniversaryHusbandPersonId;
        private int _anniversaryWifePersonId;
        private bool _anniversaryCoupleLoaded;
        private RockPillButton _buttonBirthdayClear;
        private bool _myEmailTipShown;
        private Label _birthdayYearLabel;
        private TextBox _birthdayYear;

        private IContainer components;
        private RockPillButton ButtonBirthdayAnniversaryDelete;
        private RockPillButton ButtonCreateMonthlyCalendar;
        private RockPillButton ButtonCalendarEventClose;
        private RockCardPanel GroupBoxAddBirthdayAnniversary;
        private Label LabelAnniversaryLocked;
        private RadioButton RadioButtonSelectAnniversary;
        private Label LabelBirthdayLocked;
        private RadioButton RadioButtonSelectBirthday;
        private CheckBox CheckBoxEventsBirthdays;
        private Label LabelEventsBirthdaysLocked;
        private Label LabelEventsChurchEventsLocked;
        private CheckBox CheckBoxEventsChurchEvents;
        private Label LabelEventsWorshipServicesLocked;
        private CheckBox CheckBoxEventsWorshipServices;
        private TextBox TextBoxBirthdayAnniversaryFirstNameOne;
        private TextBox TextBoxBirthdayAnniversaryLastName;
        private Label LabelLastName;
        private Label LabelFirstNameOne;
        private Label label1;
        private RockPillButton ButtonEventsBirthdayAnniversarySave;
        private Label LabelBirthdayAnniversaryShowOnCalendarLocked;
        private CheckBox CheckBoxBirthdayAnniversaryShowOnCalendar;
        private Label LabelFirstNameTwo;
        private TextBox TextBoxBirthdayAnniversaryFirstNameTwo;
        private RockPillButton ButtonBirthdaySearch;
        private ProgressBar ProgressBarCalendarCreation;
        private RockCardPanel GroupBoxCreateNewCalendar;
        private RockCardPanel groupBox2;
        private NumericUpDown NumericUpDownBirthdayAnniversaryDay;
        private Label label2;
        private ComboBox ComboBoxBirthdayAnniversaryMonth;
        private Label LabelEventsAnniversariesLocked;
        private CheckBox CheckBoxEventsAnniversaries;
        private RockPillButton ButtonEmailCalendar;
        private RockPillButton ButtonViewCalendar;
        private ProgressBar ProgressBarEmailCalendarToMelronorInfo;
        private RockPillButton ButtonPrintCalendar;
        private RockPillButton ButtonHelp;
        private RockPillButton ButtonPlanTheYear;
        private RockCardPanel GroupBoxEmailCalendar;
        private Label label10;
        private TextBox TextBoxCalendarEmail;
        private PictureBox PictureBoxCalendarView;
        private RockPillButton ButtonShowCreateNewCalendar;
        private RockPillButton ButtonEventRsvps;
        private RockPillButton ButtonServingSchedule;
        private RockPillButton ButtonChurchEvents;
        private RockPillButton ButtonWallCalendar;
        private RockPillButton ButtonShowAddBirthdayAnniversary;
        private RockPillButton ButtonCancelBirthdayAnniversary;
        private RockPillButton ButtonCancelCreateNewCalendar;
        private RockPillButton ButtonChurchEmail;
        private RockPillButton ButtonCalendarEmailMine;
        private ToolTip ToolTipCalendar;
        private RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Panel PanelBody;
        private RockBottomBar RockBottomBar;

        /// <summary>
        /// Resolves the current calendar row (with id) by matching the typed
        /// last name (and first name, if any) against birthdays loaded from
        /// the database.
        /// Returns 0 when there is no single unambiguous match.
        /// </summary>
        private int FindBirthdayRowByName()
        {
            string last = TextBoxBirthdayAnniversaryLastName.Text.Trim();
            string first = TextBoxBirthdayAnniversaryFirstNameOne.Text.Trim();
            if (last.Length == 0)
            {
                return 0;
            }

            var matches = new System.Collections.Generic.List<PrineZoDatabase.Birthday>();
            // Months 1 to 12 are each queried separately; each result maps a day to that day's
            // list of birthdays.
            for (int month = 1; month <= 12; month++)
            {
                foreach (var day in PrineZoDatabase.Instance.GetBirthdaysForMonth(month).Values)
                {
                    foreach (var cand in day)
                    {
                        bool lastEq = string.Equals((cand.LastName ?? string.Empty).Trim(), last, StringComparison.OrdinalIgnoreCase);
                        bool firstEq = first.Length == 0 || string.Equals((cand.FirstName ?? string.Empty).Trim(), first, StringComparison.OrdinalIgnoreCase);
                        // The Exists check removes duplicates by ID, so one row that comes back
                        // from more than one month query still counts as a single match.
                        if (lastEq && firstEq && cand.ID > 0 && !matches.Exists(m => m.ID == cand.ID))
                        {
                            matches.Add(cand);
                        }
                    }
                }
            }

            return matches.Count == 1 ? matches[0].ID : 0;
        }

        public static FormCalendar Instance => _instance;

        #region Private Methods
        /// <summary>
        /// Holds Missing.Value, which COM interop takes for an omitted optional argument in Word
        /// calls.
        /// </summary>
        object missing = System.Reflection.Missing.Value;

        public FormCalendar()
        {
            // InitializeComponent must run first: the helpers below add controls to RockBottomBar
            // and GroupBoxEmailCalendar and resize them, and those controls exist only after it
            // runs.
            InitializeComponent();
            AddMonthlyNewsletterButton();
            LorleVelToolTips.Attach(this);
            AddCalendarTestEmailButton();

            PlaceBirthdayDateBlock();
            // Refresh translated f:name fragments after the field widgets are reparented.
            RockMnemonic.Apply(this);
            SetupBirthdayNameSuggestions();

            // The preview is loaded last, after the layout and tooltips are set.
            DisplayLatestCalendarInPictureBox();
        }

        /// <summary>
        /// Opens the Year Plan form for users allowed to update or approve
        /// the year plan.
        /// </summary>
        private void ButtonPlanTheYear_Click(object sender, EventArgs e)
        {
            // Either permission is enough; the message is shown only when the user has neither.
            if (!UserContext.CanUpdate("YearPlan") &&
                !UserContext.CanUpdate("YearPlanApprove"))
            {
                OwnedDialog.ShowMessage(
                    this,
                    Strings.Get("YearPlan_NoPermission"),
                    Strings.Get("YearPlan_Form_Text"));
                return;
            }

            // The using block disposes the year plan form once OwnedDialog.Show returns.
            using (var form = new Forms.FormYearPlan())
            {
                OwnedDialog.Show(this, form);
            }
        }

        // Adds a bottom-bar button that opens the monthly newsletter composer.
        private void AddMonthlyNewsletterButton()
        {
            var btn = new RockPillButton
            {
                Name = "ButtonWriteMonthlyNewsletter",
                Text = Strings.Get("Newsletter_OpenFromCalendar"),
                Font = new Font("Segoe UI Semibold", 11F),
                Location = new Point(400, 12),
                Size = new Size(248, 48),
                CenterText = true,
                IsLight = true,
                ForeColor = RockTheme.Header
            };
            // A new compose form is created on each click and disposed when the dialog call
            // returns, so no composer state carries over between clicks.
            btn.Click += (_, __) =>
            {
                using (var f = new FormNewsletterCompose(false))
                {
                    OwnedDialog.Show(this, f);
                }
            };
            RockBottomBar.Controls.Add(btn);
        }

        private void AddCalendarTestEmailButton()
        {
            // The card is made 368 pixels tall and the progress bar moved to y 300, so the new
            // 48-pixel button at y 236 (ending at 284) sits above the bar without overlap.
            GroupBoxEmailCalendar.Size = new Size(GroupBoxEmailCalendar.Width, 368);
            ProgressBarEmailCalendarToMelronorInfo.Location = new Point(16, 300);

            var button = new RockPillButton
            {
                Name = "ButtonCalendarSendTestEmail",
                Text = Strings.Mail_ButtonSendTestEmail_Text,
                Font = new Font("Segoe UI Semibold", 15F),
                Location = new Point(16, 236),
                Size = new Size(340, 48),
                CenterText = true,
                IsLight = true,
                ForeColor = RockTheme.Header,
                TabIndex = 6,
                UseVisualStyleBackColor = false
            };
            // The tooltip is attached here because this button is created after the constructor's
            // LorleVelToolTips.Attach call.
            LorleVelToolTips.Set(button, "Calendar_ButtonCalendarSendTestEmail_ToolTip", false);
            button.Click += ButtonCalendarSendTestEmail_Click;
            GroupBoxEmailCalendar.Controls.Add(button);
        }

        private void ButtonCalendarSendTestEmail_Click(object sender, EventArgs e)
        {
            // When no usable destination is found the method returns with no prompt.
            if (!TryCalendarDestination(out string to))
            {
                return;
            }

            string answer = PrineZoMain.Instance.PromptForResponse(
                "Send test email",
                "Send a short test message with no attachment to " + to + "?",
                "Yes",
                false,
                string.Empty,
                "No",
                false);
            // Only the exact "Yes" answer sends; any other response, including closing the prompt,
            // cancels.
            if (answer != "Yes")
            {
                return;
            }

            MinistryOutboundMail.SendOutcome outcome = MinistryOutboundMail.SendTest(to);
            // A declined send returns with no second prompt; otherwise the title depends on
            // whether the message was accepted, and the body is the outcome's own text.
            if (outcome.Declined)
            {
                return;
            }
            PrineZoMain.Instance.PromptForResponse(
                outcome.Accepted ? "Email accepted" : "Email not sent",
                outcome.UserText,
                "OK",
                false);
        }

        /// <summary>
        /// Refreshes the visible calendar preview and the recipient address
        /// for the currently active church.
        /// </summary>
        public void ShowActiveChurchPreview()
        {
            try
            {
                // Demo drawing is used only when demo capture is applied and the current tenant is
                // a demo tenant; every other case reads the tenant's PDF folder.
                if (DemoCaptureMinistry.IsApplied &&
                    DemoChurchSeed.IsDemoTenant(ChurchTenantService.Instance.Current))
                {
                    ShowDemoMonthPreview();
                }
                else
                {
                    DisplayLatestCalendarInPictureBox();
                }
            }
            catch (Exception ex)
            {
                // Any failure while building the preview is logged and leaves the picture box
                // empty rather than showing a stale image.
                SimpleFileLogger.LogError("Could not show the active church calendar.", ex);
                ClearCalendarPicture();
            }

            // In demo mode the recipient box is always set to the demo address. Outside demo mode
            // it is replaced by the ministry address only when it still holds that same demo
            // address, compared ignoring case and surrounding spaces; any other typed address is
            // kept.
            if (DemoCaptureMinistry.IsApplied)
            {
                TextBoxCalendarEmail.Text = "office@example.org";
            }
            else if (string.Equals(
                (TextBoxCalendarEmail.Text ?? string.Empty).Trim(),
                "office@example.org",
                StringComparison.OrdinalIgnoreCase))
            {
                TextBoxCalendarEmail.Text = EmailPrefill.MinistryEmailAddress();
            }
        }

        private void DisplayLatestCalendarInPictureBox()
        {
            string folder = ChurchTenantService.Instance.CalendarFolder;
            // A blank or missing folder clears the preview, so a tenant without calendars shows
            // nothing instead of another tenant's image.
            if (string.IsNullOrWhiteSpace(folder) || !Directory.Exists(folder))
            {
                ClearCalendarPicture();
                return;
            }

            string[] files = Directory.GetFiles(folder, ChurchTenantService.Instance.CalendarPdfSearchPattern);
            if (files.Length == 0)
            {
                ClearCalendarPicture();
                return;
            }

            // "Most recent" is chosen by file creation time, not by file name or last write time.
            string mostRecentFile = files.OrderByDescending(f => File.GetCreationTime(f)).First();
            // The chosen file is published before it is rasterized, so Publish runs even if
            // drawing the page fails later.
            ChurchMonthCalendar.Publish(mostRecentFile);

            // Show the PDF's own rasterized first page.
            Utilities.Instance.ShowPdfFirstPage(PictureBoxCalendarView, mostRecentFile);
            PictureBoxCalendarView.SizeMode = PictureBoxSizeMode.Zoom;
        }

        private void ShowDemoMonthPreview()
        {
            DateTime today = DateTime.Today;
            IReadOnlyList<DemoCalendarEntry> entries =
                DemoChurchSeed.LoadMonthEntries(today.Year, today.Month);
            // When the demo data has no entries for this month, sample entries for the same year
            // and month are used instead.
            if (entries.Count == 0)
            {
                entries = DemoCalendarSamples.Entries(today.Year, today.Month);
            }

            Bitmap generated = DemoMonthCalendarImage.Draw(
                ChurchTenantService.Instance.ShortName,
                today.Year,
                today.Month,
                entries);
            // The old image is kept, the new one assigned, and only then is the old one disposed,
            // so the picture box never points at a disposed bitmap.
            Image previous = PictureBoxCalendarView.Image;
            PictureBoxCalendarView.SizeMode = PictureBoxSizeMode.Zoom;
            PictureBoxCalendarView.Image = generated;
            previous?.Dispose();
        }

        private void ClearCalendarPicture()
        {
            // Detach first, then dispose, for the same reason as in the demo preview.
            Image previous = PictureBoxCalendarView.Image;
            PictureBoxCalendarView.Image = null;
            previous?.Dispose();
        }
        private void UpdateProgressBar(ProgressBar progressBar, int incValue)
        {
            // Clamps the sum to 0..100 and writes it to the calendar creation bar. For example, a
            // value of 95 plus 10 gives 105 and is set to 100, and 3 minus 10 gives 0.
            int newValue = progressBar.Value + incValue;

            if (newValue >= 0 && newValue <= 100)
            {
                //Update ProgressBar value inside bounds
                ProgressBarCalendarCreation.Value = newValue;
            }
            else if (newValue > 100) //we can set to max
            {
                //out of bounds, set to max
                ProgressBarCalendarCreation.Value = 100;
            }
            else
            {
                //out of bounds, set to 0
                ProgressBarCalendarCreation.Value = 0;
            }
        }


        /// <summary>
        /// Returns the month of Gregorian Easter Sunday for the given year, either 3 (March) or 4
        /// (April), using only integer division and remainders. For 2024: a=10, b=20, c=24, d=5,
        /// e=0, f=1, g=6, h=4, i=6, k=0, r=5, m=0, so n=(4+5+114)/31=3, which is March. The day
        /// would be (123 % 31)+1=31, although only the month is returned.
        /// </summary>
        public int GetEasterMonth(int year)
        {
            int a, b, c, d, e, f, g, h, i, k, r, m, n;
            a = year % 19;
            b = year / 100;
            c = year % 100;
            d = b / 4;
            e = b % 4;
            f = (b + 8) / 25;
            g = (b - f + 1) / 3;
            h = (19 * a + b - d - g + 15) % 30;
            i = c / 4;
            k = c % 4;
            r = (32 + 2 * e + 2 * i - h - k) % 7;
            m = (a + 11 * h + 22 * r) / 451;
            n = (h + r - 7 * m + 114) / 31;
            return n;
        }

        /// <summary>
        /// The unchecked cast is required because 0x800706B5 is above int.MaxValue; it lets the
        /// constant be compared with a COMException HResult, which is a signed int.
        /// </summary>
        private const int WordAlreadyClosed = unchecked((int)0x800706B5); // RPC_S_SERVER_UNAVAILABLE
        private const string OpeningCaption = "Opening…";

        #endregion
    }
}
