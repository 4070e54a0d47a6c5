/*
 * Shows a code picture and, on Print, prints it as a one-page PDF. ShowCode stores the URL that
 * Print later uses. Print builds the PDF bytes with ClerkDocumentQr.PrintPdf, writes them to a new
 * temp folder, asks for a printer through ClerkPrint.Ask and sends the file with
 * ClerkPrint.TrySend. If Print fails or is cancelled, it deletes that folder. A folder whose page
 * was sent is kept and listed in PrintedFolders, and this form never deletes it.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;

namespace PrineZo
{
    // Shows the clerk's document code. The picture here is only the preview; Print renders
    // the code onto a PDF page (ClerkDocumentQr.PrintPdf) and sends that page to the printer
    // the clerk chooses.
    public class FormClerkDocumentQr : Form
    {
        #region Designer

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolTip ToolTipQr;
        private PrineZo.UI.RockHeaderBar RockHeaderBar;
        private System.Windows.Forms.Label LabelPageTitle;
        private System.Windows.Forms.Panel PanelBody;
        private System.Windows.Forms.PictureBox PictureCode;
        private System.Windows.Forms.Label LabelNote;
        private PrineZo.UI.RockBottomBar RockBottomBar;
        private PrineZo.UI.RockPillButton ButtonPrint;
        private PrineZo.UI.RockPillButton ButtonClose;

        #endregion

        /// <summary>
        /// Stays empty until ShowCode runs, and Print does nothing while it is empty.
        /// </summary>
        private string _url = string.Empty;

        /// <summary>
        /// The temporary folders Print has filled and kept - a printer may still read one
        /// after this form goes.
        /// </summary>
        private readonly List<string> _tempFolders = new List<string>();

        public FormClerkDocumentQr()
        {
            InitializeComponent();
            UI.LorleVelToolTips.Attach(this);
            UI.RockMnemonic.Apply(this);   // & marks the next key; Alt plus it clicks
        }

        /// <summary>The folders Print has filled and kept.</summary>
        public IReadOnlyList<string> PrintedFolders { get { return _tempFolders; } }

        /// <summary>Shows an already painted code - the picture is disposed when the form closes.</summary>
        public void ShowCode(byte[] png, string url)
        {
            // The URL is stored before the picture check, so Print still works when there is no
            // PNG to preview.
            _url = url ?? string.Empty;
            if (png == null || png.Length == 0)
            {
                return;
            }

            // The image is copied into a new Bitmap because Image.FromStream needs its stream open
            // for as long as the image lives. The copy lets both the stream and the decoded image
            // be disposed here.
            using (System.IO.MemoryStream stream = new System.IO.MemoryStream(png))
            using (System.Drawing.Image image = System.Drawing.Image.FromStream(stream))
            {
                // The old picture is disposed only after the new one is assigned, so the
                // PictureBox never holds a disposed image.
                System.Drawing.Image old = PictureCode.Image;
                PictureCode.Image = new System.Drawing.Bitmap(image);
                if (old != null) { old.Dispose(); }
            }
        }

        /// <summary>Shows the code with which folder keeps its copy - there is no printed form then.</summary>
        public void ShowSaved(byte[] png, string url, string saved)
        {
            ShowCode(png, url);
            string note = Strings.ClerkQr_LabelNote_Text;
            // A null or blank value leaves LabelNote as it was. For example, "  C:\Docs  " becomes
            // "C:\Docs", then a blank line, then the note.
            string line = (saved ?? string.Empty).Trim();
            // Which folder got the copy comes first, then the usual note.
            if (line.Length > 0) { LabelNote.Text = line + "\r\n\r\n" + note; }
        }

        /// <summary>A sample code, so the layout can be checked on screen when nobody is signing.</summary>
        public static FormClerkDocumentQr OpenForScreenCheck()
        {
            FormClerkDocumentQr form = new FormClerkDocumentQr();
            // If drawing fails, the error is logged and the form is still returned. It has no
            // picture and an empty URL, so its Print button does nothing.
            try
            {
                form.ShowCode(ClerkDocumentQr.Png("https://example.org/?lorlevel_clerk=1"),
                    "https://example.org/?lorlevel_clerk=1");
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("A sample clerk code could not be drawn.", ex);
            }

            return form;
        }

        private void ButtonPrint_Click(object sender, EventArgs e)
        {
            // A sample code - printing paper when nobody asked for it is not a good start.
            if (ScreenCheckSession.IsActive || _url.Length == 0)
            {
                return;
            }

            byte[] pdf;
            try
            {
                pdf = ClerkDocumentQr.PrintPdf(_url, Strings.ClerkQr_LabelNote_Text);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("A clerk code page could not be built.", ex);
                OwnedDialog.ShowMessage(this, Strings.Get("ClerkQr_PrintFailed"),
                    Strings.ClerkQr_Form_Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            string pdfPath = WriteTempPdf(pdf);
            // Stops here if the write failed, which gives an empty path, or if the PDF has no
            // bytes. No printer is asked in either case.
            if (pdfPath.Length == 0 || pdf.Length == 0)
            {
                OwnedDialog.ShowMessage(this, Strings.Get("ClerkQr_PrintFailed"),
                    Strings.ClerkQr_Form_Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // Each PDF has a folder of its own, so deleting this folder removes only this
            // attempt's file.
            string tempFolder = Path.GetDirectoryName(pdfPath) ?? string.Empty;
            PrinterSettings printer;
            // The chosen printer comes back through the out parameter, and it is only used when
            // the choice is Chosen.
            ClerkPrint.Choice choice = ClerkPrint.Ask(this, pdfPath, out printer);

            if (choice == ClerkPrint.Choice.Cancelled)
            {
                TryDeleteFolder(tempFolder);
                return;
            }

            // Any result other than Chosen, or Chosen with no printer, counts as a failure and is
            // reported to the clerk.
            if (choice != ClerkPrint.Choice.Chosen || printer == null)
            {
                TryDeleteFolder(tempFolder);
                OwnedDialog.ShowMessage(this, Strings.Get("ClerkPrint_Dialog"),
                    Strings.ClerkQr_Form_Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            if (!ClerkPrint.TrySend(printer, pdfPath, true))
            {
                TryDeleteFolder(tempFolder);
                // The message is filled with the file name only, which is always
                // "document-code.pdf".
                string message = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                    Strings.Get("ClerkPrint_Printer"), Path.GetFileName(pdfPath));
                OwnedDialog.ShowMessage(this, message, Strings.ClerkQr_Form_Text,
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // After a successful send the folder is kept, because the printer may still be reading
            // the file.
            if (tempFolder.Length > 0) { _tempFolders.Add(tempFolder); }
        }

        private void ButtonClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // The form owns the displayed Bitmap, whether it came from ShowCode or was replaced
            // there.
            if (PictureCode.Image != null) { PictureCode.Image.Dispose(); }
            PictureCode.Image = null;
            base.OnFormClosed(e);
        }

        /// <summary>
        /// The printer reads the file after this dialog closes, so it is written to a temp
        /// folder of its own that is kept once the page has been sent (see PrintedFolders).
        /// </summary>
        private static string WriteTempPdf(byte[] pdf)
        {
            try
            {
                // The result looks like <temp>\LorleVelClerk\<32 hex digits>\document-code.pdf.
                // The "N" format writes the Guid without hyphens.
                string folder = Path.Combine(Path.GetTempPath(), "LorleVelClerk", Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(folder);
                string path = Path.Combine(folder, "document-code.pdf");
                File.WriteAllBytes(path, pdf);
                return path;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("A temporary clerk code could not be written.", ex);
                return string.Empty;
            }
        }

        private static void TryDeleteFolder(string folder)
        {
            // An empty string means Path.GetDirectoryName gave nothing back, so there is no folder
            // to remove.
            if (folder.Length == 0) { return; }
            try
            {
                // The recursive delete removes the PDF along with the folder. Errors are only
                // logged, so the calling failure path still shows its message.
                if (Directory.Exists(folder)) { Directory.Delete(folder, true); }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("A temporary clerk code folder could not be removed.", ex);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // components holds the ToolTip, and the child controls are disposed by base.Dispose.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The controls are added body first, then the bottom bar, then the header. Later-added
        /// docked controls claim their edge first, so the header (64) and bottom bar (72) take
        /// their height and the filled body gets the remaining 540 of the 676. With AcceptButton
        /// set to Print, Enter prints. With CancelButton set to Close, whose DialogResult is
        /// Cancel, Escape closes the dialog.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ToolTipQr = new System.Windows.Forms.ToolTip(this.components);
            this.RockHeaderBar = new PrineZo.UI.RockHeaderBar();
            this.LabelPageTitle = new System.Windows.Forms.Label();
            this.PanelBody = new System.Windows.Forms.Panel();
            this.PictureCode = new System.Windows.Forms.PictureBox();
            this.LabelNote = new System.Windows.Forms.Label();
            this.RockBottomBar = new PrineZo.UI.RockBottomBar();
            this.ButtonPrint = new PrineZo.UI.RockPillButton();
            this.ButtonClose = new PrineZo.UI.RockPillButton();
            this.RockHeaderBar.SuspendLayout();
            this.PanelBody.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PictureCode)).BeginInit();
            this.RockBottomBar.SuspendLayout();
            this.SuspendLayout();
            //
            // RockHeaderBar
            //
            this.RockHeaderBar.BackColor = PrineZo.UI.RockTheme.Header;
            this.RockHeaderBar.Controls.Add(this.LabelPageTitle);
            this.RockHeaderBar.Dock = System.Windows.Forms.DockStyle.Top;
            this.RockHeaderBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.RockHeaderBar.Location = new System.Drawing.Point(0, 0);
            this.RockHeaderBar.Name = "RockHeaderBar";
            this.RockHeaderBar.Size = new System.Drawing.Size(720, 64);
            this.RockHeaderBar.TabIndex = 0;
            //
            // LabelPageTitle
            //
            this.LabelPageTitle.AutoSize = false;
            this.LabelPageTitle.BackColor = PrineZo.UI.RockTheme.Header;
            this.LabelPageTitle.Font = new System.Drawing.Font("Segoe UI Semibold", 20F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelPageTitle.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.LabelPageTitle.Location = new System.Drawing.Point(16, 12);
            this.LabelPageTitle.Name = "LabelPageTitle";
            this.LabelPageTitle.Size = new System.Drawing.Size(688, 40);
            this.LabelPageTitle.TabIndex = 0;
            this.LabelPageTitle.Text = Strings.ClerkQr_LabelPageTitle_Text;
            this.LabelPageTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // PanelBody
            //
            this.PanelBody.AutoScroll = false;
            this.PanelBody.BackColor = PrineZo.UI.RockTheme.Page;
            this.PanelBody.Controls.Add(this.PictureCode);
            this.PanelBody.Controls.Add(this.LabelNote);
            this.PanelBody.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PanelBody.Location = new System.Drawing.Point(0, 64);
            this.PanelBody.Name = "PanelBody";
            this.PanelBody.Size = new System.Drawing.Size(720, 540);
            this.PanelBody.TabIndex = 1;
            //
            // PictureCode
            //
            this.PictureCode.BackColor = PrineZo.UI.RockTheme.Page;
            this.PictureCode.Location = new System.Drawing.Point(240, 16);
            this.PictureCode.Name = "PictureCode";
            this.PictureCode.Size = new System.Drawing.Size(240, 240);
            this.PictureCode.TabIndex = 0;
            this.PictureCode.TabStop = false;
            this.PictureCode.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            //
            // LabelNote
            //
            this.LabelNote.AutoSize = false;
            this.LabelNote.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelNote.ForeColor = PrineZo.UI.RockTheme.Label;
            this.LabelNote.Location = new System.Drawing.Point(16, 268);
            this.LabelNote.Name = "LabelNote";
            this.LabelNote.Size = new System.Drawing.Size(688, 256);
            this.LabelNote.TabIndex = 1;
            this.LabelNote.Text = Strings.ClerkQr_LabelNote_Text;
            //
            // RockBottomBar
            //
            this.RockBottomBar.BackColor = PrineZo.UI.RockTheme.Header;
            this.RockBottomBar.Controls.Add(this.ButtonPrint);
            this.RockBottomBar.Controls.Add(this.ButtonClose);
            this.RockBottomBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.RockBottomBar.Location = new System.Drawing.Point(0, 604);
            this.RockBottomBar.Name = "RockBottomBar";
            this.RockBottomBar.Size = new System.Drawing.Size(720, 72);
            this.RockBottomBar.TabIndex = 2;
            //
            // ButtonPrint
            //
            this.ButtonPrint.CenterText = true;
            this.ButtonPrint.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonPrint.ForeColor = System.Drawing.Color.White;
            this.ButtonPrint.IsPrimary = true;
            this.ButtonPrint.Location = new System.Drawing.Point(16, 12);
            this.ButtonPrint.Name = "ButtonPrint";
            this.ButtonPrint.Size = new System.Drawing.Size(220, 48);
            this.ButtonPrint.TabIndex = 1;
            this.ButtonPrint.Text = Strings.ClerkQr_ButtonPrint_Text;
            this.ToolTipQr.SetToolTip(this.ButtonPrint, Strings.ClerkQr_ButtonPrint_ToolTip);
            this.ButtonPrint.Click += new System.EventHandler(this.ButtonPrint_Click);
            //
            // ButtonClose
            //
            this.ButtonClose.CenterText = true;
            this.ButtonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.ButtonClose.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonClose.ForeColor = System.Drawing.Color.White;
            this.ButtonClose.IsPrimary = true;
            this.ButtonClose.Location = new System.Drawing.Point(504, 12);
            this.ButtonClose.Name = "ButtonClose";
            this.ButtonClose.Size = new System.Drawing.Size(200, 48);
            this.ButtonClose.TabIndex = 2;
            this.ButtonClose.Text = Strings.ClerkQr_ButtonClose_Text;
            this.ToolTipQr.SetToolTip(this.ButtonClose, Strings.ClerkQr_ButtonClose_ToolTip);
            this.ButtonClose.Click += new System.EventHandler(this.ButtonClose_Click);
            //
            // FormClerkDocumentQr
            //
            this.AcceptButton = this.ButtonPrint;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = false;
            this.BackColor = PrineZo.UI.RockTheme.Page;
            this.CancelButton = this.ButtonClose;
            this.ClientSize = new System.Drawing.Size(720, 676);
            this.Controls.Add(this.PanelBody);
            this.Controls.Add(this.RockBottomBar);
            this.Controls.Add(this.RockHeaderBar);
            this.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormClerkDocumentQr";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = Strings.ClerkQr_Form_Text;
            this.RockHeaderBar.ResumeLayout(false);
            this.PanelBody.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.PictureCode)).EndInit();
            this.RockBottomBar.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
