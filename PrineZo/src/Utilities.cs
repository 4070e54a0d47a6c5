/*
 * WinForms and Win32 helpers shared through a single lazily created instance. These cover window
 * lookup by title, a spinner overlay, PDF preview, touch keyboard handling, focus placement and
 * form-wide change tracking. Change tracking works in two steps. SubscribeToControlEvents hooks
 * Control_ValueChanged onto input controls, and that handler sets the public ControlValueChanged
 * flag, which callers read through IsControlValueChanged and clear with
 * ResetControlValueChangedFlag. Because there is one instance, every form shares that flag and the
 * spinner field. HouseholdMove separately tracks which household the check-in forms loaded and
 * which one was chosen.
 */
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Text;
using Microsoft.Web.WebView2.WinForms;
using Microsoft.Web.WebView2.Core;

namespace PrineZo;
// Utilities.cs
public class Utilities
{
    #region Singleton
    private static Utilities _instance;
    /// <summary>
    /// Created on first access and reused afterwards.
    /// </summary>
    public static Utilities Instance => _instance ??= new Utilities();
    #endregion

    #region Date and Window Helpers
    /// <summary>
    /// Compares local calendar dates only, so any time on today's date matches.
    /// </summary>
    public bool IsDateToday(DateTime date) => date.Date == DateTime.Now.Date;

    [DllImport("user32.dll")] private static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);
    [DllImport("user32.dll")] private static extern bool EnumWindows(EnumWindowsProc enumProc, IntPtr lParam);
    private delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

    /// <summary>
    /// Returns the first top-level window whose title contains the text (ordinal, case-sensitive),
    /// or zero if none does. Returning false from the callback stops enumeration at the first hit.
    /// Titles longer than 255 characters are truncated before matching.
    /// </summary>
    public nint FindWindowByPartialTitle(string partialTitle)
    {
        nint hWnd = IntPtr.Zero;
        EnumWindows((wnd, param) =>
        {
            var text = new StringBuilder(256);
            GetWindowText(wnd, text, text.Capacity);
            if (text.ToString().Contains(partialTitle))
            {
                hWnd = wnd;
                return false;
            }
            return true;
        }, IntPtr.Zero);
        return hWnd;
    }
    #endregion

    #region Spinner / Overlay
    private Form waitOverlay;
    private PictureBox spinner;

    public void ShowSpinner(Form form)
    {
        // Magenta is both the back color and the transparency key, so the overlay's own background
        // is see-through and only the spinner shows.
        waitOverlay = new Form
        {
            FormBorderStyle = FormBorderStyle.None,
            BackColor = Color.Magenta,
            TransparencyKey = Color.Magenta,
            Opacity = 1.0,
            StartPosition = FormStartPosition.CenterParent,
            Size = form.Size,
            ShowInTaskbar = false,
            ControlBox = false,
            TopMost = true
        };

        spinner = new PictureBox
        {
            Size = new Size(196, 196),
            SizeMode = PictureBoxSizeMode.Zoom,
            Image = Properties.Resources.Spinner,
            BackColor = Color.Transparent,
            Location = new Point((waitOverlay.ClientSize.Width - 196) / 2, (waitOverlay.ClientSize.Height - 196) / 2)
        };

        waitOverlay.Controls.Add(spinner);
        waitOverlay.StartPosition = FormStartPosition.Manual;
        // The overlay has the form's size, so this offset works out to zero and the overlay lies
        // exactly over the form.
        waitOverlay.Location = new Point(
            form.Location.X + (form.Width - waitOverlay.Width) / 2,
            form.Location.Y + (form.Height - waitOverlay.Height) / 2
        );
        // Owned by the form so it stays above it; Refresh paints at once, before the caller goes
        // on with its work.
        waitOverlay.Show(form);
        waitOverlay.Refresh();
    }

    /// <summary>
    /// Safe to call when nothing is shown. The field holds only the latest overlay, so call this
    /// before showing the spinner again.
    /// </summary>
    public void HideSpinner()
    {
        waitOverlay?.Close();
        waitOverlay?.Dispose();
        waitOverlay = null;
    }
    #endregion

    #region PDF
    public void ShowPdfFirstPage(PictureBox pictureBox, string pdfPath)
    {
        if (!File.Exists(pdfPath))
        {
            pictureBox.Image = null;
            OwnedDialog.ShowMessage("PDF not found");
            return;
        }

        using var document = PdfiumViewer.PdfDocument.Load(pdfPath);
        // Renders page zero at 50 DPI horizontally and vertically into an image that outlives the
        // disposed document.
        var firstPageImage = document.Render(0, 50, 50, PdfiumViewer.PdfRenderFlags.Transparent);
        pictureBox.Image = firstPageImage;
    }

    public void ShowPdfFile(string pdfPath)
    {
        if (!File.Exists(pdfPath))
        {
            OwnedDialog.ShowMessage("PDF not found");
            return;
        }

        Form pdfForm = new Form
        {
            Text = "PDF Viewer",
            Width = 850,
            Height = 1150
        };

        WebView2 webView = new WebView2 { Dock = DockStyle.Fill };
        WebView2Release.Watch(webView);
        pdfForm.Controls.Add(webView);

        // WebView2 initializes asynchronously, so navigation waits in the Load handler. The null
        // check skips navigation if no core was created.
        pdfForm.Load += async (s, e) =>
        {
            await GraphicsWebView.Ensure(webView, "PDF preview", pdfPath);
            webView.CoreWebView2?.Navigate(pdfPath);
        };

        OwnedDialog.ShowOwnedInFront(Form.ActiveForm, pdfForm);
    }
    #endregion

    #region Keyboard / Events
    public void ShowTouchKeyboard()
    {
        KioskOnScreenKeyboard.ShowAppKeyboard(Form.ActiveForm);
    }
	
	void MakeTextBoxesHighlightable(Control parent, Control activeControl)
	{

		foreach (Control ctrl in parent.Controls)
		{
			if (ctrl is TextBox tb)
			{
				// Paints the focused text box yellow and restores the window color on leaving.
				// Each call adds another pair of handlers.
				tb.Enter += (s, e) => { tb.BackColor = Color.Yellow; activeControl = ctrl; };
				tb.Leave += (s, e) => { tb.BackColor = SystemColors.Window; };
			}

			if (ctrl.HasChildren)
				MakeTextBoxesHighlightable(ctrl, activeControl);
		}
	}


    /// <summary>
    /// Hides the app's own keyboard first, then asks the system touch keyboard window to close.
    /// PostMessage queues the close and returns without waiting. If that window is not found, any
    /// TextInputHost processes are ended and errors are ignored.
    /// </summary>
    public static void HideTouchKeyboard()
    {
        KioskOnScreenKeyboard.HideAppKeyboard();
        // Try to close the touch keyboard window
        var iptWindow = FindWindow("IPTip_Main_Window", null);
        if (iptWindow != IntPtr.Zero)
        {
            const uint WM_SYSCOMMAND = 0x0112;
            const int SC_CLOSE = 0xF060;
            PostMessage(iptWindow, WM_SYSCOMMAND, SC_CLOSE, IntPtr.Zero);
        }
        else
        {
            // As a fallback, end the text input host if it's running
            foreach (var proc in Process.GetProcessesByName("TextInputHost"))
            {
                // Ignore errors
                try { proc.Kill(); } catch { }
            }
        }
    }
		
	public void MakeControlsTouchFriendly(Form form)
	{
		void ScanControls(Control parent)
		{
			foreach (Control ctrl in parent.Controls)
			{
				if (ctrl is ComboBox combo)
				{
					// Enlarges every combo box in the tree for touch: a 600 pixel drop-down list,
					// an 18 point font and a height of 70.
					combo.DropDownHeight = 600;
					combo.Font = new Font(combo.Font.FontFamily, 18, combo.Font.Style);
					combo.Height = 70;
				}
				if (ctrl.HasChildren)
					ScanControls(ctrl);
			}
		}

		ScanControls(form);
	}
	
	public void SubscribeToControlEvents(Control parent)
    {
        foreach (Control ctrl in parent.Controls)
        {
            // Text-bearing controls report through TextChanged, the others through their own value
            // events. Children of any control, such as a panel's text boxes, are still scanned.
            // Subscribing twice only sets the same flag twice.
            if (ctrl is TextBox || ctrl is ComboBox || ctrl is MaskedTextBox)
                ctrl.TextChanged += Control_ValueChanged;
            else if (ctrl is CheckBox chk)
                chk.CheckedChanged += Control_ValueChanged;
            else if (ctrl is RadioButton rb)
                rb.CheckedChanged += Control_ValueChanged;
            else if (ctrl is DateTimePicker dtp)
                dtp.ValueChanged += Control_ValueChanged;
            else if (ctrl is NumericUpDown nud)
                nud.ValueChanged += Control_ValueChanged;

            if (ctrl.HasChildren)
                SubscribeToControlEvents(ctrl);
        }
    }
	
    public void ComboBox_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
    {
        // Tab and Enter are treated like entering the combo, so its text is selected or its prompt
        // spoken.
        if ((e.KeyCode == Keys.Tab || e.KeyCode == Keys.Enter))
        {
            ComboBox_Enter(sender, EventArgs.Empty);
        }
    }
    public void ComboBox_Enter(object sender, EventArgs e)
    {
        if (sender == null) return;
        if (!(sender is ComboBox)) return;

        
        // Selecting existing text lets typing replace it. With no text, the field name from Tag is
        // spoken instead. Either way the touch keyboard is then hidden.
        if (!string.IsNullOrEmpty(((ComboBox)sender).Text))
        {
            ((ComboBox)sender).SelectAll();
        }
        else
        {
            var fieldName = (sender as ComboBox)?.Tag?.ToString() ?? "";
            if (!string.IsNullOrEmpty(fieldName))
            {
                FormVoiceSupport.Instance.SayFieldPrompt(string.Format(Strings.Gen_Voice_EnterField, fieldName));
            }
        }

        HideTouchKeyboard();
    }
	
	/// <summary>
	/// Tries the active control first, then its ancestors, then the remembered control, and finally
	/// the first control in the list, which is null for an empty list.
	/// </summary>
	public Control FindLastFocusedInputControl(Form form, List<Control> controlList, Control lastFocusedControl)
	{
		// Case 1: Form active control is in the list
		if (form.ActiveControl != null && controlList.Contains(form.ActiveControl))
			return form.ActiveControl;

		// Case 2: Bubble up from current active control
		Control ctrl = form.ActiveControl;
		while (ctrl != null)
		{
			if (controlList.Contains(ctrl))
				return ctrl;
			ctrl = ctrl.Parent;
		}

		// Case 3: fallback to last focused or first control
		return lastFocusedControl ?? controlList.FirstOrDefault();
	}
	
	public Control SafeFocus(Form form, Control ctrl, Control lastFocusedControl)
	{
		// A null or unfocusable target leaves the remembered control unchanged.
		if (ctrl == null || !ctrl.CanFocus) return lastFocusedControl;

		// Focus is deferred until current message handling finishes. The control is returned at
		// once, before it actually has focus.
		form.BeginInvoke((MethodInvoker)(() =>
		{
			ctrl.Focus();
			if (ctrl is TextBox tb) tb.SelectAll();
			else if (ctrl is ComboBox combo && combo.DropDownStyle != ComboBoxStyle.DropDownList)
				combo.SelectAll();
			else if (ctrl is ComboBox cb && cb.SelectedIndex < 0 && cb.Items.Count > 0)
				cb.SelectedIndex = 0;
		}));

		return ctrl; // update lastFocusedControl
	}
	

    // ✅ Reset the changed flag
    public void ResetControlValueChangedFlag()
    {
        ControlValueChanged = false;
    }

    // ✅ Expose it to external code
    public bool IsControlValueChanged => ControlValueChanged;
	
    #endregion

    #region Voice Typing
    [DllImport("user32.dll")] private static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, int dwExtraInfo);

    public void StartVoiceTyping()
    {
        // Presses two keys together and releases them in reverse order; 0x0002 is the key-up flag.
        keybd_event(0x5B, 0, 0x00, 0);
        keybd_event(0x48, 0, 0x00, 0);
        keybd_event(0x48, 0, 0x0002, 0);
        keybd_event(0x5B, 0, 0x0002, 0);
    }
    #endregion

    #region Focus Tracking
    public void SubscribeToAllTextControls(Control parent)
    {
        foreach (Control ctrl in parent.Controls)
        {
            if (ctrl.HasChildren)
                SubscribeToAllTextControls(ctrl);
        }
    }
    #endregion

    #region Compact Mode
    public void PreventCompactModeAutoHide()
    {
        try
        {
            // Writes a machine-wide setting, which needs write access to HKLM. Any failure is
            // swallowed silently.
            using var key = Microsoft.Win32.Registry.LocalMachine
                .CreateSubKey(@"Software\Microsoft\TabletTip\1.7");

            key.SetValue("DisableCompactModeAutoHide", 1, Microsoft.Win32.RegistryValueKind.DWord);
        }
        catch { }
    }

    #endregion

    #region Controls State

    public void Control_ValueChanged(object sender, EventArgs e)
    {
        ControlValueChanged = true;
    }

    /// <summary>
    /// Stays true from the first change until ResetControlValueChangedFlag clears it.
    /// </summary>
    public bool ControlValueChanged;

    /// <summary>
    /// Which household the check-in name forms are working from, so that filling
    /// one form with another family's person can be seen and stopped. The flags
    /// exist because the household may legitimately be left blank: that means a
    /// new household has been chosen, which is not the same as nobody choosing.
    /// </summary>
    public sealed class HouseholdMove
    {
        public int LoadedFamilyId { get; private set; }
        public int PendingFamilyId { get; private set; }
        public bool PendingNew { get; private set; }

        public bool HasPendingMove
        {
            // A move is pending only when an existing household different from the loaded one is
            // chosen. With 12 loaded, choosing 40 is a move, choosing 12 is not, and choosing new
            // is not.
            get { return !PendingNew && PendingFamilyId > 0 && PendingFamilyId != LoadedFamilyId; }
        }

        public void Load(int familyId)
        {
            // Zero or negative ids mean no household loaded; the pending choice starts equal to
            // it.
            LoadedFamilyId = familyId > 0 ? familyId : 0;
            PendingFamilyId = LoadedFamilyId;
            PendingNew = false;
        }

        public void Clear()
        {
            LoadedFamilyId = 0;
            PendingFamilyId = 0;
            PendingNew = false;
        }

        public bool ChooseExisting(int familyId)
        {
            PendingNew = false;
            // A non-positive id becomes zero, which HasPendingMove never reports as a move.
            PendingFamilyId = familyId > 0 ? familyId : 0;
            return HasPendingMove;
        }

        public void ChooseNew()
        {
            PendingNew = true;
            PendingFamilyId = 0;
        }

        /// <summary>
        /// Back to the opened household. Does not touch LoadedFamilyId, which is
        /// the whole reason a later save can still be vetoed.
        /// </summary>
        public void ForgetChoice()
        {
            PendingNew = false;
            PendingFamilyId = LoadedFamilyId;
        }

        /// <summary>
        /// The household to write to. A choice made for somebody else no longer
        /// counts once the person it was made for has moved on; that case is
        /// reported so the caller can say so instead of quietly saving.
        /// </summary>
        public int FamilyForSave(int requestedFamilyId, bool requestedNew, out bool ignoredStale)
        {
            // Always returns the tracked choice, never the request. With 40 pending, a request for
            // 40 gives 40 and not stale. A request for 12 still gives 40, with ignoredStale true.
            // If new is pending, the result is 0, and a request that did not ask for new is stale.
            int requested = requestedFamilyId > 0 ? requestedFamilyId : 0;
            int pending = PendingNew ? 0 : PendingFamilyId;
            ignoredStale = requestedNew != PendingNew || requested != pending;
            return pending;
        }
    }
    #endregion

    /// <summary>
    /// Win32 calls used by HideTouchKeyboard to locate the system touch keyboard window and post it
    /// a close command.
    /// </summary>
    [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)] static extern nint FindWindow(string lpClassName, string lpWindowName);
    [DllImport("user32.dll", CharSet = CharSet.Auto)] static extern nint PostMessage(nint hWnd, uint Msg, nint wParam, nint lParam);
}

/// <summary>
/// Outcome of saving a person into a household. Problem starts empty rather than null.
/// </summary>
public sealed class HouseholdPersonSaveResult
{
    public bool Saved { get; init; }
    public int PersonId { get; init; }
    public int FamilyId { get; init; }
    public string? Problem { get; init; } = string.Empty;
    public bool Duplicate { get; init; }
}
