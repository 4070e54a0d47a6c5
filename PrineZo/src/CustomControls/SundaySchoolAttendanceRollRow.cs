/*
 * One attendance roll row: a name label beside Present and Absent pill buttons that act as a
 * two-way toggle. Bind sets the person and starting state, each click goes through ApplyPresent,
 * and callers read PersonId, IsVisitor and Present back.
 */
using System.ComponentModel;
using PrineZo.UI;

namespace PrineZo.CustomControls;

public class SundaySchoolAttendanceRollRow : UserControl
{
    private IContainer components;
    private Label LabelName;
    private RockPillButton ButtonPresent;
    private RockPillButton ButtonAbsent;

    public SundaySchoolAttendanceRollRow()
    {
        InitializeComponent();
        LorleVelToolTips.Attach(this);
        RockMnemonic.Apply(this);
    }

    public int PersonId { get; private set; }

    public string PersonName { get; private set; } = string.Empty;

    public bool IsVisitor { get; private set; }

    public bool Present { get; private set; }

    /// <summary>
    /// Null name and caption become empty strings; the label shows caption, which can differ from
    /// PersonName.
    /// </summary>
    public void Bind(int personId, string personName, string caption, bool present, bool isVisitor)
    {
        PersonId = personId;
        PersonName = personName ?? string.Empty;
        IsVisitor = isVisitor;
        LabelName.Text = caption ?? string.Empty;
        ApplyPresent(present);
    }

    private void ButtonPresent_Click(object sender, EventArgs e)
    {
        ApplyPresent(true);
    }

    private void ButtonAbsent_Click(object sender, EventArgs e)
    {
        ApplyPresent(false);
    }

    private void ApplyPresent(bool present)
    {
        Present = present;
        // Absent is painted with the inverse flag, so exactly one of the two buttons is selected
        // at a time.
        PaintToggle(ButtonPresent, present, false);
        PaintToggle(ButtonAbsent, !present, true);
    }

    private static void PaintToggle(RockPillButton button, bool selected, bool danger)
    {
        button.CenterText = true;
        // A selected normal button turns primary and a selected danger button turns danger; an
        // unselected one goes light with header-colored text, and white text appears only when
        // selected.
        button.IsPrimary = selected && !danger;
        button.IsDanger = selected && danger;
        button.IsLight = !selected;
        button.ForeColor = selected ? Color.White : RockTheme.Header;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components is not null)
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        LabelName = new Label();
        ButtonPresent = new RockPillButton();
        ButtonAbsent = new RockPillButton();
        SuspendLayout();
        // 
        // LabelName
        // 
        LabelName.AutoSize = false;
        LabelName.Font = new Font("Segoe UI", 18F);
        LabelName.Location = new Point(8, 16);
        LabelName.Name = "LabelName";
        LabelName.Size = new Size(450, 40);
        LabelName.TabIndex = 0;
        LabelName.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // ButtonPresent
        // 
        ButtonPresent.CenterText = true;
        ButtonPresent.IsLight = true;
        ButtonPresent.ForeColor = RockTheme.Header;
        ButtonPresent.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonPresent.Location = new Point(470, 8);
        ButtonPresent.Name = "ButtonPresent";
        ButtonPresent.Size = new Size(160, 48);
        ButtonPresent.TabIndex = 1;
        ButtonPresent.Text = Strings.SundaySchoolAttendanceRollRow_ButtonPresent_Text;
        ButtonPresent.Click += ButtonPresent_Click;
        // 
        // ButtonAbsent
        // 
        ButtonAbsent.CenterText = true;
        ButtonAbsent.IsLight = true;
        ButtonAbsent.ForeColor = RockTheme.Header;
        ButtonAbsent.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonAbsent.Location = new Point(630, 8);
        ButtonAbsent.Name = "ButtonAbsent";
        ButtonAbsent.Size = new Size(160, 48);
        ButtonAbsent.TabIndex = 2;
        ButtonAbsent.Text = Strings.SundaySchoolAttendanceRollRow_ButtonAbsent_Text;
        ButtonAbsent.Click += ButtonAbsent_Click;
        // 
        // SundaySchoolAttendanceRollRow
        // 
        AutoScaleMode = AutoScaleMode.None;
        Controls.Add(LabelName);
        Controls.Add(ButtonPresent);
        Controls.Add(ButtonAbsent);
        Name = "SundaySchoolAttendanceRollRow";
        Size = new Size(790, 72);
        ResumeLayout(false);
    }
}
