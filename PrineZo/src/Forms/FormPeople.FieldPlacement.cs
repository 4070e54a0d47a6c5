/*
 * Lays out the cards of the people form: follow-up tasks, name, contact, address, website access
 * with its passkey line, and more details. Most methods ask PeopleFormLayout for a plan of
 * rectangles, built from the card size and measured text widths. They then pin the existing
 * controls into those rectangles with PinLabel, PinBox, PinPill or Place. The address and website
 * cards instead fill a TableLayoutPanel that is created once and kept in a field. Each call clears
 * and refills that table, so it can run again after a resize. In the website card the passkey line
 * is placed only after the table has laid out, because its position comes from the table's bottom.
 */
using PrineZo;
using PrineZo.UI;

namespace PrineZo.Forms
{
    public partial class FormPeople : Form
    {
        // ----- Layout -----

        /// <summary>Drawn-face toggle with a fixed font; keeps the bounds it is given.</summary>
        private static void PlaceToggle(CheckBox toggle, Rectangle bounds)
        {
            // AutoSize is turned off before the bounds are assigned, so the given rectangle is not
            // replaced by the text's preferred size.
            toggle.AutoSize = false;
            toggle.Bounds = bounds;
            toggle.Font = new Font("Segoe UI Semibold", 16f, FontStyle.Regular,
                GraphicsUnit.Point, 0);
        }

        /// <summary>Follow Up card: status line over the task list, '+ Add'
        /// pill at the bottom (sublayout PlaceFollowUp).</summary>
        private void PlaceFollowUp(Rectangle card)
        {
            // Without the card nothing is placed. The status, list and add controls are each
            // checked separately below, so any of them may be absent.
            if (_personTaskCard == null) return;
            _personTaskCard.Bounds = card;
            // The planner needs the width of the '+ Add' text to size the pill. When the button is
            // missing, 80 is reserved anyway.
            int addTextW = _personTaskAdd == null ? 80
                : TextWidth(_personTaskAdd.Text, _personTaskAdd.Font);
            PeopleFormLayout.FollowUpPlan plan = PeopleFormLayout.PlaceFollowUp(
                card.Width, card.Height, addTextW);
            if (_personTaskStatus != null) PinLabel(_personTaskStatus, plan.Status);
            if (_personTaskList != null)
            {
                // Turning off IntegralHeight and clearing MinimumSize lets the list take exactly
                // the planned height. It is not snapped to whole items or held at an earlier
                // minimum.
                _personTaskList.IntegralHeight = false;
                _personTaskList.MinimumSize = Size.Empty;
                Place(_personTaskList, plan.List);
            }
            if (_personTaskAdd != null)
            {
                _personTaskAdd.Font = new Font("Segoe UI Semibold", 15f);
                _personTaskAdd.CenterText = true;
                PinPill(_personTaskAdd, plan.Add);
                // Keeps the pill drawn above the list if their rectangles overlap.
                _personTaskAdd.BringToFront();
            }
        }

        /// <summary>Name card: captions and editors for first, last and
        /// preferred name plus the household row (sublayout PlaceName).
        /// The reserved width is the household chooser button, measured at
        /// its text size.</summary>
        private void PlaceNameFields()
        {
            // The reserved width is the chooser text plus 28. A text width of 92, for example,
            // gives 120, which is the same as the fallback used when the button is missing.
            int withPicker = _buttonChooseHousehold == null ? 120
                : TextWidth(_buttonChooseHousehold.Text,
                    _buttonChooseHousehold.Font) + 28;
            PeopleFormLayout.NamePlan plan = PeopleFormLayout.PlaceName(
                GroupBoxPersonName.Width, GroupBoxPersonName.Height, withPicker, 0);
            PinLabel(label18, plan.FirstLabel);
            PinLabel(label19, plan.LastLabel);
            PinLabel(label3, plan.PreferredLabel);
            PinBox(TextBoxPersonFirstName, plan.First, 20f);
            PinBox(TextBoxPersonLastName, plan.Last, 20f);
            PinBox(TextBoxPersonPreferredName, plan.Preferred, 20f);
            if (_labelHousehold != null) PinLabel(_labelHousehold, plan.HouseholdLabel);
            if (_householdPick != null)
            {
                // With IntegralHeight off, the picker keeps the planned height instead of rounding
                // to whole items.
                _householdPick.IntegralHeight = false;
                PinBox(_householdPick, plan.HouseholdPick, 14f);
            }
            PinPill(_buttonChooseHousehold, plan.Choose);
            if (_labelHousehold != null)
            {
                // Let the household name use its own slack instead of stopping
                // at the planner's floor, while leaving room for the 'or' and
                // the picker before the chooser button.
                _labelHousehold.AutoEllipsis = false;
                // The label's width is its measured text plus 8, capped by the room left before
                // the chooser, or before the card edge, less 12 and a further 160 for the 'or' and
                // picker. Example: text 292 gives natural 300, label left 20 and chooser left 500
                // give available 468. Then max(plan width 120, 308) is 308, and min(300, 308) is
                // 300. The result is never below 40.
                int natural = TextRenderer.MeasureText(_labelHousehold.Text,
                    _labelHousehold.Font).Width + 8;
                int available = _buttonChooseHousehold == null
                    ? GroupBoxPersonName.Width - _labelHousehold.Left - 12
                    : _buttonChooseHousehold.Left - _labelHousehold.Left - 12;
                int hhWidth = Math.Min(natural,
                    Math.Max(plan.HouseholdLabel.Width, available - 160));
                Rectangle host = _labelHousehold.Bounds;
                host.Width = Math.Max(40, hhWidth);
                _labelHousehold.Bounds = host;
                // Setting MaximumSize to the chosen size keeps the label from growing past it
                // later.
                _labelHousehold.MaximumSize = host.Size;
                // The picker (after the 36px 'or') fills the space up to the
                // chooser button when that leaves it enough width.
                if (_householdPick != null && _buttonChooseHousehold != null)
                {
                    // The picker starts 6 px after the label, past the 36 px 'or' and a 4 px gap,
                    // and ends 8 px before the chooser. Example: label right 320 and chooser left
                    // 500 give 366 to 492, a width of 126. Under 48 px the picker keeps the
                    // planner's bounds.
                    int pickerLeft = host.Right + 6 + 36 + 4;
                    int pickerRight = _buttonChooseHousehold.Left - 8;
                    if (pickerRight - pickerLeft >= 48)
                    {
                        Rectangle pickB = _householdPick.Bounds;
                        pickB.X = pickerLeft;
                        pickB.Width = pickerRight - pickerLeft;
                        _householdPick.Bounds = pickB;
                    }
                }
            }
        }

        /// <summary>Contact card: Phone and Email captions and editors
        /// (sublayout PlaceContact). The phone example hint goes right of the
        /// Email caption when it fits, else right of the Phone caption, else
        /// it is hidden.</summary>
        private void PlaceContactFields()
        {
            // The plan depends only on the contact card's size. The hint is placed afterwards from
            // the plan's rectangles.
            PeopleFormLayout.ContactPlan plan = PeopleFormLayout.PlaceContact(
                    GroupBoxPersonContact.Width, GroupBoxPersonContact.Height);
            PinLabel(label17, plan.PhoneLabel);
            PinLabel(label16, plan.EmailLabel);
            PinBox(TextBoxPersonPhone, plan.Phone, 16f);
            PinBox(TextBoxPersonEmail, plan.Email, 15f);
            if (_phoneHint != null)
            {
                // The hint is measured as one unpadded line with no size limit, and 8 is added.
                // NoPrefix keeps an '&' in the text literal. Null text is measured as empty.
                int hintW = TextRenderer.MeasureText(_phoneHint.Text ?? string.Empty,
                    _phoneHint.Font, new Size(int.MaxValue, int.MaxValue),
                    TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix
                    | TextFormatFlags.SingleLine).Width + 8;
                // The first choice is the Email caption row, from 8 px past the caption to 8 px
                // inside the client edge. Example: client width 600 and caption right 200 give 208
                // onward and a room of 384.
                int afterEmailLabel = plan.EmailLabel.Right + 8;
                int rowRoom = GroupBoxPersonContact.ClientSize.Width - 8 - afterEmailLabel;
                // The second choice starts 4 px after the Phone caption and may run to the phone
                // editor's right edge.
                int afterPhoneLabel = plan.PhoneLabel.Right + 4;
                int phoneRoom = plan.Phone.Right - afterPhoneLabel;
                if (rowRoom >= hintW)
                {
                    PinLabel(_phoneHint, new Rectangle(afterEmailLabel,
                        plan.EmailLabel.Top, hintW, plan.EmailLabel.Height));
                }
                else if (phoneRoom >= hintW)
                {
                    // In the phone row the hint takes all of phoneRoom, not just its measured
                    // width.
                    PinLabel(_phoneHint, new Rectangle(afterPhoneLabel,
                        plan.PhoneLabel.Top, phoneRoom, plan.PhoneLabel.Height));
                }
                else
                {
                    // Empty bounds give the hint zero size. Its Visible flag is left unchanged.
                    _phoneHint.Bounds = Rectangle.Empty;
                }
            }
        }

        /// <summary>Address card as a table of caption/field rows in the
        /// planner's order, with two caption/field pairs per row when
        /// PeopleFormLayout chooses paired lines. Each editor keeps its
        /// control, value and tab order; only its host cell changes.</summary>
        private void PlaceAddressFields()
        {
            // The table is built on the first call and reused after that. With the FixedSize grow
            // style, WinForms rejects adding cells beyond RowCount times ColumnCount. Both counts
            // are therefore set before any control is added.
            if (_addressTable == null)
            {
                _addressTable = new TableLayoutPanel
                {
                    Name = "TablePhysicalAddress",
                    AutoSize = false,
                    AutoScroll = false,
                    GrowStyle = TableLayoutPanelGrowStyle.FixedSize,
                    Dock = DockStyle.Top,
                    BackColor = RockTheme.Card,
                    Margin = Padding.Empty
                };
                GroupBoxPhysicalAddress.Controls.Add(_addressTable);
            }
            const int minCard = 40;
            // DPI below 96 is treated as 96.
            int dpi = GroupBoxPhysicalAddress.DeviceDpi < 96
                ? 96 : GroupBoxPhysicalAddress.DeviceDpi;
            Size card = GroupBoxPhysicalAddress.ClientSize;
            // Subtracting 20 matches the table's 10 px left and right padding set below. The inner
            // width and the height limit are never below 40.
            int inner = Math.Max(minCard, card.Width - 20);
            // The height limit uses the group box's full Height, not its client height.
            int maxCard = Math.Max(minCard, GroupBoxPhysicalAddress.Height);
            PeopleFormLayout.AddressArrangement fit = MeasureAddress(
                inner, maxCard, dpi);
            // When even the chosen arrangement is taller than the card, FitAddressWithin is asked
            // to fit it within maxCard.
            if (fit.CardHeight > maxCard)
            {
                fit = PeopleFormLayout.FitAddressWithin(fit, maxCard);
            }
            // Field heights below 10 px are raised to 10.
            int fieldHeight = Math.Max(10, fit.FieldHeight);
            _addressTable.Padding = new Padding(10, fit.TitleClearance,
                10, fit.BottomPad);
            _addressTable.AutoSize = false;
            ApplyAddressType(fit);
            // Maps each editor to its new host panel. Rows look up their cell through
            // AddressEditor, and all six editors are in the map.
            var edges = new Dictionary<Control, Control>();
            Control[] editors =
            {
                TextBoxPersonStreetAddress,
                TextBoxPersonAptNum,
                TextBoxPersonCity,
                ComboBoxPersonStateRegion,
                TextBoxPersonZipCode,
                ComboBoxPersonCountry
            };
            foreach (Control editor in editors)
            {
                // Fresh host panels are made on every call. Adding an editor to its new host takes
                // it out of its previous host, which leaves the old hosts empty.
                edges[editor] = HostAddressField(editor, fieldHeight);
            }
            var keepHosts = new List<Control>();
            // Old hosts are found by the "MicFieldHost" name prefix that HostAddressField gives
            // them. The new hosts are not in the table yet, so they are not matched.
            foreach (Control? existing in _addressTable.Controls)
            {
                if (existing is Panel host &&
                    (host.Name ?? string.Empty).StartsWith(
                        "MicFieldHost", StringComparison.Ordinal))
                {
                    // The host is emptied before it is disposed. Disposing a control also disposes
                    // its children, so this protects any editor still inside.
                    host.Controls.Clear();
                    keepHosts.Add(host);
                }
            }
            // Layout is suspended while the table is rebuilt. ResumeLayout(true) at the end
            // performs one layout.
            _addressTable.SuspendLayout();
            _addressTable.Controls.Clear();
            foreach (Control dead in keepHosts) dead.Dispose();
            _addressTable.ColumnStyles.Clear();
            _addressTable.RowStyles.Clear();
            // If any line has a right-hand part, the whole table uses four columns.
            bool pairs = false;
            foreach (PeopleFormLayout.AddressLine plannedLine in fit.Lines)
            {
                if (plannedLine.Right.HasValue)
                {
                    pairs = true;
                    break;
                }
            }
            // There is at least one row even when the plan has no lines.
            _addressTable.RowCount = Math.Max(1, fit.Lines.Length);
            // Each row is the field height plus the row gap, with a negative gap treated as 0.
            // Example: 34 + 6 = 40.
            int rowHeight = fieldHeight + Math.Max(0, fit.RowGap);
            for (int i = 0; i < _addressTable.RowCount; i++)
            {
                _addressTable.RowStyles.Add(new RowStyle(SizeType.Absolute,
                    rowHeight));
            }
            if (pairs)
            {
                // Each caption column is the planned caption width plus 8. Field columns are at
                // least 1 px.
                _addressTable.ColumnCount = 4;
                _addressTable.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute,
                    fit.LeftLabel + 8));
                _addressTable.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute,
                    Math.Max(1, fit.LeftField)));
                _addressTable.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute,
                    fit.RightLabel + 8));
                _addressTable.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute,
                    Math.Max(1, fit.RightField)));
            }
            else
            {
                _addressTable.ColumnCount = 2;
                _addressTable.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute,
                    fit.LeftLabel + 8));
                _addressTable.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute,
                    Math.Max(1, fit.LeftField)));
            }
            // In each row the caption goes in column 0 and the host in column 1. A right-hand pair
            // goes in columns 2 and 3.
            for (int row = 0; row < fit.Lines.Length; row++)
            {
                PeopleFormLayout.AddressLine line = fit.Lines[row];
                Label captionL = AddressCaption(line.Left);
                SizeAddressLabel(captionL, fit.CaptionWidth(line.Left),
                    fieldHeight);
                _addressTable.Controls.Add(captionL, 0, row);
                Control fieldL = edges[AddressEditor(line.Left)];
                _addressTable.Controls.Add(fieldL, 1, row);
                if (line.Right.HasValue)
                {
                    PeopleFormLayout.AddressPart right = line.Right.Value;
                    Label captionR = AddressCaption(right);
                    SizeAddressLabel(captionR, fit.CaptionWidth(right),
                        fieldHeight);
                    _addressTable.Controls.Add(captionR, 2, row);
                    _addressTable.Controls.Add(edges[AddressEditor(right)],
                        3, row);
                }
                else if (pairs)
                {
                    // A single-part row in a paired table spans three columns, so its field also
                    // covers the unused right-hand pair.
                    _addressTable.SetColumnSpan(fieldL, 3);
                }
            }
            // Setting the minimum and maximum size to the same value fixes the table at the
            // planned card height. The height is also stored in _addressCardHeight.
            int height = fit.CardHeight;
            _addressTable.MinimumSize = new Size(0, height);
            _addressTable.MaximumSize = new Size(0, height);
            _addressTable.Height = height;
            _addressCardHeight = height;
            _addressTable.ResumeLayout(true);
        }

        /// <summary>Measure through the same planner that chooses paired or
        /// single rows, using the captions and sample values for wide
        /// entries.</summary>
        private PeopleFormLayout.AddressArrangement MeasureAddress(int inner,
            int maxCard, int dpi)
        {
            // Both fonts are disposed when the method returns. The local PlannedWidth uses them
            // only during the ChooseAddress call, so they are measured at fixed sizes whatever
            // fonts the controls have.
            using var labelFont = new Font("Segoe UI", 16f,
                FontStyle.Regular, GraphicsUnit.Point);
            using var valueFont = new Font("Segoe UI", 20f,
                FontStyle.Regular, GraphicsUnit.Point);
            // First come the six caption widths: Country, state, zip, street, city, then
            // apartment. After them come the sample widths in the order country, state, zip,
            // street, city, apartment. The samples are long example values, so the planner
            // measures fields at realistic wide contents.
            return PeopleFormLayout.ChooseAddress(
                inner, maxCard, PlannedWidth(Country), PlannedWidth(label22),
                PlannedWidth(label23), PlannedWidth(label21),
                PlannedWidth(label20), PlannedWidth(label24),
                PlannedWidth(ComboBoxPersonCountry,
                    "Saint Vincent and the Grenadines - VC"),
                PlannedWidth(ComboBoxPersonStateRegion,
                    "Dadra and Nagar Haveli and Daman and Diu - DH"),
                PlannedWidth(TextBoxPersonZipCode, "01310-100"),
                PlannedWidth(TextBoxPersonStreetAddress, "4821 Harbor View Blvd"),
                PlannedWidth(TextBoxPersonCity, "Ashby Falls"),
                PlannedWidth(TextBoxPersonAptNum, "Bldg 12 Unit 4"), dpi);

            // A label is measured by its caption in the label font; a field by its sample value in
            // the value font.
            int PlannedWidth(Control control, string? sample = null) =>
                TextRenderer.MeasureText(sample ?? control.Text, sample == null ? labelFont : valueFont).Width;
        }

        /// <summary>Apply the planner's label and field sizes and the card
        /// colours to the address controls.</summary>
        private void ApplyAddressType(PeopleFormLayout.AddressArrangement fit)
        {
            // These six captions are the ones that AddressCaption returns. They take the plan's
            // label size.
            foreach (Label label in new[] { Country, label22, label23, label21, label20, label24 })
            {
                UseAddressFont(label, fit.LabelPoints);
                label.ForeColor = RockTheme.Label;
                label.BackColor = RockTheme.Card;
            }
            // AutoSize is off so each box can take the fixed field height of its host.
            foreach (TextBox box in new[] { TextBoxPersonStreetAddress,
                     TextBoxPersonAptNum, TextBoxPersonCity, TextBoxPersonZipCode })
            {
                box.AutoSize = false;
                UseAddressFont(box, fit.FieldPoints);
                box.ForeColor = RockTheme.Label;
                box.BackColor = Color.White;
            }
            // The state and country combos get the plan's field size. The same two are handled as
            // editors in AddressEditor.
            foreach (TouchComboBox combo in new[]
            {
                ComboBoxPersonCountry, ComboBoxPersonStateRegion
            })
            {
                // Keep the closed combos at the plan's field height.
                combo.GrowClosedHeight = false;
                combo.IntegralHeight = false;
                // Item height is the field height less 4, but at least 16. Example: a field of 34
                // gives 30.
                combo.ItemHeight = Math.Max(16, fit.FieldHeight - 4);
                UseAddressFont(combo, fit.FieldPoints);
                combo.ForeColor = RockTheme.Label;
                combo.BackColor = Color.White;
            }
        }

        /// <summary>Switch a control to Segoe UI at the given size unless it
        /// already uses it, disposing the replaced font when it is not a
        /// system font.</summary>
        private static void UseAddressFont(Control control, float points)
        {
            // Nothing changes if the control already uses Segoe UI within 0.2 pt of the target.
            // Example: 15.9 pt against 16 pt is left alone.
            const float epsilon = 0.2f;
            bool owned = control.Font.FontFamily.Name == "Segoe UI";
            if (owned && Math.Abs(control.Font.SizeInPoints - points) < epsilon)
            {
                return;
            }
            Font typed = new Font("Segoe UI", points, FontStyle.Regular,
                GraphicsUnit.Point);
            Font prior = control.Font;
            control.Font = typed;
            // The replaced font is disposed after the new one is assigned, unless it is a system
            // font.
            if (!prior.IsSystemFont) prior.Dispose();
        }

        /// <summary>
        /// Street, apartment, city, state and zip have their own cases. Any other part, including
        /// Country, falls to the default. This mapping and AddressEditor must stay in step with
        /// ApplyAddressType's lists and the editors array in PlaceAddressFields.
        /// </summary>
        private Label AddressCaption(PeopleFormLayout.AddressPart part)
        {
            switch (part)
            {
            case PeopleFormLayout.AddressPart.Street: return label21;
            case PeopleFormLayout.AddressPart.Apt: return label24;
            case PeopleFormLayout.AddressPart.City: return label20;
            case PeopleFormLayout.AddressPart.State: return label22;
            case PeopleFormLayout.AddressPart.Zip: return label23;
            default: return Country;
            }
        }

        /// <summary>
        /// Any part without its own case falls to the country combo, as in AddressCaption.
        /// </summary>
        private Control AddressEditor(PeopleFormLayout.AddressPart part)
        {
            switch (part)
            {
            case PeopleFormLayout.AddressPart.Street:
                return TextBoxPersonStreetAddress;
            case PeopleFormLayout.AddressPart.Apt: return TextBoxPersonAptNum;
            case PeopleFormLayout.AddressPart.City: return TextBoxPersonCity;
            case PeopleFormLayout.AddressPart.State:
                return ComboBoxPersonStateRegion;
            case PeopleFormLayout.AddressPart.Zip: return TextBoxPersonZipCode;
            default: return ComboBoxPersonCountry;
            }
        }

        /// <summary>Wrap an editor in a fixed-height panel with a left gutter
        /// sized by PeopleFormLayout.AddressMicGutter. The panel, not the
        /// editor, becomes the table cell.</summary>
        private static Control HostAddressField(Control field, int fieldHeight)
        {
            // The planner derives the gutter from the field height. The host's left padding
            // reserves the gutter, so the filling editor starts after it.
            int gutter = PeopleFormLayout.AddressMicGutter(fieldHeight);
            // Equal minimum and maximum heights fix the host at the field height. Left and right
            // anchors stretch it across its cell, and the 8 px right margin separates it from the
            // next column.
            var host = new Panel
            {
                Name = "MicFieldHost" + field.Name,
                Dock = DockStyle.None,
                Anchor = AnchorStyles.Left | AnchorStyles.Right,
                Margin = new Padding(0, 0, 8, 0),
                Padding = new Padding(gutter, 0, 0, 0),
                Height = fieldHeight,
                MinimumSize = new Size(0, fieldHeight),
                MaximumSize = new Size(10000, fieldHeight),
                BackColor = RockTheme.Card
            };
            // The editor fills the rest of the host. It gets the same fixed height and a minimum
            // width of 24.
            field.Dock = DockStyle.Fill;
            field.Margin = Padding.Empty;
            field.MinimumSize = new Size(24, fieldHeight);
            field.MaximumSize = new Size(10000, fieldHeight);
            host.Controls.Add(field);
            return host;
        }

        /// <summary>Website access card: hint and status over the password
        /// pair. Labels, editors and the remove toggle share one row when the
        /// card is wide enough; otherwise the toggle gets its own row. The
        /// passkey status goes below the table and the card grows to fit.</summary>
        private void PlaceWebsiteFields()
        {
            // The table is created on the first call. It grows and shrinks with its content, so
            // its Bottom can be read after layout to place the passkey line and size the card.
            if (_websiteTable == null)
            {
                _websiteTable = new TableLayoutPanel
                {
                    Name = "TableWebsiteAccess",
                    AutoSize = true,
                    AutoSizeMode = AutoSizeMode.GrowAndShrink,
                    Dock = DockStyle.Top,
                    BackColor = RockTheme.Card,
                    Margin = Padding.Empty
                };
                GroupBoxWebsiteAccess.Controls.Add(_websiteTable);
            }
            // Top clearance through the same TitleClearance helper the other
            // cards use.
            int fieldClearance = TitleClearance(GroupBoxWebsiteAccess);
            // The label wrap width is the client width less 28, but never below 40.
            int inner = Math.Max(40, GroupBoxWebsiteAccess.ClientSize.Width - 28);
            _websiteTable.Padding = new Padding(10, fieldClearance, 10, 8);
            // Labels wrap within the card width.
            PrepareWrappingLabel(LabelWebsiteAccessHint, inner);
            PrepareWrappingLabel(LabelWebsitePasswordStatus, inner);
            PrepareWrappingLabel(LabelWebsitePassword, inner);
            PrepareWrappingLabel(LabelWebsitePasswordConfirm, inner);
            // Password editors fill their cells.
            TextBoxWebsitePassword.Dock = DockStyle.Fill;
            TextBoxWebsitePassword.Margin = new Padding(0, 6, 10, 4);
            TextBoxWebsitePassword.MinimumSize = new Size(80, 28);
            TextBoxWebsitePassword.MaximumSize = Size.Empty;
            TextBoxWebsitePasswordConfirm.Dock = DockStyle.Fill;
            TextBoxWebsitePasswordConfirm.Margin = new Padding(0, 6, 10, 4);
            TextBoxWebsitePasswordConfirm.MinimumSize = new Size(80, 28);
            TextBoxWebsitePasswordConfirm.MaximumSize = Size.Empty;
            // The wide layout needs both labels, the remove toggle and room
            // for the two editors; otherwise the labels wrap to half width.
            int labelWidth = LabelWebsitePassword.PreferredSize.Width
                           + LabelWebsitePasswordConfirm.PreferredSize.Width;
            Size removeNatural = CheckBoxRemoveWebsitePassword
                .GetPreferredSize(Size.Empty);
            bool wide = inner >= labelWidth + removeNatural.Width
                      + 240 + 48;
            if (!wide)
            {
                // In the narrow layout each caption wraps at (inner − 180) / 2, at least 72.
                // Example: inner 500 gives 160.
                int half = Math.Max(72, (inner - 180) / 2);
                PrepareWrappingLabel(LabelWebsitePassword, half);
                PrepareWrappingLabel(LabelWebsitePasswordConfirm, half);
            }
            // The toggle keeps its natural size when that fits. Otherwise it is measured against
            // the inner width.
            Size passwordSize = removeNatural.Width <= inner
                ? removeNatural
                : CheckBoxRemoveWebsitePassword.GetPreferredSize(new Size(inner, 0));
            CheckBoxRemoveWebsitePassword.AutoSize = false;
            CheckBoxRemoveWebsitePassword.Font = new Font(
                "Segoe UI Semibold", 16f, FontStyle.Regular,
                GraphicsUnit.Point, 0);
            // Equal minimum, maximum and current sizes lock the toggle at that size.
            CheckBoxRemoveWebsitePassword.MinimumSize = passwordSize;
            CheckBoxRemoveWebsitePassword.MaximumSize = passwordSize;
            CheckBoxRemoveWebsitePassword.Size = passwordSize;
            CheckBoxRemoveWebsitePassword.Margin = new Padding(0, 4, 0, 4);
            CheckBoxRemoveWebsitePassword.Dock = DockStyle.Left;

            _websiteTable.SuspendLayout();
            _websiteTable.Controls.Clear();
            _websiteTable.ColumnStyles.Clear();
            _websiteTable.RowStyles.Clear();
            // The wide layout has 5 columns and 3 rows, with the toggle in column 4. The narrow
            // layout has 4 columns and 4 rows, with the toggle alone in the last row. In both, the
            // caption columns size to content and the two editor columns split the rest evenly.
            _websiteTable.ColumnCount = wide ? 5 : 4;
            _websiteTable.RowCount = wide ? 3 : 4;
            if (wide)
            {
                _websiteTable.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                _websiteTable.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
                _websiteTable.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                _websiteTable.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
                _websiteTable.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            }
            else
            {
                _websiteTable.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                _websiteTable.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
                _websiteTable.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                _websiteTable.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            }
            for (int i = 0; i < _websiteTable.RowCount; i++)
            {
                _websiteTable.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            }
            _websiteTable.Controls.Add(LabelWebsiteAccessHint, 0, 0);
            // The hint and status lines each span every column, in rows 0 and 1.
            _websiteTable.SetColumnSpan(LabelWebsiteAccessHint, _websiteTable.ColumnCount);
            _websiteTable.Controls.Add(LabelWebsitePasswordStatus, 0, 1);
            _websiteTable.SetColumnSpan(
                LabelWebsitePasswordStatus, _websiteTable.ColumnCount);
            _websiteTable.Controls.Add(LabelWebsitePassword, 0, 2);
            _websiteTable.Controls.Add(TextBoxWebsitePassword, 1, 2);
            _websiteTable.Controls.Add(LabelWebsitePasswordConfirm, 2, 2);
            _websiteTable.Controls.Add(TextBoxWebsitePasswordConfirm, 3, 2);
            if (wide)
            {
                _websiteTable.Controls.Add(CheckBoxRemoveWebsitePassword, 4, 2);
            }
            else
            {
                _websiteTable.Controls.Add(CheckBoxRemoveWebsitePassword, 0, 3);
                _websiteTable.SetColumnSpan(
                    CheckBoxRemoveWebsitePassword, _websiteTable.ColumnCount);
            }
            // Layout runs here so that the table's Bottom is current for the passkey line and the
            // height check that follow.
            _websiteTable.ResumeLayout(true);

            PlacePasskeyStatus();
            // The card needs to reach 8 px below the passkey line, or 12 px below the table when
            // there is no passkey line. It only grows here and is never shrunk.
            int need = _passkeyStatus == null
                ? _websiteTable.Bottom + 12
                : _passkeyStatus.Bottom + 8;
            if (need > GroupBoxWebsiteAccess.Height) GroupBoxWebsiteAccess.Height = need;
        }

        /// <summary>Passkey status line directly under the website table,
        /// spanning the card's width.</summary>
        private void PlacePasskeyStatus()
        {
            // Both the status line and the table are needed, because the line is positioned from
            // the table's bottom.
            if (_passkeyStatus == null || _websiteTable == null) return;
            int inner = Math.Max(40, GroupBoxWebsiteAccess.ClientSize.Width - 24);
            _passkeyStatus.AutoSize = false;
            _passkeyStatus.AutoEllipsis = false;
            _passkeyStatus.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            _passkeyStatus.MaximumSize = Size.Empty;
            _passkeyStatus.MinimumSize = Size.Empty;
            // The line sits at x 12, 4 px under the table, as wide as the client width less 24 and
            // 28 px tall.
            _passkeyStatus.SetBounds(12, _websiteTable.Bottom + 4, inner, 28);
        }

        /// <summary>More Details card: captioned fields in three columns
        /// (Prefix / Middle / Suffix over Gender* / Birth date / Grade), then
        /// the married row. Caption and field heights shrink on short cards.</summary>
        private void PlaceMoreDetails(Rectangle bounds)
        {
            if (_moreDetailsPanel == null) return;
            Place(_moreDetailsPanel, bounds);
            const int pad = 10, gap = 8;
            // Example: a card 156 px high is tall, so captions are 22 px, boxes 34 px and the row
            // pitch 60. The married row would then need 4 + 120 + 34 + 6 = 164, so it does not
            // fit. At 120 px captions are 18, boxes 28 and the pitch 50.
            bool tall = bounds.Height >= 156;
            int labelH = tall ? 22 : 18;
            int boxH = tall ? 34 : bounds.Height >= 110 ? 28 : 24;
            int rowPitch = labelH + boxH + 4;
            bool marriedRowFits = bounds.Height >= 4 + rowPitch * 2 + boxH + 6;
            int inner = Math.Max(40, bounds.Width - pad * 2);
            // There are three equal columns with two 8 px gaps. Example: a width of 400 gives
            // inner 380 and columns of 121.
            int col = Math.Max(40, (inner - gap * 2) / 3);
            // The caption goes at column x pad + c·(col + gap) and y 4 + r·pitch. The box sits 2
            // px under the caption. A null box leaves just the caption.
            void field(string caption, Control? box, int cIdx, int rIdx)
            {
                var lbl = PinLabel(caption, pad + cIdx * (col + gap),
                    4 + rIdx * rowPitch, col, labelH);
                // A 12 pt caption is taller than the 18 px caption row of a short card, and is then
                // not drawn at all, so short cards use 9 pt.
                lbl.Font = new Font("Segoe UI", tall ? 12f : 9f);
                lbl.ForeColor = RockTheme.LabelMuted;
                lbl.BackColor = RockTheme.Card;
                if (box != null) Place(box, pad + cIdx * (col + gap), 4 + rIdx * rowPitch + labelH + 2, col, boxH);
            }
            field(Strings.AddPerson_Prefix, _prefixList, 0, 0);
            field(Strings.AddPerson_Middle, _middleName, 1, 0);
            field(Strings.AddPerson_Suffix, _suffixList, 2, 0);
            field(Strings.Get("People_GenderStar"), _genderList, 0, 1);
            field(Strings.AddPerson_BirthDate, _birthDate, 1, 1);
            // Runs once the birth date control has its bounds.
            PlaceBirthYear();
            // Grade takes the third column of the second row when shown.
            bool gradeShown = _gradeList != null && _gradeList.Visible;
            if (gradeShown) field(Strings.Get("ClassGrade_Label"), _gradeList, 2, 1);
            // Married row: its own line when the card is tall enough;
            // otherwise, if the third column is free, it moves there.
            int rowX = pad, rowY = 4 + rowPitch * 2 + 2,
                rowRight = bounds.Width - pad;
            // When the married row has no line of its own and the grade column is empty, the row
            // starts in the third column of the second row, level with the fields there.
            if (!marriedRowFits && !gradeShown)
            {
                rowX = pad + 2 * (col + gap);
                rowY = 4 + rowPitch + labelH;
                rowRight = bounds.Width - pad;
            }
            if (_married != null)
            {
                // Married and its partner label size to their text. _marriedTo gets no position
                // here. The spouse name runs from rowX to the card's right padding, at least 80 px
                // wide and one box high. LayOutSpouseRow runs after these are set.
                _married.AutoSize = true;
                _married.MaximumSize = Size.Empty;
                _married.Font = new Font("Segoe UI", 12f);
                _married.Location = new Point(rowX, rowY);
            }
            if (_marriedTo != null)
            {
                _marriedTo.AutoSize = true;
                _marriedTo.MaximumSize = Size.Empty;
                _marriedTo.Font = new Font("Segoe UI", 12f);
            }
            if (_spouseName != null)
            {
                _spouseName.Font = new Font("Segoe UI", 12f);
                _spouseName.SetBounds(rowX, rowY, Math.Max(80, rowRight - rowX), boxH);
            }
            LayOutSpouseRow();
        }
    }
}
