/*
 * Shows a modal list of candidate people so the user can pick the existing person a VBS
 * registration means. Pick builds the form and fills the list in the same order as choices. It
 * returns the chosen hit, or null when the dialog is closed or cancelled without a pick.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo
{
    static class VbsPersonChoice
    {
        public static VbsPersonHit Pick( Form owner, IReadOnlyList<VbsPersonHit> choices )
        {
            using var form = new Form();
            form.Text = Strings.Get( "VbsReg_ChoosePersonTitle" );
            form.ClientSize = new Size( 640, 420 );
            form.StartPosition = FormStartPosition.CenterParent;
            form.Font = new Font( "Segoe UI", 12F );

            var list = new ListBox
            {
                Name = "ListPeople",
                Font = new Font( "Segoe UI", 14F ),
                Location = new Point( 16, 16 ),
                Size = new Size( 608, 300 )
            };
            LorleVelToolTips.Set( list, "VbsPersonChoice_ListPeople_ToolTip", false );
            // List rows map to choices by index, so the two orders must match for the click
            // handler to return the right person.
            foreach ( VbsPersonHit hit in choices )
                list.Items.Add( hit.FullName + "  " + hit.Email );
            // Preselecting the first row lets Enter accept at once.
            if ( list.Items.Count > 0 )
                list.SelectedIndex = 0;

            var use = new UI.RockPillButton
            {
                Name = "ButtonUseThisPerson",
                Text = Strings.Get( "VbsReg_UseThisPerson" ),
                CenterText = true,
                IsPrimary = true,
                Font = new Font( "Segoe UI Semibold", 14F ),
                Location = new Point( 16, 340 ),
                Size = new Size( 280, 48 )
            };
            LorleVelToolTips.Set( use, "VbsPersonChoice_ButtonUseThisPerson_ToolTip", false );

            var close = new UI.RockPillButton
            {
                Name = "ButtonCancelChoice",
                Text = Strings.Get( "Vbs_ButtonClose" ),
                CenterText = true,
                IsLight = true,
                Font = new Font( "Segoe UI Semibold", 14F ),
                Location = new Point( 312, 340 ),
                Size = new Size( 160, 48 )
            };
            LorleVelToolTips.Set( close, "VbsPersonChoice_ButtonCancelChoice_ToolTip", false );

            VbsPersonHit chosen = null;
            use.Click += ( _, _ ) =>
            {
                // With no row selected nothing happens, and the dialog stays open.
                if ( list.SelectedIndex >= 0 && list.SelectedIndex < choices.Count )
                {
                    chosen = choices[list.SelectedIndex];
                    form.DialogResult = DialogResult.OK;
                }
            };
            close.Click += ( _, _ ) => form.DialogResult = DialogResult.Cancel;

            form.Controls.Add( list );
            form.Controls.Add( use );
            form.Controls.Add( close );
            // Enter presses the use button and Escape presses the close button.
            form.AcceptButton = use;
            form.CancelButton = close;
            // Returns once the dialog closes. chosen stays null unless the use button set it.
            OwnedDialog.ShowDialogInFront( owner, form );
            return chosen;
        }
    }
}
