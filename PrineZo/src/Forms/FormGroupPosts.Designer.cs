namespace PrineZo.Forms
{
    partial class FormGroupPosts
    {
        private System.ComponentModel.IContainer components = null;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Label LabelExplanation;
        private Label LabelGroup;
        private Label LabelCount;
        private ListView ListViewPosts;
        private Button ButtonRemove;
        private Button ButtonHelp;
        private Button ButtonClose;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            LabelBrand = new Label();
            LabelPageTitle = new Label();
            LabelExplanation = new Label();
            LabelGroup = new Label();
            LabelCount = new Label();
            ListViewPosts = new ListView();
            ButtonRemove = new Button();
            ButtonHelp = new Button();
            ButtonClose = new Button();
            SuspendLayout();

            LabelBrand.Name = "LabelBrand";
            LabelBrand.Location = new Point(20, 12);
            LabelBrand.Size = new Size(760, 24);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Font = new Font("Segoe UI", 16F, FontStyle.Bold);
            LabelPageTitle.Location = new Point(20, 38);
            LabelPageTitle.Size = new Size(760, 36);
            LabelExplanation.Name = "LabelExplanation";
            LabelExplanation.Location = new Point(20, 78);
            LabelExplanation.Size = new Size(760, 48);
            LabelGroup.Name = "LabelGroup";
            LabelGroup.Font = new Font("Segoe UI", 11F, FontStyle.Bold);
            LabelGroup.Location = new Point(20, 130);
            LabelGroup.Size = new Size(500, 26);
            LabelCount.Name = "LabelCount";
            LabelCount.Location = new Point(530, 130);
            LabelCount.Size = new Size(250, 26);
            LabelCount.TextAlign = ContentAlignment.MiddleRight;

            ListViewPosts.Name = "ListViewPosts";
            ListViewPosts.Location = new Point(20, 162);
            ListViewPosts.Size = new Size(760, 330);
            ListViewPosts.View = View.Details;
            ListViewPosts.FullRowSelect = true;
            ListViewPosts.MultiSelect = false;
            ListViewPosts.HideSelection = false;
            ListViewPosts.Columns.Add("Posted", 140);
            ListViewPosts.Columns.Add("By", 150);
            ListViewPosts.Columns.Add("Message", 330);
            ListViewPosts.Columns.Add("Attachment", 130);

            ButtonRemove.Name = "ButtonRemove";
            ButtonRemove.Location = new Point(20, 506);
            ButtonRemove.Size = new Size(160, 40);
            ButtonRemove.Click += ButtonRemove_Click;
            ButtonHelp.Name = "ButtonHelp";
            ButtonHelp.Location = new Point(450, 506);
            ButtonHelp.Size = new Size(160, 40);
            ButtonHelp.Click += ButtonHelp_Click;
            ButtonClose.Name = "ButtonClose";
            ButtonClose.Location = new Point(620, 506);
            ButtonClose.Size = new Size(160, 40);
            ButtonClose.DialogResult = DialogResult.Cancel;

            CancelButton = ButtonClose;
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(800, 566);
            Controls.Add(LabelBrand);
            Controls.Add(LabelPageTitle);
            Controls.Add(LabelExplanation);
            Controls.Add(LabelGroup);
            Controls.Add(LabelCount);
            Controls.Add(ListViewPosts);
            Controls.Add(ButtonRemove);
            Controls.Add(ButtonHelp);
            Controls.Add(ButtonClose);
            Font = new Font("Segoe UI", 11F);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormGroupPosts";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ResumeLayout(false);
        }
    }
}
