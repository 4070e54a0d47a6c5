using System.Windows.Forms;

namespace PrineZo.Forms
{
    /// <summary>Asks by what percent last year's budget amounts change when they are copied into this year.</summary>
    public partial class FormBudgetCopy : Form
    {
        public FormBudgetCopy()
        {
            InitializeComponent();
        }

        /// <summary>The change in percent, for example 3 for three percent more, -5 for five percent less.</summary>
        public decimal PercentChange => NumericPercent.Value;
    }
}
