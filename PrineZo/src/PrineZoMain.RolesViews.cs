using PrineZo.Forms;
using PrineZo.Security;
using PrineZo.UI;

namespace PrineZo;

public sealed partial class PrineZoMain
{
    public void ShowGraphicsRecoveryNote()
    {
        if (IsDisposed)
        {
            return;
        }
        if (InvokeRequired)
        {
            // Labels must be created on the UI thread, so calls from other threads are re-posted
            // there.
            BeginInvoke(new Action(ShowGraphicsRecoveryNote));
            return;
        }
        if (_graphicsNote == null || _graphicsNote.IsDisposed)
        {
            _graphicsNote = new Label
            {
                Name = "LabelGraphicsRecovery",
                Dock = DockStyle.Bottom,
                Height = 36,
                BackColor = Color.FromArgb(255, 236, 59),
                ForeColor = Color.Black,
                Font = new Font("Segoe UI Semibold", 11F, FontStyle.Regular, GraphicsUnit.Point, 0),
                TextAlign = ContentAlignment.MiddleLeft,
                Padding = new Padding(12, 4, 12, 4),
                Cursor = Cursors.Hand,
                AutoEllipsis = true,
                Text = Strings.Get("Graphics_RecoveryNotice")
            };
            LorleVelToolTips.Set(_graphicsNote, "Graphics_RecoveryNotice_ToolTip", false);
            // A click only hides the note; it is shown again the next time a recovery is reported.
            _graphicsNote.Click += delegate
            {
                if (_graphicsNote != null)
                {
                    _graphicsNote.Visible = false;
                }
            };
            RockHeaderBar.Controls.Add(_graphicsNote);
        }
        _graphicsNote.Visible = true;
        _graphicsNote.BringToFront();
    }

    // -----------------------------------------------------------------
    // Inactivity sign-out.
    // -----------------------------------------------------------------

    private void StartIdleSignOut()
    {
        // Only one monitor is ever started, so repeat calls do not stack sign-out handlers.
        if (_idleSignOut != null)
        {
            return;
        }
        _idleSignOut = new IdleSignOutMonitor(CurrentIdleDecision, () => this);
        _idleSignOut.SignOutRequested += delegate(object? _, IdleKind kind) { SignOutForIdle(kind); };
        _idleSignOut.Start();
    }

    /// <summary>
    /// The decision, taken fresh on each poll so it follows the current settings and the
    /// user who is signed in at that moment.
    /// </summary>
    private static IdleDecision CurrentIdleDecision()
    {
        CurrentUser? user = UserContext.Current;
        Dictionary<string, int> perRole = IdleSignOutPolicy.ParseRoles(Properties.Settings.Default.KioskRoleTimeouts);
        IReadOnlyList<int> timeouts = user == null
            ? Array.Empty<int>()
            : IdleSignOutPolicy.SecondsFor(perRole, new[] { user.RoleName }, user.IsAdmin);
        return IdleSignOutPolicy.Decide(
            Properties.Settings.Default.KioskMode,
            Properties.Settings.Default.StaffOfficePc,
            user != null,
            user != null && IdleSignOutPolicy.IsStaffRole(user.RoleName, user.IsAdmin),
            timeouts,
            Properties.Settings.Default.OfficeIdleMinutes,
            Properties.Settings.Default.KioskIdleWarningSeconds,
            Properties.Settings.Default.OfficeIdleWarningSeconds);
    }

    private void SignOutForIdle(IdleKind kind)
    {
        // With nobody signed in, user id 0 is passed.
        int signedOut = UserContext.Current?.UserId ?? 0;
        AuthService.Instance.EndRememberedPc(signedOut);
        UserContext.Clear();
        RefreshModuleButtonAccess();
        RefreshLoginButtonText();
        LabelLoggedInUserName.Text = Strings.Main_LoggedOut;
        // Member windows are closed so the next person at the machine cannot see the previous
        // user's details.
        CloseMyInformation();

        // Only office sign-outs ask for a new sign-in; other kinds leave the menu signed out.
        if (kind != IdleKind.Office)
        {
            return;
        }

        // An office PC asks for a new sign-in straight away.
        DialogResult result = OwnedDialog.Show(this, FormLogin.Instance);
        RefreshModuleButtonAccess();
        RefreshLoginButtonText();
        if (result == DialogResult.OK && UserContext.Current != null)
        {
            LabelLoggedInUserName.Text = UserContext.Current.Username;
        }
    }

    internal void YieldKioskCover()
    {
        // TopMost is given up only when kiosk mode has made it topmost, and the flag records that
        // it must be restored on the next activation.
        if (IsDisposed || !TopMost || !Properties.Settings.Default.KioskMode)
        {
            return;
        }

        TopMost = false;
        _restoreKioskTopMost = true;
    }

    private void RestoreKioskCover()
    {
        _restoreKioskTopMost = false;
        // TopMost comes back only while the window is still borderless, so a switch to a framed
        // window in the meantime is not overridden.
        if (IsDisposed || !Properties.Settings.Default.KioskMode || FormBorderStyle != FormBorderStyle.None)
        {
            return;
        }

        TopMost = true;
    }

    internal void ShowInFront(Form form)
    {
        if (form == null || form.IsDisposed)
        {
            return;
        }

        // On a kiosk the menu may be topmost, so a window raised above it must be topmost too.
        form.TopMost = true;
        if (!form.Visible)
        {
            form.Show();
        }
        form.BringToFront();
        form.Activate();
        PlaceAboveKiosk(form);
    }

    // SWP_NOSIZE | SWP_NOMOVE | SWP_SHOWWINDOW
    private const uint SwpRaiseAndShow = 0x0043;

    internal void PlaceAboveKiosk(Form form)
    {
        if (form == null || form.IsDisposed || !form.IsHandleCreated || !OperatingSystem.IsWindows())
        {
            return;
        }

        SetWindowPos(form.Handle, HwndTopMost, 0, 0, 0, 0, SwpRaiseAndShow);
        // -1 lets any process set the foreground, so the next call is not refused while this
        // process lacks focus.
        AllowSetForegroundWindow(-1);
        SetForegroundWindow(form.Handle);
    }

    internal void PlaceOutsideWindowAboveKiosk(nint window)
    {
        if (window == IntPtr.Zero || !OperatingSystem.IsWindows())
        {
            return;
        }

        SetWindowPos(window, HwndTopMost, 0, 0, 0, 0, SwpRaiseAndShow);
        AllowSetForegroundWindow(-1);
        SetForegroundWindow(window);
    }

    protected override void OnActivated(EventArgs e)
    {
        base.OnActivated(e);
        if (_restoreKioskTopMost)
        {
            RestoreKioskCover();
        }
    }

    /// <summary>
    /// Reapplies the chosen window rule after Settings changes, once the natural size of
    /// the menu has been captured.
    /// </summary>
    internal void ApplyMainMenuWindow()
    {
        if (IsHandleCreated)
        {
            RefreshModuleButtonAccess();
        }

        // Tile access is refreshed even before the natural size is known; the window rule waits
        // until it is captured.
        if (!IsHandleCreated || !_naturalCaptured || _applyingWindow)
        {
            return;
        }

        ApplyWindowMode();
    }

    // -----------------------------------------------------------------
    // Whole-menu resizing: the menu keeps its approved, comfortable proportions instead of
    // being squeezed into a monitor that is too small for those proportions. Title, logo,
    // blue side panels, tiles, labels, spacing, icons, account controls, and bottom commands
    // are all part of one proportional scene.
    //
    // On a monitor with natural space, the form remains at exactly the approved size. On a
    // monitor that is genuinely too small, every one of those parts shrinks together by the
    // same ratio. Keep any new menu part inside this captured scene; do not promote an
    // individual tile, title, or strip away from its siblings unless the designed composition
    // deliberately changes for the whole form.
    // -----------------------------------------------------------------

    protected override void OnResize(EventArgs e)
    {
        // Resizes during the window rule or a scale pass, or before capture, are ignored to avoid
        // reentrant scaling.
        base.OnResize(e);
        if (_applyingWindow || _applyingScale || !_naturalCaptured)
        {
            return;
        }
        ApplyContentScale();
    }

    // The form is sized from the captured design size. A change of the screen's scale must
    // set it again, because a size reapplied at the wrong DPI does not land where it was
    // meant to.

    protected override void OnDpiChanged(DpiChangedEventArgs e)
    {
        // Restore the designer's coordinates before WinForms scales them for the new DPI;
        // otherwise the old scale is multiplied by the new one.
        RestoreBaselines();
        // The baselines were just restored, so the form now sits at scale 1; recording that keeps
        // the restore and the value in step if the handle is not yet captured.
        _appliedScale = 1F;
        base.OnDpiChanged(e);
        if (_naturalCaptured)
        {
            // Baselines are taken again after WinForms has rescaled the designer geometry, so they
            // describe the menu at the new DPI.
            CaptureBaselines();
            // Zero can never match a real scale within 0.01, so the next ApplyContentScale always
            // runs a full pass instead of skipping as already applied.
            _appliedScale = 0F;
            ApplyWindowMode();
        }
    }

    private void CaptureNaturalSize()
    {
        if (_naturalCaptured)
        {
            return;
        }

        // The DPI must be read from a real window handle.
        if (!IsHandleCreated)
        {
            // DeviceDpi only reports the monitor's DPI once a handle exists.
            CreateHandle();
        }

        _naturalClient = ClientSize;
        _naturalOuter  = Size;
        // Values below 96 are raised to 96, so the ratio in NaturalSizeAt never divides by zero.
        _naturalDpi    = System.Math.Max(96, DeviceDpi);
        CaptureBaselines();
        _naturalCaptured = true;
    }

    /// <summary>
    /// The designer's own geometry. Everything is remembered as it stands before the
    /// first resize, so a pass that goes one way can always be undone exactly.
    /// </summary>
    private void CaptureBaselines()
    {
        _menuBaselines.Clear();

        AddBaseline(ButtonMainVisitor, scaleFont: true);
        AddBaseline(ButtonMainMonthlyCalendar, scaleFont: true);
        AddBaseline(ButtonMainAnnoucements, scaleFont: true);
        AddBaseline(ButtonMainChildCheckin, scaleFont: true);
        AddBaseline(ButtonMainPrayerRequests, scaleFont: true);
        AddBaseline(ButtonMainSermonNotes, scaleFont: true);
        AddBaseline(ButtonPeople, scaleFont: true);
        AddBaseline(ButtonDirectory, scaleFont: true);
        AddBaseline(ButtonMainFacilities, scaleFont: true);
        AddBaseline(ButtonMainContact, scaleFont: true);
        AddBaseline(ButtonMainNotifications, scaleFont: true);
        AddBaseline(ButtonSundaySchoolClasses, scaleFont: true);
        AddBaseline(ButtonLiveStream, scaleFont: true);
        AddBaseline(ButtonMainWebsite, scaleFont: true);
        AddBaseline(ButtonPrineZoWordmark, scaleFont: true);
        AddBaseline(ButtonHelp, scaleFont: true);
        AddBaseline(ButtonLogIn, scaleFont: true);
        AddBaseline(ButtonChangePassword, scaleFont: true);
        AddBaseline(ButtonSettings, scaleFont: true);
        AddBaseline(ButtonOffering, scaleFont: true);
        AddBaseline(ButtonExpenses, scaleFont: true);
        AddBaseline(ButtonApplicationSettings, scaleFont: true);
        AddBaseline(ButtonReloadForm, true, true, false, true);
        AddBaseline(ButtonClose, true, true, false, true);
        AddBaseline(LabelMinistryName, true, true, true);
        AddBaseline(LabelVerseOfTheDay, true, false, true);
        AddBaseline(LabelLoggedInUserName, true, true, false, false);
        AddBaseline(PictureBoxChurchLogo, false, true, true, false);
        AddBaseline(PictureBoxSignedInUser, false, true, false, false);

        _headerPadding     = FlowHeaderLeft.Padding;
        _bottomPadding     = FlowBottomPills.Padding;
        _menuPadding       = TableMainMenu.Padding;
        _ministryMargin    = LabelMinistryName.Margin;
        _userIconMargin    = PictureBoxSignedInUser.Margin;
        _headerFlowMaximum = FlowHeaderLeft.MaximumSize;
        _refreshHostWidth  = PanelRefreshHost.Width;
        _exitHostWidth     = PanelExitHost.Width;

        // Margins of every child of the two tables are remembered so ApplyScale and
        // RestoreBaselines treat them as one set.
        _menuMargins.Clear();
        RememberMargins(TableMainMenu);
        RememberMargins(TableBrandHelp);
    }

    private void AddBaseline(Control control, bool scaleFont = false, bool scaleBounds = false, bool scaleMaximum = false, bool centerWhenScaled = false)
    {
        _menuBaselines.Add(new MenuBaseline
        {
            Control = control,
            Font = control.Font,
            Size = control.Size,
            MaximumSize = control.MaximumSize,
            Location = control.Location,
            ScaleFont = scaleFont,
            ScaleBounds = scaleBounds,
            ScaleMaximum = scaleMaximum,
            CenterWhenScaled = centerWhenScaled
        });
    }

    private void RememberMargins(Control parent)
    {
        foreach (Control control in parent.Controls)
        {
            // A control met twice keeps the latest margin only, since the dictionary key is the
            // control.
            _menuMargins[control] = control.Margin;
        }
    }

    /// <summary>
    /// Places the borderless window on the exact rectangle of its role monitor. Calling it
    /// again for the same rectangle does nothing.
    /// </summary>
    public void PlaceOnRoleMonitor(Rectangle bounds)
    {
        // Repeat calls with the same rectangle return early, so the form style and TopMost are not
        // reset while nothing has changed.
        if (_hasRoleMonitor && _roleMonitor == bounds
                            && Bounds == bounds
                            && FormBorderStyle == FormBorderStyle.None)
        {
            return;
        }

        _roleMonitor = bounds;
        // An empty rectangle still makes the window borderless but leaves its bounds alone and is
        // not treated as a role monitor.
        _hasRoleMonitor = bounds.Width > 0 && bounds.Height > 0;
        StartPosition = FormStartPosition.Manual;
        FormBorderStyle = FormBorderStyle.None;
        ControlBox = false;
        TopMost = false;
        WindowState = FormWindowState.Normal;
        if (_hasRoleMonitor)
        {
            Bounds = bounds;
        }
    }

    /// <summary>
    /// On the kiosk role the menu appears without taking focus, together with the no-activate style
    /// below.
    /// </summary>
    protected override bool ShowWithoutActivation =>
        PcDisplayHost.IsKioskRole;

    protected override CreateParams CreateParams
    {
        get
        {
            CreateParams create = base.CreateParams;
            if (PcDisplayHost.IsKioskRole)
            {
                create.ExStyle |= WsExNoActivate;
            }
            return create;
        }
    }

    private const int WsExNoActivate = 0x08000000;

    /// <summary>
    /// The window rule is deliberately separate from content scaling. Kiosk mode and the
    /// kiosk role use a borderless window on the decided bounds; otherwise the form gets a
    /// fixed single frame on the decided bounds. The content is scaled afterwards.
    /// </summary>
    private void ApplyWindowMode()
    {
        if (!_naturalCaptured || _applyingWindow)
        {
            return;
        }

        Screen screen = Screen.FromHandle(Handle);
        if (screen == null) return;

        bool kiosk = PcDisplayHost.IsKioskRole;
        bool borderless = Properties.Settings.Default.KioskMode || kiosk;
        int menuDpi = System.Math.Max(96, DeviceDpi);
        Size naturalWindow = NaturalSizeAt(_naturalOuter, menuDpi);
        MainMenuKioskLayout.WindowDecision decision = MainMenuKioskLayout.Decide(
            borderless, screen.Bounds, screen.WorkingArea, naturalWindow);
        // The kiosk role always covers its assigned monitor and ignores the computed fit.
        if (kiosk && _hasRoleMonitor)
        {
            decision = new MainMenuKioskLayout.WindowDecision(true, _roleMonitor);
        }
        if (decision.IsEmpty)
        {
            ApplyContentScale();
            return;
        }
        bool fitsNaturally = !borderless && MainMenuKioskLayout.Fits(naturalWindow, screen.WorkingArea);
        bool naturalWindowAlreadyApplied = fitsNaturally
                                           && FormBorderStyle == FormBorderStyle.FixedSingle
                                           && WindowState == FormWindowState.Normal
                                           && Size == naturalWindow;
        bool kioskWindowAlreadyApplied = borderless
                                         && FormBorderStyle == FormBorderStyle.None
                                         && TopMost == !kiosk
                                         && WindowState == FormWindowState.Normal
                                         && Bounds == decision.Bounds;
        if (naturalWindowAlreadyApplied || kioskWindowAlreadyApplied)
        {
            ApplyContentScale();
            return;
        }

        // Changing the frame and bounds raises OnResize; this flag keeps that from scaling content
        // against a half-applied window, and ApplyContentScale then runs once at the end.
        _applyingWindow = true;
        try
        {
            SuspendLayout();
            WindowState = FormWindowState.Normal;
            ControlBox = false;
            StartPosition = FormStartPosition.Manual;

            if (borderless)
            {
                FormBorderStyle = FormBorderStyle.None;
                TopMost = !kiosk;
                Bounds = decision.Bounds;
            }
            else
            {
                FormBorderStyle = FormBorderStyle.FixedSingle;
                TopMost = false;
                Bounds = decision.Bounds;
            }
            ResumeLayout(true);
        }
        finally
        {
            _applyingWindow = false;
        }
        ApplyContentScale();
    }

    /// <summary>
    /// Fits the whole menu to the current client size. The captured client size is the
    /// required canvas. When that canvas fits, the scale is exactly 1 and the captured
    /// naturals are restored. When it doesn't, x and y content act on the same factor,
    /// so the composition holds its shape at whatever the client area actually is.
    /// </summary>
    private void ApplyContentScale()
    {
        if (!_naturalCaptured || _applyingScale || _menuBaselines.Count == 0)
        {
            return;
        }

        int dpi = System.Math.Max(96, DeviceDpi);
        float ratio = MainMenuKioskLayout.ClampContentScale(
            MainMenuKioskLayout.ContentScale(ClientSize, NaturalSizeAt(_naturalClient, dpi)));
        // Ratios within 1.5% of 1 count as natural, so a window a pixel or two off the captured
        // size restores the designer values rather than producing a barely scaled copy.
        bool naturalContent = System.Math.Abs(ratio - 1F) < 0.015F;
        float scale = naturalContent ? 1F : ratio;

        // A change under 0.01 is ignored, which stops resize events from rebuilding fonts and
        // layout for rounding noise.
        if (System.Math.Abs(scale - _appliedScale) < 0.01F)
        {
            return;
        }

        // Setting bounds and fonts raises OnResize again; this flag turns that re-entry back
        // before it starts a nested pass.
        _applyingScale = true;
        try
        {
            if (naturalContent)
            {
                RestoreBaselines();
            }
            else
            {
                ApplyScale(scale);
            }
            _appliedScale = scale;
        }
        finally
        {
            _applyingScale = false;
        }
    }

    private void ApplyScale(float scale)
    {
        // The fonts from the previous pass are still assigned to controls, so they are disposed
        // only at the end, after every control holds its new font.
        List<Font> priorFonts = new List<Font>(_scaledFonts);
        _scaledFonts.Clear();

        // Control bounds first. Each control scales together with every other member of
        // this composition, so its siblings keep the same proportional relationship.
        foreach (MenuBaseline baseline in _menuBaselines)
        {
            if (baseline.ScaleFont)
            {
                Font scaled = ScaledFont(baseline.Font, scale);
                _scaledFonts.Add(scaled);
                baseline.Control.Font = scaled;
            }
            if (baseline.ScaleBounds) baseline.Control.Size = ScaleSize(baseline.Size, scale);
            if (baseline.ScaleMaximum) baseline.Control.MaximumSize = ScaleMaximum(baseline.MaximumSize, scale);
        }

        FlowHeaderLeft.Padding    = ScalePadding(_headerPadding, scale);
        // The block beside the logo has a maximum size; it grows and shrinks with the scene.
        FlowHeaderLeft.MaximumSize = ScaleMaximum(_headerFlowMaximum, scale);
        LabelMinistryName.Margin  = ScalePadding(_ministryMargin, scale);
        PictureBoxSignedInUser.Margin = ScalePadding(_userIconMargin, scale);
        TableMainMenu.Padding     = ScalePadding(_menuPadding, scale);

        foreach (KeyValuePair<Control, Padding> pair in _menuMargins)
        {
            pair.Key.Margin = ScalePadding(pair.Value, scale);
        }

        PanelRefreshHost.Width = Math.Max(1, (int)Math.Round(_refreshHostWidth * scale));
        PanelExitHost.Width = Math.Max(1, (int)Math.Round(_exitHostWidth * scale));

        // Keeps the logo inside the header strip at every scale.
        ClampLogoToHeader(scale);

        // Re-flow every custom-sized strip with the new children widths: the logo, gaps,
        // and bottom pair all just changed size.
        RockHeaderBar.PerformLayout();
        RockBottomBar.PerformLayout();
        FlowBottomPills.PerformLayout();

        // Centring runs after the strips have laid out, because the parent client sizes it
        // measures are only final then.
        foreach (MenuBaseline baseline in _menuBaselines)
        {
            if (baseline.CenterWhenScaled) FitInsideParent(baseline.Control);
        }

        // Vertical centring of the bottom pills measures the tallest control in the strip.
        int controls = Math.Max(
            ButtonLogIn.GetPreferredSize(Size.Empty).Height,
            PictureBoxSignedInUser.Height + PictureBoxSignedInUser.Margin.Vertical);
        // Example: a 60 px bar with a tallest control of 40 px gives 10 px above and below; a
        // taller control than the bar clamps to 0.
        int side = Math.Max(0, (RockBottomBar.ClientSize.Height - controls) / 2);
        FlowBottomPills.Padding = new Padding(
            Math.Max(0, (int)Math.Round(_bottomPadding.Left * scale)),
            side,
            Math.Max(0, (int)Math.Round(_bottomPadding.Right * scale)),
            side);

        foreach (Font discarded in priorFonts)
        {
            discarded.Dispose();
        }
    }

    /// <summary>
    /// Puts every control, font, margin, and padding back to exactly what the designer
    /// saved. Used both on a monitor the menu fits with room to spare and before the next,
    /// fresh calculation, so nothing is ever the product of two passes.
    /// </summary>
    private void RestoreBaselines()
    {
        if (_menuBaselines.Count == 0)
        {
            return;
        }

        foreach (MenuBaseline baseline in _menuBaselines)
        {
            baseline.Control.Font = baseline.Font;
            // Only controls that scaling resizes or moves get their size and location put back;
            // others keep what their layout gave them.
            if (baseline.ScaleBounds || baseline.CenterWhenScaled)
            {
                baseline.Control.Size = baseline.Size;
                baseline.Control.Location = baseline.Location;
            }
            if (baseline.ScaleMaximum) baseline.Control.MaximumSize = baseline.MaximumSize;
        }
        // Fonts are disposed only after every control has its designer font back, so no control is
        // left holding a disposed font.
        DisposeScaledFonts();

        FlowHeaderLeft.Padding      = _headerPadding;
        FlowHeaderLeft.MaximumSize  = _headerFlowMaximum;
        LabelMinistryName.Margin    = _ministryMargin;
        PictureBoxSignedInUser.Margin = _userIconMargin;
        TableMainMenu.Padding       = _menuPadding;
        FlowBottomPills.Padding     = _bottomPadding;
        PanelRefreshHost.Width      = _refreshHostWidth;
        PanelExitHost.Width         = _exitHostWidth;

        foreach (KeyValuePair<Control, Padding> pair in _menuMargins)
        {
            pair.Key.Margin = pair.Value;
        }
    }

    /// <summary>
    /// The header's padded client area is the limit for the logo: the logo may use that
    /// space, but it is never allowed to extend beyond the strip.
    /// </summary>
    private void ClampLogoToHeader(float scale)
    {
        int verticalPadding = (int)Math.Round(_headerPadding.Vertical * scale);
        int available = RockHeaderBar.ClientSize.Height - verticalPadding;
        // Below 16 px of room the logo is left as it is; it is only ever shrunk, never grown, to a
        // square of the available height.
        if (available < 16 || PictureBoxChurchLogo.Height <= available)
        {
            return;
        }
        PictureBoxChurchLogo.Size = new Size(available, available);
    }

    /// <summary>
    /// A scaled control that is wider or taller than its parent is brought back inside
    /// and centred there, after every panel width has settled.
    /// </summary>
    private static void FitInsideParent(Control control)
    {
        Control? parent = control.Parent;
        if (parent == null)
        {
            return;
        }

        int maxWidth = parent.ClientSize.Width;
        int maxHeight = parent.ClientSize.Height;
        // Parents of 8 px or less are treated as not yet laid out and do not clip the control.
        if (maxWidth > 8 && control.Width > maxWidth) control.Width = maxWidth;
        if (maxHeight > 8 && control.Height > maxHeight) control.Height = maxHeight;

        // Integer division leaves any odd pixel on the right or bottom; negative offsets clamp to
        // 0.
        control.Left = Math.Max(0, (maxWidth - control.Width) / 2);
        control.Top  = Math.Max(0, (maxHeight - control.Height) / 2);
    }

    /// <summary>The size the window had when the menu was designed, measured at this DPI.</summary>
    private Size NaturalSizeAt(Size captured, int dpi)
    {
        // Example: captured at 96 DPI and now at 144 DPI, a 1000 by 700 size becomes 1500 by 1050.
        float ratio = (float)dpi / _naturalDpi;
        return new Size(
            Math.Max(1, (int)Math.Round(captured.Width * ratio)),
            Math.Max(1, (int)Math.Round(captured.Height * ratio)));
    }

    private static Font ScaledFont(Font baseline, float scale)
    {
        float size = baseline.SizeInPoints * scale;
        // Glyphs this small would be unreadable anyway.
        if (size < 5.5F)
        {
            size = 5.5F;
        }
        return new Font(baseline.FontFamily, size, baseline.Style, GraphicsUnit.Point);
    }

    private static Size ScaleSize(Size size, float scale)
    {
        return new Size(
            Math.Max(1, (int)Math.Round(size.Width * scale)),
            Math.Max(1, (int)Math.Round(size.Height * scale)));
    }

    private static Size ScaleMaximum(Size size, float scale)
    {
        return new Size(
            size.Width <= 0 ? 0 : Math.Max(1, (int)Math.Round(size.Width * scale)),
            size.Height <= 0 ? 0 : Math.Max(1, (int)Math.Round(size.Height * scale)));
    }

    private static Padding ScalePadding(Padding padding, float scale)
    {
        return new Padding(
            Math.Max(0, (int)Math.Round(padding.Left * scale)),
            Math.Max(0, (int)Math.Round(padding.Top * scale)),
            Math.Max(0, (int)Math.Round(padding.Right * scale)),
            Math.Max(0, (int)Math.Round(padding.Bottom * scale)));
    }

    private void DisposeScaledFonts()
    {
        foreach (Font font in _scaledFonts)
        {
            font.Dispose();
        }
        _scaledFonts.Clear();
    }

    // -----------------------------------------------------------------
    // My Information. Tapping the signed-in name or icon opens the user's own information.
    // -----------------------------------------------------------------

    private void WireMyInformation()
    {
        foreach (Control trigger in new Control[] { LabelLoggedInUserName, PictureBoxSignedInUser })
        {
            trigger.Cursor = Cursors.Hand;
            trigger.Click += delegate { OpenMyInformation(); };
            LorleVelToolTips.Set(trigger, "Main_MyInformation_ToolTip", true);
        }
    }

    private void OpenMyInformation()
    {
        CurrentUser? user = UserContext.Current;
        if (user == null)
        {
            return;
        }

        // A second tap brings the open window forward instead of opening a second copy.
        if (_myInformation != null && !_myInformation.IsDisposed)
        {
            ShowInFront(_myInformation);
            return;
        }

        FormKioskMyInfo? form = FormKioskMyInfo.ForSignedIn(user);
        if (form == null)
        {
            OwnedDialog.ShowMessage(this, Strings.Get("Newsletter_MyInfoMissing"), Strings.Get("Newsletter_KioskMyInfo"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }

        _myInformation = form;
        // The field is cleared on close so a later tap opens a fresh window rather than a disposed
        // one.
        form.FormClosed += delegate { _myInformation = null; };
        form.StartPosition = FormStartPosition.CenterParent;
        if (Properties.Settings.Default.KioskMode)
        {
            form.TopMost = true;
        }
        OwnedDialog.Show(this, form);
        // The window is disposed after its modal run if it was not already.
        if (!form.IsDisposed)
        {
            form.Dispose();
        }
    }

    private void OpenMemberPrayerList()
    {
        CurrentUser? user = UserContext.Current;
        if (user == null)
        {
            return;
        }

        // Missing View access is logged with the user's role and then handed to RequireAccess,
        // which decides what the user sees.
        if (!ScreenAccessRuntime.Has("PrayerRequests", ScreenAccessLevel.View))
        {
            SimpleFileLogger.LogWarning(
                $"Member prayer list: user '{user.Username}' (user_id {user.UserId}, role '{user.RoleName}') does not have View on Prayer Requests in the Member role.");
            UserContext.RequireAccess("PrayerRequests");
            return;
        }

        if (_memberPrayerList != null && !_memberPrayerList.IsDisposed)
        {
            ShowInFront(_memberPrayerList);
            return;
        }

        var form = new FormMemberPrayerList();
        _memberPrayerList = form;
        form.FormClosed += delegate { _memberPrayerList = null; };
        form.StartPosition = FormStartPosition.CenterParent;
        if (Properties.Settings.Default.KioskMode)
        {
            form.TopMost = true;
        }
        OwnedDialog.Show(this, form);
        if (!form.IsDisposed)
        {
            form.Dispose();
        }
    }

    private void CloseMyInformation()
    {
        // The fields are cleared before Close, so FormClosed handlers and re-entrant calls find
        // nothing left to close.
        FormKioskMyInfo? form = _myInformation;
        _myInformation = null;
        if (form != null && !form.IsDisposed)
        {
            form.Close();
        }

        FormMemberPrayerList? prayerForm = _memberPrayerList;
        _memberPrayerList = null;
        if (prayerForm != null && !prayerForm.IsDisposed)
        {
            prayerForm.Close();
        }
    }

    private void ApplyMemberMenu(bool signedIn)
    {
        // Only a member session changes the tiles; staff and signed-out menus keep the layout
        // given elsewhere.
        if (!signedIn || !MemberAccess.IsMemberSession(UserContext.Current))
        {
            return;
        }

        HideUntilSignIn(ButtonPeople);
        HideUntilSignIn(ButtonExpenses);
        PlaceModule(ButtonDirectory, ScreenAccessRuntime.Has("People", ScreenAccessLevel.View), "Directory");
        PlaceModule(ButtonMainPrayerRequests, ScreenAccessRuntime.Has("PrayerRequests", ScreenAccessLevel.View), "PrayerRequests");
        HideUntilSignIn(ButtonMainVisitor);
        // Contact Us is shown to members only when guests may open it as well.
        if (ScreenAccessMap.GuestOpensContactUs)
        {
            PlaceModule(ButtonMainContact, true, "ContactUs");
        }
    }

    // -----------------------------------------------------------------
    // Sample windows for reviewing screens.
    // -----------------------------------------------------------------

    private void ShowPresenterForScreenshot_Click(object? sender, EventArgs e)
    {
        // A design sample, kept apart from the live show.
        ScreenshotSampleWindow.Show(FormPresenterService.OpenForScreenCheck(), this);
    }

    private void ShowPresenterOutputForScreenshot_Click(object? sender, EventArgs e)
    {
        // Isolated sample, not the shared instance: see ShowPresenterForScreenshot_Click.
        ScreenshotSampleWindow.Show(FormPresenterOutput.OpenForScreenCheck(), this);
    }

    private void ShowPresenterNextMatchForScreenshot_Click(object? sender, EventArgs e)
    {
        ScreenshotSampleWindow.Show(FormPresenterNextMatch.OpenForScreenCheck(), this);
    }

    private void ShowPresenterFallbackForScreenshot_Click(object? sender, EventArgs e)
    {
        ScreenshotSampleWindow.Show(FormPresenterFallback.OpenForScreenshot(), this);
    }

    private void ShowPresentationStatusForScreenshot_Click(object? sender, EventArgs e)
    {
        ScreenshotSampleWindow.Show(FormPresentationStatus.OpenForScreenshot(), this);
    }

    private void ShowStageDisplayForScreenshot_Click(object? sender, EventArgs e)
    {
        ScreenshotSampleWindow.Show(FormStageDisplay.OpenForScreenCheck(), this);
    }

    private void ShowStageLayoutForScreenshot_Click(object? sender, EventArgs e)
    {
        ScreenshotSampleWindow.Show(FormStageLayout.OpenForScreenCheck(), this);
    }

    private void ShowLiveStreamSampleForScreenshot_Click(object? sender, EventArgs e)
    {
        // The live stream's normal window is held back so the sample does not start the live one.
        FormLiveStream.KeepHiddenForScreenshot();
        ScreenshotSampleWindow.Show(new FormLiveStream(true), this);
    }

    private void ShowScripturePickerForScreenshot_Click(object? sender, EventArgs e)
    {
        ScreenshotSampleWindow.Show(new FormScripturePicker(true), this);
    }

    private void ShowSongSelectForScreenshot_Click(object? sender, EventArgs e)
    {
        ScreenshotSampleWindow.Show(FormSongSelect.OpenForScreenCheck(), this);
    }

    private void ShowSongArrangementsForScreenshot_Click(object? sender, EventArgs e)
    {
        ScreenshotSampleWindow.Show(FormSongArrangements.OpenForScreenCheck(), this);
    }

    private void ShowPlannerItemToolsForScreenshot_Click(object? sender, EventArgs e)
    {
        ScreenshotSampleWindow.Show(FormWorshipKindOrder.OpenForScreenCheck(), this);
    }

    private void ShowPlannerItemFieldsForScreenshot_Click(object? sender, EventArgs e)
    {
        ScreenshotSampleWindow.Show(FormWorshipItemFields.OpenForScreenCheck(), this);
    }

    private void ShowPlannerItemViewerForScreenshot_Click(object? sender, EventArgs e)
    {
        ScreenshotSampleWindow.Show(FormWorshipItemViewer.OpenForScreenCheck(), this);
    }

    private void ShowWorshipMediaChooserForScreenshot_Click(object? sender, EventArgs e)
    {
        ScreenshotSampleWindow.Show(new FormWorshipMediaChooser(), this);
    }

    private void ShowMediaCollectionForScreenshot_Click(object? sender, EventArgs e)
    {
        ScreenshotSampleWindow.Show(FormMediaCollection.OpenForScreenCheck(), this);
    }

    private void ShowMediaSeasonForScreenshot_Click(object? sender, EventArgs e)
    {
        ScreenshotSampleWindow.Show(FormMediaSeasonEditor.OpenForScreenCheck(), this);
    }

    private void ShowClerkDocumentsForScreenshot_Click(object? sender, EventArgs e)
    {
        ScreenshotSampleWindow.Show(FormClerkDocuments.OpenForScreenshot(), this);
    }

    private void ShowClerkRollPhoneForScreenshot_Click(object? sender, EventArgs e)
    {
        ScreenshotSampleWindow.Show(FormClerkRollPhone.OpenForScreenCheck(), this);
    }
}
