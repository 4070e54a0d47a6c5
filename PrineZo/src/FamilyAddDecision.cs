/*
 * Choice when adding a family: insert, use an existing one, add anyway, or cancel.
 */
namespace PrineZo;

public enum FamilyAddDecision
{
    Insert,
    UseExisting,
    AddAnyway,
    Cancel
}
