/*
 * Lists the posts on one group's page and lets staff remove one. The constructor sets captions
 * from Strings, then calls FillPosts, which reads the group's posts from NotificationsDatabase
 * into ListViewPosts. Each row keeps its post id in Tag, and ButtonRemove_Click reads it back,
 * deletes that post and refills the list.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using PrineZo.HelpForms;

namespace PrineZo.Forms
{
    /// <summary>
    /// The posts members made on one group's website page, newest first. Staff can remove a post
    /// that should not be there.
    /// </summary>
    public partial class FormGroupPosts : Form
    {
        /// <summary>
        /// The group whose posts are listed, fixed for the form's life.
        /// </summary>
        private readonly int _groupId;

        public FormGroupPosts(int groupId, string groupName)
        {
            InitializeComponent();
            _groupId = groupId;
            Text = Strings.GroupPosts_Form_Text;
            LabelBrand.Text = Strings.GroupPosts_LabelBrand_Text;
            LabelPageTitle.Text = Strings.GroupPosts_LabelPageTitle_Text;
            LabelExplanation.Text = Strings.GroupPosts_LabelExplanation_Text;
            // The group name fills the caption's format placeholder; null becomes empty.
            LabelGroup.Text = string.Format(CultureInfo.CurrentCulture, Strings.GroupPosts_LabelGroup_Text, groupName ?? string.Empty);
            ButtonRemove.Text = Strings.GroupPosts_ButtonRemove_Text;
            ButtonHelp.Text = Strings.GroupPosts_ButtonHelp_Text;
            ButtonClose.Text = Strings.GroupPosts_ButtonClose_Text;
            FillPosts();
        }

        private void FillPosts()
        {
            ListViewPosts.BeginUpdate();
            ListViewPosts.Items.Clear();
            var posts = NotificationsDatabase.Instance.ListGroupPosts(_groupId);
            foreach (NotificationsDatabase.GroupPostSummary post in posts)
            {
                // Columns follow the designer's order: posted, by, message, attachment. A
                // CreatedAt of DateTime.MinValue shows blank, and the attachment name shows only
                // when HasAttachment is set.
                ListViewItem item = new ListViewItem(new[]
                {
                    post.CreatedAt == DateTime.MinValue ? string.Empty : post.CreatedAt.ToString("g", CultureInfo.CurrentCulture),
                    post.AuthorName ?? string.Empty,
                    post.Message ?? string.Empty,
                    post.HasAttachment ? post.AttachmentName ?? string.Empty : string.Empty,
                })
                {
                    // The post id rides in Tag, so removal uses the id rather than the row's text.
                    Tag = post.PostId,
                };
                ListViewPosts.Items.Add(item);
            }
            ListViewPosts.EndUpdate();
            LabelCount.Text = string.Format(CultureInfo.CurrentCulture, Strings.GroupPosts_LabelCount_Text, posts.Count);
            // Remove is enabled only when the group has at least one post.
            ButtonRemove.Enabled = posts.Count > 0;
        }

        private void ButtonRemove_Click(object sender, EventArgs e)
        {
            // Needs exactly one selected row whose Tag holds an int id.
            if (ListViewPosts.SelectedItems.Count != 1 || ListViewPosts.SelectedItems[0].Tag is not int postId) return;
            if (OwnedDialog.ShowMessage(this, "Remove this post from the group's page?", Text,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;
            if (!NotificationsDatabase.Instance.DeleteGroupPost(postId))
                OwnedDialog.ShowMessage(this, "The post could not be removed.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            // Refilled whether or not the delete worked, so the rows match what the store now
            // holds.
            FillPosts();
        }

        private void ButtonHelp_Click(object sender, EventArgs e)
        {
            FormGeneralHelp.Show(this, Text, Strings.GroupPosts_LabelExplanation_Text, "Groups");
        }
    }
}
