/*
 * Shows a large number and caption on each connected wall display so the screens can be told
 * apart. FlashAll first closes every form still tracked in the static OpenNumbers list, then opens
 * one borderless, screen-sized form per display that has a Screen. Each form removes itself from
 * that list when it closes. During a manual screenshot session, ShowForCapture opens a single
 * fixed 800x600 dialog instead, and no close timer is started for it.
 */
using PrineZo.UI;

namespace PrineZo;

public partial class FormWallCalendarIdentify : Form
{
    public FormWallCalendarIdentify()
    {
        InitializeComponent();
        LorleVelToolTips.Attach(this);
        RockMnemonic.Apply(this);
    }

    public static void FlashAll()
    {
        // During a manual screenshot session, show a single windowed identify screen instead.
        if (FormManualScreenshotCapture.IsSessionOpen)
        {
            ShowForCapture();
            return;
        }

        CloseOpen();
        // Displays whose Screen is null are skipped, so no form is created for them.
        foreach (WallDisplay display in WallDisplays.Connected())
            if (display.Screen != null)
            {
                var form = new FormWallCalendarIdentify();
                // Removing the form on close keeps OpenNumbers from holding forms that the timer
                // has already closed.
                form.FormClosed += (_, _) => OpenNumbers.Remove(form);
                OpenNumbers.Add(form);
                form.ShowOn(display);
            }
    }

    /// <summary>
    /// Shows a single 800x600 identify window centered on screen for the
    /// manual screenshot capture step.
    /// </summary>
    public static void ShowForCapture()
    {
        CloseOpen();
        var form = new FormWallCalendarIdentify();
        form.FormClosed += (_, _) => OpenNumbers.Remove(form);
        OpenNumbers.Add(form);
        form.LabelNumber.Text = "1";
        form.LabelCaption.Text = "Display 1";
        form.FormBorderStyle = FormBorderStyle.FixedDialog;
        form.StartPosition = FormStartPosition.CenterScreen;
        form.ClientSize = new Size(800, 600);
        form.Show();
        form.TopMost = true;
        form.BringToFront();
    }

    /// <summary>
    /// Shared by every call, so a new flash closes the windows left by the previous one.
    /// </summary>
    private static readonly List<FormWallCalendarIdentify> OpenNumbers = new();

    private static void CloseOpen()
    {
        // The loop runs over a copy because each Close raises FormClosed, whose handler removes
        // the form from the list.
        foreach (FormWallCalendarIdentify form in OpenNumbers.ToArray())
            if (!form.IsDisposed) form.Close();
        OpenNumbers.Clear();
    }

    private void ShowOn(WallDisplay display)
    {
        LabelNumber.Text = display.Number.ToString();
        LabelCaption.Text = display.Caption;
        StartPosition = FormStartPosition.Manual;
        FormBorderStyle = FormBorderStyle.None;
        Bounds = display.Screen!.Bounds;
        ScaleForScreen();
        Show();
        TopMost = false;
        TopMost = true;
        BringToFront();
        // Each form closes itself when the first tick arrives, after 4000 ms.
        TimerClose.Start();
    }

    /// <summary>
    /// Scales fonts and bar sizes with the screen height so the identify screen is
    /// legible on a full-HD display instead of a small fixed 600px layout.
    /// </summary>
    private void ScaleForScreen()
    {
        // For example, a 1080-pixel-high screen gives 1.8, so barHeight is 115 and textHeight is
        // 58, which places the brand label at y 28. The scale is clamped to the range 1 to 3.
        float scale = Bounds.Height / 600f;
        if (scale < 1f) scale = 1f;
        if (scale > 3f) scale = 3f;

        int barHeight = (int)Math.Round(64 * scale);
        int textHeight = (int)Math.Round(32 * scale);
        int inset = (int)Math.Round(36 * scale);
        int brandWidth = (int)Math.Round(280 * scale);
        // The title takes the width left after the brand label and the margins, and never less
        // than 200.
        int titleWidth = Math.Max(200, Bounds.Width - brandWidth - 48);

        RockHeaderBar.Height = barHeight;
        LabelBrand.Font = new Font("Segoe UI Semibold", 16f * scale, FontStyle.Regular, GraphicsUnit.Point);
        LabelBrand.SetBounds(20, (barHeight - textHeight) / 2, brandWidth, textHeight);
        LabelPageTitle.Font = new Font("Segoe UI Semibold", 18f * scale, FontStyle.Regular, GraphicsUnit.Point);
        LabelPageTitle.SetBounds(Bounds.Width - titleWidth - 20, (barHeight - inset) / 2, titleWidth, inset);
        LabelCaption.Font = new Font("Segoe UI Semibold", 28f * scale, FontStyle.Regular, GraphicsUnit.Point);
        LabelCaption.Height = (int)Math.Round(80 * scale);
        LabelNumber.Font = new Font("Segoe UI Semibold", 160f * scale, FontStyle.Regular, GraphicsUnit.Point);
    }

    private void TimerClose_Tick(object sender, EventArgs e)
    {
        TimerClose.Stop();
        Close();
    }
}
