using System;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo
{
    partial class FormClerkDocuments : Form
    {
        /// <summary>
        /// Assigns look, position, tab order and event wiring to controls already held in fields.
        /// Any field that is still null throws NullReferenceException at its first assignment.
        /// Every += here adds another handler, so running this method a second time makes each
        /// Click, ValueChanged, SelectedIndexChanged and CheckedChanged handler fire twice per
        /// event. Call it once per form instance.
        /// </summary>
        private void InitializeAgendaMotionPrepLayout()
        {
            // ========================================
            // TEXT MEETING PLACE
            // ========================================
            this.TextMeetingPlace.TabIndex       = 78;
            this.ToolTipClerk.SetToolTip(this.TextMeetingPlace, Strings.ClerkMeet_TextPlace_ToolTip);

            // ========================================
            // LABEL QUORUM
            // ========================================
            this.LabelMeetingQuorum.Font      = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.LabelMeetingQuorum.ForeColor = PrineZo.UI.RockTheme.Label;
            // AutoSize false keeps the fixed 260 × 22 box. A label left to auto-size would ignore
            // Size and grow to fit its text.
            this.LabelMeetingQuorum.AutoSize  = false;
            this.LabelMeetingQuorum.Location  = new Point(4, 280);
            this.LabelMeetingQuorum.Name      = "LabelMeetingQuorum";
            this.LabelMeetingQuorum.Size      = new Size(260, 22);
            this.LabelMeetingQuorum.TabIndex  = 79;
            this.LabelMeetingQuorum.Text      = Strings.ClerkMeet_LabelQuorum_Text;

            // ========================================
            // QUORUM COMBO
            // ========================================
            this.ComboMeetingQuorum.DropDownStyle = ComboBoxStyle.DropDownList;
            this.ComboMeetingQuorum.Font      = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.ComboMeetingQuorum.ForeColor = PrineZo.UI.RockTheme.Label;
            // Y 304 puts the combo 2 px below the 22 px label that starts at 280.
            this.ComboMeetingQuorum.Location  = new Point(4, 304);
            this.ComboMeetingQuorum.Name      = "ComboMeetingQuorum";
            this.ComboMeetingQuorum.Size      = new Size(170, 29);
            this.ComboMeetingQuorum.TabIndex  = 80;
            this.ToolTipClerk.SetToolTip(this.ComboMeetingQuorum, Strings.ClerkMeet_ComboQuorum_ToolTip);
            // SelectedIndexChanged also fires when code changes SelectedIndex, so resetting or
            // selecting in the combo from code runs this handler.
            this.ComboMeetingQuorum.SelectedIndexChanged += new EventHandler(this.ComboMeetingQuorum_SelectedIndexChanged);

            // ========================================
            // QUORUM NUMERIC
            // ========================================
            this.NumericMeetingQuorum.Font      = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.NumericMeetingQuorum.ForeColor = PrineZo.UI.RockTheme.Label;
            // X 184 is the combo's 4 + 170 plus a 10 px gap, keeping the numeric on the combo's
            // row.
            this.NumericMeetingQuorum.Location  = new Point(184, 304);
            // The int-array decimal constructor takes the low, middle and high 32-bit words plus a
            // flags word. {10000, 0, 0, 0} is 10000 with scale 0 and a positive sign. With the
            // default Minimum of 0, the box accepts 0 to 10000.
            this.NumericMeetingQuorum.Maximum   = new decimal(new int[] { 10000, 0, 0, 0 });
            this.NumericMeetingQuorum.Name      = "NumericMeetingQuorum";
            this.NumericMeetingQuorum.Size      = new Size(80, 29);
            this.NumericMeetingQuorum.TabIndex  = 81;
            this.ToolTipClerk.SetToolTip(this.NumericMeetingQuorum, Strings.ClerkMeet_NumericQuorum_ToolTip);
            // Maximum is set above before this handler is attached, so clamping Value during setup
            // cannot run the handler. ValueChanged also fires when code assigns Value, not only
            // when the user edits it.
            this.NumericMeetingQuorum.ValueChanged += new EventHandler(this.NumericMeetingQuorum_ValueChanged);

            // ========================================
            // QUORUM RESULT LABEL
            // ========================================
            this.LabelMeetingQuorumResult.AutoSize  = false;
            this.LabelMeetingQuorumResult.Font      = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.LabelMeetingQuorumResult.ForeColor = PrineZo.UI.RockTheme.Label;
            // X 276 = 184 + 80 + 12, just right of the numeric. Y 280 aligns its top with the
            // quorum label, so its two lines span the label row and the input row.
            this.LabelMeetingQuorumResult.Location  = new Point(276, 280);
            this.LabelMeetingQuorumResult.Name      = "LabelMeetingQuorumResult";
            this.LabelMeetingQuorumResult.Size      = new Size(380, 44);
            this.LabelMeetingQuorumResult.TabIndex  = 82;

            // ========================================
            // LABEL STATUS
            // ========================================
            this.LabelMeetingStatus.Font      = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.LabelMeetingStatus.ForeColor = PrineZo.UI.RockTheme.Label;
            this.LabelMeetingStatus.Location  = new Point(4, 338);
            this.LabelMeetingStatus.Name      = "LabelMeetingStatus";
            this.LabelMeetingStatus.Size      = new Size(90, 22);
            this.LabelMeetingStatus.TabIndex  = 83;
            this.LabelMeetingStatus.Text      = Strings.ClerkMeet_LabelStatus_Text;

            // ========================================
            // STATUS COMBO
            // ========================================
            this.ComboMeetingStatus.DropDownStyle = ComboBoxStyle.DropDownList;
            this.ComboMeetingStatus.Font      = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.ComboMeetingStatus.ForeColor = PrineZo.UI.RockTheme.Label;
            this.ComboMeetingStatus.Location  = new Point(100, 338);
            this.ComboMeetingStatus.Name      = "ComboMeetingStatus";
            this.ComboMeetingStatus.Size      = new Size(220, 29);
            this.ComboMeetingStatus.TabIndex  = 84;
            this.ToolTipClerk.SetToolTip(this.ComboMeetingStatus, Strings.ClerkMeet_ComboStatus_ToolTip);

            // ========================================
            // RECORD KEEPING LABEL
            // ========================================
            this.LabelMeetingRecord.AutoSize  = false;
            this.LabelMeetingRecord.Font      = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.LabelMeetingRecord.ForeColor = PrineZo.UI.RockTheme.Label;
            this.LabelMeetingRecord.Location  = new Point(232, 372);
            this.LabelMeetingRecord.Name      = "LabelMeetingRecord";
            this.LabelMeetingRecord.Size      = new Size(432, 62);
            this.LabelMeetingRecord.TabIndex  = 85;

            // ========================================
            // BUTTON SAVE MEETING
            // ========================================
            this.ButtonSaveMeeting.BackColor  = Color.FromArgb(22, 163, 74);
            this.ButtonSaveMeeting.CenterText = true;
            this.ButtonSaveMeeting.Font       = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.ButtonSaveMeeting.ForeColor  = Color.White;
            this.ButtonSaveMeeting.Location   = new Point(4, 398);
            this.ButtonSaveMeeting.Name       = "ButtonSaveMeeting";
            this.ButtonSaveMeeting.Size       = new Size(220, 36);
            this.ButtonSaveMeeting.TabIndex   = 86;
            this.ButtonSaveMeeting.Text       = Strings.ClerkMeet_ButtonSave_Text;
            this.ToolTipClerk.SetToolTip(this.ButtonSaveMeeting, Strings.ClerkMeet_ButtonSave_ToolTip);
            this.ButtonSaveMeeting.Click += new EventHandler(this.ButtonSaveMeeting_Click);

            // ========================================
            // TAB CONTROL SETUP
            // ========================================
            this.TabsMeeting.Controls.Add(this.TabPageMeetingDetails);
            this.TabsMeeting.Controls.Add(this.TabPageMeetingAgenda);
            this.TabsMeeting.Controls.Add(this.TabPageMeetingMotion);
            this.TabsMeeting.Controls.Add(this.TabPageMeetingPrep);
            this.TabsMeeting.Controls.Add(this.TabPageMeetingRoll);
            this.TabsMeeting.Controls.Add(this.TabPageMeetingClose);
            this.TabsMeeting.Font      = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.TabsMeeting.ItemSize  = new Size(160, 32);
            this.TabsMeeting.Location  = new Point(568, 8);
            this.TabsMeeting.Name      = "TabsMeeting";
            // Set after the pages are added. Index 0 is the details page because it was added
            // first.
            this.TabsMeeting.SelectedIndex = 0;
            // Needed for each page's ToolTipText to appear over its header. SetToolTip on a page
            // covers only the page body.
            this.TabsMeeting.ShowToolTips = true;
            this.TabsMeeting.Size      = new Size(676, 476);
            // Fixed mode gives every header the full ItemSize of 160 × 32 px regardless of its
            // text. Six headers need 6 × 160 = 960 px against a control width of 676 px, so one
            // header row cannot show them all at once. Changing the width, ItemSize or page count
            // changes how much of the strip is visible.
            this.TabsMeeting.SizeMode  = TabSizeMode.Fixed;
            this.TabsMeeting.TabIndex  = 87;

            // ========================================
            // TAB[0]: DETAILS CONTENT
            // ========================================
            this.TabPageMeetingDetails.AutoScroll      = false;
            this.TabPageMeetingDetails.BackColor        = RockTheme.Card;
            this.TabPageMeetingDetails.Controls.Add(this.LabelMeetingKind);
            this.TabPageMeetingDetails.Controls.Add(this.ComboMeetingKind);
            this.TabPageMeetingDetails.Controls.Add(this.LabelMeetingTitle);
            this.TabPageMeetingDetails.Controls.Add(this.TextMeetingTitle);
            this.TabPageMeetingDetails.Controls.Add(this.LabelMeetingDate);
            this.TabPageMeetingDetails.Controls.Add(this.CalendarMeetingDate);
            this.TabPageMeetingDetails.Controls.Add(this.LabelMeetingYear);
            this.TabPageMeetingDetails.Controls.Add(this.NumericMeetingYear);
            this.TabPageMeetingDetails.Controls.Add(this.CheckMeetingUntil);
            this.TabPageMeetingDetails.Controls.Add(this.CalendarMeetingUntil);
            this.TabPageMeetingDetails.Controls.Add(this.LabelMeetingUntilYear);
            this.TabPageMeetingDetails.Controls.Add(this.NumericMeetingUntilYear);
            this.TabPageMeetingDetails.Controls.Add(this.LabelMeetingTime);
            this.TabPageMeetingDetails.Controls.Add(this.PickerMeetingTime);
            this.TabPageMeetingDetails.Controls.Add(this.LabelMeetingPlace);
            this.TabPageMeetingDetails.Controls.Add(this.TextMeetingPlace);
            this.TabPageMeetingDetails.Controls.Add(this.LabelMeetingQuorum);
            this.TabPageMeetingDetails.Controls.Add(this.ComboMeetingQuorum);
            this.TabPageMeetingDetails.Controls.Add(this.NumericMeetingQuorum);
            this.TabPageMeetingDetails.Controls.Add(this.LabelMeetingQuorumResult);
            this.TabPageMeetingDetails.Controls.Add(this.LabelMeetingStatus);
            this.TabPageMeetingDetails.Controls.Add(this.ComboMeetingStatus);
            this.TabPageMeetingDetails.Controls.Add(this.LabelMeetingRecord);
            this.TabPageMeetingDetails.Controls.Add(this.ButtonSaveMeeting);
            // These mirror the rectangle the TabControl gives each page. Y 36 is the 32 px header
            // height plus a 4 px border. The width is 676 − 2 × 4 = 668, and the height is 476 −
            // 36 − 4 = 436. The control lays its pages out in that rectangle itself.
            this.TabPageMeetingDetails.Location          = new Point(4, 36);
            this.TabPageMeetingDetails.Name              = "TabPageMeetingDetails";
            this.TabPageMeetingDetails.Size              = new Size(668, 436);
            this.TabPageMeetingDetails.TabIndex          = 0;
            this.TabPageMeetingDetails.Text              = Strings.ClerkAgenda_TabDetails_Text;
            this.TabPageMeetingDetails.ToolTipText       = Strings.ClerkAgenda_TabDetails_ToolTip;
            this.ToolTipClerk.SetToolTip(this.TabPageMeetingDetails, Strings.ClerkAgenda_TabDetails_ToolTip);
            // False so the page paints RockTheme.Card; with the visual-style background, the theme
            // would replace BackColor.
            this.TabPageMeetingDetails.UseVisualStyleBackColor = false;

            // ========================================
            // TAB[1]: AGENDA CONTENT
            // ========================================
            this.TabPageMeetingAgenda.AutoScroll      = false;
            this.TabPageMeetingAgenda.BackColor        = RockTheme.Card;
            this.TabPageMeetingAgenda.Controls.Add(this.ListAgenda);
            this.TabPageMeetingAgenda.Controls.Add(this.TextAgendaLine);
            this.TabPageMeetingAgenda.Controls.Add(this.ButtonAgendaAdd);
            this.TabPageMeetingAgenda.Controls.Add(this.ButtonAgendaUp);
            this.TabPageMeetingAgenda.Controls.Add(this.ButtonAgendaDown);
            this.TabPageMeetingAgenda.Controls.Add(this.ButtonAgendaRemove);
            this.TabPageMeetingAgenda.Controls.Add(this.ButtonAgendaRefresh);
            this.TabPageMeetingAgenda.Controls.Add(this.ButtonAgendaPrint);
            this.TabPageMeetingAgenda.Controls.Add(this.ButtonAgendaEmail);
            this.TabPageMeetingAgenda.Location          = new Point(4, 36);
            this.TabPageMeetingAgenda.Name              = "TabPageMeetingAgenda";
            this.TabPageMeetingAgenda.Size              = new Size(668, 436);
            this.TabPageMeetingAgenda.TabIndex          = 1;
            this.TabPageMeetingAgenda.Text              = Strings.ClerkAgenda_TabAgenda_Text;
            this.TabPageMeetingAgenda.ToolTipText       = Strings.ClerkAgenda_TabAgenda_ToolTip;
            this.ToolTipClerk.SetToolTip(this.TabPageMeetingAgenda, Strings.ClerkAgenda_TabAgenda_ToolTip);
            this.TabPageMeetingAgenda.UseVisualStyleBackColor = false;

            // ========================================
            // TAB[3]: MOTION CONTENT
            // ========================================
            this.TabPageMeetingMotion.AutoScroll      = false;
            this.TabPageMeetingMotion.BackColor        = RockTheme.Card;
            this.TabPageMeetingMotion.Controls.Add(this.LabelMotion);
            this.TabPageMeetingMotion.Controls.Add(this.TextMotion);
            this.TabPageMeetingMotion.Controls.Add(this.ListMotions);
            this.TabPageMeetingMotion.Controls.Add(this.LabelMadeBy);
            this.TabPageMeetingMotion.Controls.Add(this.PersonMotionMade);
            this.TabPageMeetingMotion.Controls.Add(this.LabelSecondedBy);
            this.TabPageMeetingMotion.Controls.Add(this.PersonMotionSecond);
            this.TabPageMeetingMotion.Controls.Add(this.CheckNoSecond);
            this.TabPageMeetingMotion.Controls.Add(this.LabelDiscussion);
            this.TabPageMeetingMotion.Controls.Add(this.TextDiscussion);
            this.TabPageMeetingMotion.Controls.Add(this.LabelVoteMethod);
            this.TabPageMeetingMotion.Controls.Add(this.ComboVoteMethod);
            this.TabPageMeetingMotion.Controls.Add(this.LabelVoteResult);
            this.TabPageMeetingMotion.Controls.Add(this.ComboVoteResult);
            this.TabPageMeetingMotion.Controls.Add(this.LabelCounts);
            this.TabPageMeetingMotion.Controls.Add(this.TextVotesYes);
            this.TabPageMeetingMotion.Controls.Add(this.TextVotesNo);
            this.TabPageMeetingMotion.Controls.Add(this.TextVotesAbstain);
            this.TabPageMeetingMotion.Controls.Add(this.LabelReferred);
            this.TabPageMeetingMotion.Controls.Add(this.TextReferred);
            this.TabPageMeetingMotion.Controls.Add(this.ButtonSaveMotion);
            this.TabPageMeetingMotion.Controls.Add(this.ButtonAddAmendment);
            this.TabPageMeetingMotion.Controls.Add(this.LabelMotionQuorum);
            this.TabPageMeetingMotion.Location          = new Point(4, 36);
            this.TabPageMeetingMotion.Name              = "TabPageMeetingMotion";
            this.TabPageMeetingMotion.Size              = new Size(668, 436);
            this.TabPageMeetingMotion.TabIndex          = 3;
            this.TabPageMeetingMotion.Text              = Strings.ClerkAgenda_TabMotion_Text;
            this.TabPageMeetingMotion.ToolTipText       = Strings.ClerkAgenda_TabMotion_ToolTip;
            this.ToolTipClerk.SetToolTip(this.TabPageMeetingMotion, Strings.ClerkAgenda_TabMotion_ToolTip);
            this.TabPageMeetingMotion.UseVisualStyleBackColor = false;

            // ========================================
            // TAB[2]: PREP CONTENT
            // ========================================
            this.TabPageMeetingPrep.AutoScroll      = false;
            this.TabPageMeetingPrep.BackColor        = RockTheme.Card;
            this.TabPageMeetingPrep.Controls.Add(this.CheckPrepMinutes);
            this.TabPageMeetingPrep.Controls.Add(this.ButtonPrepPrintMinutes);
            this.TabPageMeetingPrep.Controls.Add(this.ButtonPrepEmailMinutes);
            this.TabPageMeetingPrep.Controls.Add(this.CheckPrepAgenda);
            this.TabPageMeetingPrep.Controls.Add(this.ButtonPrepPrintAgenda);
            this.TabPageMeetingPrep.Controls.Add(this.ButtonPrepEmailAgenda);
            this.TabPageMeetingPrep.Controls.Add(this.CheckPrepReports);
            this.TabPageMeetingPrep.Controls.Add(this.ButtonPrepCheckMail);
            this.TabPageMeetingPrep.Controls.Add(this.ButtonPrepAddFile);
            this.TabPageMeetingPrep.Controls.Add(this.ButtonPrepUseFile);
            this.TabPageMeetingPrep.Controls.Add(this.CheckPrepSignIn);
            this.TabPageMeetingPrep.Controls.Add(this.ButtonPrepSignIn);
            this.TabPageMeetingPrep.Controls.Add(this.CheckPrepNotice);
            this.TabPageMeetingPrep.Controls.Add(this.ButtonPrepCalendar);
            this.TabPageMeetingPrep.Controls.Add(this.CheckPrepQuorum);
            this.TabPageMeetingPrep.Controls.Add(this.ButtonPrepConfirmQuorum);
            this.TabPageMeetingPrep.Controls.Add(this.ButtonPacketPrint);
            this.TabPageMeetingPrep.Controls.Add(this.ButtonPacketEmail);
            this.TabPageMeetingPrep.Controls.Add(this.LabelPrepNotice);
            this.TabPageMeetingPrep.Controls.Add(this.LabelPrepReport);
            this.TabPageMeetingPrep.Location          = new Point(4, 36);
            this.TabPageMeetingPrep.Name              = "TabPageMeetingPrep";
            this.TabPageMeetingPrep.Size              = new Size(668, 436);
            this.TabPageMeetingPrep.TabIndex          = 2;
            this.TabPageMeetingPrep.Text              = Strings.ClerkAgenda_TabPrep_Text;
            this.TabPageMeetingPrep.ToolTipText       = Strings.ClerkAgenda_TabPrep_ToolTip;
            this.ToolTipClerk.SetToolTip(this.TabPageMeetingPrep, Strings.ClerkAgenda_TabPrep_ToolTip);
            this.TabPageMeetingPrep.UseVisualStyleBackColor = false;

            // ========================================
            // TAB[1] AGENDA: LIST ROW
            // ========================================
            this.ListAgenda.Font      = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.ListAgenda.ForeColor = PrineZo.UI.RockTheme.Label;
            // Keeps the exact 120 px height; with IntegralHeight on, the list would shrink to a
            // whole number of rows. The last visible row may therefore be only partly shown.
            this.ListAgenda.IntegralHeight = false;
            this.ListAgenda.Location      = new Point(8, 8);
            this.ListAgenda.Name          = "ListAgenda";
            this.ListAgenda.Size          = new Size(650, 120);
            this.ListAgenda.TabIndex      = 1;
            this.ToolTipClerk.SetToolTip(this.ListAgenda, Strings.ClerkAgenda_List_ToolTip);
            this.ListAgenda.SelectedIndexChanged += new EventHandler(this.ListAgenda_SelectedIndexChanged);

            // ========================================
            // TAB[1] AGENDA: INPUT ROW
            // ========================================
            this.TextAgendaLine.Font      = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.TextAgendaLine.ForeColor = PrineZo.UI.RockTheme.Label;
            this.TextAgendaLine.Location  = new Point(8, 136);
            this.TextAgendaLine.Name      = "TextAgendaLine";
            this.TextAgendaLine.Size      = new Size(420, 29);
            this.ToolTipClerk.SetToolTip(this.TextAgendaLine, Strings.ClerkAgenda_TextLine_ToolTip);

            // ========================================
            // TAB[1] AGENDA: BUTTONS ROW
            // ========================================
            this.ButtonAgendaAdd.CenterText = true;
            this.ButtonAgendaAdd.Font       = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.ButtonAgendaAdd.ForeColor  = Color.White;
            this.ButtonAgendaAdd.IsPrimary  = true;
            // Y 134 is 2 px above the 29 px text box at 136. The 32 px button then centres near
            // 150, level with the box's centre near 150.5.
            this.ButtonAgendaAdd.Location   = new Point(436, 134);
            this.ButtonAgendaAdd.Name       = "ButtonAgendaAdd";
            this.ButtonAgendaAdd.Size       = new Size(180, 32);
            // Many buttons share TabIndex 90. Ties are ordered by position in the parent's
            // Controls collection, so the Add order on each page decides how Tab moves among them,
            // not these numbers. TabIndex only competes within one parent, so a 90 on one page
            // does not interact with a 90 on another.
            this.ButtonAgendaAdd.TabIndex   = 90;
            this.ButtonAgendaAdd.Text       = Strings.ClerkAgenda_ButtonAdd_Text;
            this.ToolTipClerk.SetToolTip(this.ButtonAgendaAdd, Strings.ClerkAgenda_ButtonAdd_ToolTip);
            this.ButtonAgendaAdd.Click += new EventHandler(this.ButtonAgendaAdd_Click);

            this.ButtonAgendaUp.CenterText = true;
            this.ButtonAgendaUp.Font       = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.ButtonAgendaUp.ForeColor  = Color.White;
            this.ButtonAgendaUp.IsPrimary  = true;
            // This row's buttons sit at X 8, 106, 224 and 412, each 8 px after the previous one
            // ends (8 + 90 = 98, 106 + 110 = 216, 224 + 180 = 404). Widening one means shifting
            // every later one.
            this.ButtonAgendaUp.Location   = new Point(8, 176);
            this.ButtonAgendaUp.Name       = "ButtonAgendaUp";
            this.ButtonAgendaUp.Size       = new Size(90, 32);
            this.ButtonAgendaUp.TabIndex   = 90;
            this.ButtonAgendaUp.Text       = Strings.ClerkAgenda_ButtonUp_Text;
            this.ToolTipClerk.SetToolTip(this.ButtonAgendaUp, Strings.ClerkAgenda_ButtonUp_ToolTip);
            this.ButtonAgendaUp.Click += new EventHandler(this.ButtonAgendaUp_Click);

            this.ButtonAgendaDown.CenterText = true;
            this.ButtonAgendaDown.Font       = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.ButtonAgendaDown.ForeColor  = Color.White;
            this.ButtonAgendaDown.IsPrimary  = true;
            this.ButtonAgendaDown.Location   = new Point(106, 176);
            this.ButtonAgendaDown.Name       = "ButtonAgendaDown";
            this.ButtonAgendaDown.Size       = new Size(110, 32);
            this.ButtonAgendaDown.TabIndex   = 90;
            this.ButtonAgendaDown.Text       = Strings.ClerkAgenda_ButtonDown_Text;
            this.ToolTipClerk.SetToolTip(this.ButtonAgendaDown, Strings.ClerkAgenda_ButtonDown_ToolTip);
            this.ButtonAgendaDown.Click += new EventHandler(this.ButtonAgendaDown_Click);

            this.ButtonAgendaRemove.CenterText = true;
            this.ButtonAgendaRemove.Font       = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.ButtonAgendaRemove.ForeColor  = Color.White;
            this.ButtonAgendaRemove.Location   = new Point(224, 176);
            this.ButtonAgendaRemove.Name       = "ButtonAgendaRemove";
            this.ButtonAgendaRemove.Size       = new Size(180, 32);
            this.ButtonAgendaRemove.TabIndex   = 90;
            this.ButtonAgendaRemove.Text       = Strings.ClerkAgenda_ButtonRemove_Text;
            this.ToolTipClerk.SetToolTip(this.ButtonAgendaRemove, Strings.ClerkAgenda_ButtonRemove_ToolTip);
            this.ButtonAgendaRemove.Click += new EventHandler(this.ButtonAgendaRemove_Click);

            this.ButtonAgendaRefresh.CenterText = true;
            this.ButtonAgendaRefresh.Font       = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.ButtonAgendaRefresh.ForeColor  = Color.White;
            this.ButtonAgendaRefresh.IsPrimary  = true;
            this.ButtonAgendaRefresh.Location   = new Point(412, 176);
            this.ButtonAgendaRefresh.Name       = "ButtonAgendaRefresh";
            this.ButtonAgendaRefresh.Size       = new Size(160, 32);
            this.ButtonAgendaRefresh.TabIndex   = 90;
            this.ButtonAgendaRefresh.Text       = Strings.ClerkAgenda_ButtonRefresh_Text;
            this.ToolTipClerk.SetToolTip(this.ButtonAgendaRefresh, Strings.ClerkAgenda_ButtonRefresh_ToolTip);
            this.ButtonAgendaRefresh.Click += new EventHandler(this.ButtonAgendaRefresh_Click);

            this.ButtonAgendaPrint.CenterText = true;
            this.ButtonAgendaPrint.Font       = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.ButtonAgendaPrint.ForeColor  = Color.White;
            this.ButtonAgendaPrint.IsPrimary  = true;
            // Y 216 is 8 px below the end of the 32 px row at 176.
            this.ButtonAgendaPrint.Location   = new Point(8, 216);
            this.ButtonAgendaPrint.Name       = "ButtonAgendaPrint";
            this.ButtonAgendaPrint.Size       = new Size(200, 32);
            this.ButtonAgendaPrint.TabIndex   = 90;
            this.ButtonAgendaPrint.Text       = Strings.ClerkAgenda_ButtonPrint_Text;
            this.ToolTipClerk.SetToolTip(this.ButtonAgendaPrint, Strings.ClerkAgenda_ButtonPrint_ToolTip);
            this.ButtonAgendaPrint.Click += new EventHandler(this.ButtonAgendaPrint_Click);

            this.ButtonAgendaEmail.CenterText = true;
            this.ButtonAgendaEmail.Font       = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.ButtonAgendaEmail.ForeColor  = Color.White;
            this.ButtonAgendaEmail.IsPrimary  = true;
            this.ButtonAgendaEmail.Location   = new Point(216, 216);
            this.ButtonAgendaEmail.Name       = "ButtonAgendaEmail";
            this.ButtonAgendaEmail.Size       = new Size(190, 32);
            this.ButtonAgendaEmail.TabIndex   = 90;
            this.ButtonAgendaEmail.Text       = Strings.ClerkAgenda_ButtonEmail_Text;
            this.ToolTipClerk.SetToolTip(this.ButtonAgendaEmail, Strings.ClerkAgenda_ButtonEmail_ToolTip);
            this.ButtonAgendaEmail.Click += new EventHandler(this.ButtonAgendaEmail_Click);

            // ========================================
            // TAB[3] MOTION: MOTION CONTROLS
            // ========================================
            this.LabelMotion.AutoSize  = false;
            this.LabelMotion.Font      = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.LabelMotion.ForeColor = PrineZo.UI.RockTheme.Label;
            this.LabelMotion.Location  = new Point(8, 4);
            this.LabelMotion.Name      = "LabelMotion";
            this.LabelMotion.Size      = new Size(200, 22);
            this.LabelMotion.Text      = Strings.ClerkAgenda_LabelMotion_Text;

            this.TextMotion.Font      = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.TextMotion.ForeColor = PrineZo.UI.RockTheme.Label;
            this.TextMotion.Location  = new Point(8, 26);
            this.TextMotion.Name      = "TextMotion";
            this.TextMotion.Size      = new Size(400, 40);
            // Multiline lets the box keep its 40 px height. A single-line TextBox takes its height
            // from the font and ignores the height given in Size.
            this.TextMotion.Multiline = true;
            this.ToolTipClerk.SetToolTip(this.TextMotion, Strings.ClerkAgenda_TextMotion_ToolTip);

            this.ListMotions.Font      = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.ListMotions.ForeColor = PrineZo.UI.RockTheme.Label;
            // Same as the agenda list: the 40 px height is kept exactly rather than rounded to
            // whole rows.
            this.ListMotions.IntegralHeight = false;
            this.ListMotions.Location  = new Point(416, 26);
            this.ListMotions.Name      = "ListMotions";
            this.ListMotions.Size      = new Size(240, 40);
            this.ListMotions.TabIndex  = 8;
            this.ToolTipClerk.SetToolTip(this.ListMotions, Strings.ClerkAgenda_ListMotions_ToolTip);
            this.ListMotions.SelectedIndexChanged += new EventHandler(this.ListMotions_SelectedIndexChanged);

            this.LabelMadeBy.AutoSize  = false;
            this.LabelMadeBy.Font      = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.LabelMadeBy.ForeColor = PrineZo.UI.RockTheme.Label;
            this.LabelMadeBy.Location  = new Point(8, 70);
            this.LabelMadeBy.Name      = "LabelMadeBy";
            this.LabelMadeBy.Size      = new Size(300, 22);
            this.LabelMadeBy.Text      = Strings.ClerkAgenda_LabelMade_Text;

            this.PersonMotionMade.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            // This block ends at 92 + 76 = 168, leaving 4 px before the seconded-by label at 172.
            this.PersonMotionMade.Location  = new Point(8, 92);
            this.PersonMotionMade.Name      = "PersonMotionMade";
            this.PersonMotionMade.NamesOnly = true;
            this.PersonMotionMade.Size      = new Size(640, 76);
            this.PersonMotionMade.TabIndex  = 9;
            this.ToolTipClerk.SetToolTip(this.PersonMotionMade, Strings.ClerkAgenda_PersonMade_ToolTip);

            this.LabelSecondedBy.AutoSize  = false;
            this.LabelSecondedBy.Font      = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.LabelSecondedBy.ForeColor = PrineZo.UI.RockTheme.Label;
            this.LabelSecondedBy.Location  = new Point(8, 172);
            this.LabelSecondedBy.Name      = "LabelSecondedBy";
            this.LabelSecondedBy.Size      = new Size(300, 22);
            this.LabelSecondedBy.Text      = Strings.ClerkAgenda_LabelSecond_Text;

            this.PersonMotionSecond.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.PersonMotionSecond.Location  = new Point(8, 194);
            this.PersonMotionSecond.Name      = "PersonMotionSecond";
            this.PersonMotionSecond.NamesOnly = true;
            this.PersonMotionSecond.Size      = new Size(640, 76);
            this.PersonMotionSecond.TabIndex  = 10;
            this.ToolTipClerk.SetToolTip(this.PersonMotionSecond, Strings.ClerkAgenda_PersonSecond_ToolTip);

            this.CheckNoSecond.AutoSize  = false;
            this.CheckNoSecond.Font      = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.CheckNoSecond.ForeColor = PrineZo.UI.RockTheme.Label;
            // Y 274 is 4 px below the end of the seconded-by block at 194 + 76 = 270.
            this.CheckNoSecond.Location  = new Point(8, 274);
            this.CheckNoSecond.Name      = "CheckNoSecond";
            this.CheckNoSecond.Size      = new Size(160, 25);
            this.CheckNoSecond.Text      = Strings.ClerkAgenda_CheckNoSecond_Text;
            this.ToolTipClerk.SetToolTip(this.CheckNoSecond, Strings.ClerkAgenda_CheckNoSecond_ToolTip);

            this.LabelDiscussion.AutoSize  = false;
            this.LabelDiscussion.Font      = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.LabelDiscussion.ForeColor = PrineZo.UI.RockTheme.Label;
            // The 22 px label sits 2 px lower than the 29 px text box at 274 beside it.
            this.LabelDiscussion.Location  = new Point(180, 276);
            this.LabelDiscussion.Name      = "LabelDiscussion";
            this.LabelDiscussion.Size      = new Size(140, 22);
            this.LabelDiscussion.Text      = Strings.ClerkAgenda_LabelDiscussion_Text;

            this.TextDiscussion.Font      = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.TextDiscussion.ForeColor = PrineZo.UI.RockTheme.Label;
            this.TextDiscussion.Location  = new Point(328, 274);
            this.TextDiscussion.Name      = "TextDiscussion";
            this.TextDiscussion.Size      = new Size(322, 29);
            this.ToolTipClerk.SetToolTip(this.TextDiscussion, Strings.ClerkAgenda_TextDiscussion_ToolTip);

            this.LabelVoteMethod.AutoSize  = false;
            this.LabelVoteMethod.Font      = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.LabelVoteMethod.ForeColor = PrineZo.UI.RockTheme.Label;
            this.LabelVoteMethod.Location  = new Point(8, 308);
            this.LabelVoteMethod.Name      = "LabelVoteMethod";
            this.LabelVoteMethod.Size      = new Size(120, 22);
            this.LabelVoteMethod.Text      = Strings.ClerkAgenda_LabelMethod_Text;

            this.ComboVoteMethod.DropDownStyle = ComboBoxStyle.DropDownList;
            this.ComboVoteMethod.Font      = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.ComboVoteMethod.ForeColor = PrineZo.UI.RockTheme.Label;
            this.ComboVoteMethod.Location  = new Point(132, 308);
            this.ComboVoteMethod.Name      = "ComboVoteMethod";
            this.ComboVoteMethod.Size      = new Size(180, 29);
            this.ToolTipClerk.SetToolTip(this.ComboVoteMethod, Strings.ClerkAgenda_ComboMethod_ToolTip);

            this.LabelVoteResult.AutoSize  = false;
            this.LabelVoteResult.Font      = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.LabelVoteResult.ForeColor = PrineZo.UI.RockTheme.Label;
            this.LabelVoteResult.Location  = new Point(320, 308);
            this.LabelVoteResult.Name      = "LabelVoteResult";
            this.LabelVoteResult.Size      = new Size(80, 22);
            this.LabelVoteResult.Text      = Strings.ClerkAgenda_LabelResult_Text;

            this.ComboVoteResult.DropDownStyle = ComboBoxStyle.DropDownList;
            this.ComboVoteResult.Font      = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.ComboVoteResult.ForeColor = PrineZo.UI.RockTheme.Label;
            this.ComboVoteResult.Location  = new Point(404, 308);
            this.ComboVoteResult.Name      = "ComboVoteResult";
            this.ComboVoteResult.Size      = new Size(250, 29);
            this.ToolTipClerk.SetToolTip(this.ComboVoteResult, Strings.ClerkAgenda_ComboResult_ToolTip);

            this.LabelCounts.AutoSize  = false;
            this.LabelCounts.Font      = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.LabelCounts.ForeColor = PrineZo.UI.RockTheme.Label;
            this.LabelCounts.Location  = new Point(8, 342);
            this.LabelCounts.Name      = "LabelCounts";
            this.LabelCounts.Size      = new Size(80, 22);
            this.LabelCounts.Text      = Strings.ClerkAgenda_LabelCounts_Text;

            this.TextVotesYes.Font      = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.TextVotesYes.ForeColor = PrineZo.UI.RockTheme.Label;
            this.TextVotesYes.Location  = new Point(92, 342);
            this.TextVotesYes.Name      = "TextVotesYes";
            this.TextVotesYes.Size      = new Size(70, 29);
            this.ToolTipClerk.SetToolTip(this.TextVotesYes, Strings.ClerkAgenda_TextYes_ToolTip);

            this.TextVotesNo.Font      = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.TextVotesNo.ForeColor = PrineZo.UI.RockTheme.Label;
            this.TextVotesNo.Location  = new Point(168, 342);
            this.TextVotesNo.Name      = "TextVotesNo";
            this.TextVotesNo.Size      = new Size(70, 29);
            this.ToolTipClerk.SetToolTip(this.TextVotesNo, Strings.ClerkAgenda_TextNo_ToolTip);

            this.TextVotesAbstain.Font      = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.TextVotesAbstain.ForeColor = PrineZo.UI.RockTheme.Label;
            this.TextVotesAbstain.Location  = new Point(246, 342);
            this.TextVotesAbstain.Name      = "TextVotesAbstain";
            this.TextVotesAbstain.Size      = new Size(80, 29);
            this.ToolTipClerk.SetToolTip(this.TextVotesAbstain, Strings.ClerkAgenda_TextAbstain_ToolTip);

            this.LabelReferred.AutoSize  = false;
            this.LabelReferred.Font      = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.LabelReferred.ForeColor = PrineZo.UI.RockTheme.Label;
            this.LabelReferred.Location  = new Point(336, 342);
            this.LabelReferred.Name      = "LabelReferred";
            this.LabelReferred.Size      = new Size(100, 22);
            this.LabelReferred.Text      = Strings.ClerkAgenda_LabelReferred_Text;

            this.TextReferred.Font      = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.TextReferred.ForeColor = PrineZo.UI.RockTheme.Label;
            this.TextReferred.Location  = new Point(440, 342);
            this.TextReferred.Name      = "TextReferred";
            this.TextReferred.Size      = new Size(210, 29);
            this.ToolTipClerk.SetToolTip(this.TextReferred, Strings.ClerkAgenda_TextReferred_ToolTip);

            this.ButtonSaveMotion.CenterText = true;
            this.ButtonSaveMotion.Font       = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.ButtonSaveMotion.ForeColor  = Color.White;
            // The lowest motion controls end at 412 (this button) and 420 (the quorum label, 376 +
            // 44), inside the 436 px page that does not scroll.
            this.ButtonSaveMotion.Location   = new Point(8, 376);
            this.ButtonSaveMotion.Name       = "ButtonSaveMotion";
            this.ButtonSaveMotion.Size       = new Size(190, 36);
            this.ButtonSaveMotion.TabIndex   = 90;
            this.ButtonSaveMotion.Text       = Strings.ClerkAgenda_ButtonSaveMotion_Text;
            this.ToolTipClerk.SetToolTip(this.ButtonSaveMotion, Strings.ClerkAgenda_ButtonSaveMotion_ToolTip);
            this.ButtonSaveMotion.Click += new EventHandler(this.ButtonSaveMotion_Click);

            this.ButtonAddAmendment.CenterText = true;
            this.ButtonAddAmendment.Font       = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.ButtonAddAmendment.ForeColor  = Color.White;
            this.ButtonAddAmendment.IsPrimary  = true;
            this.ButtonAddAmendment.Location   = new Point(206, 376);
            this.ButtonAddAmendment.Name       = "ButtonAddAmendment";
            this.ButtonAddAmendment.Size       = new Size(210, 36);
            this.ButtonAddAmendment.TabIndex   = 90;
            this.ButtonAddAmendment.Text       = Strings.ClerkAgenda_ButtonAmendment_Text;
            this.ToolTipClerk.SetToolTip(this.ButtonAddAmendment, Strings.ClerkAgenda_ButtonAmendment_ToolTip);
            this.ButtonAddAmendment.Click += new EventHandler(this.ButtonAddAmendment_Click);

            this.LabelMotionQuorum.AutoSize  = false;
            this.LabelMotionQuorum.Font      = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.LabelMotionQuorum.ForeColor = PrineZo.UI.RockTheme.Label;
            this.LabelMotionQuorum.Location  = new Point(424, 376);
            this.LabelMotionQuorum.Name      = "LabelMotionQuorum";
            this.LabelMotionQuorum.Size      = new Size(230, 44);
            // Starts with no text; nothing in this method writes it afterwards.
            this.LabelMotionQuorum.Text      = string.Empty;

            // ========================================
            // TAB[2] PREP: MINUTES ROW + AGENDA ROW + REPORTS ROW
            // ========================================
            this.CheckPrepMinutes.AutoSize  = false;
            this.CheckPrepMinutes.Font      = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.CheckPrepMinutes.ForeColor = PrineZo.UI.RockTheme.Label;
            // Prep rows step 34 px (8, 42, 76, 110): each is a 32 px row plus a 2 px gap.
            this.CheckPrepMinutes.Location  = new Point(8, 8);
            this.CheckPrepMinutes.Name      = "CheckPrepMinutes";
            this.CheckPrepMinutes.Size      = new Size(230, 32);
            this.CheckPrepMinutes.Text      = Strings.ClerkAgenda_PrepMinutes;
            this.ToolTipClerk.SetToolTip(this.CheckPrepMinutes, Strings.ClerkAgenda_CheckMinutes_ToolTip);
            // One handler serves all three prep check boxes wired here, and it receives the box
            // that changed as sender. It also runs when code sets Checked.
            this.CheckPrepMinutes.CheckedChanged += new EventHandler(this.CheckPrep_CheckedChanged);

            this.ButtonPrepPrintMinutes.CenterText = true;
            this.ButtonPrepPrintMinutes.Font       = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.ButtonPrepPrintMinutes.ForeColor  = Color.White;
            this.ButtonPrepPrintMinutes.IsPrimary  = true;
            // X 250 leaves 12 px after the 230 px check box, which ends at 238. The email button
            // follows at 250 + 180 + 8 = 438.
            this.ButtonPrepPrintMinutes.Location   = new Point(250, 8);
            this.ButtonPrepPrintMinutes.Name       = "ButtonPrepPrintMinutes";
            this.ButtonPrepPrintMinutes.Size       = new Size(180, 32);
            this.ButtonPrepPrintMinutes.TabIndex   = 90;
            this.ButtonPrepPrintMinutes.Text       = Strings.ClerkAgenda_ButtonPrintMinutes_Text;
            this.ToolTipClerk.SetToolTip(this.ButtonPrepPrintMinutes, Strings.ClerkAgenda_ButtonPrintMinutes_ToolTip);
            this.ButtonPrepPrintMinutes.Click += new EventHandler(this.ButtonPrepPrintMinutes_Click);

            this.ButtonPrepEmailMinutes.CenterText = true;
            this.ButtonPrepEmailMinutes.Font       = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.ButtonPrepEmailMinutes.ForeColor  = Color.White;
            this.ButtonPrepEmailMinutes.IsPrimary  = true;
            this.ButtonPrepEmailMinutes.Location   = new Point(438, 8);
            this.ButtonPrepEmailMinutes.Name       = "ButtonPrepEmailMinutes";
            this.ButtonPrepEmailMinutes.Size       = new Size(180, 32);
            this.ButtonPrepEmailMinutes.TabIndex   = 90;
            this.ButtonPrepEmailMinutes.Text       = Strings.ClerkAgenda_ButtonEmailMinutes_Text;
            this.ToolTipClerk.SetToolTip(this.ButtonPrepEmailMinutes, Strings.ClerkAgenda_ButtonEmailMinutes_ToolTip);
            this.ButtonPrepEmailMinutes.Click += new EventHandler(this.ButtonPrepEmailMinutes_Click);

            this.CheckPrepAgenda.AutoSize  = false;
            this.CheckPrepAgenda.Font      = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.CheckPrepAgenda.ForeColor = PrineZo.UI.RockTheme.Label;
            this.CheckPrepAgenda.Location  = new Point(8, 42);
            this.CheckPrepAgenda.Name      = "CheckPrepAgenda";
            this.CheckPrepAgenda.Size      = new Size(230, 32);
            this.CheckPrepAgenda.Text      = Strings.ClerkAgenda_PrepAgenda;
            this.ToolTipClerk.SetToolTip(this.CheckPrepAgenda, Strings.ClerkAgenda_CheckAgenda_ToolTip);
            this.CheckPrepAgenda.CheckedChanged += new EventHandler(this.CheckPrep_CheckedChanged);

            this.ButtonPrepPrintAgenda.CenterText = true;
            this.ButtonPrepPrintAgenda.Font       = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.ButtonPrepPrintAgenda.ForeColor  = Color.White;
            this.ButtonPrepPrintAgenda.IsPrimary  = true;
            // This print button is 200 px wide, 20 px wider than the minutes one, so its email
            // button moves to 250 + 200 + 8 = 458.
            this.ButtonPrepPrintAgenda.Location   = new Point(250, 42);
            this.ButtonPrepPrintAgenda.Name       = "ButtonPrepPrintAgenda";
            this.ButtonPrepPrintAgenda.Size       = new Size(200, 32);
            this.ButtonPrepPrintAgenda.TabIndex   = 90;
            // Uses the same resource strings as ButtonAgendaPrint on the agenda tab, so editing
            // that text or tooltip changes both buttons.
            this.ButtonPrepPrintAgenda.Text       = Strings.ClerkAgenda_ButtonPrint_Text;
            this.ToolTipClerk.SetToolTip(this.ButtonPrepPrintAgenda, Strings.ClerkAgenda_ButtonPrint_ToolTip);
            this.ButtonPrepPrintAgenda.Click += new EventHandler(this.ButtonPrepPrintAgenda_Click);

            this.ButtonPrepEmailAgenda.CenterText = true;
            this.ButtonPrepEmailAgenda.Font       = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.ButtonPrepEmailAgenda.ForeColor  = Color.White;
            this.ButtonPrepEmailAgenda.IsPrimary  = true;
            this.ButtonPrepEmailAgenda.Location   = new Point(458, 42);
            this.ButtonPrepEmailAgenda.Name       = "ButtonPrepEmailAgenda";
            this.ButtonPrepEmailAgenda.Size       = new Size(180, 32);
            this.ButtonPrepEmailAgenda.TabIndex   = 90;
            // Shares its text and tooltip resources with ButtonAgendaEmail on the agenda tab; an
            // edit to one shows on both.
            this.ButtonPrepEmailAgenda.Text       = Strings.ClerkAgenda_ButtonEmail_Text;
            this.ToolTipClerk.SetToolTip(this.ButtonPrepEmailAgenda, Strings.ClerkAgenda_ButtonEmail_ToolTip);
            this.ButtonPrepEmailAgenda.Click += new EventHandler(this.ButtonPrepEmailAgenda_Click);

            this.CheckPrepReports.AutoSize  = false;
            this.CheckPrepReports.Font      = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.CheckPrepReports.ForeColor = PrineZo.UI.RockTheme.Label;
            this.CheckPrepReports.Location  = new Point(8, 76);
            this.CheckPrepReports.Name      = "CheckPrepReports";
            this.CheckPrepReports.Size      = new Size(230, 32);
            this.CheckPrepReports.Text      = Strings.ClerkAgenda_PrepReports;
            this.ToolTipClerk.SetToolTip(this.CheckPrepReports, Strings.ClerkAgenda_CheckReports_ToolTip);
            this.CheckPrepReports.CheckedChanged += new EventHandler(this.CheckPrep_CheckedChanged);

            this.ButtonPrepCheckMail.CenterText = true;
            this.ButtonPrepCheckMail.Font       = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.ButtonPrepCheckMail.ForeColor  = Color.White;
            this.ButtonPrepCheckMail.IsPrimary  = true;
            // Starts a new row at Y 110, under the reports check box rather than beside it. The
            // add-file button follows at 8 + 190 + 8 = 206.
            this.ButtonPrepCheckMail.Location   = new Point(8, 110);
            this.ButtonPrepCheckMail.Name       = "ButtonPrepCheckMail";
            this.ButtonPrepCheckMail.Size       = new Size(190, 32);
            this.ButtonPrepCheckMail.TabIndex   = 90;
            this.ButtonPrepCheckMail.Text       = Strings.ClerkAgenda_ButtonCheckMail_Text;
            this.ToolTipClerk.SetToolTip(this.ButtonPrepCheckMail, Strings.ClerkAgenda_ButtonCheckMail_ToolTip);
            this.ButtonPrepCheckMail.Click += new EventHandler(this.ButtonPrepCheckMail_Click);

            this.ButtonPrepAddFile.CenterText = true;
            this.ButtonPrepAddFile.Font       = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.ButtonPrepAddFile.ForeColor  = Color.White;
            this.ButtonPrepAddFile.Location   = new Point(206, 110);
            this.ButtonPrepAddFile.Name       = "ButtonPrepAddFile";
            this.ButtonPrepAddFile.Size       = new Size(200, 32);
            this.ButtonPrepAddFile.TabIndex   = 90;
            this.ButtonPrepAddFile.Text       = Strings.ClerkAgenda_ButtonAddFile_Text;
            this.ToolTipClerk.SetToolTip(this.ButtonPrepAddFile, Strings.ClerkAgenda_ButtonAddFile_ToolTip);
        }
    }
}
