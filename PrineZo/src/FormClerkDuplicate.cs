using System;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo {
    /// <summary>
    /// Asks whether a document of a type already filed should be added as a duplicate.
    /// Yes and No buttons.
    /// </summary>
    public partial class FormClerkDuplicate : Form {
        public FormClerkDuplicate() {
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
            // Solid green face and white text on the Yes button.
            ButtonYes.SetChromeFace(Color.FromArgb(0x16, 0xA3, 0x4A));
            ButtonYes.ForeColor = Color.White;
        }

        /// <summary>Fills in the question.</summary>
        public void SetQuestion(string text) {
            // A null question leaves the prompt blank.
            LabelPrompt.Text = text ?? string.Empty;
        }

        /// <summary>A sample duplicate to show what the prompt looks like.</summary>
        public static FormClerkDuplicate OpenForScreenCheck() {
            FormClerkDuplicate form = new FormClerkDuplicate();
            form.SetQuestion(string.Format(Strings.Get("ClerkFile_Duplicate"), "Board minutes"));
            return form;
        }

        void ButtonYes_Click(object sender, EventArgs e) {
            // ButtonYes has no DialogResult of its own, so it is set here. Enter and Esc both
            // answer No, and the title bar gives Cancel under ShowDialog.
            DialogResult = DialogResult.Yes;
            Close();
        }

        void ButtonNo_Click(object sender, EventArgs e) {
            DialogResult = DialogResult.No;
            Close();
        }
    }
}
