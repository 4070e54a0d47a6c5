namespace PrineZo
{
    using System.Windows.Forms;
    using PrineZo.UI;

    /// <summary>
    /// Modal dialog to enter or edit an expense reference number,
    /// pre-populated with the current value.
    /// </summary>
    public sealed partial class FormExpenseReference : Form
    {
        public FormExpenseReference()
        {
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
        }

        public FormExpenseReference(string current)
            : this()
        {
            // A null current value opens the dialog with an empty box rather than passing null
            // into the text box.
            this.TextReference.Text = current ?? string.Empty;
        }

        public string Reference
        {
            // Callers always get a non-null string; an untouched empty box returns empty text.
            get { return this.TextReference.Text ?? string.Empty; }
        }
    }
}
