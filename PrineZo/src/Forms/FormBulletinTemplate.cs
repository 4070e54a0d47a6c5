/*
 * Keeps a private working list of bulletin items, seeded in the constructor from the stored items
 * or, when there are none, from the defaults. Add, remove and move each change that list first and
 * then call BindGrid, which rebuilds the grid so that grid row i always shows list item i; remove
 * and move depend on this when they read the current row index. Save passes the list to
 * SaveChurchAsync and closes with OK only when the result is Saved. Any other result shows a
 * warning and leaves the form open for another try.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using PrineZo.UI;
using PrineZo.Security;

namespace PrineZo.Forms
{
    /// <summary>
    /// Edits the church's announcement list template (the Bulletin). Each item has a title and
    /// an optional fixed text. Items can be added, removed and reordered, and the list is saved
    /// to the church's service template.
    /// </summary>
    public partial class FormBulletinTemplate : Form
    {
        private readonly string _path;
        /// <summary>
        /// Working copy whose order is both the display order and the saved order.
        /// </summary>
        private readonly List<BulletinTemplateItem> _items = new List<BulletinTemplateItem>();

        public FormBulletinTemplate(
            string path,
            IReadOnlyList<BulletinTemplateItem> stored,
            IReadOnlyList<BulletinTemplateItem> defaults)
        {
            _path = path ?? string.Empty;
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
            // Escape closes the form.
            CancelButton = ButtonClose;
            GridItems.Columns.Add("Item", Strings.Get("BulletinTemplate_ColumnItem"));
            GridItems.Columns.Add("Fixed", Strings.Get("BulletinTemplate_ColumnFixed"));
            GridItems.Columns[1].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

            // The stored list wins only when it is non-null and non-empty, so an empty stored list
            // falls back to the defaults. If both are null, the form starts with no items.
            IReadOnlyList<BulletinTemplateItem> source = stored != null && stored.Count > 0 ? stored : defaults;
            if (source != null)
            {
                foreach (BulletinTemplateItem item in source)
                {
                    // Skip null entries and copy each item so edits never touch the caller's list.
                    if (item != null)
                    {
                        _items.Add(new BulletinTemplateItem { Title = item.Title, FixedText = item.FixedText });
                    }
                }
            }

            BindGrid();
        }

        private void ButtonHelp_Click(object sender, System.EventArgs e)
        {
            HelpForms.FormGeneralHelp.Show(
                this,
                Strings.Get("BulletinTemplate_HelpTopic"),
                Strings.Get("BulletinTemplate_HelpBody"),
                "Announcements",
                null,
                null);
        }

        private void ButtonClose_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private async void ButtonSave_Click(object sender, EventArgs e)
        {
            // Only users allowed to update the Bulletin may save.
            if (!UserContext.CanUpdate("Bulletin"))
            {
                return;
            }

            // Returns when a save is already under way (the button is disabled while awaiting) or
            // the form has been disposed.
            if (!ButtonSave.Enabled || IsDisposed)
            {
                return;
            }

            string originalText = ButtonSave.Text;
            ButtonSave.Enabled = false;
            ButtonSave.Text = Strings.Get("Worship_TemplateSaving");
            try
            {
                // ConfigureAwait(true) resumes on the UI thread, so the controls and dialogs below
                // can be touched safely.
                WorshipTemplateSaveResult result = await WorshipServiceTemplateDatabase.Instance
                    .SaveChurchAsync(_items)
                    .ConfigureAwait(true);

                // The form may have been closed while the save was awaited.
                if (IsDisposed)
                {
                    return;
                }

                // Unreachable gets its own message. Every other result except Saved falls through
                // to the general failure message.
                if (result == WorshipTemplateSaveResult.Unreachable)
                {
                    OwnedDialog.ShowMessage(
                        this,
                        Strings.Get("Worship_TemplateSaveUnreachable"),
                        Text,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                    return;
                }

                if (result != WorshipTemplateSaveResult.Saved)
                {
                    OwnedDialog.ShowMessage(
                        this,
                        Strings.Get("Worship_TemplateSaveFailed"),
                        Text,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                    return;
                }

                // Setting OK here also tells the finally block not to restore the button on a form
                // that is closing.
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not save the church service template.", ex);
                if (!IsDisposed)
                {
                    OwnedDialog.ShowMessage(
                        this,
                        Strings.Get("Worship_TemplateSaveFailed"),
                        Text,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                }
            }
            finally
            {
                // After a failed or unreachable save, the button comes back enabled with its
                // original text so the user can retry.
                if (!IsDisposed && DialogResult != DialogResult.OK)
                {
                    ButtonSave.Text = originalText;
                    ButtonSave.Enabled = true;
                }
            }
        }

        private void ButtonAdd_Click(object sender, EventArgs e)
        {
            string title = (TextItem.Text ?? string.Empty).Trim();
            string fixedText = (TextFixed.Text ?? string.Empty).Trim();
            // An item needs a title or a fixed text, but not both. For example, an empty title
            // with fixed text "Choir" is accepted.
            if (title.Length == 0 && fixedText.Length == 0)
            {
                OwnedDialog.ShowMessage(
                    this,
                    Strings.Get("BulletinTemplate_NeedsItem"),
                    Text,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
                return;
            }

            _items.Add(new BulletinTemplateItem { Title = title, FixedText = fixedText });
            TextItem.Text = string.Empty;
            TextFixed.Text = string.Empty;
            BindGrid();
        }

        private void ButtonRemove_Click(object sender, EventArgs e)
        {
            // CurrentRow is null when the grid is empty, which gives -1 and ends in the range
            // check.
            int index = GridItems.CurrentRow?.Index ?? -1;
            if (index < 0 || index >= _items.Count)
            {
                return;
            }

            _items.RemoveAt(index);
            BindGrid();
        }

        private void ButtonUp_Click(object sender, EventArgs e) { Move(-1); }

        private void ButtonDown_Click(object sender, EventArgs e) { Move(1); }

        /// <summary>
        /// Moves the selected item by delta positions by removing it and reinserting it. For index
        /// 2 and delta -1, the item at 2 is removed and inserted at 1, so items 1 and 2 swap.
        /// Moving the first row up gives target -1, and moving the last row down gives a target
        /// equal to Count; both are rejected.
        /// </summary>
        private void Move(int delta)
        {
            int index = GridItems.CurrentRow?.Index ?? -1;
            int target = index + delta;
            if (index < 0 || index >= _items.Count || target < 0 || target >= _items.Count)
            {
                return;
            }

            BulletinTemplateItem moving = _items[index];
            _items.RemoveAt(index);
            _items.Insert(target, moving);
            BindGrid();
            // BindGrid clears the rows, which drops the selection, so the moved row is selected
            // again and repeated clicks keep moving the same item.
            if (target < GridItems.Rows.Count)
            {
                GridItems.CurrentCell = GridItems.Rows[target].Cells[0];
            }
        }

        private void BindGrid()
        {
            // The grid is rebuilt from the list each time, so it never holds edits of its own; it
            // is also read-only.
            GridItems.Rows.Clear();
            foreach (BulletinTemplateItem item in _items)
            {
                GridItems.Rows.Add(item.Title, item.FixedText);
            }
        }
    }
}
