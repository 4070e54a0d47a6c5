/*
 * Builds in code a fixed dialog that offers prayer lists and queues a copy of one request to the
 * chosen list. The constructor only lays out controls and stores the request id. The choices are
 * read from the database in FillLists when the form loads. Send passes the chosen item's Kind and
 * OwnerId, with that id, to QueueListCopy and reports the outcome in a message.
 */
using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo
{
    /// <summary>Small dialog listing the prayer lists a request can be sent to. Choose → a copy is queued.</summary>
    public sealed class FormSendPrayerToList : Form
    {
        public const int DesignWidth = 760;
        public const int DesignHeight = 280;

        /// <summary>
        /// Id of the request being copied, fixed at construction and passed unchanged on every
        /// Send.
        /// </summary>
        private readonly int _sourceId;
        private readonly ComboBox _lists;

        public FormSendPrayerToList(int sourceId)
        {
            _sourceId = sourceId;
            LorleVelToolTips.Attach(this);
            // Text is set before the header is built because the header label and the help window
            // both take their title from it.
            Text = Strings.Get("PrayerRequests_SendToList");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(DesignWidth, DesignHeight);
            BackColor = RockTheme.Page;
            Font = new Font("Segoe UI", 12F);

            var header = new RockHeaderBar { Dock = DockStyle.Top, Height = 72, Name = "RockHeaderBar" };
            header.Controls.Add(new Label { Text = Text, Location = new Point(20, 16), Size = new Size(720, 40), ForeColor = RockTheme.HeaderText, BackColor = RockTheme.Header, Font = new Font("Segoe UI Semibold", 18F), TextAlign = ContentAlignment.MiddleLeft });

            var body = new Panel { Name = "PanelBody", Dock = DockStyle.Fill, BackColor = RockTheme.Page };
            body.Controls.Add(new Label { Text = Strings.Get("PrayerRequests_ChooseList"), Location = new Point(24, 24), Size = new Size(700, 32), ForeColor = RockTheme.Label });
            // DropDownList stops free typing, so SelectedItem is either one of the
            // PrayerListChoice objects FillLists added or null.
            _lists = new ComboBox { Name = "ComboPrayerList", Location = new Point(24, 64), Size = new Size(700, 36), DropDownStyle = ComboBoxStyle.DropDownList, Font = new Font("Segoe UI", 14F) };
            LorleVelToolTips.Set(_lists, "SendPrayerToList_ComboPrayerList_ToolTip");
            body.Controls.Add(_lists);

            var bottom = new RockBottomBar { Dock = DockStyle.Bottom, Height = 72, Name = "RockBottomBar" };
            var send = new RockPillButton { Name = "ButtonSendThisRequest", Text = Strings.Get("PrayerRequests_SendThis"), CenterText = true, IsPrimary = true, Font = new Font("Segoe UI Semibold", 15F), Location = new Point(16, 12), Size = new Size(DesignHeight, 48) };
            LorleVelToolTips.Set(send, "SendPrayerToList_ButtonSendThisRequest_ToolTip");
            send.Click += (_, _) => Send();
            var help = new RockPillButton { Name = "ButtonHelp", Text = Strings.Get("ClassPrayer_Help"), CenterText = true, IsDanger = true, ForeColor = RockTheme.Danger, Font = new Font("Segoe UI Semibold", 15F), Location = new Point(416, 12), Size = new Size(120, 48) };
            LorleVelToolTips.Set(help, "SendPrayerToList_ButtonHelp_ToolTip");
            help.Click += (_, _) => PrineZo.HelpForms.FormGeneralHelp.Show(this, Text, Strings.Get("ClassPrayer_HelpText"), "Prayer Requests");
            var close = new RockPillButton { Name = "ButtonClose", Text = Strings.Get("ClassPrayer_Close"), CenterText = true, IsLight = true, ForeColor = RockTheme.Header, Font = new Font("Segoe UI Semibold", 15F), Location = new Point(548, 12), Size = new Size(180, 48) };
            LorleVelToolTips.Set(close, "SendPrayerToList_ButtonClose_ToolTip");
            close.Click += (_, _) => Close();
            bottom.Controls.Add(send);
            bottom.Controls.Add(help);
            bottom.Controls.Add(close);

            // The Fill panel is added first and the docked bars after it; WinForms docks the
            // last-added control first, so the header and bottom bar take their edges before the
            // body fills the rest.
            Controls.Add(body);
            Controls.Add(bottom);
            Controls.Add(header);
            RockMnemonic.Apply(this);

            // Choices load on Load rather than in the constructor, so building the form does not
            // query the database.
            Load += (_, _) => FillLists();
        }

        private void FillLists()
        {
            _lists.Items.Clear();
            foreach (var c in PrineZoDatabase.Instance.ListPrayerListChoices())
            {
                // Only non-Church choices with a positive OwnerId are offered; a choice with Kind
                // "Church", or one with OwnerId 0, never appears.
                if (c.Kind != "Church" && c.OwnerId > 0)
                    _lists.Items.Add(c);
            }
            if (_lists.Items.Count > 0) _lists.SelectedIndex = 0;
        }

        private void Send()
        {
            // Covers both an empty list, where SelectedItem is null, and an owner id of zero or
            // below; the dialog stays open with a prompt to pick a list.
            if (!(_lists.SelectedItem is PrayerListChoice choice) || choice.OwnerId <= 0)
            {
                OwnedDialog.ShowMessage(this, Strings.Get("PrayerRequests_ChooseList"), Text);
                return;
            }
            var outcome = PrineZoDatabase.Instance.QueueListCopy(_sourceId, choice.Kind, choice.OwnerId);
            string message = outcome switch
            {
                ClassGroupPrayerOutcome.Ok => Strings.Get("PrayerRequests_SentToList"),
                ClassGroupPrayerOutcome.AlreadyWaiting => Strings.Get("ClassPrayer_AlreadyWaiting"),
                _ => Strings.Get("ClassPrayer_CannotSave"),
            };
            OwnedDialog.ShowMessage(this, message, Text);
            // Only a successful queue closes the dialog; AlreadyWaiting or any other outcome
            // leaves it open after the message so another list can be tried.
            if (outcome == ClassGroupPrayerOutcome.Ok) Close();
        }
    }
}
