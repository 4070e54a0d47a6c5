/*
 * Lays out the prayer request screen in code and wires its People lookup for the requestor.
 * InstallPrayerRequestLayout builds everything in a fixed order: an action column and a detail
 * column inside a two-column body table, each filled row by row through Place with heights taken
 * from PrayerRequestScreen, then a two-row bottom bar. The body's vertical scroll extent follows
 * the table's bottom through FitPrayerBodyWidth on every PanelBody resize. The People search fills
 * a results combo, and picking a result copies that person into the requestor text boxes.
 * _fillingPeople is shared state that mutes that copy while the list is rebuilt or cleared.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PrineZo
{
    public sealed partial class FormPrayerRequests : Form
    {
        private void InstallPrayerRequestLayout()
        {
            // Steps run in order: each later step reads controls made by an earlier one.
            UI.RockBottomBarLayout.Skip(RockBottomBar);
            FormBorderStyle = FormBorderStyle.Sizable;
            MaximizeBox = true;
            // The client height comes from PrayerRequestScreen, so the window height and the row
            // metrics stay in step.
            ClientSize = new Size(1024, PrayerRequestScreen.ClientHeight);
            PanelBody.AutoScroll = true;
            LabelPageTitle.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            // Stretches the title to the right edge less a 20px gap, with 200 as a floor; with a
            // 1024 client width and a Left of 20 the title gets 984.
            LabelPageTitle.Width = Math.Max(200, ClientSize.Width - LabelPageTitle.Left - 20);
            // Called before BuildBody, whose PlaceLeft places _listOwnerLabel, _listOwner and
            // _sendToList.
            CreateListOwnerControls();
            // _tableBody is assigned here, before the resize hook, because FitPrayerBodyWidth does
            // nothing while it is null.
            _tableBody = BuildBody();
            BuildBottomBar();
            PanelBody.Resize += (_, _) => FitPrayerBodyWidth();
            // Runs once now so the scroll extent is right before the first resize happens.
            FitPrayerBodyWidth();
        }

        /// <summary>
        /// Fixes the window's minimum size at its current size, once per form. It does nothing
        /// until the window handle exists, because SizeFromClientSize needs the real border sizes
        /// to turn the client size into a window size.
        /// </summary>
        private void LockPrayerWindowMinimum()
        {
            if (_minimumLocked || !IsHandleCreated)
            {
                return;
            }

            _minimumLocked = true;
            // Horizontal scrolling is turned off so that only the vertical scroll set up by
            // FitPrayerBodyWidth can appear.
            PanelBody.HorizontalScroll.Enabled = false;
            MinimumSize = SizeFromClientSize(ClientSize);
        }

        /// <summary>
        /// Despite its name, this sets only the vertical scroll extent of PanelBody. The width part
        /// of the minimum stays 0, so no horizontal minimum is asked for.
        /// </summary>
        private void FitPrayerBodyWidth()
        {
            if (_tableBody == null)
            {
                return;
            }

            // The extra 8 matches the table's top offset, so the same gap shows below the content
            // when scrolled to the end.
            var contentBottom = _tableBody.Bottom + 8;
            // When the table bottom is 700, contentBottom is 708; a panel 600 high gets a minimum
            // of (0, 708) and scrolls, while a panel 800 high gets Size.Empty and no scroll bar.
            var minimum = contentBottom > PanelBody.ClientSize.Height
                ? new Size(0, contentBottom)
                : Size.Empty;
            // The value is only assigned when it changes, so repeated resize events do not set the
            // same extent again.
            if (PanelBody.AutoScrollMinSize != minimum)
            {
                PanelBody.AutoScrollMinSize = minimum;
            }
        }

        /// <summary>
        /// Builds the body table with a fixed 328px action column and a detail column that takes
        /// the rest, for example 680px out of the initial 1008 width. The table is added to
        /// PanelBody and returned so the caller can keep it in _tableBody.
        /// </summary>
        private TableLayoutPanel BuildBody()
        {
            var body = new TableLayoutPanel
            {
                Name = "TablePrayerBody",
                Location = new Point(8, 8),
                Size = new Size(1008, PrayerRequestScreen.ContentHeight),
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
                ColumnCount = 2,
                RowCount = 1,
                BackColor = UI.RockTheme.Page,
                GrowStyle = TableLayoutPanelGrowStyle.FixedSize,
                Margin = new Padding(0)
            };
            body.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 328f));
            body.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            body.RowStyles.Add(new RowStyle(SizeType.Absolute, PrayerRequestScreen.ContentHeight));

            // Both columns get their heights from the same row arrays that PlaceLeft and
            // PlaceRight later walk.
            var left = Column("TablePrayerActions", PrayerRequestScreen.LeftRows);
            var right = Column("TablePrayerDetail", PrayerRequestScreen.RightRows);
            PlaceLeft(left);
            PlaceRight(right);
            body.Controls.Add(left, 0, 0);
            body.Controls.Add(right, 1, 0);
            PanelBody.Controls.Add(body);
            // Puts the table on top of PanelBody's other children in z-order.
            body.BringToFront();
            return body;
        }

        /// <summary>
        /// Makes one single-column stack. Its height comes from PrayerRequestScreen.Stack over the
        /// given row heights, and its width is picked by comparing the name: 328 for the action
        /// column, 640 otherwise. RowCount starts at 0 because Place adds one row per control.
        /// </summary>
        private static TableLayoutPanel Column(string name, int[] rows)
        {
            var column = new TableLayoutPanel
            {
                Name = name,
                Dock = DockStyle.Top,
                AutoSize = false,
                Height = PrayerRequestScreen.Stack(rows),
                Width = name == "TablePrayerActions"
                    ? 328
                    : 640,
                ColumnCount = 1,
                RowCount = 0,
                BackColor = UI.RockTheme.Page,
                GrowStyle = TableLayoutPanelGrowStyle.FixedSize,
                Margin = new Padding(0)
            };
            column.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            return column;
        }

        /// <summary>
        /// Fills the action column top to bottom, one entry of LeftRows per control, in this exact
        /// order. If LeftRows is shorter, the indexing throws. If it is longer, the count check
        /// below throws. Any row added or removed here has to be matched in LeftRows.
        /// </summary>
        private void PlaceLeft(TableLayoutPanel column)
        {
            var index = 0;
            // The right margin of 8 on every action row keeps a gap between the action column and
            // the detail column.
            Place(column, ButtonNewPrayerRequest, PrayerRequestScreen.LeftRows[index++], 8);
            Place(column, groupBox3, PrayerRequestScreen.LeftRows[index++], 8);
            Place(column, ButtonGeneratePrayerRequestPowerPoint, PrayerRequestScreen.LeftRows[index++], 8);
            Place(column, ButtonEditPrayerRequestsPowerPoint, PrayerRequestScreen.LeftRows[index++], 8);
            Place(column, ButtonViewPrayerRequestsPowerPoint, PrayerRequestScreen.LeftRows[index++], 8);
            Place(column, _listOwnerLabel, PrayerRequestScreen.LeftRows[index++], 8);
            Place(column, _listOwner, PrayerRequestScreen.LeftRows[index++], 8);
            Place(column, ButtonPrayerRequestsReadEmails, PrayerRequestScreen.LeftRows[index++], 8);
            Place(column, _sendToList, PrayerRequestScreen.LeftRows[index++], 8);
            if (index != PrayerRequestScreen.LeftRows.Length)
            {
                throw new InvalidOperationException("Prayer request action rows do not match the screen metrics.");
            }
        }

        /// <summary>
        /// Fills the detail column from RightRows in this fixed order, under the same length rule
        /// as PlaceLeft. The four anchor settings come first so those controls stretch with the
        /// width of their containers once the column is laid out.
        /// </summary>
        private void PlaceRight(TableLayoutPanel column)
        {
            groupBox1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            groupBox2.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            TextBoxPrayerRequestorLastName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            TextBoxPrayerRequestorEmail.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            var index = 0;
            Place(column, BuildSelectRow(), PrayerRequestScreen.RightRows[index++], 0);
            Place(column, BuildPeopleSearchRow(), PrayerRequestScreen.RightRows[index++], 0);
            Place(column, GroupBoxPrayerRequestor, PrayerRequestScreen.RightRows[index++], 0);
            Place(column, BuildCaptionRow(), PrayerRequestScreen.RightRows[index++], 0);
            Place(column, TextBoxSummerizedPrayerRequest, PrayerRequestScreen.RightRows[index++], 0);
            Place(column, label4, PrayerRequestScreen.RightRows[index++], 0);
            Place(column, TextBoxFullPrayerRequest, PrayerRequestScreen.RightRows[index++], 0);
            Place(column, BuildToggleRow(), PrayerRequestScreen.RightRows[index++], 0);
            Place(column, BuildSaveRow(), PrayerRequestScreen.RightRows[index++], 0);
            Place(column, _ownedPrivate, PrayerRequestScreen.RightRows[index++], 0);
            if (index != PrayerRequestScreen.RightRows.Length)
            {
                throw new InvalidOperationException("Prayer request detail rows do not match the screen metrics.");
            }
        }

        /// <summary>
        /// Appends one row to a column and fills it with the control. RowCount is raised before the
        /// add because the column's FixedSize grow style would reject a cell in a row that does not
        /// exist yet.
        /// </summary>
        private static void Place(TableLayoutPanel column, Control control, int height, int rightMargin)
        {
            var row = column.RowCount;
            column.RowCount = row + 1;
            // The row is 8px taller than the requested height to hold the control's 8px bottom
            // margin; a height of 40 makes a 48px row with a 40px control.
            column.RowStyles.Add(new RowStyle(SizeType.Absolute, height + 8));
            control.Margin = new Padding(0, 0, rightMargin, 8);
            control.Dock = DockStyle.Fill;
            column.Controls.Add(control, 0, row);
        }

        /// <summary>
        /// Builds the People search row: a caption, a search box, a search button and a results
        /// combo. Enter in the box, the button and the optional voice search all lead to
        /// SearchPeopleForRequestor. Choosing a result leads to FillRequestorFromPeople.
        /// </summary>
        private Control BuildPeopleSearchRow()
        {
            var row = new TableLayoutPanel
            {
                Name = "TablePrayerPeopleSearch",
                ColumnCount = 4,
                RowCount = 1,
                Dock = DockStyle.Fill,
                BackColor = UI.RockTheme.Page,
                Margin = new Padding(0),
                GrowStyle = TableLayoutPanelGrowStyle.FixedSize
            };
            // Two fixed columns of 132 and 112 and two shared ones; in a 680px row the remaining
            // 436px splits 48/52, roughly 209 for the box and 227 for the results.
            row.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 132));
            row.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 48));
            row.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 112));
            row.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 52));
            row.RowStyles.Add(new RowStyle(SizeType.Percent, 100));

            var label = new Label
            {
                Name = "LabelPrayerPeopleSearch",
                Text = Strings.Get("PrayerRequests_PeopleSearchLabel"),
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleLeft,
                ForeColor = UI.RockTheme.Label,
                Font = new Font("Segoe UI Semibold", 11.0F),
                Margin = new Padding(0, 0, 8, 0)
            };
            _peopleSearch = new TextBox
            {
                Name = "TextBoxPrayerPeopleSearch",
                Dock = DockStyle.Fill,
                Font = new Font("Segoe UI", 12.0F),
                Margin = new Padding(0, 8, 8, 8)
            };
            UI.LorleVelToolTips.Set(_peopleSearch, "PrayerRequests_TextBoxPeopleSearch_ToolTip");
            _peopleSearch.KeyDown += (_, e) =>
            {
                if (e.KeyCode == Keys.Enter)
                {
                    // Keeps the Enter keypress from reaching the text box once the search has
                    // taken it.
                    e.SuppressKeyPress = true;
                    SearchPeopleForRequestor();
                }
            };
            var search = new UI.RockPillButton
            {
                Name = "ButtonPrayerPeopleSearch",
                Text = Strings.Get("PrayerRequests_PeopleSearchButton"),
                CenterText = true,
                IsLight = true,
                ForeColor = UI.RockTheme.Header,
                Font = new Font("Segoe UI Semibold", 11.0F),
                Dock = DockStyle.Fill,
                Margin = new Padding(0, 2, 8, 2)
            };
            UI.LorleVelToolTips.Set(search, "PrayerRequests_ButtonPeopleSearch_ToolTip");
            search.Click += (_, _) => SearchPeopleForRequestor();
            // DropDownList lets the user only pick listed matches, not type free text.
            _peopleResults = new ComboBox
            {
                Name = "ComboBoxPrayerPeopleResults",
                DropDownStyle = ComboBoxStyle.DropDownList,
                Dock = DockStyle.Fill,
                Font = new Font("Segoe UI", 12.0F),
                Margin = new Padding(0, 8, 0, 8)
            };
            UI.LorleVelToolTips.Set(_peopleResults, "PrayerRequests_ComboPeopleResults_ToolTip");
            _peopleResults.SelectedIndexChanged += (_, _) => FillRequestorFromPeople();
            row.Controls.Add(label, 0, 0);
            row.Controls.Add(_peopleSearch, 1, 0);
            row.Controls.Add(search, 2, 0);
            row.Controls.Add(_peopleResults, 3, 0);
            // Voice search is not hooked up while a ScreenCheckSession is active. Its callback
            // passes byVoice as true so an ambiguous result goes to the voice list.
            if (!ScreenCheckSession.IsActive)
            {
                UI.TextBoxMic.AddSearchWhenShown(this,
                    Strings.Get("PrayerRequests_PeopleSearchLabel"), _peopleSearch, () => SearchPeopleForRequestor(true));
            }
            return row;
        }

        /// <summary>
        /// Searches People with the trimmed box text and settles the result by count. With no match
        /// the user gets a message. With one match it is selected at once. With several, the voice
        /// list is offered after a voice search, or else the combo is opened. It returns quietly if
        /// the search row was never built.
        /// </summary>
        private void SearchPeopleForRequestor(bool byVoice = false)
        {
            if (_peopleSearch == null || _peopleResults == null)
            {
                return;
            }

            var text = _peopleSearch.Text.Trim();
            // A query that NameLookupRules rejects shows a message and leaves the earlier results
            // in place.
            if (!CustomControls.NameLookupRules.LongEnough(text))
            {
                OwnedDialog.ShowMessage(this,
                    Strings.Get("PrayerRequests_PeopleSearchShort"),
                    Strings.Get("PrayerRequests_PeopleSearchButton"),
                    MessageBoxButtons.OK, MessageBoxIcon.None);
                return;
            }

            // Raising the flag mutes FillRequestorFromPeople while Items is cleared and refilled,
            // so the requestor fields are not overwritten while the list changes.
            _fillingPeople = true;
            try
            {
                _peopleResults.Items.Clear();
                foreach (var person in PeopleDatabase.Instance.SearchPeople(text))
                {
                    _peopleResults.Items.Add(new RequestorPick(person));
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("Prayer Requests could not search People for the requestor.", ex);
            }
            finally
            {
                // The flag is reset in finally, before the single-match selection below, so that
                // selection does reach FillRequestorFromPeople.
                _fillingPeople = false;
            }

            if (_peopleResults.Items.Count == 0)
            {
                // Tap-friendly finding: a clear answer, not a silent dropdown.
                OwnedDialog.ShowMessage(this,
                    Strings.Get("PrayerRequests_PeopleSearchNone"),
                    Strings.Get("PrayerRequests_PeopleSearchButton"),
                    MessageBoxButtons.OK, MessageBoxIcon.None);
                return;
            }

            if (_peopleResults.Items.Count == 1)
            {
                _peopleResults.SelectedIndex = 0; // SelectedIndexChanged fills the Requestor fields
                return;
            }

            if (byVoice)
            {
                // The Voice Select Window lists the People matches too, so an
                // ambiguous voice search is settled by saying the name.
                try { UI.VoiceSelect.OfferList(this,
                        Strings.Get("PrayerRequests_PeopleSearchLabel"), _peopleResults); }
                catch (Exception ex) { SimpleFileLogger.LogWarning(
                    "Voice Select could not offer the People matches on Prayer Requests.", ex); }
            }
            else
            {
                _peopleResults.Focus();
                // The combo is focused before it is opened, so the opened list belongs to the
                // active control.
                CustomControls.NameLookupRules.ShowAtLeastThree(_peopleResults);
                _peopleResults.DroppedDown = true;
            }
        }

        /// <summary>
        /// Copies the chosen person into the requestor text boxes. It does nothing while
        /// _fillingPeople is set or when the selection is not a RequestorPick. A blank or
        /// whitespace PreferredName falls back to FirstName, so a PreferredName of " " gives
        /// FirstName. Null fields become empty strings.
        /// </summary>
        private void FillRequestorFromPeople()
        {
            if (_fillingPeople || _peopleResults?.SelectedItem is not RequestorPick pick)
            {
                return;
            }

            var person = pick.Person;
            var first = string.IsNullOrWhiteSpace(person.PreferredName)
                ? person.FirstName
                : person.PreferredName;
            TextBoxPrayerRequestorFirstName.Text = first ?? string.Empty;
            TextBoxPrayerRequestorLastName.Text = person.LastName ?? string.Empty;
            TextBoxPrayerRequestorPhone.Text = person.CellPhone ?? string.Empty;
            TextBoxPrayerRequestorEmail.Text = person.Email ?? string.Empty;
        }

        /// <summary>
        /// Empties the search box and the results list under the _fillingPeople flag so that
        /// clearing does not rewrite the requestor. The requestor text boxes keep their values.
        /// Either control may still be null.
        /// </summary>
        private void ClearPeopleSearch()
        {
            _fillingPeople = true;
            try
            {
                _peopleSearch?.Clear();
                _peopleResults?.Items.Clear();
            }
            finally
            {
                _fillingPeople = false;
            }
        }

        /// <summary>
        /// Builds the top row of the detail column. Four fixed columns take 72+40+72+188 = 372px,
        /// and the summary combo gets the rest. The last cell is an empty _approvalHost panel that
        /// DockApprovalQueue later works on.
        /// </summary>
        private Control BuildSelectRow()
        {
            var row = new TableLayoutPanel
            {
                Name = "TablePrayerSelect",
                ColumnCount = 5,
                RowCount = 1,
                Dock = DockStyle.Fill,
                BackColor = UI.RockTheme.Page,
                Margin = new Padding(0),
                GrowStyle = TableLayoutPanelGrowStyle.FixedSize
            };
            row.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 72));
            row.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            row.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 40));
            row.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 72));
            row.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 188));
            row.RowStyles.Add(new RowStyle(SizeType.Percent, 100));

            LabelPrayerRequestSelect.Dock = DockStyle.Fill;
            LabelPrayerRequestSelect.TextAlign = ContentAlignment.MiddleLeft;
            LabelPrayerRequestSelect.Margin = new Padding(0, 0, 8, 0);
            ComboBoxSummaryPrayerRequests.Dock = DockStyle.Fill;
            ComboBoxSummaryPrayerRequests.Margin = new Padding(0, 8, 8, 8);
            label5.Dock = DockStyle.Fill;
            label5.TextAlign = ContentAlignment.MiddleLeft;
            label5.Margin = new Padding(0);
            LabelPrayerRequestId.Dock = DockStyle.Fill;
            LabelPrayerRequestId.TextAlign = ContentAlignment.MiddleLeft;
            LabelPrayerRequestId.Margin = new Padding(0, 0, 8, 0);
            _approvalHost = new Panel
            {
                Name = "PanelApprovalQueue",
                Dock = DockStyle.Fill,
                BackColor = UI.RockTheme.Page,
                Margin = new Padding(0)
            };
            row.Controls.Add(LabelPrayerRequestSelect, 0, 0);
            row.Controls.Add(ComboBoxSummaryPrayerRequests, 1, 0);
            row.Controls.Add(label5, 2, 0);
            row.Controls.Add(LabelPrayerRequestId, 3, 0);
            row.Controls.Add(_approvalHost, 4, 0);
            return row;
        }

        /// <summary>
        /// Makes the first child of _approvalHost fill the host with no margin. It does nothing
        /// before BuildSelectRow has made the host or while the host is empty, and later children
        /// are left as they are.
        /// </summary>
        private void DockApprovalQueue()
        {
            if (_approvalHost == null || _approvalHost.Controls.Count == 0)
            {
                return;
            }

            var queue = _approvalHost.Controls[0];
            queue.Dock = DockStyle.Fill;
            queue.Margin = new Padding(0);
        }

        /// <summary>
        /// Puts label2 left-aligned in the free width and label1 right-aligned in a fixed 180px
        /// cell on the same line.
        /// </summary>
        private Control BuildCaptionRow()
        {
            var row = new TableLayoutPanel
            {
                Name = "TablePrayerSummaryCaption",
                ColumnCount = 2,
                RowCount = 1,
                Dock = DockStyle.Fill,
                BackColor = UI.RockTheme.Page,
                Margin = new Padding(0),
                GrowStyle = TableLayoutPanelGrowStyle.FixedSize
            };
            row.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            row.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 180));
            row.RowStyles.Add(new RowStyle(SizeType.Percent, 100));

            label2.Dock = DockStyle.Fill;
            label2.TextAlign = ContentAlignment.MiddleLeft;
            label2.Margin = new Padding(0);
            label1.Dock = DockStyle.Fill;
            label1.TextAlign = ContentAlignment.MiddleRight;
            label1.Margin = new Padding(0);
            row.Controls.Add(label2, 0, 0);
            row.Controls.Add(label1, 1, 0);
            return row;
        }

        /// <summary>
        /// Splits the row 60/40 between the two check boxes; only the left one gets an 8px right
        /// gap.
        /// </summary>
        private Control BuildToggleRow()
        {
            var row = new TableLayoutPanel
            {
                Name = "TablePrayerToggles",
                ColumnCount = 2,
                RowCount = 1,
                Dock = DockStyle.Fill,
                BackColor = UI.RockTheme.Page,
                Margin = new Padding(0),
                GrowStyle = TableLayoutPanelGrowStyle.FixedSize
            };
            row.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 60));
            row.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 40));
            row.RowStyles.Add(new RowStyle(SizeType.Percent, 100));

            CheckBoxIncludeInPresentationLock.Dock = DockStyle.Fill;
            CheckBoxIncludeInPresentationLock.Margin = new Padding(0, 0, 8, 0);
            CheckBoxViewableByMelronorStaffOnly.Dock = DockStyle.Fill;
            CheckBoxViewableByMelronorStaffOnly.Margin = new Padding(0);
            row.Controls.Add(CheckBoxIncludeInPresentationLock, 0, 0);
            row.Controls.Add(CheckBoxViewableByMelronorStaffOnly, 1, 0);
            return row;
        }

        /// <summary>
        /// Places Save and Answered in fixed 180 and 220 columns. _churchPeople goes into the third
        /// column only if it is already set when this row is built; otherwise that cell stays
        /// empty.
        /// </summary>
        private Control BuildSaveRow()
        {
            var row = new TableLayoutPanel
            {
                Name = "TablePrayerSave",
                ColumnCount = 3,
                RowCount = 1,
                Dock = DockStyle.Fill,
                BackColor = UI.RockTheme.Page,
                Margin = new Padding(0),
                GrowStyle = TableLayoutPanelGrowStyle.FixedSize
            };
            row.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 180));
            row.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 220));
            row.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            row.RowStyles.Add(new RowStyle(SizeType.Percent, 100));

            ButtonPrayerRequestsSave.Dock = DockStyle.Fill;
            ButtonPrayerRequestsSave.Margin = new Padding(0, 0, 8, 0);
            ButtonPrayerRequestAnswered.Dock = DockStyle.Fill;
            ButtonPrayerRequestAnswered.Margin = new Padding(0);
            row.Controls.Add(ButtonPrayerRequestsSave, 0, 0);
            row.Controls.Add(ButtonPrayerRequestAnswered, 1, 0);
            if (_churchPeople != null)
            {
                _churchPeople.Dock = DockStyle.Fill;
                _churchPeople.Margin = new Padding(8, 0, 0, 0);
                row.Controls.Add(_churchPeople, 2, 0);
            }
            return row;
        }

        /// <summary>
        /// Gives the bottom bar two rows: destination and send. The bar height of 120 is exactly 8
        /// top padding + 56 + 48 + 8 bottom padding, and MinimumSize keeps the bar from shrinking
        /// below that.
        /// </summary>
        private void BuildBottomBar()
        {
            RockBottomBar.Height = 120;
            RockBottomBar.MinimumSize = new Size(0, 120);
            var bottom = new TableLayoutPanel
            {
                Name = "TablePrayerBottom",
                Dock = DockStyle.Fill,
                ColumnCount = 1,
                RowCount = 2,
                BackColor = UI.RockTheme.Header,
                Padding = new Padding(8, 8, 8, 8),
                GrowStyle = TableLayoutPanelGrowStyle.FixedSize,
                Margin = new Padding(0)
            };
            bottom.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            bottom.RowStyles.Add(new RowStyle(SizeType.Absolute, 56));
            bottom.RowStyles.Add(new RowStyle(SizeType.Absolute, 48));
            bottom.Controls.Add(BuildDestinationRow(), 0, 0);
            bottom.Controls.Add(BuildSendRow(), 0, 1);
            RockBottomBar.Controls.Add(bottom);
            // Fill docking runs in reverse z-order, so bringing the table to the front makes it
            // fill whatever space the bar's other docked children leave.
            bottom.BringToFront();
        }

        /// <summary>
        /// Builds the email row: a caption, the address box that takes the free width, and two
        /// fixed-width buttons of 190 and 150. The 8px bottom margin separates it from the send row
        /// below.
        /// </summary>
        private Control BuildDestinationRow()
        {
            var row = new TableLayoutPanel
            {
                Name = "TablePrayerDestination",
                Dock = DockStyle.Fill,
                ColumnCount = 4,
                RowCount = 1,
                BackColor = UI.RockTheme.Header,
                Margin = new Padding(0, 0, 0, 8),
                GrowStyle = TableLayoutPanelGrowStyle.FixedSize
            };
            row.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 180));
            row.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            row.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 190));
            row.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 150));
            row.RowStyles.Add(new RowStyle(SizeType.Percent, 100));

            var label = new Label
            {
                Name = "LabelPrayerEmailTo",
                Text = Strings.Get("PrayerRequests_LabelEmailTo_Text"),
                AutoSize = false,
                AutoEllipsis = true,
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleLeft,
                ForeColor = UI.RockTheme.HeaderText,
                BackColor = UI.RockTheme.Header,
                Font = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Point, 0),
                Margin = new Padding(0, 0, 8, 0)
            };
            TextBoxPrayerEmailTo.Dock = DockStyle.Fill;
            // The 6px top and bottom margins inset the single-line box within the 48px the row
            // keeps after its bottom margin.
            TextBoxPrayerEmailTo.Margin = new Padding(0, 6, 8, 6);
            ButtonPrayerEmailChurch.Dock = DockStyle.Fill;
            ButtonPrayerEmailChurch.Margin = new Padding(0, 0, 8, 0);
            ButtonPrayerEmailMine.Dock = DockStyle.Fill;
            ButtonPrayerEmailMine.Margin = new Padding(0);
            row.Controls.Add(label, 0, 0);
            row.Controls.Add(TextBoxPrayerEmailTo, 1, 0);
            row.Controls.Add(ButtonPrayerEmailChurch, 2, 0);
            row.Controls.Add(ButtonPrayerEmailMine, 3, 0);
            return row;
        }
    }
}
