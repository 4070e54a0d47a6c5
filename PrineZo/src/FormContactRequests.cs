/*
 * Shows administrators a list of contact requests and lets them open one in a detail dialog.
 * ShowForStaff checks that the current user is an admin before it shows the dialog, owned by the
 * caller. LoadRequests fills the list when the form loads, whenever the include-reviewed toggle
 * changes, and after the detail dialog returns true. Each row's Tag holds its request so that
 * OpenSelected can pass it on.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PrineZo.Security;
using PrineZo.UI;

namespace PrineZo
{
    public partial class FormContactRequests : Form
    {
        public static void ShowForStaff(Form owner)
        {
            // A missing user context yields null, which also fails the != true test, so only a
            // confirmed admin gets past this check.
            if (UserContext.Current?.IsAdmin != true)
            {
                PrineZoMain.Instance.PromptForResponse("Access Denied", "Reviewing contact requests is restricted to administrators.", "OK", false, "", "", false, "", false);
                return;
            }
            using FormContactRequests dialog = new FormContactRequests();
            OwnedDialog.Show(owner, dialog);
        }

        public FormContactRequests()
        {
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
        }

        private void FormContactRequests_Load(object sender, EventArgs e)
        {
            LoadRequests();
        }

        private void IncludeReviewed_CheckedChanged(object sender, EventArgs e)
        {
            LoadRequests();
        }

        private void LoadRequests()
        {
            // Clearing the list first means a failed load leaves it empty instead of showing stale
            // rows.
            _list.Items.Clear();
            List<PrineZoDatabase.ContactRequest> rows = PrineZoDatabase.Instance.GetContactRequests(_includeReviewed.Checked);
            // Null means the query failed, which is different from an empty list, so it gets its
            // own message.
            if (rows == null)
            {
                _emptyLabel.Text = "Contact requests could not be loaded.";
                _emptyLabel.Visible = true;
                return;
            }

            foreach (PrineZoDatabase.ContactRequest r in rows)
            {
                ListViewItem it = new ListViewItem(r.SubmittedAt.ToString("MMM d, yyyy h:mm tt"));
                it.SubItems.Add(r.GuestName ?? string.Empty);
                it.SubItems.Add(r.Topic ?? string.Empty);
                it.SubItems.Add(r.Reviewed ? "Yes" : "No");
                // OpenSelected reads the request back from Tag.
                it.Tag = r;
                _list.Items.Add(it);
            }

            if (_list.Items.Count == 0)
            {
                // The empty message follows the toggle: when reviewed requests are left out, it
                // reports that there are no unanswered ones.
                _emptyLabel.Text = _includeReviewed.Checked ? "No contact requests." : "No unanswered requests.";
                _emptyLabel.Visible = true;
            }
            else
            {
                _emptyLabel.Visible = false;
                // Selecting the first row lets the accept button open it without a click.
                _list.Items[0].Selected = true;
            }
        }

        private void List_DoubleClick(object sender, EventArgs e)
        {
            OpenSelected();
        }

        private void ButtonOpen_Click(object sender, EventArgs e)
        {
            OpenSelected();
        }

        private void OpenSelected()
        {
            if (_list.SelectedItems.Count == 0 || !(_list.SelectedItems[0].Tag is PrineZoDatabase.ContactRequest request))
            {
                PrineZoMain.Instance.PromptForResponse("Contact requests", "Select a request.", "OK", false, "", "", false, "", false);
                return;
            }

            // The list reloads only when the detail dialog returns true, so any change made there
            // appears here.
            if (FormContactRequestDetail.Show(this, request))
                LoadRequests();
        }

        private void ButtonClose_Click(object sender, EventArgs e) => Close();

        private void ButtonHelp_Click(object sender, EventArgs e)
        {
            FormVoiceSupport.Instance.StopSpeaking();
            using (HelpForms.FormContactHelp help = new HelpForms.FormContactHelp())
                OwnedDialog.Show(this, help);
        }
    }
}
