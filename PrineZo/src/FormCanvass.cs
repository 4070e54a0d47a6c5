/*
 * Runs a church canvass from one window. The visitor centres the map on an address, draws a box or
 * shape, saves it as an area and pulls the houses inside it from OpenStreetMap through Overpass.
 * The streets are then given to a class or group, and the walk sheets are split, printed, entered
 * or imported from scans. The constructor builds every control, then fills made-up data at once in
 * sample mode, or loads the church address and saved areas once the window is shown. Picking an
 * area runs LoadStreets, which replaces the street list and `_stops`, redraws the pins and
 * progress, and moves the step guide. `_shapeText`, `_stops`, `_selectedStreetId` and `_filling`
 * are shared by nearly every handler, so the order in which they are reset matters.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using PrineZo.HelpForms;
using PrineZo.Properties;
using PrineZo.Security;
using PrineZo.UI;

namespace PrineZo
{
    // Everything a visitor does is here: draw the area, load the houses off
    // OpenStreetMap, split the streets into walk sheets, enter what came back,
    // and see who to visit.
    public class FormCanvass : Form
    {
        /// <summary>
        /// When true, the form runs on made-up data: FillSample fills the lists, and saving,
        /// loading houses, assigning and splitting only set a status text. Deleting an area also
        /// only sets a status text, after its confirmation dialog.
        /// </summary>
        private readonly bool _sample;

        private readonly Panel _left = new Panel();
        private readonly Panel _right = new Panel();
        private readonly Panel _addressBar = new Panel();

        private readonly ComboBox _areas = new ComboBox();
        private readonly TextBox _name = new TextBox();
        private readonly RockPillButton _load;
        private readonly RockPillButton _center;
        private RockPillButton _drawBox;
        private RockPillButton _drawShape;
        private RockPillButton _finish;
        private RockPillButton _saveArea;
        private RockPillButton _deleteArea;
        private readonly TextBox _address = new TextBox();
        private readonly ListBox _streets = new ListBox();
        private readonly ComboBox _owner = new ComboBox();
        private RockPillButton _assign;
        private RockPillButton _split;
        private RockPillButton _print;
        private RockPillButton _import;
        private RockPillButton _entry;
        private RockPillButton _summary;
        private RockPillButton _visits;
        private RockPillButton _closest;
        /// <summary>
        /// Null until the first MarkMemberHomes call reads the keys from the database. After that
        /// the same set is reused for every area loaded while the window is open.
        /// </summary>
        private HashSet<string> _memberHomes = null;
        private readonly CanvassMapPanel _map = new CanvassMapPanel();
        private readonly Label _progress = new Label();
        private readonly Label _status = new Label();
        private readonly RockToggle _businesses = new RockToggle();
        private readonly Panel _guide = new Panel();
        private readonly RockToggle _hideSteps = new RockToggle();
        private readonly Label _stepCount = new Label();
        private readonly Label _stepText = new Label();
        /// <summary>
        /// Three highlight panels shared by every step. HighlightStep lights at most this many
        /// controls, taken in the order its step lists them.
        /// </summary>
        private readonly Panel[] _glows = { new Panel(), new Panel(), new Panel() };
        private RockPillButton _stepBack, _stepNext;
        /// <summary>
        /// Current guide step. ShowStep keeps it within 1 to 6.
        /// </summary>
        private int _step = 1;
        private Label _savedLabel, _nameLabel, _streetsLabel, _ownerLabel;
        /// <summary>
        /// Stops of the selected area, or the sample stops. LoadStreets, DeleteArea and FillSample
        /// replace the list as a whole, and the pins, progress bar, printing, scan import and entry
        /// all read from it.
        /// </summary>
        private List<CanvassStopRow> _stops = new List<CanvassStopRow>();
        /// <summary>
        /// Boundary text of the drawn or loaded area. It is empty when no usable shape exists, and
        /// ShowStep, ApplyAreaStep and SaveArea test that.
        /// </summary>
        private string _shapeText = string.Empty;
        /// <summary>
        /// Set once the map has been centred on an exact or unlabelled hit. ApplyAreaStep then
        /// moves past the address step.
        /// </summary>
        private bool _centered;
        private FormCanvassTeams _screenshotTeams;
        /// <summary>
        /// Zero means no street is picked: the map gets no highlighted street and OpenEntry passes
        /// every stop of the area.
        /// </summary>
        private int _selectedStreetId;
        /// <summary>
        /// True while the areas list is refilled or preselected in code. LoadStreets returns at
        /// once while it is set, so clearing or preselecting the combo does not load streets
        /// part-way through.
        /// </summary>
        private bool _filling;
        /// <summary>
        /// Guards SearchAddressAsync: a second search started while one is running returns at once.
        /// </summary>
        private bool _searching;

        // One opening rule for the whole church, even from a menu that is
        // not in Notifications.
        public static void ShowForChurch(Form owner)
        {
            // Either the SundaySchool or the Notifications permission is enough to open the form.
            // With neither, the user gets a message and no window.
            if (!UserContext.CanAccess("SundaySchool") &&
                !UserContext.CanAccess("Notifications"))
            {
                OwnedDialog.ShowMessage(owner,
                    Strings.Get("Canvass_Denied"),
                    Strings.Get("Canvass_FormTitle"));
                return;
            }

            // False selects real data. The using block disposes the form once its modal dialog
            // closes.
            using (FormCanvass screen = new FormCanvass(false))
            {
                OwnedDialog.ShowDialogInFront(owner, screen);
            }
        }

        /// <summary>
        /// Builds every control in code, in this order: the header, the bottom button bar, the left
        /// column, the address bar and the map. It ends by choosing sample data or a real load.
        /// </summary>
        public FormCanvass(bool sample)
        {
            LorleVelToolTips.Set(_areas, "Canvass_ComboSavedAreas_ToolTip", false);
            LorleVelToolTips.Set(_name, "Canvass_TextAreaName_ToolTip", false);
            LorleVelToolTips.Set(_address, "Canvass_TextMapAddress_ToolTip", false);
            LorleVelToolTips.Set(_streets, "Canvass_ListStreets_ToolTip", false);
            LorleVelToolTips.Set(_owner, "Canvass_ComboAssignOwner_ToolTip", false);
            LorleVelToolTips.Set(_businesses, "Canvass_ToggleIncludeBusinesses_ToolTip", false);
            _sample = sample;
            Text = Strings.Get("Canvass_FormTitle");
            Name = "FormCanvass";
            AutoScaleMode = AutoScaleMode.Dpi;
            // Sizes below are written for 96 DPI. With Dpi scaling they grow on higher-DPI
            // displays.
            AutoScaleDimensions = new SizeF(96F, 96F);
            FormBorderStyle = FormBorderStyle.Sizable;
            MaximizeBox = true;
            MinimizeBox = true;
            ClientSize = new Size(1280, 860);
            // The minimum is given as a client size and turned into a window size, so the borders
            // and title bar are added on top of 1024 by 712.
            MinimumSize = SizeFromClientSize(new Size(1024, 712));
            StartPosition = FormStartPosition.CenterParent;
            BackColor = RockTheme.Page;
            Font = new Font("Segoe UI", 11F);

            RockHeaderBar header = new RockHeaderBar { Dock = DockStyle.Top, Height = 48 };
            header.Controls.Add(new Label
            {
                Text = Strings.Get("Canvass_Heading"),
                ForeColor = RockTheme.HeaderText,
                Font = new Font("Segoe UI Semibold", 16F),
                AutoSize = false,
                Bounds = new Rectangle(16, 6, 900, 36),
                TextAlign = ContentAlignment.MiddleLeft
            });

            RockBottomBar bottom = new RockBottomBar { Dock = DockStyle.Bottom, Height = 120 };
            _split = Make("ButtonSplitStreets", Strings.Get("Canvass_Split"), "Canvass_Split_ToolTip", (_, _) => OpenTeams());
            _print = Make("ButtonPrintWalkSheet", Strings.Get("Canvass_Print"), "Canvass_Print_ToolTip", (_, _) => PrintSheet());
            _import = Make("ButtonImportScans", Strings.Get("Canvass_ImportScans"), "Canvass_ImportScans_ToolTip", (_, _) => ImportScans());
            _entry = Make("ButtonEnterWalkSheet", Strings.Get("Canvass_EnterSheet"), "Canvass_EnterSheet_ToolTip", (_, _) => OpenEntry());
            _summary = Make("ButtonCanvassSummary", Strings.Get("Canvass_Summary"), "Canvass_Summary_ToolTip", (_, _) => FormCanvassSummary.Open(this, _sample));
            _visits = Make("ButtonWhoVisitedWhere", Strings.Get("Canvass_WhoVisited"), "Canvass_WhoVisited_ToolTip", (_, _) => FormCanvassVisits.Open(this, _sample, OwnerName));
            // Who-visited-where opens only in sample mode or for staff and admins.
            _visits.Enabled = _sample || PrayerApprovers.CurrentIsStaffOrAdmin();
            var network = Make("ButtonNetworkMap", NetworkText.Get("MapButton"), string.Empty,
                (_, _) => FormCanvassNetworkMap.Open(this));
            LorleVelToolTips.SetWords(network, NetworkText.Get("MapButtonTip"), false);
            // Sending queued network data starts without being awaited, so the window does not
            // wait for it. It is skipped in sample mode and when the network is off.
            if (!_sample && CanvassNetwork.Enabled) CanvassNetwork.SendQueuedAsync();
            _closest = Make("ButtonClosestNeighborhoods", Strings.Get("Census_Closest"), "Census_Closest_ToolTip", (_, _) => OpenClosest());
            RockPillButton help = Make("ButtonCanvassHelp", Strings.Get("Canvass_Help"), "Canvass_Help_ToolTip", (_, _) => ShowHelp());
            help.IsDanger = true;
            help.ForeColor = RockTheme.Danger;
            RockPillButton close = Make("ButtonCanvassClose", Strings.Get("Canvass_Close"), "Canvass_Close_ToolTip", (_, _) => Close());
            bottom.Controls.Add(_split);
            bottom.Controls.Add(_print);
            bottom.Controls.Add(_import);
            bottom.Controls.Add(_entry);
            bottom.Controls.Add(_summary);
            bottom.Controls.Add(_visits);
            bottom.Controls.Add(network);
            bottom.Controls.Add(_closest);
            bottom.Controls.Add(help);
            bottom.Controls.Add(close);
            void LayoutBottom()
            {
                // Help and Close are anchored to the right edge, 140px wide with a 12px gap. The
                // other buttons keep fixed left positions; the lower row's left buttons shrink
                // together when Help and Close would otherwise cover them.
                int right = bottom.ClientSize.Width - 16 - 140;
                // Worked example at a bottom bar width of 1000: right is 1000 - 16 - 140 = 844 and
                // middle is 844 - 12 - 140 = 692.
                int middle = right - 12 - 140;
                // The four lower-left buttons need 920px plus three 12px gaps and a 16px margin.
                // At a width of 1000 the scale is (692 - 52) / 920, about 0.696, giving widths of
                // 194, 139, 166 and 139, which end at 690, just left of Help at 692. Math.Min
                // stops them from growing past their design widths on wide windows.
                double scale = Math.Min(1.0, (middle - 16 - 3 * 12) / 920.0);
                _split.Bounds = new Rectangle(16, 8, 340, 48);
                _print.Bounds = new Rectangle(368, 8, 200, 48);
                _import.Bounds = new Rectangle(580, 8, 270, 48);
                _entry.Bounds = new Rectangle(16, 64, (int)(280 * scale), 48);
                _summary.Bounds = new Rectangle(_entry.Right + 12, 64, (int)(200 * scale), 48);
                _visits.Bounds = new Rectangle(_summary.Right + 12, 64, (int)(240 * scale), 48);
                network.Bounds = new Rectangle(_visits.Right + 12, 64, (int)(200 * scale), 48);
                _closest.Bounds = new Rectangle(862, 8, 280, 48);
                help.Bounds = new Rectangle(middle, 64, 140, 48);
                close.Bounds = new Rectangle(right, 64, 140, 48);
            }
            // The glow panels copy the bounds of the controls they light, so they are placed again
            // after every relayout.
            bottom.Resize += (_, _) =>
            {
                LayoutBottom();
                HighlightStep();
            };
            // The first layout runs before the bar has its final width; later sizes come through
            // the Resize handler.
            LayoutBottom();

            _left.Dock = DockStyle.Left;
            _left.Width = 420;
            _left.AutoScroll = true;
            _left.BackColor = RockTheme.Page;
            _right.Dock = DockStyle.Fill;
            _right.BackColor = RockTheme.Page;

            _areas.Name = "ComboSavedAreas";
            _areas.DropDownStyle = ComboBoxStyle.DropDownList;
            // Choosing an area loads its streets, stops and pins. LoadStreets ignores the changes
            // made while `_filling` is set.
            _areas.SelectedIndexChanged += (_, _) => LoadStreets();
            _name.Name = "TextAreaName";
            _streets.Name = "ListStreets";
            // Picking a street sets `_selectedStreetId`, matches the owner combo and highlights
            // the street's pins.
            _streets.SelectedIndexChanged += (_, _) => ShowStreet();
            _owner.Name = "ComboAssignOwner";
            _owner.DropDownStyle = ComboBoxStyle.DropDownList;
            _businesses.Name = "ToggleIncludeBusinesses";
            _businesses.Text = Strings.Get("Canvass_IncludeBusinesses");
            // Businesses are included in the house pull unless the visitor turns this off.
            _businesses.Checked = true;

            _drawBox = Make("ButtonDrawBox", Strings.Get("Canvass_DrawBox"), "Canvass_DrawBox_ToolTip", (_, _) => StartBox());
            _drawShape = Make("ButtonDrawShape", Strings.Get("Canvass_DrawShape"), "Canvass_DrawShape_ToolTip", (_, _) => StartShape());
            _finish = Make("ButtonFinishShape", Strings.Get("Canvass_FinishShape"), "Canvass_FinishShape_ToolTip", (_, _) => FinishShape());
            _saveArea = Make("ButtonSaveArea", Strings.Get("Canvass_SaveArea"), "Canvass_SaveArea_ToolTip", (_, _) => SaveArea());
            _deleteArea = Make("ButtonDeleteArea", Strings.Get("Canvass_DeleteArea"), "Canvass_DeleteArea_ToolTip", (_, _) => DeleteArea());
            _deleteArea.IsDanger = true;
            _deleteArea.ForeColor = RockTheme.Danger;
            _load = Make("ButtonLoadHouses", Strings.Get("Canvass_Load"), "Canvass_Load_ToolTip", (_, _) => LoadHousesAsync());
            _assign = Make("ButtonAssignStreet", Strings.Get("Canvass_AssignStreet"), "Canvass_AssignStreet_ToolTip", (_, _) => Assign());
            _savedLabel = LabelAt(Strings.Get("Canvass_SavedAreas"));
            _nameLabel = LabelAt(Strings.Get("Canvass_AreaName"));
            _streetsLabel = LabelAt(Strings.Get("Canvass_Streets"));
            _ownerLabel = LabelAt(Strings.Get("Canvass_ChooseClass"));
            _status.Name = "LabelCanvassStatus";
            _status.AutoSize = false;
            _status.Font = new Font("Segoe UI", 11F);
            _status.Text = Strings.Get("Canvass_Privacy");

            _guide.Name = "PanelCanvassSteps";
            _guide.BackColor = RockTheme.Card;
            _hideSteps.Name = "ToggleHideSteps";
            _hideSteps.Text = Strings.Get("Canvass_HideSteps");
            _hideSteps.Font = new Font("Segoe UI Semibold", 14F);
            // A settings value that cannot be read is logged and the toggle keeps its default.
            try { _hideSteps.Checked = Settings.Default.CanvassHideSteps; }
            catch (Exception settingsException)
            {
                SimpleFileLogger.LogWarning("The canvass step guide choice could not be read.", settingsException);
            }
            // The handler is attached after the stored value is applied, so loading the setting
            // does not save it straight back.
            _hideSteps.CheckedChanged += (_, _) => RememberHideSteps();
            LorleVelToolTips.Set(_hideSteps, "Canvass_HideSteps_ToolTip", false);
            _stepCount.Name = "LabelStepCount";
            _stepCount.AutoSize = false;
            _stepCount.Font = new Font("Segoe UI Semibold", 12F);
            _stepCount.ForeColor = RockTheme.Label;
            _stepCount.TextAlign = ContentAlignment.MiddleLeft;
            _stepText.Name = "LabelStepText";
            _stepText.AutoSize = false;
            _stepText.Font = new Font("Segoe UI Semibold", 15F);
            _stepText.ForeColor = RockTheme.Label;
            _stepBack = Make("ButtonStepBack", Strings.Get("Canvass_StepBack"),
                "Canvass_StepBack_ToolTip", (_, _) => ShowStep(_step - 1));
            _stepNext = Make("ButtonStepNext", Strings.Get("Canvass_StepNext"),
                "Canvass_StepNext_ToolTip", (_, _) => ShowStep(_step + 1));
            _guide.Controls.Add(_hideSteps);
            _guide.Controls.Add(_stepCount);
            _guide.Controls.Add(_stepText);
            _guide.Controls.Add(_stepBack);
            _guide.Controls.Add(_stepNext);
            // The glow panels get no parent here. HighlightStep moves each one into the parent of
            // the control it lights.
            foreach (Panel glow in _glows)
            {
                glow.Name = "PanelStepHighlight";
                glow.BackColor = Color.FromArgb(254, 243, 199);
                glow.Visible = false;
            }

            // None of these are docked. LayoutLeft places every child of `_left` by hand.
            _left.Controls.Add(_guide);
            _left.Controls.Add(_savedLabel);
            _left.Controls.Add(_areas);
            _left.Controls.Add(_nameLabel);
            _left.Controls.Add(_name);
            _left.Controls.Add(_drawBox);
            _left.Controls.Add(_drawShape);
            _left.Controls.Add(_finish);
            _left.Controls.Add(_saveArea);
            _left.Controls.Add(_deleteArea);
            _left.Controls.Add(_businesses);
            _left.Controls.Add(_load);
            _left.Controls.Add(_streetsLabel);
            _left.Controls.Add(_streets);
            _left.Controls.Add(_ownerLabel);
            _left.Controls.Add(_owner);
            _left.Controls.Add(_assign);
            _left.Controls.Add(_status);
            _left.Resize += (_, _) => LayoutLeft();

            _addressBar.Dock = DockStyle.Top;
            _addressBar.Height = 48;
            Label addressLabel = LabelAt(Strings.Get("Canvass_Address"));
            addressLabel.Name = "LabelMapAddress";
            _address.Name = "TextMapAddress";
            _center = Make("ButtonCenterMap", Strings.Get("Canvass_CenterHere"),
                "Canvass_CenterHere_ToolTip", (_, _) => CenterOnTypedAddressAsync());
            _addressBar.Controls.Add(addressLabel);
            _addressBar.Controls.Add(_address);
            _addressBar.Controls.Add(_center);
            _addressBar.Resize += (_, _) =>
            {
                int width = _addressBar.ClientSize.Width;
                addressLabel.Bounds = new Rectangle(8, 10, 120, 28);
                // The centre button keeps 280px at the right edge but never starts left of 220.
                // The address box fills the gap and never goes below 80. At a width of 800 the
                // button sits at 512 and the box is 512 - 140 = 372 wide.
                _center.Bounds = new Rectangle(Math.Max(220, width - 8 - 280), 6, 280, 36);
                _address.Bounds = new Rectangle(132, 8, Math.Max(80, _center.Left - 140), 28);
                HighlightStep();
            };

            _map.Dock = DockStyle.Fill;
            // A finished drawing arrives as text through AcceptShape. Pin clicks and map readiness
            // come back through the next two handlers.
            _map.ShapeCompleted += (_, text) => AcceptShape(text);
            _map.PinClicked += (stopId, streetId) => SelectPin(stopId, streetId);
            _map.MapReady += (_, _) => OnMapReady();
            _progress.Name = "LabelCanvassProgress";
            _progress.AutoSize = false;
            _progress.Dock = DockStyle.Bottom;
            _progress.Height = 52;
            _progress.Font = new Font("Segoe UI Semibold", 11F);
            _progress.Padding = new Padding(8, 4, 8, 4);
            _right.Controls.Add(_map);
            _right.Controls.Add(_progress);
            _right.Controls.Add(_addressBar);
            // The progress text wraps, so its height is measured again whenever the right side
            // changes width.
            _right.Resize += (_, _) => FitProgress();

            // Docked controls are laid out from the last added backwards. The bottom bar and
            // header take their edges first, then the left column, and the Fill panel added first
            // gets what remains. The same order inside `_right` puts the address bar on top and
            // the progress bar at the bottom, with the map in between.
            Controls.Add(_right);
            Controls.Add(_left);
            Controls.Add(header);
            Controls.Add(bottom);
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
            // ShowStep also runs LayoutLeft, which gives the left column its first layout.
            ShowStep(1);

            if (_sample)
            {
                FillSample();
            }
            else
            {
                // Real data loads only after the window is shown, so the map and address lookup
                // start with the window already on screen.
                Shown += (_, _) => OpenChurchAsync();
            }
        }

        // Brings in walk-sheet photos or PDFs of them, reads them off the UI
        // thread, and opens the review list where the visitor confirms what
        // came back.
        private async void ImportScans()
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Title = Strings.Get("Canvass_ImportScans");
                dialog.Filter = Strings.Get("Canvass_ScanFilter");
                dialog.Multiselect = true;
                if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK
                    || dialog.FileNames.Length == 0)
                    return;

                // The file names are copied into a local array before the background read starts.
                string[] files = System.Linq.Enumerable.ToArray(dialog.FileNames);
                List<CanvassWalkLine> lines = new List<CanvassWalkLine>();
                // Every stop of the current area goes to the reader as a walk line, along with the
                // files.
                foreach (CanvassStopRow stop in _stops)
                    lines.Add(CanvassSheetPlan.FromStop(stop));

                _status.Text = Strings.Get("Canvass_ScanReading");
                CanvassReviewBatch review;
                try
                {
                    // The read runs on a worker thread. The await resumes on the UI thread, so the
                    // status and dialog can be touched afterwards.
                    review = await Task.Run(() => CanvassScanImporter.ReadFiles(files, lines));
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogWarning("Scanned walk sheets could not be opened.", ex);
                    // The window may have closed during the read, so controls are touched only
                    // while it still exists.
                    if (!IsDisposed) _status.Text = Strings.Get("Canvass_ScanEmpty");
                    return;
                }

                if (IsDisposed) return;
                // A batch with no sheets shows the empty message instead of opening an empty
                // review.
                if (review.Sheets.Count == 0)
                {
                    _status.Text = Strings.Get("Canvass_ScanEmpty");
                    return;
                }

                FormCanvassScan.Open(this, _sample, review);
            }
        }

        /// <summary>
        /// Builds a review without any files: it plans pages for one walk line, then feeds a
        /// scanned page whose text is the first page's code and a reading with one recorded door
        /// into CanvassScanMatch.Build. Sample mode is forced to true for the review window.
        /// </summary>
        private void ShowScanForScreenshot_Click(object sender, EventArgs e)
        {
            // One sample sheet and one recorded door give the review window
            // real content.
            var lines = new List<CanvassWalkLine>
            {
                new CanvassWalkLine { StopId = 14, StreetId = 1, AreaId = 1, TeamId = 2,
                    ClassId = 3, Street = "Oak Street", Address = "14 Oak Street" }
            };
            IReadOnlyList<CanvassSheetPage> pages = CanvassSheetPlan.Pages(lines);
            // Page codes are matched without regard to case. If two pages share a code, the later
            // one wins.
            Dictionary<string, CanvassSheetPage> codes =
                new Dictionary<string, CanvassSheetPage>(StringComparer.OrdinalIgnoreCase);
            foreach (CanvassSheetPage page in pages)
                codes[page.Code] = page;
            var reading = new CanvassSheetReading { Code = pages[0].Code };
            reading.Doors.Add(new CanvassDoorMark
            {
                Line = 1, Result = "talked", First = "Ada", Last = "Brooks"
            });
            CanvassReviewBatch review = CanvassScanMatch.Build(
                new[] {
                    new CanvassScanPage
                    {
                        SourceName = "walk-sheet.pdf", FilePage = 1,
                        Text = pages[0].Code
                    }
                },
                new[] { reading }, codes);
            FormCanvassScan.Open(this, true, review);
        }

        // Scoped to the picked street when one is picked.
        private void OpenEntry()
        {
            IReadOnlyList<CanvassStopRow> stops = _stops;
            // With no street picked, every stop of the area goes to entry. Otherwise only the rows
            // whose StreetId matches are copied into a new list.
            if (_selectedStreetId > 0)
            {
                List<CanvassStopRow> one = new List<CanvassStopRow>();
                foreach (CanvassStopRow row in _stops)
                    if (row.StreetId == _selectedStreetId)
                        one.Add(row);
                stops = one;
            }
            FormCanvassEntry.Open(this, _sample, stops);
        }

        private void ShowEntryForScreenshot_Click(object sender, EventArgs e)
        {
            // Opens entry in sample mode with two made-up doors on one street.
            FormCanvassEntry.Open(this, true, new[]
            {
                new CanvassStopRow { StopId = 1, StreetId = 1, Street = "Oak Street", Address = "14 Oak Street", AreaId = 1, TeamId = 1, ClassId = 1 },
                new CanvassStopRow { StopId = 2, StreetId = 1, Street = "Oak Street", Address = "18 Oak Street", AreaId = 1, TeamId = 1, ClassId = 1 }
            });
        }

        private void ShowSummaryForScreenshot_Click(object sender, EventArgs e) => FormCanvassSummary.Open(this, true);
        private void ShowTeamsForScreenshot_Click(object sender, EventArgs e)
        {
            // An existing teams window is shown again only when CapturePassLanguage.Keep accepts
            // it. Otherwise a new topmost one is created and noted below.
            if (_screenshotTeams != null && CapturePassLanguage.Keep(_screenshotTeams))
            {
                OwnedDialog.ShowOwnedInFront(this, _screenshotTeams);
                _screenshotTeams.BringToFront();
                return;
            }
            _screenshotTeams = new FormCanvassTeams(true, 1, 0, Strings.Get("Canvass_SampleClass"));
            CapturePassLanguage.Note(_screenshotTeams);
            _screenshotTeams.TopMost = true;
            _screenshotTeams.StartPosition = FormStartPosition.WindowsDefaultLocation;
            OwnedDialog.ShowOwnedInFront(this, _screenshotTeams);
            _screenshotTeams.BringToFront();
        }

        // Reflow the left side so nothing is cut off at any window size or
        // display scale. The sections keep fixed heights; only the streets
        // list fills what is left, and it never drops below a minimum (the
        // rest scrolls).
        private void LayoutLeft()
        {
            // Paired with ResumeLayout at the end, so the many bounds changes below are applied as
            // one layout.
            _left.SuspendLayout();
            // Lay out from a zero scroll position.
            if (_left.AutoScrollPosition != Point.Empty)
                _left.AutoScrollPosition = new Point(0, 0);
            // The column is sized to fit its width, so the horizontal bar is turned off before and
            // after the AutoScrollMinSize change.
            _left.HorizontalScroll.Enabled = false;
            _left.HorizontalScroll.Visible = false;

            // The width leaves a 12px margin on each side plus room for the vertical scroll bar,
            // and is never below 160. With a 420px column and a 17px scroll bar, w is 420 - 12 -
            // 12 - 17 = 379.
            int x = 12, y = 8, w = Math.Max(160, _left.ClientSize.Width - x - 12 - SystemInformation.VerticalScrollBarWidth);

            // The step guide on top; hidden, only its toggle remains.
            bool hidden = _hideSteps.Checked;
            _stepCount.Visible = !hidden;
            _stepText.Visible = !hidden;
            _stepBack.Visible = !hidden;
            _stepNext.Visible = !hidden;
            // A hidden guide keeps only the 40px toggle plus small margins. The visible height is
            // worked out below from the wrapped step text.
            int guideHeight = hidden ? 46 : 118;
            if (!hidden)
            {
                int guideWidth = Math.Max(80, w - 16);
                var lineFormat = TextFormatFlags.WordBreak
                    | TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix;
                Size textSize = TextRenderer.MeasureText(
                    _stepText.Text, _stepText.Font,
                    new Size(guideWidth, int.MaxValue), lineFormat);
                int textHeight = Math.Max(36, textSize.Height + 2);
                // 76px covers the toggle row and the button row, and the step text is measured at
                // the real wrap width. Text measuring 54px gives textHeight 56 and a guide height
                // of 76 + 56 + 4 = 136.
                guideHeight = 76 + textHeight + 4;
                Place(_hideSteps, 6, 4, Math.Max(40, w - 18), 40);
                // Each step button is a third of the usable width, kept between 72 and 112. At w =
                // 379, (379 - 24) / 3 = 118 is capped to 112, so Next sits at 257, Back at 139,
                // and the step count gets 127px.
                int stepButton = Math.Min(112, Math.Max(72, (w - 24) / 3));
                Place(_stepNext, Math.Max(8, w - 10 - stepButton), 46,
                    stepButton, 28);
                Place(_stepBack, _stepNext.Left - 6 - stepButton, 46,
                    stepButton, 28);
                Place(_stepCount, 8, 46,
                    Math.Max(40, _stepBack.Left - 12), 28);
                Place(_stepText, 8, 76, guideWidth, textHeight);
            }
            else
            {
                Place(_hideSteps, 6, 4, Math.Max(40, w - 18), 40);
            }

            Place(_guide, x, y, w, guideHeight);
            y += guideHeight + 2;
            Place(_savedLabel, x, y, w, 22); y += 22;
            Place(_areas, x, y, w, 26); y += 28;
            Place(_nameLabel, x, y, w, 22); y += 22;
            Place(_name, x, y, w, 26); y += 28;
            // Drawing: two cells that share the width exactly. 8px gap.
            int cell = (w - 8) / 2;
            Place(_drawBox, x, y, cell, 30);
            Place(_drawShape, x + cell + 8, y, w - cell - 8, 30);
            y += 32;
            Place(_finish, x, y, w, 30); y += 32;
            // Save / Delete — same gap, same cell ratio as Drawing.
            Place(_saveArea, x, y, cell, 30);
            Place(_deleteArea, x + cell + 8, y, w - cell - 8, 30);
            y += 32;
            Place(_businesses, x, y, w, 40); y += 42;
            Place(_load, x, y, w, 30); y += 32;
            Place(_streetsLabel, x, y, w, 22); y += 22;
            // The one flexible control: the streets list takes the remaining
            // height but never shrinks below 48px, so on a small window the
            // rest of the left side scrolls.
            const int rest = 110;
            // Worked example with the guide at 136px: y reaches 438 before the list, so a 700px
            // tall column gives a list of 700 - 438 - 110 - 4 = 148px.
            int streetsHeight = Math.Max(48, _left.ClientSize.Height - y - rest - 4);
            Place(_streets, x, y, w, streetsHeight); y += streetsHeight + 2;
            Place(_ownerLabel, x, y, w, 22); y += 22;
            Place(_owner, x, y, w, 26); y += 28;
            Place(_assign, x, y, w, 30); y += 32;
            // The status text can be long (privacy notes, errors), so its height follows its
            // wrapped size, at least 36.
            int statusHeight = WrappedHeight(_status.Text, _status.Font, w, 36);
            Place(_status, x, y, w, statusHeight);
            // Resize the scrollable extent to the actual bottom so every
            // control can be reached by scrolling.
            int contentBottom = _status.Bottom + 8;
            // Empty means no scrolling. A minimum size is set only when the bottom of the status
            // text passes the visible height, which brings up the vertical bar.
            _left.AutoScrollMinSize = contentBottom > _left.ClientSize.Height
                ? new Size(0, contentBottom)
                : Size.Empty;
            // The horizontal scroll bar stays off.
            _left.HorizontalScroll.Enabled = false;
            _left.HorizontalScroll.Visible = false;
            _left.ResumeLayout();
            // The glows copy bounds, so they follow the new positions.
            HighlightStep();
        }

        private void ShowStep(int step)
        {
            // Clamps any request to 1 through 6. Next on step 6 calls ShowStep(7) and stays on 6.
            _step = Math.Max(1, Math.Min(6, step));
            _stepCount.Text = string.Format(
                System.Globalization.CultureInfo.CurrentCulture,
                Strings.Get("Canvass_StepOf"), _step);
            // The step number is formatted with the invariant culture so the resource key is built
            // from plain digits, such as Canvass_Step3.
            _stepText.Text = Strings.Get("Canvass_Step" +
                _step.ToString(System.Globalization.CultureInfo.InvariantCulture));
            _stepBack.Enabled = _step > 1;
            // Streets count as present if the list has rows or stops are loaded.
            bool hasStreets = _streets.Items.Count > 0 || _stops.Count > 0;
            // CanvassSteps.AllowNext decides whether Next is enabled from the step and three
            // facts: a shape exists, an area is selected, and streets exist.
            _stepNext.Enabled = CanvassSteps.AllowNext(
                _step, _shapeText.Length > 0,
                _areas.SelectedItem is AreaItem, hasStreets);
            // The step text changes the guide's height, so the column is laid out again. That
            // layout also moves the glows.
            LayoutLeft();
        }

        private void ApplyAreaStep()
        {
            // A workspace opening with no pins waits at drawing. Otherwise,
            // the next useful gap is class choices, then walk sheets.
            int coloured = 0;
            // Counts streets that already have a class or a group, which CanvassSteps.ForArea uses
            // to tell whether owners still need choosing.
            foreach (object item in _streets.Items)
            {
                StreetItem street = item as StreetItem;
                if (street != null && (street.Row.ClassId > 0 || street.Row.GroupId > 0))
                    coloured++;
            }
            int step = CanvassSteps.ForArea(_areas.SelectedItem is AreaItem,
                _shapeText.Length > 0, _streets.Items.Count, coloured,
                _stops.Count);
            // A map already centred on the address makes step 1 pointless, so the guide starts at
            // drawing.
            if (step == 1 && _centered) step = 2;
            ShowStep(step);
        }

        private void RememberHideSteps()
        {
            try
            {
                // The choice is kept between sessions. A failed save is logged and the toggle
                // keeps its new state for this session.
                Settings.Default.CanvassHideSteps = _hideSteps.Checked;
                Settings.Default.Save();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("The canvass step guide choice could not be saved.", ex);
            }
            // Showing or hiding the guide changes its height from 46px to the measured height, so
            // the column below it moves.
            LayoutLeft();
        }

        // Light the controls the current step wants used. The glow is a panel
        // behind the control instead of a change to the control itself, so
        // disabled buttons and the map continue to paint normally.
        private void HighlightStep()
        {
            foreach (Panel glow in _glows)
                glow.Visible = false;
            // With the guide hidden, no glow is shown.
            if (_hideSteps.Checked) return;
            Control[] controls;
            switch (_step)
            {
                case 1: controls = new Control[] { _address, _center }; break;
                case 2: controls = new Control[] { _drawBox, _drawShape, _finish }; break;
                case 3: controls = new Control[] { _areas, _name, _saveArea, _deleteArea }; break;
                case 4: controls = new Control[] { _businesses, _load }; break;
                case 5: controls = new Control[] { _streets, _owner, _assign }; break;
                // Step 6 and any other value light Split and Print.
                default: controls = new Control[] { _split, _print }; break;
            }
            for (int i = 0; i < controls.Length && i < _glows.Length; i++)
            {
                Control control = controls[i];
                // Skips controls that have no parent yet or have not been laid out. Place never
                // makes a control narrower than 8.
                if (control.Parent == null || control.Width < 8)
                    continue;
                Panel glow = _glows[i];
                // Bounds are in the parent's coordinates, so the glow has to share the control's
                // parent before its bounds make sense.
                if (glow.Parent != control.Parent)
                {
                    glow.Parent?.Controls.Remove(glow);
                    control.Parent.Controls.Add(glow);
                }
                Rectangle bounds = control.Bounds;
                // The glow grows by 3px on the left and right and 2px on the top and bottom,
                // leaving a thin rim around the control.
                bounds.Inflate(3, 2);
                // Trims the rim where it would run past the parent's left or top edge. A rectangle
                // left with no size is skipped.
                if (bounds.X < 0) { bounds.Width += bounds.X; bounds.X = 0; }
                if (bounds.Y < 0) { bounds.Height += bounds.Y; bounds.Y = 0; }
                if (bounds.Width < 1 || bounds.Height < 1) continue;
                glow.Bounds = bounds;
                glow.Visible = true;
                // Sent behind every sibling, so only the rim outside the control shows.
                glow.SendToBack();
            }
        }

        private void Place(Control control, int x, int y, int width, int height)
        {
            // Children of `_left` are shifted by the panel's AutoScrollPosition; controls in other
            // parents get no shift.
            Point scroll = control.Parent == _left ? _left.AutoScrollPosition : Point.Empty;
            // Width is at least 8 and height at least 1, which HighlightStep relies on when it
            // skips controls narrower than 8.
            control.Bounds = new Rectangle(x - scroll.X, y - scroll.Y, Math.Max(8, width), Math.Max(1, height));
        }

        // Enough height for the whole message at the width actually
        // available, so nothing clips inside the column.
        private static int WrappedHeight(string text, Font font, int width, int minimum)
        {
            // Empty text or a width under 8 skips measuring and returns the minimum.
            if (string.IsNullOrEmpty(text) || width < 8) return minimum;
            Size measured = TextRenderer.MeasureText(text, font,
                new Size(width, int.MaxValue),
                TextFormatFlags.WordBreak | TextFormatFlags.NoPadding
                | TextFormatFlags.TextBoxControl);
            // Adds 6px of slack to the measured wrapped height. Text measuring 60px gives 66, and
            // anything shorter than the minimum gives the minimum.
            return Math.Max(minimum, measured.Height + 6);
        }

        // Sample pins along three streets; every figure it shows is made up.
        private void FillSample()
        {
            _name.Text = Strings.Get("Canvass_SampleArea");
            // A rectangle given as four coordinates. OnMapReady draws it once the map is ready.
            _shapeText = "34.000, -84.020, 34.020, -84.000";
            // The flag is set while the area is preselected, so LoadStreets does not react. It
            // also returns early in sample mode.
            _filling = true;
            _areas.Items.Add(new AreaItem(new CanvassAreaRow { AreaId = 1, Name = _name.Text, Boundary = _shapeText }));
            _areas.SelectedIndex = 0;
            _filling = false;
            // Index 0 is Unassigned with both ids at zero, matching the street that has no owner.
            _owner.Items.Add(new OwnerChoice(0, 0, Strings.Get("Canvass_Unassigned")));
            _owner.Items.Add(new OwnerChoice(1, 0, Strings.Get("Canvass_SampleClass")));
            _owner.Items.Add(new OwnerChoice(2, 0, Strings.Get("Canvass_SampleChildren")));
            _owner.SelectedIndex = 0;
            _streets.Items.Add(new StreetItem(new CanvassStreetRow { StreetId = 1, Name = "Oak Street", ClassId = 1, OwnerName = Strings.Get("Canvass_SampleClass") }));
            _streets.Items.Add(new StreetItem(new CanvassStreetRow { StreetId = 2, Name = "Main Street", ClassId = 2, OwnerName = Strings.Get("Canvass_SampleChildren") }));
            _streets.Items.Add(new StreetItem(new CanvassStreetRow { StreetId = 3, Name = "Pine Street" }));
            _stops = new List<CanvassStopRow>
            {
                Stop(1, "Oak Street", "14 Oak Street", 34.008, -84.012, 1, 0, "talked"),
                Stop(1, "Oak Street", "18 Oak Street", 34.010, -84.011, 1, 0, string.Empty),
                Stop(1, "Oak Street", "22 Oak Street", 34.012, -84.010, 1, 0, "do_not_return", true),
                Stop(2, "Main Street", "100 Main Street", 34.006, -84.006, 2, 0, "left_card"),
                Stop(2, "Main Street", "110 Main Street", 34.007, -84.004, 2, 0, string.Empty),
                Stop(3, "Pine Street", "5 Pine Street", 34.014, -84.016, 0, 0, string.Empty),
                Stop(3, "Pine Street", "9 Pine Street", 34.015, -84.015, 0, 0, "not_home")
            };
            ShowProgress(_stops);
            // Derives the guide step from the sample's area, shape, streets and stops.
            ApplyAreaStep();
        }

        private static CanvassStopRow Stop(int streetId, string street, string address,
            double lat, double lng, int classId, int groupId, string result, bool skip = false)
        {
            // The id is the street id times ten plus the length of the address text; "100 Main
            // Street" on street 2 gives 20 + 15 = 35. DoNotReturn is set by the skip flag or by a
            // do_not_return result.
            return new CanvassStopRow
            {
                StopId = streetId * 10 + address.Length, StreetId = streetId,
                Street = street, Address = address, Kind = "house",
                Latitude = lat, Longitude = lng, ClassId = classId,
                GroupId = groupId, Result = result,
                DoNotReturn = skip || result == "do_not_return"
            };
        }

        // Opens on the church's own address at once, then — only when that
        // address is not the remembered one — asks the map service for it.
        private async Task OpenChurchAsync()
        {
            string address = CanvassMapView.ChurchAddress();
            _address.Text = address;
            Task lookup = null;
            // With no church address, the visitor is told so and the map keeps its default view.
            if (address.Length == 0)
            {
                Say(Strings.Get("Canvass_NoAddress"));
            }
            else if (!TryShowCached(address))
            {
                // The lookup is started but not awaited yet, so the saved areas and owners load
                // while the geocoder works.
                lookup = SearchAddressAsync(address);
            }
            LoadReal();
            // Awaited last, so errors inside the search surface here after LoadReal has run.
            if (lookup != null) await lookup;
        }

        // Repeating the last search is a pure movement — the saved centre is
        // reused untouched.
        private async Task CenterOnTypedAddressAsync()
        {
            if (_sample)
            {
                // In sample mode the map jumps to a fixed point inside the sample area and no
                // service is called.
                MoveMap(34.0100, -84.0110);
                return;
            }
            string query = _address.Text.Trim();
            if (query.Length == 0)
            {
                Say(Strings.Get("Canvass_NoAddress"));
                return;
            }
            // A cached match moves the map without a network call.
            if (TryShowCached(query)) return;
            await SearchAddressAsync(query);
        }

        // Moves to a place already looked up once, without asking the map
        // service again.
        private bool TryShowCached(string query)
        {
            Settings settings = Settings.Default;
            // CanvassMapView.CacheMatches compares the query with the stored query and coordinates
            // and decides whether the stored centre can be reused.
            if (!CanvassMapView.CacheMatches(
                    query, settings.CanvassMapQuery,
                    settings.CanvassMapLatitude, settings.CanvassMapLongitude))
                return false;
            ShowCentered(settings.CanvassMapLatitude, settings.CanvassMapLongitude,
                settings.CanvassMapExact, settings.CanvassMapPlaceLabel);
            // When a saved area is selected, the view is fitted to it again so the area stays on
            // screen after the move.
            if (_shapeText.Length > 0 && _areas.SelectedIndex >= 0)
                _map.FitShape();
            return true;
        }

        private async Task SearchAddressAsync(string query)
        {
            if (_searching) return;
            _searching = true;
            // The centre button stays off while the search runs. The finally block turns it back
            // on.
            _center.Enabled = false;
            _status.Text = Strings.Get("Canvass_GeocodeWorking");
            // Clears any earlier map note such as a miss or fallback message.
            _map.ShowNote(string.Empty);
            try
            {
                string country = ChurchCountryCode();
                // The search runs on a worker thread. ConfigureAwait(true) brings the rest back to
                // the UI thread.
                CanvassHit hit = await Task.Run(
                    () => CanvassGeocoder.SearchAsync(query, country,
                        CancellationToken.None)).ConfigureAwait(true);
                // Whatever the geocoder reports for the log is written, whether or not the place
                // was found.
                if (hit.LogMessage.Length > 0)
                {
                    if (hit.Error == null) SimpleFileLogger.LogWarning(hit.LogMessage);
                    else SimpleFileLogger.LogWarning(hit.LogMessage, hit.Error);
                }
                // The window may have closed during the search.
                if (IsDisposed) return;
                if (!hit.Found)
                {
                    Say(Strings.Get("Canvass_GeocodeMiss"));
                    return;
                }
                // Remembered before display, so TryShowCached can reuse the result for the same
                // query next time.
                CanvassMapView.Remember(query, hit.Latitude, hit.Longitude,
                    hit.Exact, hit.Label);
                ShowCentered(hit.Latitude, hit.Longitude, hit.Exact, hit.Label);
            }
            catch (Exception ex)
            {
                // The log line carries the query and the exception type and message. The user only
                // sees the miss message.
                SimpleFileLogger.LogWarning("The street map address search failed. Query: " + query + ". " + ex.GetType().Name + ": " + ex.Message, ex);
                if (!IsDisposed) Say(Strings.Get("Canvass_GeocodeMiss"));
            }
            finally
            {
                // Runs on every exit, including the early returns, so the guard never stays set.
                _searching = false;
                if (!IsDisposed) _center.Enabled = true;
            }
        }

        /// <summary>The church's two-letter country for the geocoder's
        /// <c>countrycodes</c> bias. Falls back to the United States.</summary>
        private static string ChurchCountryCode()
        {
            try
            {
                // Any failure, including an unrecognised country, falls back to "US".
                return PhoneNumbers.RegionFromMinistryCountry(
                    Settings.Default.MinistryCountry);
            }
            catch (Exception) { return "US"; }
        }

        // Runs once the map is ready: shows the area and its pins.
        private void OnMapReady()
        {
            if (_sample)
            {
                MoveMap(34.0100, -84.0110);
                _map.ShowShape(_shapeText);
                PushPins();
                return;
            }
            // A real shape is redrawn on the ready map but fitted only when an area is selected.
            if (_shapeText.Length > 0)
            {
                _map.ShowShape(_shapeText);
                if (_areas.SelectedIndex >= 0)
                    _map.FitShape();
            }
            PushPins();
        }

        private void ShowCentered(double latitude, double longitude, bool exact, string label)
        {
            MoveMap(latitude, longitude, exact);
            // An inexact hit with a label shows the fallback message naming the place found and
            // returns early. `_centered` stays false and the guide does not advance.
            if (!exact && !string.IsNullOrWhiteSpace(label))
            {
                Say(string.Format(System.Globalization.CultureInfo.CurrentCulture,
                    Strings.Get("Canvass_GeocodeFallback"), label.Trim()));
                return;
            }
            _map.ShowNote(string.Empty);
            // Resets the status only if it still shows the working message, so other messages
            // stay.
            if (_status.Text == Strings.Get("Canvass_GeocodeWorking"))
                _status.Text = Strings.Get("Canvass_Privacy");
            _centered = true;
            // Advances the guide from the address step to drawing. A visitor further along stays
            // where they are.
            if (_step == 1) ShowStep(2);
        }

        private void MoveMap(double latitude, double longitude, bool exact = true)
        {
            // A rough finding stays at a wider view on screen too; the
            // canvassable level is reserved for an exact hit.
            int width = Math.Max(320, _map.ClientSize.Width);
            double minimumMiles = exact ? 1.0 : 8.0;
            // CanvassMapView.ZoomForWidthMiles picks the zoom from the latitude, the pixel width
            // and the minimum miles.
            int zoom = CanvassMapView.ZoomForWidthMiles(latitude, width, minimumMiles);
            _map.CenterOn(latitude, longitude, zoom);
        }

        private void LoadReal()
        {
            try
            {
                // The canvass tables are set up before any list is read.
                CanvassDatabase.Instance.Ensure();
                // Set while the areas combo is cleared and refilled, so the selection changes this
                // causes do not run LoadStreets.
                _filling = true;
                _areas.Items.Clear();
                foreach (CanvassAreaRow row in CanvassDatabase.Instance.ListAreas())
                    _areas.Items.Add(new AreaItem(row));
                _filling = false;
                _owner.Items.Clear();
                // Unassigned sits first with both ids zero. Sunday school classes follow with a
                // class id only, then notification groups with a group id only.
                _owner.Items.Add(new OwnerChoice(0, 0, Strings.Get("Canvass_Unassigned")));
                // Sunday school classes carry their own ids; notification
                // groups live in the shared GroupId column, free of any class.
                foreach (SundaySchoolClassesDatabase.SundaySchoolClass line in PrineZoDatabase.Instance.ReturnAllSundaySchoolClasses())
                {
                    // Inactive classes are left out of the choices.
                    if (line.IsActive)
                        _owner.Items.Add(new OwnerChoice(line.ID, 0, line.ClassName));
                }
                foreach ((int value, string label) in NotificationsDatabase.Instance.ListGroupChoices())
                    _owner.Items.Add(new OwnerChoice(0, value, label));
                if (_owner.Items.Count > 0) _owner.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                // Cleared again on failure so later area picks are not ignored.
                _filling = false;
                SimpleFileLogger.LogWarning("OpenStreetMap street map could not load areas.", ex);
                _status.Text = Strings.Get("Canvass_LoadFailed");
            }
        }

        private void StartBox()
        {
            // The map is told which drawing mode to use; a finished drawing comes back through
            // ShapeCompleted.
            _map.SetMode("box");
            _status.Text = Strings.Get("Canvass_DrawingBox");
        }

        private void StartShape()
        {
            _map.SetMode("polygon");
            _status.Text = Strings.Get("Canvass_DrawingShape");
        }

        private void FinishShape()
        {
            // The map closes the shape being drawn and reports it through ShapeCompleted, which
            // reaches AcceptShape.
            _map.FinishShape();
        }

        private void AcceptShape(string text)
        {
            // Empty or unreadable shape text clears the stored shape and the map. Each rejection
            // below does the same, so no half-accepted shape remains.
            if (string.IsNullOrWhiteSpace(text)
                || !CanvassBoundary.TryReadShape(text, out CanvassBounds bounds,
                    out List<CanvassCorner> corners))
            {
                _shapeText = string.Empty;
                _map.ClearShape();
                _status.Text = Strings.Get("Canvass_NeedShape");
                return;
            }
            // CanvassBoundary.Measure grades the bounding box. Only Ok is kept; TooLarge, TooSmall
            // and any other grade each clear the shape with their own message.
            CanvassAreaSize size = CanvassBoundary.Measure(bounds);
            if (size == CanvassAreaSize.TooLarge)
            {
                _shapeText = string.Empty;
                _map.ClearShape();
                _status.Text = Strings.Get("Canvass_TooLarge");
                return;
            }
            if (size == CanvassAreaSize.TooSmall)
            {
                _shapeText = string.Empty;
                _map.ClearShape();
                _status.Text = Strings.Get("Canvass_TooSmall");
                return;
            }
            if (size != CanvassAreaSize.Ok)
            {
                _shapeText = string.Empty;
                _map.ClearShape();
                _status.Text = Strings.Get("Canvass_NeedShape");
                return;
            }
            // The stored text is rebuilt from the parsed corners rather than kept as the map sent
            // it.
            _shapeText = CanvassBoundary.FormatCorners(corners);
            _map.ShowShape(_shapeText);
            _status.Text = Strings.Get("Canvass_ShapeReady");
            // A usable shape moves the guide to naming and saving the area.
            ShowStep(3);
        }

        private void OpenClosest()
        {
            // The neighbourhood dialog returns an area id. Only a positive id in real mode reloads
            // the lists and selects that area, which loads its streets.
            int areaId = FormCanvassNeighborhoods.Open(this, _sample);
            if (areaId > 0 && !_sample)
            {
                LoadReal();
                SelectArea(areaId);
            }
        }

        private void SaveArea()
        {
            if (_sample)
            {
                _status.Text = Strings.Get("Canvass_Saved");
                return;
            }
            // The current shape must parse before anything is written.
            if (!CanvassBoundary.TryParse(_shapeText, out _))
            {
                _status.Text = Strings.Get("Canvass_NeedShape");
                return;
            }
            AreaItem selected = _areas.SelectedItem as AreaItem;
            // Zero is passed when no saved area is selected.
            int areaId = selected != null ? selected.Row.AreaId : 0;
            int saved = CanvassDatabase.Instance.SaveArea(areaId, _name.Text, _shapeText);
            // A result of zero or less is treated as a failed save.
            if (saved <= 0)
            {
                _status.Text = Strings.Get("Canvass_NeedShape");
                return;
            }
            _status.Text = Strings.Get("Canvass_Saved");
            // The list is reloaded before selecting, so a newly saved area is in the combo.
            // Selecting it runs LoadStreets.
            LoadReal();
            SelectArea(saved);
        }

        private void DeleteArea()
        {
            AreaItem area = _areas.SelectedItem as AreaItem;
            if (area == null)
            {
                _status.Text = Strings.Get("Canvass_SelectArea");
                return;
            }

            string message = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                Strings.Get("Canvass_DeleteAreaConfirm"), area.Row.Name);
            // The confirmation appears in sample mode too; only the deletion itself is skipped
            // there.
            if (OwnedDialog.ShowMessage(this, message, Strings.Get("Canvass_DeleteArea"),
                    MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                return;
            if (_sample)
            {
                _status.Text = Strings.Get("Canvass_AreaDeleted");
                return;
            }

            // A false result leaves everything on screen unchanged apart from the failure message.
            if (!CanvassDatabase.Instance.DeleteArea(area.Row.AreaId))
            {
                _status.Text = Strings.Get("Canvass_LoadFailed");
                return;
            }
            _status.Text = Strings.Get("Canvass_AreaDeleted");
            // Clears every piece of shared state for the gone area: name, shape, streets, stops
            // and street selection. Then the empty pins, progress and guide step are shown.
            _name.Text = string.Empty;
            _shapeText = string.Empty;
            LoadReal();
            _streets.Items.Clear();
            _stops = new List<CanvassStopRow>();
            _selectedStreetId = 0;
            _map.ClearShape();
            PushPins();
            ShowProgress(_stops);
            ApplyAreaStep();
        }

        // Pulls the houses inside the saved area from OpenStreetMap, keeps
        // those inside a drawn shape, and stores the new doors.
        private async Task LoadHousesAsync()
        {
            if (_sample)
            {
                _status.Text = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                    Strings.Get("Canvass_Loaded"), _stops.Count);
                return;
            }
            object selected = _areas.SelectedItem;
            AreaItem area = selected as AreaItem;
            if (area == null)
            {
                _status.Text = Strings.Get("Canvass_SelectArea");
                return;
            }
            // The boundary comes from the saved area row, not from `_shapeText`, so an unsaved
            // redraw does not change what is pulled. It must also grade Ok.
            if (!CanvassBoundary.TryReadShape(area.Row.Boundary, out CanvassBounds bounds,
                    out List<CanvassCorner> corners)
                || CanvassBoundary.Measure(bounds) != CanvassAreaSize.Ok)
            {
                _status.Text = Strings.Get("Canvass_NeedShape");
                return;
            }
            // The Overpass query covers the bounding box of the shape; the business toggle is
            // passed through.
            string query = OverpassStops.Query(bounds, _businesses.Checked);
            // The button stays off while the pull runs.
            _load.Enabled = false;
            try
            {
                string result = await OverpassClient.FetchAsync(query,
                    CancellationToken.None).ConfigureAwait(true);
                List<OverpassStop> found = OverpassStops.Parse(result, _businesses.Checked);
                // With three or more corners, the results are narrowed to points inside the shape.
                // With fewer, the bounding box alone decides.
                if (corners.Count >= 3)
                    found = found.Where(stop => CanvassBoundary.Covers(corners,
                        stop.Latitude, stop.Longitude)).ToList();
                // AddStops returns how many doors were new, so this can be smaller than the number
                // found.
                int added = CanvassDatabase.Instance.AddStops(area.Row.AreaId, found);
                var invariant = System.Globalization.CultureInfo.InvariantCulture;
                // Written through LogWarning as a record of the pull's edges, element count and
                // new doors.
                SimpleFileLogger.LogWarning(
                    "OpenStreetMap neighborhood pull finished for area " + area.Row.AreaId.ToString(invariant)
                    + ". Edges " + bounds.South.ToString(invariant) + "," + bounds.West.ToString(invariant)
                    + "," + bounds.North.ToString(invariant) + "," + bounds.East.ToString(invariant)
                    + ". Elements " + found.Count.ToString(invariant)
                    + ". New doors " + added.ToString(invariant) + ".");
                // Nothing found shows the empty message. Otherwise the status reports the new
                // doors, not the total found.
                _status.Text = found.Count == 0
                    ? Strings.Get("Canvass_EmptyLoad")
                    : string.Format(System.Globalization.CultureInfo.CurrentCulture,
                        Strings.Get("Canvass_Loaded"), added);
                // Reloads streets and stops so the new doors appear as pins and in the totals.
                LoadStreets();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("OpenStreetMap neighborhood pull did not finish. Query " + query, ex);
                _status.Text = Strings.Get("Canvass_LoadFailed");
            }
            finally { _load.Enabled = true; }
        }

        private void LoadStreets()
        {
            // Ignores the selection changes made while the combo is refilled, and sample mode,
            // whose lists are filled by hand.
            if (_filling || _sample) return;
            AreaItem area = _areas.SelectedItem as AreaItem;
            if (area == null) return;
            _name.Text = area.Row.Name;
            // The selected area's saved boundary replaces any unsaved drawing and is drawn and
            // fitted on the map.
            _shapeText = area.Row.Boundary;
            _map.ShowShape(_shapeText);
            _map.FitShape();
            _streets.Items.Clear();
            foreach (CanvassStreetRow row in CanvassDatabase.Instance.ListStreets(area.Row.AreaId))
                _streets.Items.Add(new StreetItem(row));
            _stops = CanvassDatabase.Instance.ListStopsForArea(area.Row.AreaId);
            // Marks stops that match a member's home before the pins are drawn.
            MarkMemberHomes(_stops);
            // The street selection is reset before the first pin push, so no old street stays
            // highlighted.
            _selectedStreetId = 0;
            PushPins();
            ShowProgress(_stops);
            // Setting the street selection runs ShowStreet, which sets `_selectedStreetId` again
            // and pushes the pins a second time.
            SelectStartingStreet();
            ApplyAreaStep();
        }

        // An owned street that has no teams yet is the useful starting point.
        private void SelectStartingStreet()
        {
            if (_streets.Items.Count == 0) return;
            HashSet<int> studied = new HashSet<int>();
            // Streets with any stop already on a team count as studied and are passed over.
            foreach (CanvassStopRow stop in _stops)
                if (stop.TeamId > 0) studied.Add(stop.StreetId);
            int first = 0;
            for (int i = 0; i < _streets.Items.Count; i++)
            {
                StreetItem item = _streets.Items[i] as StreetItem;
                // Skips streets with no owner and studied ones. With streets A (no owner), B
                // (owned, has a team) and C (owned, no team), C at index 2 is picked. If none
                // qualify, the first street is picked.
                if (item == null || (item.Row.ClassId <= 0 && item.Row.GroupId <= 0)
                    || studied.Contains(item.Row.StreetId)) continue;
                first = i;
                break;
            }
            _streets.SelectedIndex = first;
            // Scrolls so the picked street has up to two rows above it.
            _streets.TopIndex = Math.Max(0, first - 2);
        }

        // Picking a street highlights its pins and scopes Enter walk information.
        private void ShowStreet()
        {
            StreetItem item = _streets.SelectedItem as StreetItem;
            if (item == null) return;
            _selectedStreetId = item.Row.StreetId;
            // Falls back to index 0, Unassigned, when no owner choice matches the street's class
            // and group pair.
            int index = 0;
            for (int i = 0; i < _owner.Items.Count; i++)
            {
                OwnerChoice choice = _owner.Items[i] as OwnerChoice;
                if (choice != null && choice.ClassId == item.Row.ClassId && choice.GroupId == item.Row.GroupId) { index = i; break; }
            }
            // The combo is set only when its index differs.
            if (_owner.Items.Count > 0 && _owner.SelectedIndex != index)
                _owner.SelectedIndex = index;
            PushPins();
        }

        // A clicked pin selects its stop and the street it belongs to.
        private void SelectPin(int stopId, int streetId)
        {
            // Selecting the list row runs ShowStreet, which matches the owner combo.
            for (int i = 0; i < _streets.Items.Count; i++)
            {
                StreetItem item = _streets.Items[i] as StreetItem;
                if (item != null && item.Row.StreetId == streetId)
                {
                    _streets.SelectedIndex = i;
                    _streets.TopIndex = Math.Max(0, i - 2);
                    break;
                }
            }
            CanvassStopRow stop = null;
            // The stop is searched by id among the loaded stops. Without a match, the status falls
            // back to the street's name when that street is the one selected.
            foreach (CanvassStopRow row in _stops)
                if (row.StopId == stopId) { stop = row; break; }
            if (stop != null)
            {
                _status.Text = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                    Strings.Get("Canvass_PinSelected"), stop.Address, stop.Street);
            }
            else
            {
                StreetItem item = _streets.SelectedItem as StreetItem;
                if (item != null && item.Row.StreetId == streetId)
                    _status.Text = item.Row.Name;
            }
            // Set even when the street is not in the list, so the map still highlights the clicked
            // street's pins.
            _selectedStreetId = streetId;
            PushPins();
        }

        private void MarkMemberHomes(IEnumerable<CanvassStopRow> stops)
        {
            if (_sample) return;
            if (_memberHomes == null)
                _memberHomes = CanvassDatabase.Instance.MemberHomeKeys();
            foreach (CanvassStopRow stop in stops)
            {
                // Addresses are compared by CanvassOutreach.HomeKey. An empty key never counts as
                // a member home.
                string key = CanvassOutreach.HomeKey(stop.Address);
                stop.MemberHome = key.Length > 0 && _memberHomes.Contains(key);
            }
        }

        private void PushPins()
        {
            // OwnerName goes to the map as a delegate for turning a class and group pair into a
            // label.
            _map.ShowPins(_stops, _selectedStreetId, Strings.Get("Canvass_Legend"), OwnerName);
        }

        private string OwnerName(int classId, int groupId)
        {
            // A pair with neither id set is Unassigned.
            if (classId <= 0 && groupId <= 0) return Strings.Get("Canvass_Unassigned");
            foreach (object item in _owner.Items)
            {
                OwnerChoice choice = item as OwnerChoice;
                if (choice != null && choice.ClassId == classId && choice.GroupId == groupId) return choice.Name;
            }
            // If no owner choice matches, the owner name stored on a street with the same pair is
            // used, as long as it is not empty.
            foreach (object item in _streets.Items)
            {
                StreetItem street = item as StreetItem;
                if (street != null && street.Row.ClassId == classId && street.Row.GroupId == groupId && street.Row.OwnerName.Length > 0) return street.Row.OwnerName;
            }
            return Strings.Get("Canvass_Unassigned");
        }

        private void Assign()
        {
            StreetItem street = _streets.SelectedItem as StreetItem;
            if (street == null)
            {
                _status.Text = Strings.Get("Canvass_SelectStreet");
                return;
            }
            OwnerChoice owner = _owner.SelectedItem as OwnerChoice;
            // CanvassPrivacy.TryAssign must accept the class and group pair before any street is
            // changed.
            if (owner == null || !CanvassPrivacy.TryAssign(owner.ClassId, owner.GroupId))
            {
                _status.Text = Strings.Get("Canvass_ChooseOwner");
                return;
            }
            if (_sample)
            {
                _status.Text = Strings.Get("Canvass_Assigned");
                return;
            }
            // A failed database update shows the same choose-owner message.
            if (!CanvassDatabase.Instance.AssignStreet(street.Row.StreetId, owner.ClassId, owner.GroupId))
            {
                _status.Text = Strings.Get("Canvass_ChooseOwner");
                return;
            }
            _status.Text = Strings.Get("Canvass_Assigned");
            // Reloading refreshes the street labels, pins and guide step with the new owner.
            LoadStreets();
        }

        private void OpenTeams()
        {
            int classId = 0;
            int groupId = 0;
            string owner = Strings.Get("Canvass_TeamsHeading");
            StreetItem street = _streets.SelectedItem as StreetItem;
            // The selected street's own owner wins. The owner combo is used only when that street
            // has none.
            if (street != null && (street.Row.ClassId > 0 || street.Row.GroupId > 0))
            {
                classId = street.Row.ClassId;
                groupId = street.Row.GroupId;
                owner = street.Row.OwnerName;
            }
            else
            {
                OwnerChoice chosen = _owner.SelectedItem as OwnerChoice;
                if (chosen != null && (chosen.ClassId > 0 || chosen.GroupId > 0))
                {
                    classId = chosen.ClassId;
                    groupId = chosen.GroupId;
                    owner = chosen.Name;
                }
            }
            // Teams need a class or group, so the visitor is asked to choose one first.
            if (classId <= 0 && groupId <= 0)
            {
                _status.Text = Strings.Get("Canvass_ChooseOwner");
                return;
            }
            if (_sample)
            {
                _status.Text = Strings.Get("Canvass_Split");
                return;
            }
            // Opens the teams dialog for the chosen class or group and disposes it when it closes.
            using (FormCanvassTeams teams = new FormCanvassTeams(false, classId, groupId, owner))
            {
                OwnedDialog.ShowDialogInFront(this, teams);
            }
        }

        private void PrintSheet()
        {
            var lines = new List<CanvassWalkLine>();
            // The sheets cover every loaded stop of the area, whatever street is picked.
            foreach (CanvassStopRow stop in _stops)
            {
                lines.Add(CanvassSheetPlan.FromStop(stop));
            }
            CanvassWalkSheetDocument document = CanvassWalkSheetPdf.BuildDocument(_name.Text,
                ChurchTenantService.Instance.ChurchNameOrDefault,
                lines);
            // A blank rendering is nothing to give a canvasser.
            if (document.Pdf.Length == 0)
            {
                _status.Text = Strings.Get("Canvass_LoadFailed");
                return;
            }
            if (!_sample)
            {
                // Remember the sheets in the background — the print dialog
                // and the preview window should not wait on the index write.
                IReadOnlyList<CanvassSheetPage> printed = document.Pages;
                // Not awaited; the list of printed pages is captured in a local for the worker
                // thread.
                Task.Run(() => CanvassWalkSheetPdf.Remember(printed));
            }
            // The PDF bytes are handed to the print offer with a default file name.
            SundaySchoolPrint.Offer(this, document.Pdf, Strings.Get("Canvass_WalkTitle"), "walk-sheet.pdf");
        }

        private void ShowProgress(IReadOnlyList<CanvassStopRow> stops)
        {
            // Only the do-not-return flag and the result are copied for counting.
            var snapshots = new List<CanvassStopSnapshot>();
            foreach (CanvassStopRow stop in stops)
                snapshots.Add(new CanvassStopSnapshot
                {
                    DoNotReturn = stop.DoNotReturn,
                    Result = stop.Result
                });
            CanvassTotals totals = CanvassProgress.Count(snapshots);
            // The progress string takes nine values in this order: visited, stops, still to walk,
            // talked, left card, not home, do not return, prayer request and wants visit.
            _progress.Text = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                Strings.Get("Canvass_Progress"), totals.Visited, totals.Stops,
                totals.StillToWalk, totals.Talked, totals.LeftCard, totals.NotHome,
                totals.DoNotReturn, totals.PrayerRequest, totals.WantsVisit);
            FitProgress();
        }

        // Grow the progress bar with its text and re-measure it on resize.
        private void FitProgress()
        {
            int width = _progress.ClientSize.Width - _progress.Padding.Horizontal;
            // Before the label is laid out its width can be tiny, so the right panel's width less
            // 16 is used, never below 80.
            if (width < 80) width = Math.Max(80, _right.ClientSize.Width - 16);
            // At least 52px of text plus the vertical padding of 8, so the bar is never shorter
            // than 60px.
            _progress.Height = WrappedHeight(_progress.Text, _progress.Font, width, 52)
                + _progress.Padding.Vertical;
        }

        private void ShowHelp()
        {
            // The canvass help and the follow-up help are joined by a blank line. "Classes" is
            // passed on to FormGeneralHelp with them.
            FormGeneralHelp.Show(this, Strings.Get("Canvass_HelpTitle"),
                Strings.Get("Canvass_HelpBody") + "\r\n\r\n"
                + Strings.Get("Canvass_FollowUpHelp"),
                "Classes");
        }

        private void SelectArea(int areaId)
        {
            // Selecting the matching row runs LoadStreets. An unknown id leaves the selection as
            // it was.
            for (int i = 0; i < _areas.Items.Count; i++)
            {
                AreaItem item = _areas.Items[i] as AreaItem;
                if (item != null && item.Row.AreaId == areaId)
                {
                    _areas.SelectedIndex = i;
                    break;
                }
            }
        }

        private void Say(string text)
        {
            // The message goes both to the status label and as a note over the map.
            _status.Text = text;
            _map.ShowNote(text);
        }

        private static Label LabelAt(string text)
        {
            // Labels are sized by the layout code, so AutoSize is off.
            return new Label { Text = text, AutoSize = false, ForeColor = RockTheme.Label };
        }

        /// <summary>
        /// Every pill button gets the same light style and font, the click handler and a tooltip
        /// looked up by its key.
        /// </summary>
        private static RockPillButton Make(string name, string text, string tip, EventHandler click)
        {
            RockPillButton button = new RockPillButton
            {
                Name = name,
                Text = text,
                CenterText = true,
                IsLight = true,
                Font = new Font("Segoe UI Semibold", 12F)
            };
            button.Click += click;
            LorleVelToolTips.Set(button, tip, false);
            return button;
        }

        /// <summary>
        /// Wraps a saved area row so the combo shows its name.
        /// </summary>
        private sealed class AreaItem
        {
            public AreaItem(CanvassAreaRow row) { Row = row; }
            public CanvassAreaRow Row { get; }
            public override string ToString() { return Row.Name; }
        }

        /// <summary>
        /// Shows the street name, followed by " — " and the owner name when the street has one.
        /// </summary>
        private sealed class StreetItem
        {
            public StreetItem(CanvassStreetRow row) { Row = row; }
            public CanvassStreetRow Row { get; }
            public override string ToString()
            {
                return string.IsNullOrWhiteSpace(Row.OwnerName)
                    ? Row.Name : Row.Name + " — " + Row.OwnerName;
            }
        }

        /// <summary>
        /// A class or group choice. In the lists built here at most one of ClassId and GroupId is
        /// non-zero, and both are zero for Unassigned.
        /// </summary>
        private sealed class OwnerChoice
        {
            public OwnerChoice(int classId, int groupId, string name) { ClassId = classId; GroupId = groupId; Name = name; }
            public int ClassId { get; }
            public int GroupId { get; }
            public string Name { get; }
            public override string ToString() { return Name; }
        }
    }
}
