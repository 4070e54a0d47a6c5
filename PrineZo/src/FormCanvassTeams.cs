/*
 * Builds a three-column window for canvassing the streets of a class or group: the left column
 * lists streets drawn from the loaded stops, the middle column manages canvass teams and which
 * listed people are on them, and the right column records what happened at the selected door.
 * Outside sample mode, LoadReal runs after the form is first shown and again after most saves,
 * rebuilding the streets, stops, teams, member names, people and serving-team lists from the
 * databases. _teamId carries the team being worked on from one handler to the next. _stopRows
 * feeds the stop list, the street labels and the printed walk sheet. Door saves run a preview and
 * then a commit off the UI thread, guarded by _busy, and may first ask the user to pick an
 * existing person. Layout is sized by hand: FitColumns measures every row of each column so the
 * scrolling body grows to the tallest one.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;
using PrineZo.HelpForms;
using PrineZo.UI;
using PrineZo.Security;

namespace PrineZo
{
    /// <summary>
    /// Sunday School canvassing: the streets of a class or group, its canvass teams (optionally
    /// filled from a serving team), and the results recorded at each door.
    /// </summary>
    public class FormCanvassTeams : Form
    {
        /// <summary>
        /// When true, fixed demonstration rows are shown and LoadReal never runs. Most handlers
        /// stop once they have set a status message, while door saves pass the flag on to the
        /// preview and commit.
        /// </summary>
        private readonly bool _sample;
        /// <summary>
        /// When positive, the class id takes precedence over _groupId in LoadRealCore and
        /// LoadPeople. Both ids are passed through to team listing and team saving.
        /// </summary>
        private readonly int _classId;
        private readonly int _groupId;
        /// <summary>
        /// Blocks re-entry into the async SaveDoor and SaveStepsOnly while a background save is
        /// being awaited. Both handlers share it, so neither can start while the other is running.
        /// </summary>
        private bool _busy;
        /// <summary>
        /// The team being worked on, with 0 meaning none. It is set by SelectTeam, SaveTeam,
        /// SaveChecked and GiveStreet, cleared by NewTeam, and LoadReal tries to select the same
        /// team again after a reload.
        /// </summary>
        private int _teamId;

        private readonly ListBox _streets = new ListBox();
        private readonly ListBox _teams = new ListBox();
        private readonly CheckedListBox _listPeople = new CheckedListBox();
        /// <summary>
        /// Maps a team id to the (person id, display label) pairs of its members. It is rebuilt in
        /// LoadRealCore, and SyncChecks uses it to list outsiders while TeamSheetLabels uses it to
        /// print member names.
        /// </summary>
        private readonly Dictionary<int, List<(int, string)>> _memberNames = new Dictionary<int, List<(int, string)>>();
        private readonly ListBox _stops = new ListBox();
        private readonly TextBox _teamName = new TextBox();
        private readonly ComboBox _serving = new ComboBox();
        private readonly TextBox _note = new TextBox();
        private readonly TextBox _prayer = new TextBox();
        private readonly TextBox _phone = new TextBox();
        private readonly TextBox _email = new TextBox();
        private readonly TextBox _homeCount = new TextBox();
        private readonly TextBox _interests = new TextBox();
        private readonly RockToggle _churchHome = new RockToggle();
        private readonly RockToggle _consent = new RockToggle();
        private readonly CanvassStepToggles _steps = new CanvassStepToggles();
        private readonly Label _status = new Label();
        private readonly PrineZo.CustomControls.PersonNameContactControl _people = new PrineZo.CustomControls.PersonNameContactControl();
        /// <summary>
        /// The stops loaded for the class or group, or the sample stops. RefreshStops wraps each
        /// one for the stop list, LabelStreets reads team ids from them, and PrintSheet filters
        /// them by team.
        /// </summary>
        private readonly List<CanvassStopRow> _stopRows = new List<CanvassStopRow>();

        public FormCanvassTeams(bool sample, int classId, int groupId, string title)
        {
            PrineZo.UI.LorleVelToolTips.Set(_streets, "CanvassTeams_ListClassStreets_ToolTip");
            PrineZo.UI.LorleVelToolTips.Set(_teams, "CanvassTeams_ListCanvassTeams_ToolTip");
            PrineZo.UI.LorleVelToolTips.Set(_stops, "CanvassTeams_ListCanvassStops_ToolTip");
            PrineZo.UI.LorleVelToolTips.Set(_teamName, "CanvassTeams_TextTeamName_ToolTip");
            PrineZo.UI.LorleVelToolTips.Set(_serving, "CanvassTeams_ComboServingTeam_ToolTip");
            PrineZo.UI.LorleVelToolTips.Set(_note, "CanvassTeams_TextVisitNote_ToolTip");
            PrineZo.UI.LorleVelToolTips.Set(_prayer, "CanvassTeams_TextPrayerLine_ToolTip");
            PrineZo.UI.LorleVelToolTips.Set(_phone, "CanvassTeams_TextDoorPhone_ToolTip");
            PrineZo.UI.LorleVelToolTips.Set(_email, "CanvassTeams_TextDoorEmail_ToolTip");
            PrineZo.UI.LorleVelToolTips.Set(_homeCount, "CanvassTeams_TextPeopleInHome_ToolTip");
            PrineZo.UI.LorleVelToolTips.Set(_interests, "CanvassTeams_TextInterests_ToolTip");
            _sample = sample;
            _classId = classId;
            _groupId = groupId;
            Text = Strings.Get("Canvass_TeamsFormTitle");
            Name = nameof(FormCanvassTeams);
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            Font = new Font("Segoe UI", 11F);
            BackColor = RockTheme.Page;
            FormBorderStyle = FormBorderStyle.Sizable;
            MaximizeBox = true;
            MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(1200, 760);
            MinimumSize = SizeFromClientSize(new Size(1000, 620));
            var header = new RockHeaderBar { Dock = DockStyle.Top, Height = 48 };
            // The header shows the passed title, or the localized heading when the title is blank.
            // UseMnemonic is false so an ampersand in a class name is shown as typed rather than
            // turned into an access key.
            header.Controls.Add(new Label
            {
                Name = "LabelCanvassTeamTitle",
                Text = string.IsNullOrWhiteSpace(title) ? Strings.Get("Canvass_TeamsHeading") : title,
                Dock = DockStyle.Fill,
                ForeColor = RockTheme.HeaderText,
                BackColor = RockTheme.Header,
                Font = new Font("Segoe UI Semibold", 16F),
                TextAlign = ContentAlignment.MiddleLeft,
                AutoEllipsis = true,
                Padding = new Padding(16, 0, 16, 0),
                UseMnemonic = false
            });
            var bottom = new RockBottomBar { Dock = DockStyle.Bottom, Height = 72 };

            // Close starts Pad pixels in from the right edge, and Help sits 12 pixels to its left.
            // For the 1200-wide client, right = 1200 - 16 - 140 = 1044 and helpAt = 1044 - 12 -
            // 140 = 892. RefitButtons recomputes both positions whenever the form is resized.
            int right = ClientSize.Width - Pad - ButtonWidth;
            int helpAt = right - 12 - HelpButtonWidth;
            // The three bar buttons pass wrap false, so Make leaves them undocked and they keep
            // the explicit Bounds set here instead of filling a cell.
            var print = Make("ButtonPrintTeamSheet", Strings.Get("Canvass_Print"), "Canvass_Print_ToolTip",
                (_, __) => PrintSheet(), false);
            print.Bounds = new Rectangle(Pad, ButtonTop, PrintButtonWidth, ButtonHeight);
            var help = Make("ButtonTeamCanvassHelp", Strings.Get("Canvass_Help"), "Canvass_Help_ToolTip",
                (_, __) => FormGeneralHelp.Show(this, Strings.Get("Canvass_HelpTitle"), Strings.Get("Canvass_HelpBody"), "Classes"), false);
            help.IsDanger = true;
            help.ForeColor = RockTheme.Danger;
            help.Bounds = new Rectangle(helpAt, ButtonTop, HelpButtonWidth, ButtonHeight);
            var close = Make("ButtonTeamCanvassClose", Strings.Get("Canvass_Close"), "Canvass_Close_ToolTip",
                (_, __) => Close(), false);
            close.Bounds = new Rectangle(right, ButtonTop, ButtonWidth, ButtonHeight);
            bottom.Controls.Add(print);
            bottom.Controls.Add(help);
            bottom.Controls.Add(close);

            _status.Name = "LabelTeamCanvassStatus";
            _status.Dock = DockStyle.Bottom;
            _status.Height = 52;
            _status.Padding = new Padding(16, 6, 16, 6);
            _status.TextAlign = ContentAlignment.MiddleLeft;
            _status.ForeColor = RockTheme.Label;
            // This placeholder stays until a load failure or a user action replaces it.
            _status.Text = Strings.Get("Canvass_NoDirectory");

            // FixedSize growth stops the grid from adding cells beyond the three declared columns.
            var columns = new TableLayoutPanel
            {
                Name = "TableCanvassTeams",
                ColumnCount = 3,
                RowCount = 1,
                Padding = new Padding(12, 8, 4, 8),
                Margin = new Padding(0),
                BackColor = RockTheme.Page,
                GrowStyle = TableLayoutPanelGrowStyle.FixedSize
            };
            // FitColumns assumes the third column gets exactly 40% of the width when it works out
            // the minimum grid width, so changing these shares means changing that calculation
            // too.
            columns.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 28F));
            columns.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 32F));
            columns.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 40F));
            columns.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));

            _streets.Name = "ListClassStreets";
            // Turning IntegralHeight off lets each list box take whatever height its row gives it,
            // instead of snapping to a whole number of items.
            _streets.IntegralHeight = false;
            _streets.HorizontalScrollbar = true;
            _streets.MinimumSize = new Size(160, 96);
            var streetsLayout = Column("ColumnStreets");
            AddAuto(streetsLayout, Heading("LabelStreetsForClass", Strings.Get("Canvass_StreetsForClass")));
            AddFill(streetsLayout, _streets);

            _teams.Name = "ListCanvassTeams";
            _teams.IntegralHeight = false;
            _teams.HorizontalScrollbar = true;
            _teams.MinimumSize = new Size(160, 72);
            // Changing the team selection loads that team's name into the box, updates _teamId,
            // and re-ticks the people list through SyncChecks.
            _teams.SelectedIndexChanged += (_, __) => SelectTeam();
            _teamName.Name = "TextTeamName";
            _teamName.MinimumSize = new Size(120, 28);
            _serving.Name = "ComboServingTeam";
            // DropDownList limits the serving-team choice to the listed items, so SelectedItem is
            // either a ServingItem or nothing.
            _serving.DropDownStyle = ComboBoxStyle.DropDownList;
            _serving.MinimumSize = new Size(120, 28);
            var saveTeam = Make("ButtonSaveTeam", Strings.Get("Canvass_SaveTeam"), "Canvass_SaveTeam_ToolTip",
                (_, __) => SaveTeam(), true);
            var giveStreet = Make("ButtonGiveStreet", Strings.Get("Canvass_GiveStreet"), "Canvass_GiveStreet_ToolTip",
                (_, __) => GiveStreet(), true);
            // Rows are created in the order the Add helpers are called: heading, team list (which
            // takes the spare height), name label and box, serving label and combo, then the
            // buttons, the people heading, a fixed 160-pixel people list, and the add-checked
            // button.
            var teamsLayout = Column("ColumnTeams");
            AddAuto(teamsLayout, Heading("LabelTeamsColumn", Strings.Get("Canvass_TeamsColumn")));
            AddFill(teamsLayout, _teams);
            AddAuto(teamsLayout, Field("LabelTeamName", Strings.Get("Canvass_TeamName")));
            AddFixed(teamsLayout, _teamName, 36);
            AddAuto(teamsLayout, Field("LabelServingTeam", Strings.Get("Canvass_ServingTeam")));
            AddFixed(teamsLayout, _serving, 36);
            AddAuto(teamsLayout, Make("ButtonNewTeam", Strings.Get("Canvass_NewTeam"), "Canvass_NewTeam_ToolTip",
                (_, __) => NewTeam(), true));
            AddAuto(teamsLayout, saveTeam);
            AddAuto(teamsLayout, giveStreet);
            _listPeople.Name = "CheckedListClassPeople";
            // CheckOnClick ticks an item on the first click, instead of needing one click to
            // select it and another to tick it.
            _listPeople.CheckOnClick = true;
            _listPeople.IntegralHeight = false;
            _listPeople.HorizontalScrollbar = true;
            PrineZo.UI.LorleVelToolTips.Set(_listPeople, "Canvass_ListPeople_ToolTip");
            AddAuto(teamsLayout, Heading("LabelClassPeople", Strings.Get("Canvass_ClassPeople")));
            AddFixed(teamsLayout, _listPeople, 160);
            AddAuto(teamsLayout, Make("ButtonAddCheckedPeople", Strings.Get("Canvass_AddChecked"), "Canvass_AddChecked_ToolTip",
                (_, __) => SaveChecked(), true));

            _stops.Name = "ListCanvassStops";
            _stops.IntegralHeight = false;
            _stops.HorizontalScrollbar = true;
            _stops.MinimumSize = new Size(200, 96);
            // Selecting a stop loads only its note and outreach steps into the editors. The phone,
            // email, count, interest and toggle fields keep whatever was typed last.
            _stops.SelectedIndexChanged += (_, __) => ShowStop();
            // This panel holds the person-name editor. Its 360-pixel minimum width also feeds the
            // minimum grid width in FitColumns.
            var names = new Panel
            {
                Name = "PanelTeamNames",
                MinimumSize = new Size(360, 80),
                Margin = new Padding(0, 4, 8, 4)
            };
            _people.Name = "PersonPicker";
            _people.PlaceNamesOnly(names, 0, 0, 360);
            // Keeps the picker at least 360 by 76 pixels, and calls SetBounds only when the size
            // has actually changed, so no layout pass is started for a resize that has no effect.
            names.Resize += (_, __) =>
            {
                int w = Math.Max(360, names.ClientSize.Width);
                int h = Math.Max(76, names.ClientSize.Height);
                if (_people.Width != w || _people.Height != h)
                    _people.SetBounds(0, 0, w, h);
            };
            _note.Name = "TextVisitNote";
            _note.Multiline = true;
            _note.ScrollBars = ScrollBars.Vertical;
            _note.MinimumSize = new Size(160, 56);
            _prayer.Name = "TextPrayerLine";
            _prayer.MinimumSize = new Size(160, 28);
            _phone.Name = "TextDoorPhone";
            _phone.MinimumSize = new Size(160, 28);
            _email.Name = "TextDoorEmail";
            _email.MinimumSize = new Size(160, 28);
            _homeCount.Name = "TextPeopleInHome";
            _homeCount.MinimumSize = new Size(160, 28);
            _interests.Name = "TextInterests";
            _interests.MinimumSize = new Size(160, 28);
            _churchHome.Name = "ToggleHasChurchHome";
            _churchHome.Text = Strings.Get("Canvass_HasChurchHome");
            _churchHome.Font = new Font("Segoe UI Semibold", 14F);
            _churchHome.MinimumSize = new Size(200, 48);
            _consent.Name = "ToggleConsentToContact";
            _consent.Text = Strings.Get("Canvass_Consent");
            _consent.Font = new Font("Segoe UI Semibold", 14F);
            _consent.MinimumSize = new Size(200, 48);
            PrineZo.UI.LorleVelToolTips.Set(_churchHome, "Canvass_HasChurchHome_ToolTip");
            PrineZo.UI.LorleVelToolTips.Set(_consent, "Canvass_Consent_ToolTip");
            // A 2 x 2 grid of result buttons, each passing its own result code to SaveDoor.
            // MeasureResults later sets its rows to fixed heights.
            var results = new TableLayoutPanel
            {
                Name = "TableVisitResults",
                ColumnCount = 2,
                RowCount = 2,
                Margin = new Padding(0),
                GrowStyle = TableLayoutPanelGrowStyle.FixedSize
            };
            results.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            results.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            results.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            results.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            // Each button's name embeds the result code it saves; for example, Buttonnot_home
            // saves "not_home".
            results.Controls.Add(Make("Buttontalked", Strings.Get("Canvass_Talked"), "Canvass_Result_ToolTip",
                (_, __) => SaveDoor("talked")), 0, 0);
            results.Controls.Add(Make("Buttonleft_card", Strings.Get("Canvass_LeftCard"), "Canvass_Result_ToolTip",
                (_, __) => SaveDoor("left_card")), 1, 0);
            results.Controls.Add(Make("Buttonnot_home", Strings.Get("Canvass_NotHome"), "Canvass_Result_ToolTip",
                (_, __) => SaveDoor("not_home")), 0, 1);
            results.Controls.Add(Make("Buttondo_not_return", Strings.Get("Canvass_DoNotReturn"), "Canvass_Result_ToolTip",
                (_, __) => SaveDoor("do_not_return")), 1, 1);
            var stopsLayout = Column("ColumnStops");
            AddAuto(stopsLayout, Heading("LabelStopsOnStreet", Strings.Get("Canvass_StopsOnStreet")));
            AddFill(stopsLayout, _stops);
            AddFixed(stopsLayout, names, 84);
            AddAuto(stopsLayout, Make("ButtonAddTeamPerson", Strings.Get("Canvass_AddPerson"), "Canvass_AddPerson_ToolTip",
                (_, __) => AddPerson(), true));
            AddAuto(stopsLayout, Make("ButtonLinkStop", Strings.Get("Canvass_LinkStop"), "Canvass_LinkStop_ToolTip",
                (_, __) => LinkStop(), true));
            AddAuto(stopsLayout, results);
            // The prayer and wants-visit buttons also go through SaveDoor, with their own result
            // codes.
            AddAuto(stopsLayout, Make("ButtonSavePrayer", Strings.Get("Canvass_SavePrayer"), "Canvass_SavePrayer_ToolTip",
                (_, __) => SaveDoor("prayer_request"), true));
            AddAuto(stopsLayout, Make("ButtonSaveWantsVisit", Strings.Get("Canvass_SaveVisit"), "Canvass_SaveVisit_ToolTip",
                (_, __) => SaveDoor("wants_visit"), true));
            // Allow-again does not log a door. It calls AllowVisitAgain directly and then reloads.
            AddAuto(stopsLayout, Make("ButtonAllowVisit", Strings.Get("Canvass_AllowAgain"), "Canvass_AllowAgain_ToolTip",
                (_, __) => AllowAgain(), true));
            AddAuto(stopsLayout, Field("LabelDoorPhone", Strings.Get("Canvass_Phone")));
            AddFixed(stopsLayout, _phone, 36);
            AddAuto(stopsLayout, Field("LabelDoorEmail", Strings.Get("Canvass_Email")));
            AddFixed(stopsLayout, _email, 36);
            AddAuto(stopsLayout, Field("LabelPeopleInHome", Strings.Get("Canvass_PeopleInHome")));
            AddFixed(stopsLayout, _homeCount, 36);
            AddAuto(stopsLayout, _churchHome);
            AddAuto(stopsLayout, _consent);
            AddAuto(stopsLayout, Field("LabelOutreachSteps", Strings.Get("Canvass_StepsHeading")));
            AddAuto(stopsLayout, _steps);
            AddAuto(stopsLayout, Make("ButtonSaveOutreachSteps", Strings.Get("Canvass_SaveSteps"), "Canvass_SaveSteps_ToolTip",
                (_, __) => SaveStepsOnly(), true));
            AddAuto(stopsLayout, Field("LabelInterests", Strings.Get("Canvass_Interests")));
            AddFixed(stopsLayout, _interests, 36);
            // Save-prospect is the only door save that passes an empty result code.
            AddAuto(stopsLayout, Make("ButtonSaveProspect", Strings.Get("Canvass_SaveProspect"), "Canvass_SaveProspect_ToolTip",
                (_, __) => SaveDoor(string.Empty), true));
            AddAuto(stopsLayout, Field("LabelVisitNote", Strings.Get("Canvass_Note")));
            AddFixed(stopsLayout, _note, 64);
            AddAuto(stopsLayout, Field("LabelPrayerRequest", Strings.Get("Canvass_PrayerLine")));
            AddFixed(stopsLayout, _prayer, 36);

            columns.Controls.Add(streetsLayout, 0, 0);
            columns.Controls.Add(teamsLayout, 1, 0);
            columns.Controls.Add(stopsLayout, 2, 0);
            // The column grid is not docked inside this scrolling panel. FitColumns sets the
            // grid's width and height itself, and that is what lets the body scroll both ways when
            // the window is small.
            var body = new Panel
            {
                Name = "PanelCanvassTeamsBody",
                Dock = DockStyle.Fill,
                AutoScroll = true,
                BackColor = RockTheme.Page
            };
            body.Controls.Add(columns);
            // Every time the body is resized, the grid is re-measured and resized.
            body.Resize += (_, __) => FitColumns();
            Controls.Add(body);
            Controls.Add(_status);
            Controls.Add(bottom);
            Controls.Add(header);
            PrineZo.UI.LorleVelToolTips.Attach(this);
            PrineZo.UI.RockMnemonic.Apply(this);
            // Resizing the form moves the bar buttons so Close stays pinned to the right edge.
            Resize += (_, __) => RefitButtons();
            // On Load, the window is first clamped to the screen, and only then are the buttons
            // and columns fitted against that final size.
            Load += (_, __) =>
            {
                FitToWorkingArea();
                RefitButtons();
                FitColumns();
            };
            // Sample rows are filled straight away. Real data is loaded on Shown, so the window is
            // already on screen before the database is read.
            if (_sample) FillSample();
            else Shown += (_, __) => LoadReal();

            // Sizes the column grid to the body: wide enough for the name editor in the stops
            // column, and as tall as the tallest column so the body scrolls to it. Runs two
            // passes so the measured heights settle.
            void FitColumns()
            {
                // _fitting stops FitColumns from re-entering while it is changing the grid's size.
                // A body smaller than 40 pixels in either direction, as while minimized, is not
                // fitted at all.
                if (_fitting || body.IsDisposed || body.ClientSize.Width < 40 || body.ClientSize.Height < 40)
                    return;
                _fitting = true;
                try
                {
                    // The first pass's PerformLayout gives each column its real width, and
                    // MeasureColumn reads that width. The second pass then measures again with the
                    // settled widths.
                    for (int pass = 0; pass < 2; pass++)
                    {
                        // The stops column takes 40% of the width, so the grid must be wide
                        // enough for the name editor to fit inside that share.
                        int editorMinimum = Math.Max(names.MinimumSize.Width, 360) + 24;
                        // With the 360-pixel editor minimum, editorMinimum is 384, and 384 / 0.40
                        // = 960. Adding the grid's horizontal padding of 12 + 4 gives 976, so the
                        // grid is never narrower than 976 and the body scrolls sideways below
                        // that.
                        int needed = (int)Math.Ceiling(editorMinimum / 0.40D) + columns.Padding.Horizontal;
                        int width = Math.Max(body.ClientSize.Width, needed);
                        columns.Width = width;
                        columns.PerformLayout();
                        // The grid height is the tallest measured column plus the grid's vertical
                        // padding (8 + 8) plus 8 more. It is never less than the body height, so
                        // the grid always fills the visible area.
                        int height = Math.Max(MeasureColumn(streetsLayout),
                            Math.Max(MeasureColumn(teamsLayout), MeasureColumn(stopsLayout)));
                        height += columns.Padding.Vertical + 8;
                        height = Math.Max(body.ClientSize.Height, height);
                        if (columns.Height != height)
                            columns.Height = height;
                    }
                }
                finally
                {
                    _fitting = false;
                }
            }

            // Pins Close to the bar's right edge with Help beside it, and keeps Print at the left.
            void RefitButtons()
            {
                // The buttons are not moved while the bar is under 80 pixels wide.
                if (bottom.ClientSize.Width < 80)
                    return;
                // Close keeps at least Pad pixels from the left edge. On a 1200-wide bar,
                // closeLeft is 1200 - 16 - 140 = 1044, and Help's left edge would be 1044 - 12 -
                // 140 = 892.
                int closeLeft = Math.Max(Pad, bottom.ClientSize.Width - Pad - close.Width);
                close.SetBounds(closeLeft, ButtonTop, close.Width, close.Height);
                int helpLeft = close.Left - 12 - help.Width;
                // Print ends at 16 + 220 = 236, so Help is only moved while its left edge would be
                // at 248 or more.
                if (helpLeft < print.Right + 12)
                    // Too narrow for all three; leave Help and Print where they are.
                    return;
                help.SetBounds(helpLeft, ButtonTop, help.Width, help.Height);
                if (print.Left != Pad)
                    print.SetBounds(Pad, ButtonTop, print.Width, print.Height);
            }
        }

        /// <summary>Never open larger than the user's usable desktop.</summary>
        private void FitToWorkingArea()
        {
            Rectangle area = Screen.FromControl(this).WorkingArea;
            // A window that already fits inside the working area is left where it is.
            if (Width <= area.Width && Height <= area.Height)
                return;
            // The minimum size is relaxed first, because Windows Forms would otherwise enlarge the
            // new Bounds back up to the old minimum. The new minimum is no larger than the old one
            // and no smaller than 640 x 480 (or the area, if that is larger). For example, an old
            // minimum width of 1016 on a 900-wide area becomes min(1016, max(640, 900)) = 900.
            if (MinimumSize.Width > area.Width || MinimumSize.Height > area.Height)
                MinimumSize = new Size(
                    Math.Min(MinimumSize.Width, Math.Max(MinimumFitWidth, area.Width)),
                    Math.Min(MinimumSize.Height, Math.Max(MinimumFitHeight, area.Height)));
            // The clipped size is centred inside the working area, offset from the area's left and
            // top.
            int width = Math.Min(Width, area.Width);
            int height = Math.Min(Height, area.Height);
            Bounds = new Rectangle(
                area.Left + Math.Max(0, (area.Width - width) / 2),
                area.Top + Math.Max(0, (area.Height - height) / 2),
                width,
                height);
        }

        /// <summary>
        /// These are the floor values for the relaxed minimum size in FitToWorkingArea.
        /// </summary>
        private const int MinimumFitWidth = 640;
        private const int MinimumFitHeight = 480;
        /// <summary>
        /// Pixel layout of the 72-pixel bottom bar. ButtonTop 12 with ButtonHeight 48 centres the
        /// buttons vertically, since (72 - 48) / 2 = 12.
        /// </summary>
        private const int Pad = 16;
        private const int ButtonTop = 12;
        private const int ButtonWidth = 140;
        private const int HelpButtonWidth = 140;
        private const int PrintButtonWidth = 220;
        private const int ButtonHeight = 48;
        private bool _fitting;

        /// <summary>
        /// Builds two streets, one team, two people, a "no serving team" choice, and three stops on
        /// street 1: one talked, one with no result, and one marked do-not-return. LabelStreets is
        /// not called here, so the streets show their plain names.
        /// </summary>
        private void FillSample()
        {
            _streets.Items.Add(new StreetItem(new CanvassStreetRow
            { StreetId = 1, Name = "Oak Street", ClassId = 1, OwnerName = Strings.Get("Canvass_SampleClass") }));
            _streets.Items.Add(new StreetItem(new CanvassStreetRow
            { StreetId = 2, Name = "Main Street", ClassId = 1 }));
            _teams.Items.Add(new TeamItem(new CanvassTeamRow
            { TeamId = 1, Name = Strings.Get("Canvass_SampleTeam"), ClassId = 1 }));
            _listPeople.Items.Add(new PersonChoice(1, "Steve Moon", "Lead"));
            _listPeople.Items.Add(new PersonChoice(2, "Barbara Franklin", Strings.Get("Canvass_RoleMember")));
            _serving.Items.Add(Strings.Get("Canvass_NoServingTeam"));
            _serving.SelectedIndex = 0;
            _stopRows.Add(new CanvassStopRow { StopId = 1, StreetId = 1, Street = "Oak Street",
                Address = "14 Oak Street", Result = "talked", ClassId = 1, TeamId = 1 });
            _stopRows.Add(new CanvassStopRow { StopId = 2, StreetId = 1, Street = "Oak Street",
                Address = "18 Oak Street", ClassId = 1, TeamId = 1 });
            _stopRows.Add(new CanvassStopRow { StopId = 3, StreetId = 1, Street = "Oak Street",
                Address = "22 Oak Street", DoNotReturn = true, Result = "do_not_return", ClassId = 1, TeamId = 1 });
            RefreshStops();
        }

        private void LoadReal()
        {
            // The selected team is remembered across the reload so it can be selected again.
            int wanted = _teamId;
            LoadRealCore();
            // _teamId is cleared so an id left over from before the reload does not survive when
            // that team is no longer listed. Setting SelectedIndex below fires SelectTeam, which
            // sets the id again.
            _teamId = 0;
            for (int i = 0; i < _teams.Items.Count; i++)
            {
                if (wanted > 0
                    && _teams.Items[i] is TeamItem carried
                    && carried.Row.TeamId == wanted)
                {
                    _teams.SelectedIndex = i;
                    break;
                }
            }
            // _teamId is taken from whatever is actually selected now. For example, if team 7 was
            // wanted but is no longer listed, the result is 0.
            _teamId = _teams.SelectedItem is TeamItem chosen ? chosen.Row.TeamId : 0;
            // SyncChecks is called explicitly because SelectTeam only runs when the selection
            // changes. This call also covers the case where no team was selected again, which
            // clears every tick and outsider.
            SyncChecks();
        }

        private void LoadRealCore()
        {
            try
            {
                // Ensure is called before any read.
                CanvassDatabase.Instance.Ensure();
                _streets.Items.Clear();
                // A positive class id wins, and the group id is used only when there is no class.
                var stops = _classId > 0
                    ? CanvassDatabase.Instance.ListStopsForClass(_classId)
                    : CanvassDatabase.Instance.ListStopsForGroup(_groupId);
                // The street list is built from the stops: one entry per distinct StreetId, in the
                // order first seen. Stops on streets 5, 5 and 9 give two entries, and a street
                // with no stops is not listed at all.
                var seen = new HashSet<int>();
                foreach (var stop in stops)
                    if (seen.Add(stop.StreetId))
                        _streets.Items.Add(new StreetItem(new CanvassStreetRow
                        {
                            StreetId = stop.StreetId, Name = stop.Street,
                            ClassId = stop.ClassId, GroupId = stop.GroupId
                        }));
                // The stop rows are replaced wholesale, and the stop list is rebuilt from them,
                // which drops the current stop selection.
                _stopRows.Clear();
                _stopRows.AddRange(stops);
                RefreshStops();
                // Clearing the team list drops the selection. LoadReal then selects the remembered
                // team again.
                _teams.Items.Clear();
                foreach (var team in CanvassDatabase.Instance.ListTeams(_classId, _groupId))
                    _teams.Items.Add(new TeamItem(team));
                // Member rows arrive as flat tuples and are grouped by team id, with one label
                // list per team.
                _memberNames.Clear();
                foreach (var (teamId, personId, firstName, lastName) in CanvassDatabase.Instance.ListTeamMemberNames(_classId, _groupId))
                {
                    if (!_memberNames.TryGetValue(teamId, out var list))
                        _memberNames[teamId] = list = new List<(int, string)>();
                    list.Add((personId,
                        SundaySchoolNames.PersonLabel(firstName, lastName, string.Empty)));
                }
                // This has to run after both the teams and _stopRows are loaded, because it maps
                // each stop's team id to a team name.
                LabelStreets();
                // A default name is suggested only when there are no teams, none is chosen, and
                // the name box is blank. With no teams, the format receives 0 + 1 = 1.
                if (_teams.Items.Count == 0 && _teamId <= 0 && string.IsNullOrWhiteSpace(_teamName.Text))
                    _teamName.Text = DefaultTeamName();
                LoadPeople();
                // The first serving entry, id 0, stands for no serving team. Inactive teams are
                // skipped, a null list is tolerated, and the selection goes back to the first
                // entry on every load.
                _serving.Items.Clear();
                _serving.Items.Add(new ServingItem(0, Strings.Get("Canvass_NoServingTeam")));
                var serving = TeamsDatabase.Instance.ListTeams();
                if (serving != null)
                    foreach (var team in serving)
                        if (team.Active)
                            _serving.Items.Add(new ServingItem(team.TeamId, team.Name));
                _serving.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                // If any read fails, the warning is logged and the load-failed text is shown.
                // Lists already cleared or partly filled above stay as they are.
                SimpleFileLogger.LogWarning("OpenStreetMap team streets could not be loaded.", ex);
                _status.Text = Strings.Get("Canvass_LoadFailed");
            }
        }

        /// <summary>
        /// List the people already on this class's books — its teachers, prayer-request people and
        /// active members — or the group's people, so any of them can be put on a canvass team without
        /// being typed a second time. Anyone brought over from elsewhere is added on top by SyncChecks
        /// when the team is selected.
        /// </summary>
        private void LoadPeople()
        {
            _listPeople.Items.Clear();
            // Each person id is listed only once, with the first role found. Someone who is both a
            // teacher and a member appears once, as a teacher.
            var seen = new HashSet<int>();
            try
            {
                if (_classId > 0)
                {
                    // Teachers first, then prayer-request people, then members.
                    foreach (var teacher in PrineZoDatabase.Instance.ListSundaySchoolTeachers(_classId))
                        if (seen.Add(teacher.PersonId))
                        {
                            // A blank teacher role falls back to the localized teacher label;
                            // otherwise the stored role is shown trimmed.
                            string role = string.IsNullOrWhiteSpace(teacher.Role) ? Strings.Get("Canvass_RoleTeacher") : teacher.Role.Trim();
                            _listPeople.Items.Add(new PersonChoice(teacher.PersonId,
                                SundaySchoolNames.PersonLabel(teacher.FirstName, teacher.LastName, string.Empty), role));
                        }
                    foreach (var prayer in PrineZoDatabase.Instance.ListPrayerRequestsPeople("class", _classId))
                        if (seen.Add(prayer.PersonId))
                            _listPeople.Items.Add(new PersonChoice(prayer.PersonId,
                                SundaySchoolNames.PersonLabel(prayer.FirstName, prayer.LastName, string.Empty),
                                Strings.Get("SundaySchool_RolePrayerRequests")));
                    foreach (var member in PrineZoDatabase.Instance.ListActiveSundaySchoolMembers(_classId))
                        if (seen.Add(member.PersonId))
                            _listPeople.Items.Add(new PersonChoice(member.PersonId, member.ToString(),
                                Strings.Get("Canvass_RoleMember")));
                    // A class never falls through to the group branch below.
                    return;
                }
                // Group people are listed only when there is no class and the group id is
                // positive. A leader gets the leader label and everyone else the member label.
                if (_groupId > 0)
                    foreach (var (personId, firstName, lastName, leader) in CanvassDatabase.Instance.ListGroupPeople(_groupId))
                        if (seen.Add(personId))
                            _listPeople.Items.Add(new PersonChoice(personId,
                                SundaySchoolNames.PersonLabel(firstName, lastName, string.Empty),
                                Strings.Get(leader ? "Canvass_RoleLeader" : "Canvass_RoleMember")));
            }
            catch (Exception ex)
            {
                // A failed read is only logged. The status is left alone, and the list keeps
                // whatever was added before the failure.
                SimpleFileLogger.LogWarning("Canvass class or group people could not be read.", ex);
            }
        }

        private string DefaultTeamName()
        {
            // The suggested number is one more than the number of listed teams, so with 2 teams
            // the name is formatted with 3, using the current culture.
            return string.Format(System.Globalization.CultureInfo.CurrentCulture,
                Strings.Get("Canvass_DefaultTeam"), _teams.Items.Count + 1);
        }

        private void NewTeam()
        {
            // With _teamId at 0, the next SaveTeam creates a team. Clearing the selection fires
            // SelectTeam, which unticks every person.
            _teamId = 0;
            _teams.ClearSelected();
            _teamName.Text = DefaultTeamName();
            _teamName.Focus();
            _teamName.SelectAll();
            _status.Text = Strings.Get("Canvass_NewTeamHint");
        }

        /// <summary>
        /// Adds whoever is ticked in the class-people list to the selected team, creating the team
        /// first when there isn't one — on a new class there may be no team at all, and the people
        /// are already chosen there, so there shouldn't be a second step.
        /// Only the people are changed here; a street is never handed to a team implicitly.
        /// </summary>
        private void SaveChecked()
        {
            // The team is read from the current selection rather than from _teamId, so after
            // NewTeam the typed name is created as a new team.
            _teamId = _teams.SelectedItem is TeamItem selected ? selected.Row.TeamId : 0;
            // The save stops only when there is neither a team nor any ticked person. With a team
            // selected and nobody ticked, it carries on and removes every listed member of that
            // team.
            if (_teamId <= 0 && _listPeople.CheckedItems.Count == 0)
            {
                _status.Text = Strings.Get("Canvass_CheckPeople");
                return;
            }
            if (_sample) { _status.Text = Strings.Get("Canvass_Saved"); return; }
            if (_teamId <= 0)
            {
                if (string.IsNullOrWhiteSpace(_teamName.Text))
                    _teamName.Text = DefaultTeamName();

                // The serving team is recorded on the new team, but its members are not copied
                // here the way SaveTeam copies them.
                int serving = _serving.SelectedItem is ServingItem chosenServing ? chosenServing.Id : 0;
                int created = CanvassDatabase.Instance.SaveTeam(0, _classId, _groupId, _teamName.Text, serving);
                // A result of zero or less means no team was made, and this is reported as a
                // missing name.
                if (created <= 0)
                {
                    _status.Text = Strings.Get("Canvass_NameNeeded");
                    return;
                }
                _teamId = created;
            }
            // People who are ticked now are added; people who were on the team and have been
            // unticked are removed.
            var already = new HashSet<int>();
            foreach (var entry in _teams.Items)
                if (entry is TeamItem item && item.Row.TeamId == _teamId)
                    already.UnionWith(item.Row.PersonIds);

            // added counts only the AddTeamMember calls that return true.
            int added = 0;
            for (int i = 0; i < _listPeople.Items.Count; i++)
            {
                if (!(_listPeople.Items[i] is PersonChoice choice))
                    continue;
                if (_listPeople.GetItemChecked(i))
                {
                    if (CanvassDatabase.Instance.AddTeamMember(_teamId, choice.PersonId))
                        added++;
                }
                else if (already.Contains(choice.PersonId))
                    CanvassDatabase.Instance.RemoveTeamMember(_teamId, choice.PersonId);
            }
            // LoadReal keeps _teamId, which now holds the new team's id if one was created. For
            // example, a new team 12 is selected again after the reload.
            ReloadKeepingTeam();
            _status.Text = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                Strings.Get("Canvass_AddedPeople"), added);
        }

        private void ReloadKeepingTeam()
        {
            // This reloads everything. The team is kept because LoadReal selects _teamId again.
            LoadReal();
        }

        /// <summary>
        /// Ticks the class people who are already on the selected team, and lists anyone on that
        /// team who is not on the class's books, so a person brought over from elsewhere is still
        /// shown, just marked as such.
        /// </summary>
        private void SyncChecks()
        {
            // Drop anyone previously listed as an outsider before listing this team's.
            for (int i = _listPeople.Items.Count - 1; i >= 0; i--)
                if (_listPeople.Items[i] is PersonChoice old && old.Outsider)
                    _listPeople.Items.RemoveAt(i);

            // onTeam is empty when no team is selected, so every item ends up unticked.
            var onTeam = new HashSet<int>();
            if (_teams.SelectedItem is TeamItem selected)
                onTeam.UnionWith(selected.Row.PersonIds);

            var listed = new HashSet<int>();
            for (int i = 0; i < _listPeople.Items.Count; i++)
            {
                if (!(_listPeople.Items[i] is PersonChoice choice))
                    continue;
                listed.Add(choice.PersonId);
                // Each listed person is ticked exactly when they are recorded on the selected
                // team, which also clears the ticks left by a previously selected team.
                _listPeople.SetItemChecked(i, onTeam.Contains(choice.PersonId));
            }
            // Members known from _memberNames but not yet listed are appended as ticked outsiders.
            // For example, if the team has persons 3 and 8 and only 3 is on the class list, 3 is
            // ticked and 8 is added, ticked, with the outside role.
            if (_teams.SelectedItem is TeamItem current
                && _memberNames.TryGetValue(current.Row.TeamId, out var added))
                foreach (var (personId, label) in added)
                    if (listed.Add(personId))
                    {
                        int index = _listPeople.Items.Add(new PersonChoice(
                            personId, label, Strings.Get("Canvass_RoleOutside"), outsider: true));
                        _listPeople.SetItemChecked(index, true);
                    }
        }

        /// <summary>
        /// Shows beside each street the name of the team it has been given to.
        /// </summary>
        private void LabelStreets()
        {
            var names = new Dictionary<int, string>();
            foreach (var entry in _teams.Items)
                if (entry is TeamItem item)
                    names[item.Row.TeamId] = item.Row.Name;

            for (int i = 0; i < _streets.Items.Count; i++)
            {
                if (!(_streets.Items[i] is StreetItem street))
                    continue;
                // The first stop on the street that has a team decides the label, so a street
                // whose stops went to two teams shows the first team found.
                int teamId = _stopRows
                    .Where(stop => stop.StreetId == street.Row.StreetId && stop.TeamId > 0)
                    .Select(stop => stop.TeamId)
                    .FirstOrDefault();
                // A street is left unlabeled when it has no assigned stop, or when the team id is
                // not among the listed teams.
                street.TeamName = teamId > 0 && names.TryGetValue(teamId, out var name) ? name : string.Empty;
                // The item is put back at its own index so the list box reads its ToString text
                // again and shows the new label.
                _streets.Items[i] = street;
            }
        }

        /// <summary>The team-name and walking-team labels for every team listed on the sheet.</summary>
        private Dictionary<int, string> TeamSheetLabels()
        {
            var withMembers = new Dictionary<int, string>();
            foreach (var entry in _teams.Items)
            {
                if (!(entry is TeamItem item))
                    continue;
                // Member labels are joined with commas. A team with no entry in _memberNames gets
                // only its name.
                string names = _memberNames.TryGetValue(item.Row.TeamId, out var members)
                    ? string.Join(", ", members.Select(entry => entry.Item2))
                    : string.Empty;
                // For example, a team "Team 1" with members A and B becomes "Team 1 — A, B", which
                // is then placed into the localized sheet-team format.
                string combined = names.Length > 0 ? item.Row.Name + " — " + names : item.Row.Name;
                withMembers[item.Row.TeamId] = string.Format(
                    System.Globalization.CultureInfo.CurrentCulture, Strings.Get("Canvass_SheetTeam"), combined);
            }
            return withMembers;
        }

        private void SelectTeam()
        {
            // When nothing is selected, for example while the list is being cleared, _teamId and
            // the name box keep their values and only the ticks are recomputed.
            if (_teams.SelectedItem is TeamItem item)
            {
                _teamId = item.Row.TeamId;
                _teamName.Text = item.Row.Name;
            }
            SyncChecks();
        }

        private void SaveTeam()
        {
            if (_sample) { _status.Text = Strings.Get("Canvass_Saved"); return; }
            int serving = _serving.SelectedItem is ServingItem chosen ? chosen.Id : 0;
            // A _teamId of 0 creates a new team; otherwise the existing team is updated with the
            // typed name and the serving choice.
            int saved = CanvassDatabase.Instance.SaveTeam(_teamId, _classId, _groupId, _teamName.Text, serving);
            if (saved <= 0)
            {
                _status.Text = Strings.Get("Canvass_NameNeeded");
                return;
            }
            _teamId = saved;
            // When a serving team is chosen, each of its members is added to the canvass team.
            // This is repeated on every save of that team.
            if (serving > 0)
                foreach (var member in TeamsDatabase.Instance.MembersFor(serving))
                    CanvassDatabase.Instance.AddTeamMember(saved, member.PersonId);
            _status.Text = Strings.Get("Canvass_Saved");
            LoadReal();
        }

        private void GiveStreet()
        {
            if (!(_streets.SelectedItem is StreetItem street))
            {
                _status.Text = Strings.Get("Canvass_SelectStreet");
                return;
            }
            // If no team id is held yet, the selected team is used.
            if (_teamId <= 0 && _teams.SelectedItem is TeamItem selected)
                _teamId = selected.Row.TeamId;
            if (_teamId <= 0)
            {
                _status.Text = Strings.Get("Canvass_SelectTeam");
                return;
            }
            if (_sample) { _status.Text = Strings.Get("Canvass_Assigned"); return; }
            // A false result from the assignment is reported with the select-team message. The
            // reload afterwards relabels the streets.
            _status.Text = CanvassDatabase.Instance.GiveStreetToTeam(street.Row.StreetId, _teamId)
                ? Strings.Get("Canvass_Assigned")
                : Strings.Get("Canvass_SelectTeam");
            LoadReal();
        }

        private void AddPerson()
        {
            // A person must already be chosen in the name editor, and a team must be held in
            // _teamId.
            if (_people.PersonId <= 0)
            {
                _status.Text = Strings.Get("Canvass_PersonNeeded");
                return;
            }
            if (_teamId <= 0)
            {
                _status.Text = Strings.Get("Canvass_SelectTeam");
                return;
            }
            if (_sample) { _status.Text = Strings.Get("Canvass_Saved"); return; }
            // The result of AddTeamMember is not checked, and the saved message is shown either
            // way.
            CanvassDatabase.Instance.AddTeamMember(_teamId, _people.PersonId);
            ReloadKeepingTeam();
            _status.Text = Strings.Get("Canvass_Saved");
        }

        private void LinkStop()
        {
            if (!(_stops.SelectedItem is StopItem stop))
            {
                _status.Text = Strings.Get("Canvass_SelectStop");
                return;
            }
            if (_people.PersonId <= 0)
            {
                _status.Text = Strings.Get("Canvass_PersonNeeded");
                return;
            }
            if (_sample) { _status.Text = Strings.Get("Canvass_Linked"); return; }
            // A false result is reported as the select-stop message. No reload follows, so the
            // stop list is not refreshed.
            _status.Text = CanvassDatabase.Instance.LinkExistingPerson(stop.Row.StopId, _people.PersonId)
                ? Strings.Get("Canvass_Linked")
                : Strings.Get("Canvass_SelectStop");
        }

        private async void SaveDoor(string result)
        {
            // A second click while a save is still awaited is ignored.
            if (_busy)
                return;
            if (!(_stops.SelectedItem is StopItem stop))
            {
                _status.Text = Strings.Get("Canvass_SelectStop");
                return;
            }
            // With no current user, the actor id is 0 and the actor name is empty.
            var user = UserContext.Current;
            // Every editor value is read here on the UI thread, before any await, so the
            // background preview and commit never touch controls.
            var input = new CanvassDoorInput
            {
                Sample = _sample,
                Result = result,
                StopId = stop.Row.StopId,
                TeamId = stop.Row.TeamId,
                ClassId = stop.Row.ClassId,
                GroupId = stop.Row.GroupId,
                AreaId = stop.Row.AreaId,
                Address = stop.Row.Address,
                DoNotReturn = stop.Row.DoNotReturn,
                ActorPersonId = user?.PersonId ?? 0,
                ActorName = user?.Username ?? string.Empty,
                ChosenPersonId = _people.PersonId,
                FirstName = _people.FirstName,
                LastName = _people.LastName,
                Phone = _phone.Text,
                Email = _email.Text,
                PeopleInHomeText = _homeCount.Text,
                Interests = _interests.Text,
                Note = _note.Text,
                Prayer = _prayer.Text,
                HasChurchHome = _churchHome.Checked,
                ConsentToContact = _consent.Checked
            };
            // _busy is set only once a stop has been found, so an early return above never leaves
            // the flag set.
            _busy = true;
            try
            {
                // The preview tells whether a person must be chosen before the door is saved.
                var preview = await System.Threading.Tasks.Task.Run(() => CanvassFollowUpApp.Preview(input));
                // If the window was closed while the preview ran, the handler stops without
                // touching any disposed control.
                if (IsDisposed)
                    return;
                if (preview.NeedsChoice)
                {
                    // When the preview reports that a choice is needed, the user picks from the
                    // matching people. Cancelling loads those matches into the name editor and
                    // stops the save.
                    var decision = PersonNameChoice.Ask(this, preview.People);
                    if (decision.Decision == PersonNameDecision.Cancel)
                    {
                        _people.SetMatches(preview.People, "ListLabel");
                        _status.Text = Strings.Get("Canvass_ChoosePerson");
                        return;
                    }
                    // Using an existing person carries that person's id; any other decision forces
                    // a new person with id 0. Either way Copy marks the choice as resolved.
                    input = decision.Decision == PersonNameDecision.UseExisting
                        ? Copy(input, decision.Person.PersonId, forceNew: false)
                        : Copy(input, 0, forceNew: true);
                }
                else if (!string.IsNullOrEmpty(preview.MessageKey) && !preview.Ok)
                {
                    _status.Text = Strings.Get(preview.MessageKey);
                    return;
                }

                var outcome = await System.Threading.Tasks.Task.Run(() => CanvassFollowUpApp.Commit(input));
                if (IsDisposed)
                    return;
                // An empty message key shows the generic result-saved text.
                _status.Text = Strings.Get(string.IsNullOrEmpty(outcome.MessageKey) ? "Canvass_ResultSaved" : outcome.MessageKey);
                // A failed commit, or sample mode, stops here, before the steps are saved and
                // before the reload.
                if (!outcome.Ok || _sample)
                    return;

                // The outreach steps belong to the stop, whatever its result was. They are saved
                // only after the door has been logged.
                var steps = _steps.Steps;
                int stopId = input.StopId;
                if (steps.Length > 0 && !await System.Threading.Tasks.Task.Run(() => CanvassDatabase.Instance.SaveOutreach(stopId, steps)))
                    _status.Text = Strings.Get("Canvass_StepsNotSaved");
                // Only the note and the prayer line are cleared for the next door. Phone, email,
                // count, interests and toggles keep their values.
                _note.Clear();
                _prayer.Clear();
                LoadReal();
            }
            catch (Exception ex)
            {
                // Any exception from the preview, the choice dialog, the commit or the steps save
                // ends up here, and is logged.
                SimpleFileLogger.LogWarning("A canvass door could not be saved.", ex);
                if (!IsDisposed)
                    _status.Text = Strings.Get("Canvass_LoadFailed");
            }
            finally
            {
                // The finally block clears _busy on every path after it was set, including the
                // early returns inside the try.
                _busy = false;
            }
        }

        /// <summary>
        /// Copies the door input with the chosen person id and whether a new person is forced,
        /// marking the choice as made.
        /// </summary>
        private static CanvassDoorInput Copy(CanvassDoorInput input, int personId, bool forceNew)
        {
            // Every field except ChosenPersonId, ForceNew and ChoiceResolved is carried over
            // unchanged. A property added to CanvassDoorInput has to be copied here too, or it is
            // left at its default after a person is chosen.
            return new CanvassDoorInput
            {
                Sample = input.Sample,
                Result = input.Result,
                StopId = input.StopId,
                TeamId = input.TeamId,
                ClassId = input.ClassId,
                GroupId = input.GroupId,
                AreaId = input.AreaId,
                Address = input.Address,
                DoNotReturn = input.DoNotReturn,
                ActorPersonId = input.ActorPersonId,
                ActorName = input.ActorName,
                ChosenPersonId = personId,
                ForceNew = forceNew,
                ChoiceResolved = true,
                FirstName = input.FirstName,
                LastName = input.LastName,
                Phone = input.Phone,
                Email = input.Email,
                PeopleInHomeText = input.PeopleInHomeText,
                Interests = input.Interests,
                Note = input.Note,
                Prayer = input.Prayer,
                HasChurchHome = input.HasChurchHome,
                ConsentToContact = input.ConsentToContact
            };
        }

        private async void SaveStepsOnly()
        {
            if (_busy)
                return;
            if (!(_stops.SelectedItem is StopItem stop))
            {
                _status.Text = Strings.Get("Canvass_SelectStop");
                return;
            }
            string steps = _steps.Steps;
            // An empty string means no steps are ticked, and nothing is saved.
            if (steps.Length == 0)
            {
                _status.Text = Strings.Get("Canvass_StepsNone");
                return;
            }
            if (_sample)
            {
                _status.Text = Strings.Get("Canvass_StepsSaved");
                return;
            }
            _busy = true;
            try
            {
                int stopId = stop.Row.StopId;
                // Only the outreach steps are written, against the selected stop's id. No door
                // result is logged.
                bool ok = await System.Threading.Tasks.Task.Run(() => CanvassDatabase.Instance.SaveOutreach(stopId, steps));
                if (IsDisposed)
                    return;
                _status.Text = Strings.Get(ok ? "Canvass_StepsSaved" : "Canvass_StepsNotSaved");
            }
            finally
            {
                _busy = false;
            }
            // The reload runs only after _busy has been cleared, and only if the window is still
            // open.
            if (!IsDisposed)
                LoadReal();
        }

        private void AllowAgain()
        {
            if (!(_stops.SelectedItem is StopItem stop))
            {
                _status.Text = Strings.Get("Canvass_SelectStop");
                return;
            }
            if (_sample) { _status.Text = Strings.Get("Canvass_ResultSaved"); return; }
            // A false result is reported with the select-stop message. The reload that follows
            // shows the stop's new state.
            _status.Text = CanvassDatabase.Instance.AllowVisitAgain(stop.Row.StopId)
                ? Strings.Get("Canvass_ResultSaved")
                : Strings.Get("Canvass_SelectStop");
            LoadReal();
        }

        private void ShowStop()
        {
            // When the selection is cleared, the editors keep their previous contents.
            if (_stops.SelectedItem is StopItem stop)
            {
                _note.Text = stop.Row.Note;
                _steps.Steps = stop.Row.OutreachSteps;
            }
        }

        private void RefreshStops()
        {
            // Rebuilding the list drops the current stop selection.
            _stops.Items.Clear();
            foreach (var row in _stopRows)
                _stops.Items.Add(new StopItem(row));
        }

        /// <summary>
        /// Prints a walk sheet of the selected team's stops, or of every stop when no team is
        /// selected, with each team's label looked up by its id.
        /// </summary>
        private void PrintSheet()
        {
            // A team id of 0 means every stop is printed, including stops that have no team.
            int teamId = _teams.SelectedItem is TeamItem team ? team.Row.TeamId : 0;
            if (!_sample)
                CanvassDatabase.Instance.MarkMemberHomes(_stopRows);

            var lines = new List<CanvassWalkLine>();
            // With team 4 selected, only rows whose TeamId is 4 become lines.
            foreach (var row in _stopRows)
                if (teamId <= 0 || row.TeamId == teamId)
                    lines.Add(CanvassSheetPlan.FromStop(row));

            var document = CanvassWalkSheetPdf.BuildDocument(
                Strings.Get("Canvass_WalkTitle"), ChurchTenantService.Instance.ChurchNameOrDefault,
                lines, TeamSheetLabels());
            // An empty PDF is treated as a failure, and nothing is offered for printing.
            if (document.Pdf.Length == 0)
            {
                _status.Text = Strings.Get("Canvass_LoadFailed");
                return;
            }
            if (!_sample)
            {
                // The printed pages are remembered in the background.
                var pages = document.Pages;
                // The page list is captured and passed to a background task that is not awaited,
                // so printing does not wait for it.
                System.Threading.Tasks.Task.Run(() => CanvassWalkSheetPdf.Remember(pages));
            }
            SundaySchoolPrint.Offer(this, document.Pdf,
                Strings.Get("Canvass_WalkTitle"), "walk-sheet.pdf");
        }

        private static TableLayoutPanel Column(string name)
        {
            // The column starts with zero rows. Because growth is FixedSize, the Add helpers raise
            // RowCount before placing each control.
            var panel = new TableLayoutPanel
            {
                Name = name,
                ColumnCount = 1,
                RowCount = 0,
                Dock = DockStyle.Fill,
                Margin = new Padding(0, 0, 8, 0),
                BackColor = RockTheme.Page,
                GrowStyle = TableLayoutPanelGrowStyle.FixedSize
            };
            panel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            return panel;
        }

        private static void AddAuto(TableLayoutPanel column, Control control)
        {
            // The post-increment gives the new control the old row count as its row; the first
            // call uses row 0 and leaves RowCount at 1.
            int row = column.RowCount++;
            column.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            control.Dock = DockStyle.Fill;
            column.Controls.Add(control, 0, row);
        }

        private static void AddFill(TableLayoutPanel column, Control control)
        {
            int row = column.RowCount++;
            // Percent rows share out the leftover height. MeasureColumn counts them at their
            // list-box minimum.
            column.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            control.Dock = DockStyle.Fill;
            control.Margin = new Padding(0, 0, 8, 4);
            column.Controls.Add(control, 0, row);
        }

        private static void AddFixed(TableLayoutPanel column, Control control, int height)
        {
            int row = column.RowCount++;
            // Fixed rows keep the height given here, and MeasureColumn adds that height unchanged.
            column.RowStyles.Add(new RowStyle(SizeType.Absolute, height));
            control.Dock = DockStyle.Fill;
            control.Margin = new Padding(0, 2, 8, 2);
            column.Controls.Add(control, 0, row);
        }

        private static Label Heading(string name, string text)
        {
            // Auto-sized heading labels. MeasureColumn later sets their maximum width so they wrap
            // inside the column.
            return new Label
            {
                Name = name,
                Text = text,
                AutoSize = true,
                Dock = DockStyle.Fill,
                Margin = new Padding(0, 0, 8, 4),
                Font = new Font("Segoe UI Semibold", 13F),
                ForeColor = RockTheme.Label,
                UseMnemonic = false
            };
        }

        private static Label Field(string name, string text)
        {
            return new Label
            {
                Name = name,
                Text = text,
                AutoSize = true,
                Dock = DockStyle.Fill,
                Margin = new Padding(0, 6, 8, 0),
                ForeColor = RockTheme.Label,
                UseMnemonic = false
            };
        }

        /// <summary>Exact content height for one floating column, used by the body fitter.</summary>
        private static int MeasureColumn(TableLayoutPanel column)
        {
            int width = column.ClientSize.Width;
            // Before the first layout a column may be almost zero wide, so a third of the parent's
            // width is used instead, with a floor of 160 pixels.
            if (width < 80 && column.Parent != null)
                width = Math.Max(160, column.Parent.ClientSize.Width / 3);
            int total = column.Padding.Vertical;
            // MeasureColumn also rewrites row styles as it goes: measured rows become fixed
            // heights, while list-box rows stay at 100 percent.
            for (int row = 0; row < column.RowCount && row < column.RowStyles.Count; row++)
            {
                var control = column.GetControlFromPosition(0, row);
                var style = column.RowStyles[row];
                if (control == null)
                    continue;
                // List boxes are counted at their minimum height, but at least 96, plus margins.
                // For example, the team list with a 72-pixel minimum counts 96 + 4 = 100.
                if (control is ListBox)
                {
                    style.SizeType = SizeType.Percent;
                    style.Height = 100F;
                    total += Math.Max(control.MinimumSize.Height, 96) + control.Margin.Vertical;
                    continue;
                }
                // The content width never drops below 48 pixels.
                int contentWidth = Math.Max(48, width - control.Margin.Horizontal);
                if (control is TableLayoutPanel nested)
                {
                    // For the nested result grid, its rows are measured and the outer row is set
                    // to that height plus the grid's margins.
                    int height = MeasureResults(nested, contentWidth);
                    style.SizeType = SizeType.Absolute;
                    style.Height = height + control.Margin.Vertical;
                    total += (int)style.Height;
                    continue;
                }
                if (control is RockPillButton button && button.WrapText)
                {
                    // Wrapping buttons are measured at the content width and are never shorter
                    // than 48 pixels.
                    int height = Math.Max(48, button.GetPreferredSize(new Size(contentWidth, 0)).Height);
                    style.SizeType = SizeType.Absolute;
                    style.Height = height + button.Margin.Vertical;
                    total += (int)style.Height;
                    continue;
                }
                if (control is Label label)
                {
                    // Labels are capped at the content width so long text wraps, and each label is
                    // at least 22 pixels tall.
                    label.AutoSize = true;
                    label.MaximumSize = new Size(contentWidth, 0);
                    int height = Math.Max(22, label.GetPreferredSize(new Size(contentWidth, 0)).Height);
                    style.SizeType = SizeType.Absolute;
                    style.Height = height + label.Margin.Vertical;
                    total += (int)style.Height;
                    continue;
                }
                // Any other control in a row that is not already fixed gets its minimum height
                // plus its margins, and at least 28 pixels. For example, a 48-pixel minimum with
                // vertical margins of 6 gives 54. Rows that are already fixed, from AddFixed, keep
                // their height.
                if (style.SizeType != SizeType.Absolute)
                {
                    style.SizeType = SizeType.Absolute;
                    style.Height = Math.Max(28, control.MinimumSize.Height + control.Margin.Vertical);
                }
                total += (int)style.Height;
            }
            return total;
        }

        /// <summary>Grows the nested results grid's rows to what its wrapped buttons require.</summary>
        private static int MeasureResults(TableLayoutPanel nested, int width)
        {
            // For example, at width 400 with no padding and 2 columns, each column is 200 wide,
            // and a button with 8 pixels of horizontal margin is measured at 192.
            int columnWidth = Math.Max(48, (width - nested.Padding.Horizontal) / Math.Max(1, nested.ColumnCount));
            int total = nested.Padding.Vertical;
            for (int row = 0; row < nested.RowCount && row < nested.RowStyles.Count; row++)
            {
                // Each row is at least 48 pixels tall and grows to fit the tallest wrapped button
                // in it. The total returned is never below 48.
                int required = 48;
                for (int col = 0; col < nested.ColumnCount; col++)
                {
                    var control = nested.GetControlFromPosition(col, row);
                    if (control is RockPillButton button && button.WrapText)
                    {
                        int cellWidth = Math.Max(48, columnWidth - button.Margin.Horizontal);
                        required = Math.Max(required, button.GetPreferredSize(new Size(cellWidth, 0)).Height);
                    }
                }
                nested.RowStyles[row].SizeType = SizeType.Absolute;
                nested.RowStyles[row].Height = required;
                total += required;
            }
            return Math.Max(48, total);
        }

        private static RockPillButton Make(string name, string text, string tip, EventHandler click, bool wrap = true)
        {
            // Wrapping buttons fill their cell. Non-wrapping buttons are left undocked so their
            // caller can place them, and every button is at least 48 by 48.
            var button = new RockPillButton
            {
                Name = name,
                Text = text,
                CenterText = true,
                IsLight = true,
                WrapText = wrap,
                AutoSize = false,
                Font = new Font("Segoe UI Semibold", 13F),
                Margin = new Padding(0, 4, 8, 4),
                MinimumSize = new Size(48, 48),
                Dock = wrap ? DockStyle.Fill : DockStyle.None
            };
            button.Click += click;
            PrineZo.UI.LorleVelToolTips.Set(button, tip);
            return button;
        }

        private sealed class PersonChoice
        {
            public PersonChoice(int personId, string name, string role, bool outsider = false)
            {
                PersonId = personId;
                Name = name;
                Role = role;
                Outsider = outsider;
            }
            /// <summary>True for a team member who is not on the class's or group's own list.</summary>
            public bool Outsider { get; }
            public int PersonId { get; }
            public string Name { get; }
            public string Role { get; }
            /// <summary>
            /// The list shows "Name (Role)", or just the name when the role is blank.
            /// </summary>
            public override string ToString()
            {
                return string.IsNullOrWhiteSpace(Role) ? Name : Name + " (" + Role + ")";
            }
        }

        private sealed class StreetItem
        {
            public StreetItem(CanvassStreetRow row) { Row = row; }
            public CanvassStreetRow Row { get; }
            /// <summary>
            /// LabelStreets sets this after every load, and it is empty for a street with no
            /// assigned team.
            /// </summary>
            public string TeamName { get; set; } = string.Empty;
            public override string ToString()
            {
                return TeamName.Length > 0 ? Row.Name + " — " + TeamName : Row.Name;
            }
        }
        private sealed class TeamItem
        {
            public TeamItem(CanvassTeamRow row) { Row = row; }
            public CanvassTeamRow Row { get; }
            public override string ToString() { return Row.Name; }
        }

        private sealed class StopItem
        {
            public StopItem(CanvassStopRow row) { Row = row; }
            public CanvassStopRow Row { get; }
            public override string ToString()
            {
                // Do-not-return takes precedence over the result label. Otherwise a stop shows its
                // address, followed by the result label when that label is not empty.
                string state = Row.DoNotReturn ? " — " + Strings.Get("Canvass_DoNotReturn") : string.Empty;
                string label = CanvassResults.Label(Row.Result);
                if (label.Length > 0 && !Row.DoNotReturn)
                    state = " — " + label;
                return Row.Address + state;
            }
        }

        private sealed class ServingItem
        {
            /// <summary>
            /// An Id of 0 stands for no serving team, and the save handlers pass it on as 0.
            /// </summary>
            public ServingItem(int id, string name) { Id = id; Name = name; }
            public int Id { get; }
            public string Name { get; }
            public override string ToString() { return Name; }
        }
    }
}
