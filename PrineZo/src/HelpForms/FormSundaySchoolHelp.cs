/*
 * Shows one of four fixed Sunday School help texts in a read-only text box and maps the chosen
 * text to a user-manual section name. The constructor picks the text, falling back to the class
 * help on blank input, and resolves the section. It then loads the displayed text and figures for
 * that section and wires the ask button. The buttons afterwards reuse the stored section name and
 * the box's current text. Section lookup compares string values, so only passing one of the public
 * constants selects a section other than Classes.
 */
using System;
using System.Windows.Forms;

namespace PrineZo.HelpForms;

/// <summary>
/// Help dialog for the Sunday School class, attendance, visitor and report screens.
/// </summary>
public partial class FormSundaySchoolHelp : Form
{
    /// <summary>
    /// Callers pass one of these constants to choose which screen's help appears; the parameterless
    /// constructor uses this one.
    /// </summary>
    public const string ClassHelpText =
        "Sunday School\r\n\r\n" +
        "Choose a class in the list to load it.\r\n\r\n" +
        "Name is required. It must be different from every other class. Capitalization does not matter.\r\n\r\n" +
        "Linked room picks an active Facilities room and fills Building and Room. You can still type a building and room. Choose \"(No linked room)\" to keep only the typed location.\r\n\r\n" +
        "Description, youngest age, and oldest age are optional. Leave an age blank when you do not use it. Active means the class is offered.\r\n\r\n" +
        "Add New saves a new class. Update saves the selected class. Delete removes it after you confirm, including its teachers, enrollment, attendance, and class counts. Clear blanks the form.\r\n\r\n" +
        "Teachers: save the class first, search people, choose Lead or Assistant, and Add. Remove drops the selected teacher.\r\n\r\n" +
        "Members: search a person and Add, or search a family and add everyone in that family. End enrollment marks the selected member inactive and keeps past attendance. People of any age can be enrolled. The children's check-in list is separate.\r\n\r\n" +
        "Roster prints the class, room, teachers, and active members with age and phone.\r\n\r\n" +
        "Attendance opens a roll for the class. The date starts on today when today is Sunday, otherwise the most recent Sunday.\r\n\r\n" +
        "Enter class count stores one number for each class on the date you pick. It is not the class roll. Visitors stay beside the class count and are not added into the Sunday School total.\r\n\r\n" +
        "Reports opens attendance for a date range, members absent 3 of the last 4 Sundays (you can change those numbers), and people who are not enrolled. Enroll in this class adds the selected person to the class you chose. All classes cannot be used for enroll.\r\n\r\n" +
        "Child check-in can remember the Sunday School class chosen for that child. That does not enroll the child.\r\n\r\n" +
        "Prayer Requests opens the prayer requests for this class. A request stays off the list until a teacher, the class Prayer Requests person, staff, or an administrator presses Approve. The Prayer Requests teacher role gives a person that job without making them a teacher. Print the handout leaves private requests off until that switch is turned off.\r\n\r\n" +
        "Neighborhood canvass opens the church map. Streets can be given to a class, and a teacher can split those streets among teams.";

    public const string AttendanceHelpText =
        "Sunday School attendance\r\n\r\n" +
        "Choose the class and the Sunday. The date starts on today when today is Sunday, otherwise the most recent Sunday.\r\n\r\n" +
        "Each active member has Present and Absent. If this Sunday has not been saved, everyone starts Absent.\r\n\r\n" +
        "Save stores the roll. Print roll prints the marks you see, including visitors. Blank roll prints enrolled members with empty Present and Absent boxes.\r\n\r\n" +
        "Add Visitor searches people first. If no one matches, enter a first and last name. That creates a person in the Guests family and marks them present for this Sunday only. Visitors are not enrolled. They show on that day's roll.\r\n\r\n" +
        "Change the date or class to load that roll. Enroll people on the Sunday School class form.";

    public const string VisitorHelpText =
        "Add a visitor\r\n\r\n" +
        "Type a name in Search, or type a first or last name in the boxes at the bottom. Two letters fill the result list.\r\n\r\n" +
        "Choose a person and Add selected. That marks them present for this Sunday only. It does not enroll them.\r\n\r\n" +
        "If no one matches, enter a first and last name and choose Create visitor. The person is stored in the Guests family. Phone is optional.\r\n\r\n" +
        "Close leaves the roll unchanged.";

    public const string ReportsHelpText =
        "Sunday School reports\r\n\r\n" +
        "Attendance range: choose a class or all classes, and a from and to date. Show lists each person with present count, sessions, and percent, then each session's present count and head count. Print uses the same numbers.\r\n\r\n" +
        "Absentees: members absent the number you set, out of the last number of Sundays that class actually met. The default is 3 of 4. The list shows phone and email. Print uses the same list.\r\n\r\n" +
        "Not enrolled: people in families who are not actively enrolled in any class. Check \"Only people in this class's age range\" to use that class's youngest and oldest age. People with no birth date stay on the list. Choose one class, select a person, and Enroll in this class. All classes cannot be used for enroll.";

    /// <summary>
    /// Set once in the constructor and read again by the User Manual button, so the PDF opens at
    /// the same section whose help is shown.
    /// </summary>
    private readonly string _manualSection;

    public FormSundaySchoolHelp()
        : this(ClassHelpText)
    {
    }

    public FormSundaySchoolHelp(string helpText)
    {
        // Must run first, because every following call reads controls that it creates.
        InitializeComponent();
        PrineZo.UI.LorleVelToolTips.Attach(this);
        PrineZo.UI.RockMnemonic.Apply(this);
        // Null, empty or whitespace-only input falls back to the class help; for example, passing
        // "  " shows the Classes text and section.
        var text = string.IsNullOrWhiteSpace(helpText) ? ClassHelpText : helpText;
        // The section is resolved from the chosen constant rather than from the box, because the
        // text shown after the next step may differ from the constant.
        _manualSection = SectionFor(text);
        RichTextBoxSundaySchoolHelp.Text = UserManualLanguage.TextFor(_manualSection, text);
        // Runs after Text is assigned, since assigning Text to a RichTextBox replaces all of its
        // existing content.
        HelpManualFigures.Append(RichTextBoxSundaySchoolHelp, _manualSection);
        HelpAsk.Apply(ButtonAskLorleVel, RichTextBoxSundaySchoolHelp);
    }

    /// <summary>
    /// Checks each help constant in turn with value equality and returns on the first match; any
    /// other string, including custom help text, maps to "Classes". For example, VisitorHelpText
    /// returns "Add a visitor for one Sunday".
    /// </summary>
    private static string SectionFor(string helpText)
    {
        if (helpText == AttendanceHelpText)
        {
            return "Attendance";
        }
        if (helpText == VisitorHelpText)
        {
            return "Add a visitor for one Sunday";
        }
        if (helpText == ReportsHelpText)
        {
            return "Reports";
        }
        return "Classes";
    }

    private void ButtonSundaySchoolHelpAnnunciate_Click(object sender, EventArgs e)
    {
        // Passes the text currently in the box, so what is read aloud matches what is on screen.
        HelpAnnunciator.Toggle(ButtonSundaySchoolHelpAnnunciate, RichTextBoxSundaySchoolHelp.Text, null);
    }

    private void ButtonSundaySchoolHelpClose_Click(object sender, EventArgs e)
    {
        // Speech is stopped before closing. Pressing Escape also reaches this handler, because
        // this button is the form's CancelButton.
        FormVoiceSupport.Instance.StopSpeaking();
        Close();
    }

    private void ButtonUserManual_Click(object sender, EventArgs e)
    {
        // Uses the section resolved in the constructor, so a dialog opened with AttendanceHelpText
        // opens the manual at "Attendance".
        UserManualPdf.OpenSection(_manualSection);
    }

    private void ButtonAskLorleVel_Click(object sender, EventArgs e)
    {
        // This form is passed as the owner of the ask dialog.
        FormAskLorleVel.Show(this);
    }
}
