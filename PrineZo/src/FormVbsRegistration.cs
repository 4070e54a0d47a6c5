/*
 * Shows the registration queue for one event and lets a manager approve, decline, or record
 * payment on the selected registration. The event and its registrations load from PrineZoDatabase
 * when the form is first shown, or come from fixed sample data. ShowRows turns them into list rows
 * and shows the payment buttons only when VbsRules.ShowFeeStep allows it. Every action checks
 * sample mode, the manage permission and the selection, writes one change, and then reloads the
 * whole queue. List positions match _registrations positions, which is how the selected row is
 * found.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo
{
    // FormVbsRegistration – the parent registration queue
    // for one VBS or camp event: enter a registration, approve, decline, and
    // (only when the event's fee toggle is on) mark it paid or waived.
    public class FormVbsRegistration : Form
    {
        /// <summary>
        /// Builds the list and the buttons but reads nothing from the database; loading waits for
        /// the Shown event.
        /// </summary>
        public FormVbsRegistration(int eventId)
        {
            LorleVelToolTips.Set(_rows, "VbsRegistration_ListRegistrations_ToolTip", false);
            LorleVelToolTips.Attach(this);
            _eventId = eventId;
            Panel body; RockBottomBar bar; RockPillButton helpBtn; RockPillButton cancelBtn;
            VbsFormChrome.Build(this, "VbsReg_Form_Text", "VbsReg_Form_Text",
                out body, out bar, out helpBtn, out cancelBtn);
            helpBtn.Click += (_, __) => PrineZo.HelpForms.FormGeneralHelp.Show(this, Strings.Get("VbsReg_Form_Text"), Strings.Get("VbsReg_Help"),
                "Monthly calendar", null, null);
            cancelBtn.Click += (_, __) => Close();

            _rows.Name = "ListRegistrations"; _rows.Font = new Font("Segoe UI", 14f);
            _rows.Location = new Point(24, 16); _rows.Size = new Size(1032, 500);
            _empty.Name = "LabelEmpty"; _empty.Font = new Font("Segoe UI", 14f);
            _empty.Location = new Point(24, 530); _empty.Size = new Size(1032, 32);
            _empty.Text = Strings.Get("VbsReg_None");
            body.Controls.Add(_rows); body.Controls.Add(_empty);

            RockPillButton enter = VbsFormChrome.Pill("ButtonEnterRegistration",
                Strings.Get("VbsReg_Enter"), 16, 12, 280);
            enter.IsPrimary = true;
            enter.Click += (_, __) => EnterRegistration();
            RockPillButton approve = VbsFormChrome.Pill("ButtonApproveRegistration",
                Strings.Get("VbsReg_Approve"), 308, 12, 200);
            approve.Click += (_, __) => SetStatus("Approved");
            RockPillButton decline = VbsFormChrome.Pill("ButtonDeclineRegistration",
                Strings.Get("VbsReg_Decline"), 520, 12, 200);
            decline.Click += (_, __) => SetStatus("Declined");
            bar.Controls.Add(enter); bar.Controls.Add(approve); bar.Controls.Add(decline);

            _cash = VbsFormChrome.Pill("ButtonMarkCash", Strings.Get("VbsReg_Cash"), 24, 580, 240);
            _check = VbsFormChrome.Pill("ButtonMarkCheck", Strings.Get("VbsReg_Check"), 280, 580, 260);
            _waive = VbsFormChrome.Pill("ButtonWaiveFee", Strings.Get("VbsReg_Waive"), 556, 580, 220);
            _cash.Click += (_, __) => MarkPaid("cash");
            _check.Click += (_, __) => MarkPaid("check");
            _waive.Click += (_, __) => MarkPaid("waived");
            body.Controls.Add(_cash); body.Controls.Add(_check); body.Controls.Add(_waive);

            VbsFormChrome.Finish(this);
            // Loading on Shown lets ShowSample fill the data itself, and the _sample check skips
            // the database for that form.
            Shown += (_, __) => { if (!_sample) LoadRows(); };
        }

        /// <summary>
        /// The using block disposes the form once the modal dialog closes.
        /// </summary>
        public static void Open(IWin32Window owner, int eventId)
        {
            using (FormVbsRegistration form = new FormVbsRegistration(eventId))
                OwnedDialog.ShowDialogInFront(owner, form);
        }

        /// <summary>
        /// Uses event id 4 to match the sample registration's EventId. _sample blocks loading and
        /// every action.
        /// </summary>
        public static void ShowSample(Form owner)
        {
            FormVbsRegistration form = new FormVbsRegistration(4);
            form._sample = true;
            form._event = FormVbs.SampleEvent();
            form._registrations = new List<VbsRegistrationDraft> { SampleRegistration() };
            form.ShowRows();
            ScreenshotSampleWindow.Show(form, owner);
        }

        void LoadRows()
        {
            _event = PrineZoDatabase.Instance.GetVbsEvent(_eventId);
            _registrations = PrineZoDatabase.Instance.ListVbsRegistrations(_eventId);
            ShowRows();
        }

        /// <summary>
        /// Each row shows the parent name, status and number of children, and adds the money state
        /// only when the fee step is on. An empty queue shows the "none" label instead.
        /// </summary>
        void ShowRows()
        {
            _rows.Items.Clear();
            foreach (VbsRegistrationDraft row in _registrations)
            {
                string owed = VbsRules.ShowFeeStep(_event) ? "  " + Money(row) : string.Empty;
                _rows.Items.Add(row.ParentName + "  " + row.Status + "  " +
                                row.Children.Count + owed);
            }
            _empty.Visible = _registrations.Count == 0;
            bool fee = VbsRules.ShowFeeStep(_event);
            // These are shown only when the toggle is on. A free event has no
            // payment button at all.
            _cash.Visible = fee; _check.Visible = fee; _waive.Visible = fee;
            // After every reload the first row is selected again, so an action button always has a
            // target when the list is not empty.
            if (_rows.Items.Count > 0) _rows.SelectedIndex = 0;
        }

        void EnterRegistration()
        {
            // Nothing opens without a loaded event, for example when GetVbsEvent found none for
            // this id.
            if (_sample || _event == null) return;
            using (FormVbsRegistrationEdit form = new FormVbsRegistrationEdit(_event))
                if (OwnedDialog.ShowDialogInFront(this, form) == DialogResult.OK) LoadRows();
        }

        void SetStatus(string status)
        {
            VbsRegistrationDraft row;
            // The checks run in order: sample mode, then permission, then selection. The last two
            // show a message when they fail.
            if (_sample || !Manage() || !TrySelected(out row)) return;
            PrineZoDatabase.Instance.SetVbsRegistrationStatus(row.RegistrationId, status);
            LoadRows();
        }

        void MarkPaid(string method)
        {
            VbsRegistrationDraft row;
            // Re-checked here, not just hidden on the button. A free event
            // records no payment of any kind.
            if (_sample || !VbsRules.ShowFeeStep(_event) || !Manage() || !TrySelected(out row)) return;
            // Waiving keeps what was already paid. Cash or check records the
            // fee in full.
            int paid = method == "waived" ? row.PaidCents : row.FeeCents;
            // With a 2500-cent fee and 1000 already paid, cash or check records 2500, while waive
            // keeps 1000 and records the method "waived".
            PrineZoDatabase.Instance.SetVbsPayment(row.RegistrationId, paid, method);
            LoadRows();
        }

        /// <summary>
        /// Returns whether the user may manage, and shows a message when they may not.
        /// </summary>
        bool Manage()
        {
            if (VbsAccess.CanManage()) return true;
            VbsFormChrome.Tell(this, Strings.Get("Vbs_NeedManage")); return false;
        }

        bool TrySelected(out VbsRegistrationDraft row)
        {
            // The out value is always assigned, with an empty draft when the check fails, so
            // callers must use it only on true.
            row = new VbsRegistrationDraft();
            if (_rows.SelectedIndex < 0 || _rows.SelectedIndex >= _registrations.Count)
            { VbsFormChrome.Tell(this, Strings.Get("VbsReg_Pick")); return false; }
            row = _registrations[_rows.SelectedIndex]; return true;
        }

        /// <summary>
        /// Waived wins over any amounts; otherwise an amount owed of 1500 cents shows as the owed
        /// text plus "15.00", and zero or less shows as paid.
        /// </summary>
        static string Money(VbsRegistrationDraft row)
        {
            if (row.PayMethod == "waived") return Strings.Get("VbsReg_Waived");
            int owed = VbsRules.OwedCents(row.FeeCents, row.PaidCents, row.PayMethod);
            if (owed > 0) return Strings.Get("VbsReg_Owed") + " " + (owed / 100m).ToString("0.00");
            return Strings.Get("VbsReg_Paid");
        }

        /// <summary>
        /// Builds the one registration ShowSample displays: an approved entry for event 4 with one
        /// child in group 2 and one pickup name.
        /// </summary>
        internal static VbsRegistrationDraft SampleRegistration()
        {
            return new VbsRegistrationDraft
            {
                RegistrationId = 8, EventId = 4,
                Status = "Approved", ParentName = "Jordan Lee",
                ParentEmail = "jordan@example.test", ParentPhone = "404-555-0148",
                EmergencyName = "Avery Lee", EmergencyPhone = "404-555-0149",
                Children = { new VbsChildDraft { FirstName = "Sam", LastName = "Lee",
                    Grade = "1", ShirtSize = "YM", Placement = "Registered", GroupId = 2 } },
                Pickups = { "Jordan Lee" }
            };
        }

        /// <summary>
        /// Created in the constructor; ShowRows sets their visibility on each reload.
        /// </summary>
        readonly RockPillButton _cash, _check, _waive;
        readonly ListBox _rows = new ListBox();
        readonly Label _empty = new Label();
        /// <summary>
        /// Null until loaded. EnterRegistration checks for null before opening the edit form.
        /// </summary>
        VbsEventDraft _event;
        /// <summary>
        /// Starts as an empty list, so ShowRows and TrySelected work before any load.
        /// </summary>
        List<VbsRegistrationDraft> _registrations = new List<VbsRegistrationDraft>();
        readonly int _eventId;
        bool _sample;
    }
}
