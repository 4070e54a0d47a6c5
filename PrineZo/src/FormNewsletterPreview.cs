/*
 * Shows newsletter HTML passed in by the caller inside a WebView2 within a fixed-size modal
 * dialog, with a header title and a bottom bar holding a close button. The page is not loaded in
 * the constructor; the Shown event starts LoadPageAsync, which prepares the WebView2 through
 * GraphicsWebView.Ensure and navigates to the stored HTML. If either step throws, the error is
 * logged and a centred failure label replaces the web view. ShowForCurrentUser creates, shows and
 * disposes the dialog.
 */
using Microsoft.Web.WebView2.WinForms;
using PrineZo.UI;
using System;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>
    /// Shows the newsletter HTML the composer built in a WebView2, or a
    /// message when the page cannot open.
    /// </summary>
    public sealed class FormNewsletterPreview : Form
    {
        public const int DesignWidth = 1000;
        public const int DesignHeight = 600;

        public FormNewsletterPreview(string html)
        {
            LorleVelToolTips.Attach(this);
            // A null argument becomes an empty string here, and LoadPageAsync turns an empty
            // string into a minimal blank document, so NavigateToString never receives null or
            // empty input.
            _html = html ?? string.Empty;

            Text = Strings.Newsletter_PreviewTitle;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new System.Drawing.Size(DesignWidth, DesignHeight);
            BackColor = RockTheme.Page;
            Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);

            var header = new RockHeaderBar
            {
                Dock = DockStyle.Top,
                Height = 56,
            };
            header.Controls.Add(new Label
            {
                Text = Strings.Newsletter_PreviewTitle,
                Location = new System.Drawing.Point(20, 12),
                Size = new System.Drawing.Size(960, 32),
                ForeColor = RockTheme.HeaderText,
                BackColor = RockTheme.Header,
                Font = new System.Drawing.Font("Segoe UI Semibold", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point),
                TextAlign = System.Drawing.ContentAlignment.MiddleLeft,
            });

            var bottom = new RockBottomBar
            {
                Dock = DockStyle.Bottom,
                Height = 64,
            };

            var close = new RockPillButton
            {
                Text = Strings.Newsletter_PreviewClose,
                CenterText = true,
                IsLight = true,
                ForeColor = RockTheme.Header,
                Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point),
                Location = new System.Drawing.Point(780, 10),
                Size = new System.Drawing.Size(200, 44),
            };
            LorleVelToolTips.Set(close, "Newsletter_ButtonPreviewClose_ToolTip", false);
            close.Click += ButtonPreviewClose_Click;

            bottom.Controls.Add(close);

            // Starts hidden; the catch in LoadPageAsync makes it visible only when the page fails
            // to open.
            _failed = new Label
            {
                Dock = DockStyle.Fill,
                Text = Strings.Newsletter_PreviewFailed,
                TextAlign = System.Drawing.ContentAlignment.MiddleCenter,
                ForeColor = RockTheme.Label,
                Visible = false,
            };

            _page = new WebView2
            {
                Dock = DockStyle.Fill,
            };
            WebView2Release.Watch(_page);

            var panel = new System.Windows.Forms.Panel
            {
                Dock = DockStyle.Fill,
                BackColor = System.Drawing.Color.White,
            };
            // Both children fill the white panel, and exactly one is visible at a time: the web
            // view normally, the failure label after an error.
            panel.Controls.Add(_page);
            panel.Controls.Add(_failed);

            // As in the help dialog, the Fill panel is added first so the header and bottom bar,
            // added later, dock before it takes the remaining space.
            Controls.Add(panel);
            Controls.Add(bottom);
            Controls.Add(header);

            // The returned Task is discarded, so any exception must be handled inside
            // LoadPageAsync, which its catch does for every exception type.
            Shown += (_, __) => LoadPageAsync();

            RockMnemonic.Apply(this);
        }

        private void ButtonPreviewClose_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private async System.Threading.Tasks.Task LoadPageAsync()
        {
            try
            {
                // ConfigureAwait(true) resumes on the UI thread, which NavigateToString and the
                // Visible changes in the catch both require.
                await GraphicsWebView.Ensure(_page, "Newsletter preview", _page.Name)
                    .ConfigureAwait(true);
                _page.NavigateToString(
                    string.IsNullOrEmpty(_html) ? "<html><body></body></html>" : _html);
            }
            catch (Exception error)
            {
                // Any failure, whether in preparing the control or in navigating, ends up here,
                // hiding the web view and showing the failure message in its place.
                SimpleFileLogger.LogError("Newsletter preview could not open", error);
                _page.Visible = false;
                _failed.Visible = true;
            }
        }

        private readonly WebView2 _page;
        private readonly Label _failed;
        private readonly string _html;

        public static void ShowForCurrentUser(IWin32Window owner, string html)
        {
            using (var dialog = new FormNewsletterPreview(html))
            {
                OwnedDialog.ShowDialogInFront(owner, dialog);
            }
        }
    }
}
