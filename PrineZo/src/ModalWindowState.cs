/*
 * Snapshot of the form flags that ModalDialogOwner's owner rules test.
 */
namespace PrineZo
{
    public readonly record struct ModalWindowState(
        bool Alive,
        bool Visible,
        bool Modal,
        bool Enabled);
}
