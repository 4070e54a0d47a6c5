/*
 * Builds the editing control for one sermon row, whose inputs depend on the row kind. Passage and
 * Topical rows get a reference line and a captioned body box, and Passage rows also get a
 * cross-reference line. Every other kind gets a multiline body with a microphone, and Scene rows
 * add a picture chooser and title. The constructor creates only the controls its kind needs, then
 * calls Fit. Fit measures captions and buttons, asks SermonFormatRowLayout.Place for a plan, and
 * copies the plan's boxes and height onto the controls. Edits and button clicks surface as events,
 * and LoadRow fills the fields with Changed muted.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo;

public sealed class SermonFormatRowEditor : UserControl
{
    /// <summary>
    /// Fixed at construction; the constructor and Fit both branch on it, so the controls built and
    /// the boxes Fit assigns follow the same kind.
    /// </summary>
    readonly SermonFormatRowKind _kind;
    readonly TextBox _primary = new TextBox();
    readonly TextBox? _secondary;
    readonly TextBox? _extra;
    /// <summary>
    /// _mic dictates into _primary for kinds without a reference line; _bodyMic, made by BodyBox,
    /// dictates into the secondary box of Passage and Topical rows, so each row gets exactly one of
    /// the two.
    /// </summary>
    readonly RockPillButton? _mic;
    RockPillButton? _bodyMic;
    readonly Label? _picture;
    Label? _referenceLabel;
    Label? _bodyLabel;
    Label? _extraLabel;
    readonly Label _heading = new Label();
    readonly RockPillButton _remove = new RockPillButton();
    RockPillButton? _pictureButton;
    /// <summary>
    /// True only while LoadRow writes the fields, so TextChanged events raised by those writes do
    /// not reach Changed.
    /// </summary>
    bool _filling;
    public event Action? Changed;
    public event Action? RemoveRequested;
    /// <summary>
    /// Carries the pressed microphone and the text box that should receive dictated text, so one
    /// handler serves either microphone.
    /// </summary>
    public event Action<RockPillButton, TextBox>? DictateRequested;
    /// <summary>
    /// Raised only from the picture button, which exists only on Scene rows.
    /// </summary>
    public event Action<Button>? PictureRequested;
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string PrimaryText { get => _primary.Text ?? string.Empty; set => _primary.Text = value ?? string.Empty; }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string SecondaryText { get => _secondary?.Text ?? string.Empty; set { if (_secondary != null) _secondary.Text = value ?? string.Empty; } }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string ExtraText { get => _extra?.Text ?? string.Empty; set { if (_extra != null) _extra.Text = value ?? string.Empty; } }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int MediaId { get; set; }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string PictureTitle { get => _picture?.Text ?? string.Empty; set { if (_picture != null) _picture.Text = value ?? string.Empty; } }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool AllowRemove { get => _remove.Visible; set => _remove.Visible = value; }
    public SermonFormatRowEditor(SermonFormatRowKind kind)
    {
        LorleVelToolTips.Set(_primary, "SermonFormatRowEditor_Primary_ToolTip", false);
        LorleVelToolTips.Set(_remove, "SermonFormatRowEditor_ButtonRemove_ToolTip", false);
        LorleVelToolTips.Attach(this);
        _kind = kind;
        // The literal positions and heights set below are interim: the Fit call near the end
        // replaces the bounds of each control that receives a non-empty box and sets the final
        // Height.
        Width = 960;
        BackColor = RockTheme.Page;
        _heading.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        _heading.Location = new Point(8, 4);
        _heading.Size = new Size(680, 24);
        Controls.Add(_heading);
        _remove.Text = Strings.SermonSubPointEditor_ButtonRemove_Text;
        StyleLight(_remove);
        _remove.Location = new Point(820, 0);
        _remove.Size = new Size(120, 36);
        _remove.Click += (_, _) => RemoveRequested?.Invoke();
        Controls.Add(_remove);
        // Passage and Topical put the primary text in a one-line reference field under a caption;
        // other kinds make it a multiline body with its own microphone.
        if (kind == SermonFormatRowKind.Passage || kind == SermonFormatRowKind.Topical)
        {
            _referenceLabel = new Label { Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0), Location = new Point(8, 44), Size = new Size(120, 24), Text = Strings.SermonRow_Reference, BackColor = Color.Transparent, AutoEllipsis = true };
            Controls.Add(_referenceLabel);
            _primary.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            _primary.Location = new Point(140, 40);
            _primary.Size = new Size(660, 29);
            Controls.Add(_primary);
        }
        else
        {
            _primary.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            _primary.Location = new Point(8, 40);
            _primary.Multiline = true;
            _primary.ScrollBars = ScrollBars.Vertical;
            _primary.Size = new Size(800, 72);
            Controls.Add(_primary);
            _mic = MicButton(new Point(820, 40));
            _mic.Click += (_, _) => DictateRequested?.Invoke(_mic, _primary);
            Controls.Add(_mic);
        }
        // Only Passage gets the extra cross-reference line; Topical gets just the body box, and
        // Scene adds the picture button and title label.
        if (kind == SermonFormatRowKind.Passage)
        {
            _secondary = BodyBox(Strings.SermonRow_Explanation, 76, 100);
            _extra = LineBox(Strings.SermonRow_CrossReference, 176);
            Height = 220;
        }
        else if (kind == SermonFormatRowKind.Topical)
        {
            _secondary = BodyBox(Strings.SermonRow_Note, 76, 100);
            Height = 210;
        }
        else if (kind == SermonFormatRowKind.Scene)
        {
            _pictureButton = new RockPillButton { Text = Strings.SermonRow_ChoosePicture };
            LorleVelToolTips.Set(_pictureButton, "SermonFormatRowEditor_ButtonPicture_ToolTip", false);
            StyleLight(_pictureButton);
            _pictureButton.Location = new Point(8, 124);
            _pictureButton.Size = new Size(180, 36);
            _pictureButton.Click += (_, _) => PictureRequested?.Invoke(_pictureButton);
            Controls.Add(_pictureButton);
            _picture = new Label { Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0), Location = new Point(200, 130), Size = new Size(740, 24) };
            Controls.Add(_picture);
            Height = 176;
        }
        else
        {
            Height = 128;
        }
        _heading.BackColor = Color.Transparent;
        _heading.AutoEllipsis = true;
        Margin = Padding.Empty;
        // Lays the row out at 960 pixels with a 120-pixel microphone, 24-pixel labels, 32-pixel
        // lines, 64-pixel multiline boxes, 36-pixel buttons and 8-pixel gaps.
        Fit(Width, 120, 24, 32, 64, 36, 8);
        // Edits go through NotifyChanged instead of raising Changed directly, so LoadRow can
        // suppress them.
        _primary.TextChanged += (_, _) => NotifyChanged();
        if (_secondary != null) _secondary.TextChanged += (_, _) => NotifyChanged();
        if (_extra != null) _extra.TextChanged += (_, _) => NotifyChanged();
    }
    /// <summary>
    /// Creates the captioned multiline box and its microphone, keeping the caption and microphone
    /// in fields for Fit to position; the returned box becomes _secondary.
    /// </summary>
    TextBox BodyBox(string caption, int labelTop, int boxTop)
    {
        _bodyLabel = new Label { Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0), Location = new Point(8, labelTop), Size = new Size(200, 24), Text = caption, BackColor = Color.Transparent, AutoEllipsis = true };
        Controls.Add(_bodyLabel);
        var box = new TextBox { Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0), Location = new Point(8, boxTop), Multiline = true, ScrollBars = ScrollBars.Vertical, Size = new Size(800, 64) };
        LorleVelToolTips.Set(box, "SermonFormatRowEditor_Box_ToolTip", false);
        Controls.Add(box);
        _bodyMic = MicButton(new Point(820, boxTop));
        _bodyMic.Click += (_, _) => DictateRequested?.Invoke(_bodyMic, box);
        Controls.Add(_bodyMic);
        return box;
    }
    /// <summary>
    /// Creates the captioned one-line cross-reference box; the caption stays in a field for Fit,
    /// and the box is returned as _extra.
    /// </summary>
    TextBox LineBox(string caption, int top)
    {
        _extraLabel = new Label { Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0), Location = new Point(8, top), Size = new Size(150, 24), Text = caption, BackColor = Color.Transparent, AutoEllipsis = true };
        Controls.Add(_extraLabel);
        var box = new TextBox { Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0), Location = new Point(168, top - 4), Size = new Size(640, 29) };
        LorleVelToolTips.Set(box, "SermonFormatRowEditor_ButtonBox_ToolTip_2", false);
        Controls.Add(box);
        return box;
    }
    /// <summary>
    /// Builds both microphone buttons the same way; each caller wires the click to its own text
    /// box.
    /// </summary>
    static RockPillButton MicButton(Point location)
    {
        var button = new RockPillButton { Text = Strings.SermonEntry_ButtonMicScripture_Text, Location = location, Size = new Size(120, 36) };
        LorleVelToolTips.Set(button, "SermonFormatRowEditor_Button_ToolTip", false);
        StyleLight(button);
        MicGlyph.ShowReady(button);
        return button;
    }
    static void StyleLight(RockPillButton button)
    {
        button.BackColor = Color.WhiteSmoke;
        button.FlatStyle = FlatStyle.Popup;
        button.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        button.CenterText = true;
        button.IsLight = true;
        button.ForeColor = RockTheme.Header;
        button.UseVisualStyleBackColor = false;
    }
    /// <summary>
    /// Gives the single-line pixel width of the control's text plus 4, or 0 for a null control or
    /// empty text, which the layout raises to at least 1 pixel.
    /// </summary>
    static int Measure(Control? control)
    {
        if (control == null || string.IsNullOrEmpty(control.Text)) return 0;
        return TextRenderer.MeasureText(control.Text, control.Font, new Size(int.MaxValue, int.MaxValue), TextFormatFlags.Left | TextFormatFlags.SingleLine | TextFormatFlags.NoPadding).Width + 4;
    }
    /// <summary>
    /// Each call recomputes every box from the current texts and remove-button visibility, so it
    /// can be repeated at another width.
    /// </summary>
    public void Fit(int width, int micWidth, int labelHeight, int lineHeight, int multilineHeight, int buttonHeight, int gap)
    {
        // A width below 1 becomes 1, so the layout never receives zero or negative width.
        if (width < 1) width = 1;
        Width = width;
        // The picture button is the larger of its current width and its text width plus 28 pixels;
        // rows without it pass 0.
        int pictureWidth = _pictureButton == null ? 0 : Math.Max(_pictureButton.Width, Measure(_pictureButton) + 28);
        // Remove gets the microphone width (120 when buttonHeight is not positive) unless its text
        // plus 28 is wider, and 0 when hidden, which lets content span the full width.
        var input = new SermonFormatRowLayout.Input
        {
            Kind = _kind,
            Width = width,
            HeadingTextWidth = Measure(_heading),
            RemoveWidth = _remove.Visible ? Math.Max(buttonHeight > 0 ? micWidth : 120, Measure(_remove) + 28) : 0,
            ReferenceTextWidth = Measure(_referenceLabel),
            BodyTextWidth = Measure(_bodyLabel),
            ExtraTextWidth = Measure(_extraLabel),
            MicWidth = micWidth,
            PictureWidth = pictureWidth,
            LabelHeight = labelHeight,
            LineHeight = lineHeight,
            MultilineHeight = multilineHeight,
            ButtonHeight = buttonHeight,
            Gap = gap
        };
        var plan = SermonFormatRowLayout.Place(input);
        Place(_heading, plan.Heading);
        Place(_remove, plan.Remove);
        Place(_referenceLabel, plan.ReferenceLabel);
        Place(_bodyLabel, plan.BodyLabel);
        Place(_extraLabel, plan.ExtraLabel);
        Place(_pictureButton, plan.PictureButton);
        Place(_picture, plan.PictureTitle);
        // The plan names boxes by role: Passage and Topical put the primary text in the reference
        // field and the secondary box in the body field, while other kinds put the primary text in
        // the body field.
        if (_kind == SermonFormatRowKind.Passage || _kind == SermonFormatRowKind.Topical)
        {
            Place(_primary, plan.ReferenceField);
            Place(_secondary, plan.BodyField);
            Place(_bodyMic, plan.Mic);
            Place(_extra, plan.ExtraField);
        }
        else
        {
            Place(_primary, plan.BodyField);
            Place(_mic, plan.Mic);
        }
        // Height stays at least 1 even if the plan yields less.
        Height = Math.Max(plan.Height, 1);
    }
    /// <summary>
    /// Controls this kind never created and boxes the plan left empty are skipped, so those keep
    /// their current bounds.
    /// </summary>
    static void Place(Control? control, SermonEntrySectionLayout.Box box)
    {
        if (control == null || box.IsEmpty) return;
        control.SetBounds(box.X, box.Y, box.Width, box.Height);
        // Labels lose AutoSize so their text does not resize them away from the bounds just set;
        // long captions are cut with an ellipsis instead.
        if (control is Label label) { label.AutoSize = false; label.BackColor = Color.Transparent; label.AutoEllipsis = true; }
    }
    /// <summary>
    /// Produces the kind's noun plus the number, e.g. 3 gives the noun followed by " 3". Topical
    /// shares the passage noun, and Slide and any other kind use the slide noun. Fit measures the
    /// heading, so a heading set after the last Fit keeps the width measured then.
    /// </summary>
    public void SetHeading(int number)
    {
        string noun = _kind switch
        {
            SermonFormatRowKind.Passage => Strings.SermonRow_Passage,
            SermonFormatRowKind.Topical => Strings.SermonRow_Passage,
            SermonFormatRowKind.Scene => Strings.SermonRow_Scene,
            _ => Strings.SermonRow_Slide
        };
        _heading.Text = noun + " " + number;
    }
    /// <summary>
    /// Null arguments become empty strings; values for boxes this kind lacks are dropped by the
    /// property setters.
    /// </summary>
    public void LoadRow(string primary, string secondary, string extra, int mediaId, string picture)
    {
        // Set around all the writes so none of their TextChanged events raises Changed.
        _filling = true;
        PrimaryText = primary ?? string.Empty;
        SecondaryText = secondary ?? string.Empty;
        ExtraText = extra ?? string.Empty;
        MediaId = mediaId;
        PictureTitle = picture ?? string.Empty;
        _filling = false;
    }
    /// <summary>
    /// Raises Changed unless LoadRow is filling the fields.
    /// </summary>
    void NotifyChanged()
    {
        if (_filling) return;
        Changed?.Invoke();
    }
}
