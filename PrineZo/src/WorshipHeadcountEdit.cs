namespace PrineZo;
/// <summary>
/// Immutable record of one headcount change, with old and new in-person and online values, editor
/// and time.
/// </summary>
public readonly record struct WorshipHeadcountEdit(DateTime When,string ServiceKey,string CampusKey,DateTime Date,int? OldInPerson,int? NewInPerson,int? OldOnline,int? NewOnline,string Editor);
