using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>
    /// The Developer card shares its main-menu cell with Church Clerk. Shown only to developers;
    /// when it is hidden, Church Clerk takes the whole cell.
    /// </summary>
    public static class MainMenuDeveloperPlacement
    {
        public static void Apply(TableLayoutPanel menu, Control developerButton, bool developerScreen)
        {
            if (developerButton == null)
            {
                return;
            }
            developerButton.Visible = developerScreen;
            developerButton.Enabled = developerScreen;
            if (developerButton.Parent is TableLayoutPanel pair && pair != menu && pair.ColumnStyles.Count == 2)
            {
                pair.SuspendLayout();
                pair.ColumnStyles[0].SizeType = SizeType.Percent;
                pair.ColumnStyles[1].SizeType = SizeType.Percent;
                pair.ColumnStyles[0].Width = developerScreen ? 50F : 100F;
                pair.ColumnStyles[1].Width = developerScreen ? 50F : 0F;
                pair.ResumeLayout(true);
            }
        }
    }

    /// <summary>The Feedback card is for people who are signed in.</summary>
    public static class MainMenuFeedbackPlacement
    {
        public static void Apply(TableLayoutPanel menu, Control feedbackButton, bool signedIn)
        {
            if (feedbackButton == null)
            {
                return;
            }
            feedbackButton.Visible = signedIn;
            feedbackButton.Enabled = signedIn;
        }
    }
}
