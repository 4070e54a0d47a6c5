/*
 * Builds a dialog that shows the restricted document store's audit log as one text line per row.
 * If the actor may not view the log, or the store returns no rows, it shows a single message
 * instead. The constructor does all the work: it applies the shared chrome, fills the list, puts
 * help and close buttons on a bottom bar, then applies tooltips and mnemonics. Both static entry
 * points create the dialog, show it over the owner and dispose it in the same way.
 */
using System;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo
{
    /// <summary>
    /// Shows the audit log of the restricted document store to an actor who
    /// may view it.
    /// </summary>
    public sealed class FormRestrictedAudit : Form
    {
        /// <summary>
        /// Holds plain formatted strings only, so a selected line cannot be mapped back to its
        /// audit row object.
        /// </summary>
        private readonly ListBox _rows = new ListBox();

        /// <summary>Shows the log above its owner.</summary>
        public static void ShowLog(Form owner, IRestrictedDocumentStore store,
                                   RestrictedActor actor)
        {
            using (var dialog = new FormRestrictedAudit(store, actor))
            {
                OwnedDialog.Show(owner, dialog);
            }
        }

        /// <summary>Shows the log above the security dialog that jumped here.</summary>
        public static void ShowForScreenshot(Form owner, IRestrictedDocumentStore store,
                                             RestrictedActor actor)
        {
            using (var dialog = new FormRestrictedAudit(store, actor))
            {
                OwnedDialog.Show(owner, dialog);
            }
        }


        /// <summary>Initializes a new instance of the <see cref="FormRestrictedAudit" /> class.</summary>
        public FormRestrictedAudit(IRestrictedDocumentStore store, RestrictedActor actor)
        {
            LorleVelToolTips.Set(_rows, "RestrictedAudit_ListAudit_ToolTip", false);

            string title = RestrictedDocumentText.Get("Restricted_LogTitle");
            RestrictedDocumentChrome.Apply(this, title);
            PrineZo.UI.RockHeaderBar header = RestrictedDocumentChrome.Header(title);
            var acts = new PrineZo.UI.RockBottomBar { Dock = DockStyle.Bottom, Height = 72 };

            _rows.Name = "ListAudit";
            _rows.Location = new System.Drawing.Point(24, 88);
            _rows.Size = new System.Drawing.Size(1152, 560);
            _rows.Font = new System.Drawing.Font("Segoe UI", 12F);
            _rows.HorizontalScrollbar = true;

            // The permission check comes before store.Audit, so a denied actor never triggers a
            // store query.
            if (!actor.CanViewLog)
            {
                _rows.Items.Add(RestrictedDocumentText.Get("Restricted_LogDenied"));
            }
            else
            {
                System.Collections.Generic.IReadOnlyList<RestrictedAuditRow> rows = store.Audit(actor);
                // With zero rows the empty message is added and the loop below adds nothing, so
                // that message is the only line.
                if (rows.Count == 0)
                {
                    _rows.Items.Add(RestrictedDocumentText.Get("Restricted_LogEmpty"));
                }
                foreach (RestrictedAuditRow row in rows)
                {
                    // Fields are joined with three spaces, and the detail part is left out when it
                    // is empty. For example, version 3 of "Plan" edited by "ann" at 14:05 gives a
                    // line ending "14:05   ann   Edit   Plan   v3".
                    _rows.Items.Add(row.OccurredAt.ToString("yyyy-MM-dd HH:mm") + "   "
                        + row.UserName + "   " + row.Action + "   "
                        + row.DocumentTitle + "   v" + row.Version
                        + (row.Detail.Length == 0 ? "" : "   " + row.Detail));
                }
            }

            PrineZo.UI.RockPillButton help = RestrictedDocumentChrome.Help(
                (_, _) => PrineZo.HelpForms.FormGeneralHelp.Show(
                    this, title, RestrictedDocumentText.Get("Restricted_LogHelp"),
                    "Media Library", null, null));
            // Because this button is also set as CancelButton below, pressing Escape closes the
            // dialog too.
            PrineZo.UI.RockPillButton close = RestrictedDocumentChrome.Close((_, _) => Close());
            RestrictedDocumentChrome.Place(help, close);
            acts.Controls.Add(help);
            acts.Controls.Add(close);

            Controls.Add(header);
            Controls.Add(_rows);
            Controls.Add(acts);
            CancelButton = close;

            // These are applied after every Controls.Add call, so the list and both bottom-bar
            // buttons are already on the form.
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
        }
    }
}
