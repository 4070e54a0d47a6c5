/*
 * Shows a fixed dialog for choosing what a feedback screenshot covers: the whole virtual desktop,
 * one monitor from Screen.AllScreens, or one of this application's visible forms. The constructor
 * builds the controls and fills the monitor and window lists. Take reads whatever choice the
 * controls still hold, turns it into a screen rectangle through Area, and copies that part of the
 * screen into a new bitmap. The window list and _windows are filled together in one loop, so a
 * list index always names the matching form. In sample mode no windows are listed, so the window
 * option is disabled; ShowSample passes such an instance to ScreenshotSampleWindow.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>
    /// Chooses what a feedback screenshot shows: the whole desktop, one monitor, or one of this
    /// program's open windows. The window that asked is never offered.
    /// </summary>
    public sealed class FormFeedbackCapture : Form
    {
        /// <summary>
        /// Compared with each open form's Handle in the constructor, so the window that opened this
        /// dialog never appears in the window list.
        /// </summary>
        private readonly IntPtr _exclude;
        private readonly RadioButton RadioWhole = new RadioButton();
        private readonly RadioButton RadioMonitor = new RadioButton();
        private readonly ComboBox ComboMonitor = new ComboBox();
        private readonly RadioButton RadioWindows = new RadioButton();
        private readonly ListBox ListWindows = new ListBox();
        private readonly Label LabelEmpty = new Label();
        private readonly Button ButtonCapture = new Button();
        private readonly Button ButtonCancel = new Button();
        /// <summary>
        /// Runs parallel to ListWindows.Items: item i in the list box is the caption of
        /// _windows[i]. Area depends on this to map the selected index back to a form.
        /// </summary>
        private readonly List<Form> _windows = new List<Form>();

        public FormFeedbackCapture(IntPtr exclude, bool sample)
        {
            _exclude = exclude;
            Name = "FormFeedbackCapture";
            Text = Strings.Feedback_Capture_Form_Text;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(520, 380);

            RadioWhole.Name = "RadioWhole";
            RadioWhole.Text = Strings.Feedback_Capture_Whole;
            RadioWhole.Location = new Point(20, 16);
            RadioWhole.Size = new Size(480, 28);
            // Whole desktop starts checked, and Area returns the virtual screen whenever the other
            // two choices do not resolve.
            RadioWhole.Checked = true;

            RadioMonitor.Name = "RadioMonitor";
            RadioMonitor.Text = Strings.Feedback_Capture_Monitor;
            RadioMonitor.Location = new Point(20, 52);
            RadioMonitor.Size = new Size(200, 28);

            ComboMonitor.Name = "ComboMonitor";
            ComboMonitor.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboMonitor.Location = new Point(230, 52);
            ComboMonitor.Size = new Size(270, 28);

            RadioWindows.Name = "RadioWindows";
            RadioWindows.Text = Strings.Feedback_Capture_Windows;
            RadioWindows.Location = new Point(20, 90);
            RadioWindows.Size = new Size(480, 28);

            ListWindows.Name = "ListWindows";
            ListWindows.Location = new Point(40, 122);
            ListWindows.Size = new Size(460, 180);

            LabelEmpty.Name = "LabelEmpty";
            LabelEmpty.Text = Strings.Feedback_Capture_Empty;
            // Sits exactly where ListWindows sits; the end of the constructor makes only one of
            // the two visible.
            LabelEmpty.Location = new Point(40, 122);
            LabelEmpty.Size = new Size(460, 28);

            ButtonCapture.Name = "ButtonCapture";
            ButtonCapture.Text = Strings.Feedback_Capture_Capture;
            ButtonCapture.Location = new Point(260, 328);
            ButtonCapture.Size = new Size(120, 36);
            // Capture and Cancel close the modal dialog with OK or Cancel, and Enter and Esc map
            // to them through AcceptButton and CancelButton.
            ButtonCapture.DialogResult = DialogResult.OK;

            ButtonCancel.Name = "ButtonCancel";
            ButtonCancel.Text = Strings.Feedback_Capture_Cancel;
            ButtonCancel.Location = new Point(390, 328);
            ButtonCancel.Size = new Size(110, 36);
            ButtonCancel.DialogResult = DialogResult.Cancel;

            Controls.AddRange(new Control[] { RadioWhole, RadioMonitor, ComboMonitor, RadioWindows, ListWindows, LabelEmpty, ButtonCapture, ButtonCancel });
            AcceptButton = ButtonCapture;
            CancelButton = ButtonCancel;

            Screen[] screens = Screen.AllScreens;
            for (int i = 0; i < screens.Length; i++)
            {
                // Each entry is the 1-based monitor number plus its pixel size, e.g. a second 1920
                // by 1080 screen becomes "2  (1920 x 1080)". The combo index equals the
                // Screen.AllScreens index, which Area relies on.
                ComboMonitor.Items.Add((i + 1).ToString(System.Globalization.CultureInfo.CurrentCulture) + "  (" + screens[i].Bounds.Width + " x " + screens[i].Bounds.Height + ")");
            }
            // If no screens are reported, nothing is selected, and a monitor choice then falls
            // back to the whole desktop in Area.
            if (ComboMonitor.Items.Count > 0) ComboMonitor.SelectedIndex = 0;

            if (!sample)
            {
                // Copies the open-forms collection to a list before the loop, so the loop walks a
                // fixed snapshot.
                foreach (Form open in Application.OpenForms.Cast<Form>().ToList())
                {
                    // Skips this dialog, hidden forms, disposed forms and the requesting window.
                    if (open == this || !open.Visible || open.IsDisposed || open.Handle == _exclude) continue;
                    _windows.Add(open);
                    // A form with a blank caption is listed by its Name instead.
                    ListWindows.Items.Add(string.IsNullOrWhiteSpace(open.Text) ? open.Name : open.Text);
                }
            }
            if (ListWindows.Items.Count > 0) ListWindows.SelectedIndex = 0;
            // With no windows to offer, which is always the case in sample mode, the windows radio
            // is disabled and the empty label replaces the list.
            bool none = ListWindows.Items.Count == 0;
            LabelEmpty.Visible = none;
            ListWindows.Visible = !none;
            RadioWindows.Enabled = !none;
        }

        /// <summary>The chosen area of the screen, in screen coordinates.</summary>
        private Rectangle Area()
        {
            // The range check protects the index lookup. If the chosen form was disposed
            // meanwhile, control falls through; because the radios are exclusive, the monitor test
            // then fails and the whole desktop is returned.
            if (RadioWindows.Checked && ListWindows.SelectedIndex >= 0 && ListWindows.SelectedIndex < _windows.Count)
            {
                Form chosen = _windows[ListWindows.SelectedIndex];
                if (!chosen.IsDisposed) return chosen.Bounds;
            }
            Screen[] screens = Screen.AllScreens;
            if (RadioMonitor.Checked && ComboMonitor.SelectedIndex >= 0 && ComboMonitor.SelectedIndex < screens.Length)
            {
                return screens[ComboMonitor.SelectedIndex].Bounds;
            }
            // Spans every monitor, so its origin can be negative, e.g. (-1920, 0, 3840, 1080) when
            // a 1920-wide screen sits left of the primary.
            return SystemInformation.VirtualScreen;
        }

        /// <summary>Takes the picture of the chosen area, or null when it cannot be taken.</summary>
        public Bitmap Take()
        {
            Rectangle area = Area();
            // A zero or negative size gives null without creating a bitmap.
            if (area.Width <= 0 || area.Height <= 0) return null;
            try
            {
                // The dialog is already closed, so it is not in the picture.
                Bitmap image = new Bitmap(area.Width, area.Height);
                using (Graphics graphics = Graphics.FromImage(image))
                {
                    // Copies screen pixels starting at area.Location into the bitmap starting at
                    // its top-left corner, so the bitmap's (0, 0) is the area's corner.
                    graphics.CopyFromScreen(area.Location, Point.Empty, area.Size);
                }
                return image;
            }
            catch (Exception ex)
            {
                // Any failure is logged and reported as null, the same result as an empty area.
                SimpleFileLogger.LogError("The feedback screenshot could not be taken.", ex);
                return null;
            }
        }

        public static void ShowSample(Form owner)
        {
            // A sample instance is built with no handle to exclude and sample set, so only the
            // desktop and monitor choices are live.
            ScreenshotSampleWindow.Show(new FormFeedbackCapture(IntPtr.Zero, true), owner);
        }
    }
}
