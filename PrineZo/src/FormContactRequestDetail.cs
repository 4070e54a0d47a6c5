/*
 * Shows one guest contact request in a fixed-size dialog window and lets an administrator record
 * it as reviewed. Show builds the form from a request and turns the dialog result into a bool. The
 * constructor fills the summary through BuildSummary and fills the message box. The stored request
 * is shared with the click handler, which checks the signed-in user and asks the database to mark
 * the request by its id. Only when that call succeeds does the handler set OK and close the form.
 * ShowSample builds the same view from an in-memory request for a screenshot window.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.Properties;
using PrineZo.UI;

namespace PrineZo {
    /// <summary>
    /// Read-only view of a contact request submitted by a guest.
    /// Shows the guest's contact details and message in a card; an
    /// administrator can mark the request as reviewed.
    /// </summary>
    public sealed class FormContactRequestDetail : Form {
        /// <summary>
        /// Holds the request whose RequestId the click handler passes to the database.
        /// </summary>
        PrineZoDatabase.ContactRequest? _request;
        System.ComponentModel.IContainer? components;
        RockHeaderBar RockHeaderBar;
        Label LabelBrand;
        Label LabelPageTitle;
        Panel PanelBody;
        RockCardPanel CardRequest;
        Label LabelSummary;
        TextBox TextMessage;
        RockBottomBar RockBottomBar;
        RockPillButton ButtonMarkReviewed;
        RockPillButton ButtonClose;

        /// <summary>
        /// Used by the designer; a form built this way has no request, so the click handler returns
        /// early.
        /// </summary>
        public FormContactRequestDetail() {
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
        }

        /// <summary>
        /// Chains to the parameterless constructor first so the controls already exist when their
        /// Text and Enabled are set here.
        /// </summary>
        public FormContactRequestDetail(PrineZoDatabase.ContactRequest request) : this() {
            _request = request;
            // The summary is built once; a successful mark closes the form, so the label never
            // needs rebuilding.
            LabelSummary.Text = BuildSummary(request);
            TextMessage.Text = request.Message ?? string.Empty;
            // An already reviewed request cannot be marked again.
            ButtonMarkReviewed.Enabled = !request.Reviewed;
        }

        public static void ShowSample(Form owner) {
            var sampleRequest = new PrineZoDatabase.ContactRequest {
                RequestId = 0,
                SubmittedAt = new DateTime(2026, 10, 4, 9, 30, 0),
                GuestName = "Jordan Lee",
                Phone = "555-0100",
                Email = "jordan@example.com",
                Topic = "Visit",
                Message = "We would like to visit this Sunday.",
                Reviewed = false
            };
            FormContactRequestDetail sample = new FormContactRequestDetail(sampleRequest);
            // The sample uses made-up data, so marking it reviewed is disabled even though
            // Reviewed is false.
            sample.ButtonMarkReviewed.Enabled = false;
            ScreenshotSampleWindow.Show(sample, owner);
        }

        /// <summary>
        /// Returns true only when the request was marked reviewed; closing by the Close button or
        /// Escape gives Cancel and returns false.
        /// </summary>
        public static bool Show(Form owner, PrineZoDatabase.ContactRequest request) {
            using FormContactRequestDetail form = new FormContactRequestDetail(request);
            return OwnedDialog.Show(owner, form) == DialogResult.OK;
        }

        void ButtonMarkReviewed_Click(object? sender, EventArgs e) {
            if (_request == null) {
                return;
            }
            // Only administrators may mark a request reviewed; for anyone else, or with no
            // signed-in user, the click does nothing and the window stays open.
            if (PrineZo.Security.UserContext.Current?.IsAdmin != true) {
                return;
            }
            // The admin check above guarantees Current is set, but a null Username is still
            // recorded as an empty string.
            string by = PrineZo.Security.UserContext.Current?.Username ?? string.Empty;
            // If the database call reports failure, the window stays open with no DialogResult
            // set, so Show returns false.
            if (!PrineZoDatabase.Instance.MarkContactRequestReviewed(_request.RequestId, by)) {
                return;
            }
            // Setting OK is what makes Show return true, telling the caller the request changed
            // and its list may need refreshing.
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Lines are added in a fixed order: date, name, optional phone and e-mail, topic, then
        /// review status. For example, an unreviewed request with no phone gives five lines: the
        /// date, "Name: …", "Email: …", "Topic: …", "Not reviewed.". Only the last of these has no
        /// trailing newline.
        /// </summary>
        static string BuildSummary(PrineZoDatabase.ContactRequest request) {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // The custom format uses the current culture's month names and AM/PM markers, on a
            // 12-hour clock.
            sb.AppendLine(request.SubmittedAt.ToString("MMM d, yyyy h:mm tt"));
            sb.Append("Name: ").AppendLine(request.GuestName ?? string.Empty);
            // Blank phone or e-mail lines are left out entirely rather than shown with an empty
            // value.
            if (!string.IsNullOrWhiteSpace(request.Phone)) {
                sb.Append("Phone: ").AppendLine(request.Phone.Trim());
            }
            if (!string.IsNullOrWhiteSpace(request.Email)) {
                sb.Append("Email: ").AppendLine(request.Email.Trim());
            }
            sb.Append("Topic: ").AppendLine(request.Topic ?? string.Empty);
            if (request.Reviewed) {
                // A reviewed request with no recorded time or reviewer still reads as a sentence,
                // e.g. "Reviewed earlier by staff."
                string whenText = request.ReviewedAt.HasValue
                    ? request.ReviewedAt.Value.ToString("MMM d, yyyy h:mm tt")
                    : "earlier";
                string who = string.IsNullOrWhiteSpace(request.ReviewedBy)
                    ? "staff"
                    : request.ReviewedBy.Trim();
                // The status line uses Append rather than AppendLine, so the summary ends without
                // a line break.
                sb.Append("Reviewed ").Append(whenText).Append(" by ").Append(who).Append('.');
            } else {
                sb.Append("Not reviewed.");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Only components is disposed here; child controls are released by base.Dispose.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// PanelBody is added before the two bars, so the docked bars claim the top and bottom
        /// first and the Fill panel takes the remaining space. CancelButton makes Escape act like
        /// Close, whose Cancel DialogResult closes the form. The form opens with focus on Close, so
        /// a stray Enter does not mark the request. The message box has TabStop off, so tabbing
        /// moves only between the buttons.
        /// </summary>
        void InitializeComponent() {
            RockHeaderBar = new RockHeaderBar();
            LabelBrand = new Label();
            LabelPageTitle = new Label();
            PanelBody = new Panel();
            CardRequest = new RockCardPanel();
            LabelSummary = new Label();
            TextMessage = new TextBox();
            RockBottomBar = new RockBottomBar();
            ButtonMarkReviewed = new RockPillButton();
            ButtonClose = new RockPillButton();
            RockHeaderBar.SuspendLayout();
            PanelBody.SuspendLayout();
            CardRequest.SuspendLayout();
            RockBottomBar.SuspendLayout();
            SuspendLayout();
            //
            // RockHeaderBar
            //
            RockHeaderBar.BackColor = RockTheme.Header;
            RockHeaderBar.Controls.Add(LabelBrand);
            RockHeaderBar.Controls.Add(LabelPageTitle);
            RockHeaderBar.Dock = DockStyle.Top;
            RockHeaderBar.ForeColor = RockTheme.HeaderText;
            RockHeaderBar.Location = new Point(0, 0);
            RockHeaderBar.Name = "RockHeaderBar";
            RockHeaderBar.Size = new Size(800, 64);
            RockHeaderBar.TabIndex = 0;
            //
            // LabelBrand
            //
            LabelBrand.BackColor = RockTheme.Header;
            LabelBrand.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelBrand.ForeColor = RockTheme.HeaderText;
            LabelBrand.Location = new Point(20, 16);
            LabelBrand.Name = "LabelBrand";
            LabelBrand.Size = new Size(220, 32);
            LabelBrand.TabIndex = 0;
            LabelBrand.Text = Strings.ContactRequestDetail_LabelBrand_Text;
            LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
            //
            // LabelPageTitle
            //
            LabelPageTitle.BackColor = RockTheme.Header;
            LabelPageTitle.Font = new Font("Segoe UI Semibold", 20F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelPageTitle.ForeColor = RockTheme.HeaderText;
            LabelPageTitle.Location = new Point(250, 12);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new Size(530, 40);
            LabelPageTitle.TabIndex = 1;
            LabelPageTitle.Text = Strings.ContactRequestDetail_LabelPageTitle_Text;
            LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
            //
            // PanelBody
            //
            PanelBody.BackColor = RockTheme.Page;
            PanelBody.Controls.Add(CardRequest);
            PanelBody.Dock = DockStyle.Fill;
            PanelBody.Location = new Point(0, 64);
            PanelBody.Name = "PanelBody";
            PanelBody.Padding = new Padding(12);
            PanelBody.Size = new Size(800, 504);
            PanelBody.TabIndex = 1;
            //
            // CardRequest
            //
            CardRequest.BackColor = RockTheme.Card;
            CardRequest.Controls.Add(LabelSummary);
            CardRequest.Controls.Add(TextMessage);
            CardRequest.Dock = DockStyle.Fill;
            CardRequest.Location = new Point(12, 12);
            CardRequest.Name = "CardRequest";
            CardRequest.Size = new Size(776, 480);
            CardRequest.TabIndex = 0;
            //
            // LabelSummary
            //
            LabelSummary.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelSummary.ForeColor = RockTheme.Label;
            LabelSummary.Location = new Point(16, 16);
            LabelSummary.Name = "LabelSummary";
            LabelSummary.Size = new Size(744, 160);
            LabelSummary.TabIndex = 0;
            //
            // TextMessage
            //
            TextMessage.BackColor = Color.White;
            TextMessage.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextMessage.ForeColor = RockTheme.Label;
            TextMessage.Location = new Point(16, 184);
            TextMessage.Multiline = true;
            TextMessage.Name = "TextMessage";
            TextMessage.ReadOnly = true;
            TextMessage.ScrollBars = ScrollBars.Vertical;
            TextMessage.Size = new Size(744, 280);
            TextMessage.TabIndex = 1;
            TextMessage.TabStop = false;
            //
            // RockBottomBar
            //
            RockBottomBar.BackColor = RockTheme.Header;
            RockBottomBar.Controls.Add(ButtonMarkReviewed);
            RockBottomBar.Controls.Add(ButtonClose);
            RockBottomBar.Dock = DockStyle.Bottom;
            RockBottomBar.ForeColor = RockTheme.HeaderText;
            RockBottomBar.Location = new Point(0, 568);
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Size = new Size(800, 72);
            RockBottomBar.TabIndex = 2;
            //
            // ButtonMarkReviewed
            //
            ButtonMarkReviewed.BackColor = RockTheme.Header;
            ButtonMarkReviewed.CenterText = true;
            ButtonMarkReviewed.FlatStyle = FlatStyle.Flat;
            ButtonMarkReviewed.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonMarkReviewed.ForeColor = Color.White;
            ButtonMarkReviewed.IsPrimary = true;
            ButtonMarkReviewed.Location = new Point(416, 12);
            ButtonMarkReviewed.Name = "ButtonMarkReviewed";
            ButtonMarkReviewed.Size = new Size(200, 48);
            ButtonMarkReviewed.TabIndex = 1;
            ButtonMarkReviewed.Text = Strings.ContactRequestDetail_ButtonMarkReviewed_Text;
            ButtonMarkReviewed.UseVisualStyleBackColor = false;
            ButtonMarkReviewed.Click += ButtonMarkReviewed_Click;
            //
            // ButtonClose
            //
            ButtonClose.BackColor = RockTheme.Header;
            ButtonClose.CenterText = true;
            ButtonClose.DialogResult = DialogResult.Cancel;
            ButtonClose.FlatStyle = FlatStyle.Flat;
            ButtonClose.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonClose.ForeColor = RockTheme.Header;
            ButtonClose.IsLight = true;
            ButtonClose.Location = new Point(628, 12);
            ButtonClose.Name = "ButtonClose";
            ButtonClose.Size = new Size(160, 48);
            ButtonClose.TabIndex = 2;
            ButtonClose.Text = Strings.ContactRequestDetail_ButtonClose_Text;
            ButtonClose.UseVisualStyleBackColor = false;
            //
            // FormContactRequestDetail
            //
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = RockTheme.Page;
            CancelButton = ButtonClose;
            ClientSize = new Size(800, 640);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            ActiveControl = ButtonClose;
            Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ShowIcon = false;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormContactRequestDetail";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = Strings.ContactRequestDetail_Form_Text;
            RockHeaderBar.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            CardRequest.ResumeLayout(false);
            CardRequest.PerformLayout();
            RockBottomBar.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
