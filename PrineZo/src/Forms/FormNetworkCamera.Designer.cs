namespace PrineZo.Forms
{
    partial class FormNetworkCamera
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.PictureBox PictureBoxPreview;
        private System.Windows.Forms.Label LabelStatus;
        private System.Windows.Forms.Button ButtonTakePhoto;
        private System.Windows.Forms.Button ButtonFromFile;
        private System.Windows.Forms.Button ButtonClearPicture;
        private System.Windows.Forms.Button ButtonCancel;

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
            PictureBoxPreview = new System.Windows.Forms.PictureBox();
            LabelStatus = new System.Windows.Forms.Label();
            ButtonTakePhoto = new System.Windows.Forms.Button();
            ButtonFromFile = new System.Windows.Forms.Button();
            ButtonClearPicture = new System.Windows.Forms.Button();
            ButtonCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)PictureBoxPreview).BeginInit();
            SuspendLayout();
            //
            // PictureBoxPreview
            //
            PictureBoxPreview.BackColor = System.Drawing.Color.Black;
            PictureBoxPreview.Location = new System.Drawing.Point(12, 12);
            PictureBoxPreview.Name = "PictureBoxPreview";
            PictureBoxPreview.Size = new System.Drawing.Size(640, 360);
            PictureBoxPreview.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            PictureBoxPreview.TabStop = false;
            //
            // LabelStatus
            //
            LabelStatus.Location = new System.Drawing.Point(12, 380);
            LabelStatus.Name = "LabelStatus";
            LabelStatus.Size = new System.Drawing.Size(640, 40);
            //
            // ButtonTakePhoto
            //
            ButtonTakePhoto.Location = new System.Drawing.Point(12, 428);
            ButtonTakePhoto.Name = "ButtonTakePhoto";
            ButtonTakePhoto.Size = new System.Drawing.Size(150, 36);
            ButtonTakePhoto.TabIndex = 0;
            ButtonTakePhoto.Text = "Take Photo";
            ButtonTakePhoto.Click += ButtonTakePhoto_Click;
            //
            // ButtonFromFile
            //
            ButtonFromFile.Location = new System.Drawing.Point(176, 428);
            ButtonFromFile.Name = "ButtonFromFile";
            ButtonFromFile.Size = new System.Drawing.Size(150, 36);
            ButtonFromFile.TabIndex = 1;
            ButtonFromFile.Text = "From File...";
            ButtonFromFile.Visible = false;
            ButtonFromFile.Click += ButtonFromFile_Click;
            //
            // ButtonClearPicture
            //
            ButtonClearPicture.Location = new System.Drawing.Point(340, 428);
            ButtonClearPicture.Name = "ButtonClearPicture";
            ButtonClearPicture.Size = new System.Drawing.Size(150, 36);
            ButtonClearPicture.TabIndex = 2;
            ButtonClearPicture.Text = "Clear Form";
            ButtonClearPicture.Click += ButtonClearPicture_Click;
            //
            // ButtonCancel
            //
            ButtonCancel.Location = new System.Drawing.Point(502, 428);
            ButtonCancel.Name = "ButtonCancel";
            ButtonCancel.Size = new System.Drawing.Size(150, 36);
            ButtonCancel.TabIndex = 3;
            ButtonCancel.Text = "Close Without Photo";
            ButtonCancel.Click += ButtonCancel_Click;
            //
            // FormNetworkCamera
            //
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = ButtonCancel;
            ClientSize = new System.Drawing.Size(664, 476);
            Controls.Add(PictureBoxPreview);
            Controls.Add(LabelStatus);
            Controls.Add(ButtonTakePhoto);
            Controls.Add(ButtonFromFile);
            Controls.Add(ButtonClearPicture);
            Controls.Add(ButtonCancel);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormNetworkCamera";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            ((System.ComponentModel.ISupportInitialize)PictureBoxPreview).EndInit();
            ResumeLayout(false);
        }
    }
}
