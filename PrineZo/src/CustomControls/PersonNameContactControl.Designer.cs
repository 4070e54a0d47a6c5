namespace PrineZo.CustomControls
{
    partial class PersonNameContactControl
    {
        private global::System.ComponentModel.IContainer components = null;
        private global::System.Windows.Forms.TableLayoutPanel _layout;
        private global::System.Windows.Forms.Label _firstLabel;
        private global::System.Windows.Forms.Label _lastLabel;
        private global::System.Windows.Forms.Label _preferredLabel;
        private global::System.Windows.Forms.Label _phoneLabel;
        private global::System.Windows.Forms.Label _emailLabel;
        private global::System.Windows.Forms.TextBox _firstName;
        private global::System.Windows.Forms.TextBox _lastName;
        private global::System.Windows.Forms.TextBox _preferredName;
        private global::System.Windows.Forms.TextBox _phone;
        private global::System.Windows.Forms.TextBox _email;
        private global::System.Windows.Forms.Label _matchCaption;
        private TouchMatchList _matches;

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
            this._layout = new System.Windows.Forms.TableLayoutPanel();
            this._firstLabel = new System.Windows.Forms.Label();
            this._lastLabel = new System.Windows.Forms.Label();
            this._preferredLabel = new System.Windows.Forms.Label();
            this._phoneLabel = new System.Windows.Forms.Label();
            this._emailLabel = new System.Windows.Forms.Label();
            this._firstName = new System.Windows.Forms.TextBox();
            this._lastName = new System.Windows.Forms.TextBox();
            this._preferredName = new System.Windows.Forms.TextBox();
            this._phone = new System.Windows.Forms.TextBox();
            this._email = new System.Windows.Forms.TextBox();
            this._matchCaption = new System.Windows.Forms.Label();
            this._matches = new TouchMatchList();
            this._layout.SuspendLayout();
            this.SuspendLayout();
            //
            // _layout
            //
            this._layout.ColumnCount = 3;
            this._layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 34F));
            this._layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33F));
            this._layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33F));
            this._layout.Controls.Add(this._firstLabel, 0, 0);
            this._layout.Controls.Add(this._lastLabel, 1, 0);
            this._layout.Controls.Add(this._preferredLabel, 2, 0);
            this._layout.Controls.Add(this._firstName, 0, 1);
            this._layout.Controls.Add(this._lastName, 1, 1);
            this._layout.Controls.Add(this._preferredName, 2, 1);
            this._layout.Controls.Add(this._phoneLabel, 0, 2);
            this._layout.Controls.Add(this._emailLabel, 1, 2);
            this._layout.Controls.Add(this._phone, 0, 3);
            this._layout.Controls.Add(this._email, 1, 3);
            this._layout.Dock = System.Windows.Forms.DockStyle.Fill;
            this._layout.Name = "_layout";
            this._layout.RowCount = 4;
            this._layout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
            this._layout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this._layout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
            this._layout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this._layout.SetColumnSpan(this._emailLabel, 2);
            this._layout.SetColumnSpan(this._email, 2);
            //
            // labels
            //
            this._firstLabel.AutoSize = true;
            this._firstLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._firstLabel.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this._firstLabel.Name = "_firstLabel";
            this._firstLabel.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            this._firstLabel.Text = Strings.PersonNameContactControl__firstLabel_Text;
            this._lastLabel.AutoSize = true;
            this._lastLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._lastLabel.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this._lastLabel.Name = "_lastLabel";
            this._lastLabel.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            this._lastLabel.Text = Strings.PersonNameContactControl__lastLabel_Text;
            this._preferredLabel.AutoSize = true;
            this._preferredLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._preferredLabel.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this._preferredLabel.Name = "_preferredLabel";
            this._preferredLabel.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            this._preferredLabel.Text = Strings.PersonNameContactControl__preferredLabel_Text;
            this._phoneLabel.AutoSize = true;
            this._phoneLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._phoneLabel.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this._phoneLabel.Name = "_phoneLabel";
            this._phoneLabel.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            this._phoneLabel.Text = Strings.PersonNameContactControl__phoneLabel_Text;
            this._emailLabel.AutoSize = true;
            this._emailLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._emailLabel.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this._emailLabel.Name = "_emailLabel";
            this._emailLabel.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            this._emailLabel.Text = Strings.PersonNameContactControl__emailLabel_Text;
            //
            // boxes
            //
            this._firstName.Dock = System.Windows.Forms.DockStyle.Fill;
            this._firstName.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this._firstName.Name = "_firstName";
            this._firstName.Tag = "first name";
            this._lastName.Dock = System.Windows.Forms.DockStyle.Fill;
            this._lastName.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this._lastName.Name = "_lastName";
            this._lastName.Tag = "last name";
            this._preferredName.Dock = System.Windows.Forms.DockStyle.Fill;
            this._preferredName.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this._preferredName.Name = "_preferredName";
            this._preferredName.Tag = "preferred or nickname";
            this._phone.Dock = System.Windows.Forms.DockStyle.Fill;
            this._phone.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this._phone.Name = "_phone";
            this._phone.Tag = "phone";
            this._email.Dock = System.Windows.Forms.DockStyle.Fill;
            this._email.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this._email.Name = "_email";
            this._email.Tag = "email";
            //
            // _matchCaption
            //
            this._matchCaption.AutoSize = false;
            this._matchCaption.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold);
            this._matchCaption.Name = "_matchCaption";
            this._matchCaption.Text = Strings.PersonNameContactControl__matchCaption_Text;
            this._matchCaption.Visible = false;
            //
            // _matches
            //
            this._matches.Font = new System.Drawing.Font("Segoe UI", 16F);
            this._matches.IntegralHeight = false;
            this._matches.Name = "_matches";
            this._matches.Visible = false;
            //
            // PersonNameContactControl
            //
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._matches);
            this.Controls.Add(this._matchCaption);
            this.Controls.Add(this._layout);
            this.Font = new System.Drawing.Font("Segoe UI", 16F);
            this.MinimumSize = new System.Drawing.Size(480, 140);
            this.Name = "PersonNameContactControl";
            this.Size = new System.Drawing.Size(720, 150);
            this._layout.ResumeLayout(false);
            this._layout.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
