/*
 * A modal dialog, built entirely in code, collects a collection name and a free-text tag string.
 * Callers normally go through TryEdit, which sets the window and header titles for add or rename,
 * prefills both boxes, shows the form owned by the caller, and returns the trimmed name and raw
 * tag text only when the dialog ends with OK. Save and the Enter key both lead to TryClose, which
 * keeps the dialog open until the name is non-blank and MediaTagText.HasAny accepts the tags.
 * Cancel and Escape close the dialog with a Cancel result.
 */
using PrineZo.UI;
using System.Drawing;
using System.Windows.Forms;

namespace PrineZo;

/// <summary>
/// Gives a new or renamed custom collection a name and keywords. The keywords become the collection's tags, which
/// both surface it in the slide library and decide which songs it holds — so a collection can never exist named but
/// untagged.
/// </summary>
public sealed class FormMediaCollection : Form
{
    private readonly TextBox _name = new();
    private readonly TextBox _tags = new();

    public FormMediaCollection()
    {
        LorleVelToolTips.Set(_name, "MediaCollection_TextBoxCollectionName_ToolTip");
        LorleVelToolTips.Set(_tags, "MediaCollection_TextBoxCollectionTags_ToolTip");
        LorleVelToolTips.Attach(this);
        Text = Strings.MediaLibrary_CollectionAddTitle;
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        ShowIcon = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
        ClientSize = new Size(560, 280);
        BackColor = RockTheme.Page;
        Font = new Font("Segoe UI", 12f);
        // Together with the 96 DPI AutoScaleDimensions below, this treats every coordinate as
        // authored at 96 DPI, so on a 144 DPI display the 560-pixel client width becomes 840.
        AutoScaleMode = AutoScaleMode.Dpi;
        AutoScaleDimensions = new SizeF(96f, 96f);

        var header = new RockHeaderBar { Dock = DockStyle.Top, Height = 64 };
        header.Controls.Add(new Label
        {
            Name = "LabelBrand",
            Text = Strings.MediaLibrary_LabelBrand_Text,
            Font = new Font("Segoe UI Semibold", 16f),
            ForeColor = RockTheme.HeaderText,
            BackColor = RockTheme.Header,
            Location = new Point(20, 16),
            Size = new Size(200, 32),
        });
        // TryEdit finds this label by its Name to replace the title, so renaming it would silently
        // leave the header saying "add" during a rename.
        var title = new Label
        {
            Name = "LabelPageTitle",
            Text = Strings.MediaLibrary_CollectionAddTitle,
            Font = new Font("Segoe UI Semibold", 18f),
            ForeColor = RockTheme.HeaderText,
            BackColor = RockTheme.Header,
            TextAlign = ContentAlignment.MiddleRight,
            Location = new Point(220, 12),
            Size = new Size(320, 40),
        };
        header.Controls.Add(title);

        var labelName = new Label { Text = Strings.MediaLibrary_CollectionName, Location = new Point(24, 84), Size = new Size(120, 28) };
        _name.Name = "TextBoxCollectionName";
        _name.Location = new Point(150, 82);
        _name.Size = new Size(386, 29);
        // MaxLength only limits typing, so text that TryEdit assigns in code is not cut to 100
        // characters.
        _name.MaxLength = 100;

        var labelTags = new Label { Text = Strings.MediaLibrary_LabelTagsCaption_Text, Location = new Point(24, 128), Size = new Size(120, 28) };
        _tags.Name = "TextBoxCollectionTags";
        _tags.Location = new Point(150, 126);
        _tags.Size = new Size(386, 29);
        _tags.PlaceholderText = Strings.MediaLibrary_TagsPlaceholder;
        _tags.MaxLength = 500;

        // This shows the same string that TryClose displays when the tags are missing, so the rule
        // is visible before the user saves.
        var labelRule = new Label
        {
            Text = Strings.MediaLibrary_CollectionNeedTag,
            Location = new Point(24, 164),
            Size = new Size(512, 48),
        };

        var bottombar = new RockBottomBar { Dock = DockStyle.Bottom, Height = 72 };
        var buttonSaveCollection = new RockPillButton
        {
            Name = "ButtonSaveCollection",
            Text = Strings.MediaLibrary_ButtonSave_Text,
            CenterText = true,
            IsPrimary = true,
            ForeColor = Color.White,
            Location = new Point(248, 12),
            Size = new Size(140, 48),
            Font = new Font("Segoe UI Semibold", 15f),
        };
        LorleVelToolTips.Set(buttonSaveCollection, "MediaCollection_ButtonSaveCollection_ToolTip");
        // The button sets no DialogResult of its own, so clicking it closes nothing by itself;
        // TryClose decides whether the dialog ends.
        buttonSaveCollection.Click += (_, _) => TryClose();

        var buttonCancel = new RockPillButton
        {
            Name = "ButtonCancelCollection",
            Text = Strings.MediaLibrary_ButtonCancelLink_Text,
            CenterText = true,
            IsLight = true,
            Location = new Point(400, 12),
            Size = new Size(140, 48),
            Font = new Font("Segoe UI Semibold", 15f),
        };
        LorleVelToolTips.Set(buttonCancel, "MediaCollection_ButtonCancelCollection_ToolTip");
        buttonCancel.Click += (_, _) => { DialogResult = DialogResult.Cancel; Close(); };

        bottombar.Controls.Add(buttonCancel);
        bottombar.Controls.Add(buttonSaveCollection);

        Controls.Add(header);
        Controls.Add(labelName);
        Controls.Add(_name);
        Controls.Add(labelTags);
        Controls.Add(_tags);
        Controls.Add(labelRule);
        Controls.Add(bottombar);

        // Both text boxes are single-line, so pressing Enter in either one clicks Save and runs
        // the same validation as a mouse click.
        AcceptButton = buttonSaveCollection;
        CancelButton = buttonCancel;
        RockMnemonic.Apply(this);
        // Focus is set on Shown rather than in the constructor because a control can only take
        // focus once its window is visible.
        Shown += (_, _) => { if (_name.Visible && _name.Enabled) { _name.Focus(); } };
    }

    /// <summary>
    /// Opens <see cref="FormMediaCollection"/> with sample values for screen checks (<see cref="ScreenCheck"/>).
    /// </summary>
    public static Form OpenForScreenCheck()
    {
        FormMediaCollection frm = new FormMediaCollection();
        frm._name.Text = "Hymns";
        frm._tags.Text = "hymn, congregational";
        return frm;
    }

    /// <summary>
    /// Only the name is trimmed. The tag text is passed on raw, and its parsing is left to
    /// MediaTagText and the caller.
    /// </summary>
    public string CollectionName => _name.Text.Trim();

    public string TagsText => _tags.Text;

    /// <summary>
    /// Shows the dialog to add or rename a collection. <c>savedName</c> and <c>savedTags</c> are the submitted
    /// values when this returns true.
    /// </summary>
    public static bool TryEdit(Form? owner, bool rename, string name, string tags, out string savedName, out string savedTags)
    {
        savedName = "";
        savedTags = "";
        // The form is disposed when this method returns, so the values are copied into the out
        // parameters before that happens.
        using var form = new FormMediaCollection();
        string title = rename ? Strings.MediaLibrary_CollectionRenameTitle : Strings.MediaLibrary_CollectionAddTitle;
        form.Text = title;
        // The title label is a child of the header bar, not of the form, so the search descends
        // one level into each RockHeaderBar.
        foreach (Control control in form.Controls)
        {
            if (control is RockHeaderBar header)
            {
                foreach (Control inner in header.Controls)
                {
                    if (inner.Name == "LabelPageTitle")
                    {
                        inner.Text = title;
                    }
                }
            }
        }
        form._name.Text = name ?? "";
        form._tags.Text = tags ?? "";
        // Any result other than OK, including closing with the title-bar X, returns false and
        // leaves both outputs as empty strings.
        if (OwnedDialog.Show(owner, form) != DialogResult.OK)
        {
            return false;
        }

        savedName = form.CollectionName;
        savedTags = form.TagsText;
        return true;
    }

    private void TryClose()
    {
        // A name made only of spaces, such as "   ", trims to length 0 and is rejected the same as
        // an empty one.
        if (_name.Text.Trim().Length == 0)
        {
            OwnedDialog.ShowMessage(this, Strings.MediaLibrary_CollectionNeedName, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            if (_name.Visible && _name.Enabled)
            {
                _name.Focus();
            }
            return;
        }

        // Whether the text holds a usable tag is decided entirely by MediaTagText.HasAny, not by
        // checking the text for emptiness here.
        if (!MediaTagText.HasAny(_tags.Text))
        {
            OwnedDialog.ShowMessage(this, Strings.MediaLibrary_CollectionNeedTag, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            if (_tags.Visible && _tags.Enabled)
            {
                _tags.Focus();
            }
            return;
        }

        DialogResult = DialogResult.OK;
        Close();
    }
}
