/*
 * Runs one shared facilities hub window whose management and approval controls follow the
 * workflow's permission flags, rechecked whenever the window becomes visible. Each hub button
 * opens a child dialog through ShowChild, which hides the hub, shows the child in front, then
 * disposes it and shows and refreshes the hub again. A user close only hides the window so the
 * same instance can be reopened.
 */
using System;
using System.Windows.Forms;
using PrineZo.HelpForms;
using PrineZo.UI;

namespace PrineZo;

/// <summary>
/// Facilities hub — Request a Reservation, My Reservations, Schedule, and (gated) Manage Facilities + Approval Queue.
/// </summary>
public partial class FormFacilities : Form
{
    /// <summary>
    /// Built once during type initialization and passed to HideOnUserClose when the form is
    /// closing.
    /// </summary>
    private static readonly FormFacilities _instance = new FormFacilities();
    public static FormFacilities Instance => _instance;

    public FormFacilities()
    {
        InitializeComponent();
        LorleVelToolTips.Attach(this);
        RockMnemonic.Apply(this);
    }

    protected override void OnVisibleChanged(EventArgs e)
    {
        base.OnVisibleChanged(e);
        if (Visible)
            RefreshHub();
    }

    private void RefreshHub()
    {
        bool canApprove = FacilityReservationWorkflow.CanApprove;
        ButtonManageFacilities.Visible = FacilityReservationWorkflow.CanManage;
        PanelApproval.Visible = canApprove;
        ButtonApprovalQueue.Visible = canApprove;

        // The database is queried only when the user can approve; otherwise the count stays 0 and
        // the label is hidden. For example, 3 pending gives "3 waiting for approval" and 1 gives
        // the singular form.
        int pending = canApprove ? new ReservationsDatabase().CountByStatus("Pending") : 0;
        LabelPendingCount.Visible = canApprove;
        LabelPendingCount.Text = pending == 1 ? "1 waiting for approval" : $"{pending} waiting for approval";
    }

    /// <summary>Hides the hub while the child dialog is shown, then disposes the child and shows the hub again.</summary>
    private void ShowChild(Form child)
    {
        Hide();
        try
        {
            PrineZoMain.Instance.ConditionallyOpenVirtualKeyboard(child);
            OwnedDialog.ShowDialogInFront(this, child);
        }
        finally
        {
            // Runs even if showing the child throws, so the hub always comes back with fresh
            // counts after a child such as the approval queue closes.
            child.Dispose();
            Show();
            RefreshHub();
        }
    }

    private void ButtonRequestReservation_Click(object sender, EventArgs e) =>
        ShowChild(new FormFacilityReservation(0));

    private void ButtonMyReservations_Click(object sender, EventArgs e) =>
        ShowChild(new FormMyFacilityReservations());

    private void ButtonSchedule_Click(object sender, EventArgs e) =>
        ShowChild(new FormFacilitySchedule());

    private void ButtonManageFacilities_Click(object sender, EventArgs e)
    {
        // Rechecks the permission at click time instead of relying only on the visibility that
        // RefreshHub set.
        if (!FacilityReservationWorkflow.CanManage)
            return;
        ShowChild(new FormFacilityEditor());
    }

    private void ButtonApprovalQueue_Click(object sender, EventArgs e)
    {
        if (!FacilityReservationWorkflow.CanApprove)
            return;
        ShowChild(new FormFacilityApproval());
    }

    private void ButtonFacilitiesHelp_Click(object sender, EventArgs e) =>
        FormFacilitiesHelp.Show(this, "Facilities Help", null, "Facilities");

    private void ButtonFacilitiesClose_Click(object sender, EventArgs e) => Hide();

    protected override void OnFormClosing(FormClosingEventArgs e)
    {
        // The shared window only hides when the user closes it, so it can be shown again.
        if (!OwnedDialog.HideOnUserClose(this, _instance, e)) base.OnFormClosing(e);
    }
}
