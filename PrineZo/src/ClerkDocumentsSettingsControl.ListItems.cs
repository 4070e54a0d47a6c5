/*
 * Wraps catalog rows, codes and labels as list items for this settings control's pickers. Each
 * class keeps its value in a read-only property and overrides ToString, which WinForms list and
 * combo controls show as the item text. A selected item can be cast back to its class to reach the
 * row, id or code behind the text. Most display text comes from Strings.Get, so captions follow
 * the current string table.
 */
using System;
using System.Windows.Forms;
using MySqlConnector;

namespace PrineZo
{
	public partial class ClerkDocumentsSettingsControl : UserControl
	{
		/// <summary>
		/// Shows the template's custom label when it is non-empty. Otherwise it shows the localized
		/// text for LabelKey, or the key itself when the lookup hands the key back unchanged.
		/// CustomLabel is read through Length directly, so it must not be null.
		/// </summary>
		private sealed class AgendaTemplateChoice
		{
			public AgendaTemplateChoice(ClerkAgendaTemplateRow row) { Row = row; }
			public ClerkAgendaTemplateRow Row { get; }
			public override string ToString()
			{
				if (Row.CustomLabel.Length > 0) { return Row.CustomLabel; }
				string label = Strings.Get(Row.LabelKey);
				return string.Equals(label, Row.LabelKey, StringComparison.Ordinal) ? Row.LabelKey : label;
			}
		}

		private sealed class AgendaKindChoice
		{
			public AgendaKindChoice(ClerkDocumentTypeRow type) { Type = type; }
			public ClerkDocumentTypeRow Type { get; }
			public override string ToString() { return Type.Label; }
		}

		/// <summary>
		/// Uses the same label rule as AgendaTemplateChoice, applied to a template item row.
		/// </summary>
		private sealed class TemplateItemChoice
		{
			public TemplateItemChoice(ClerkTemplateItemRow item) { Item = item; }
			public ClerkTemplateItemRow Item { get; }
			public override string ToString()
			{
				if (Item.CustomLabel.Length > 0) { return Item.CustomLabel; }
				string label = Strings.Get(Item.LabelKey);
				return string.Equals(label, Item.LabelKey, StringComparison.Ordinal) ? Item.LabelKey : label;
			}
		}

		/// <summary>
		/// Maps section numbers 0 to 8 to their agenda item text. Every other value, such as 9 or
		/// -1, falls to the adjourn text.
		/// </summary>
		private sealed class AgendaSectionChoice
		{
			public AgendaSectionChoice(int section) { Section = section; }
			public int Section { get; }
			public override string ToString()
			{
				switch (Section)
				{
					case 0: return Strings.Get("ClerkAgenda_ItemCall");
					case 1: return Strings.Get("ClerkAgenda_ItemPrayer");
					case 2: return Strings.Get("ClerkAgenda_ItemMinutes");
					case 3: return Strings.Get("ClerkAgenda_ItemOfficers");
					case 4: return Strings.Get("ClerkAgenda_ItemSpecialReports");
					case 5: return Strings.Get("ClerkAgenda_ItemSpecialOrders");
					case 6: return Strings.Get("ClerkAgenda_ItemUnfinished");
					case 7: return Strings.Get("ClerkAgenda_ItemNewBusiness");
					case 8: return Strings.Get("ClerkAgenda_ItemAnnouncements");
					default: return Strings.Get("ClerkAgenda_ItemAdjourn");
				}
			}
		}

		/// <summary>
		/// Code is the stored value, and Key is the string-table key looked up each time the item
		/// text is asked for.
		/// </summary>
		private sealed class AgendaStandingChoice
		{
			public AgendaStandingChoice(int code, string key) { Code = code; Key = key; }
			public int Code { get; }
			public string Key { get; }
			public override string ToString() { return Strings.Get(Key); }
		}

		/// <summary>
		/// Carries an id and a code beside the caption, so a picker can show the caption and hand
		/// back either value.
		/// </summary>
		private sealed class Pick
		{
			public Pick(int id, string code, string caption) { Id = id; Code = code; Caption = caption; }
			public int Id { get; } public string Code { get; } public string Caption { get; }
			public override string ToString() { return Caption; }
		}

		/// <summary>
		/// An inactive type keeps its label and gets the localized inactive suffix appended, so it
		/// is marked in the list.
		/// </summary>
		private sealed class TypeItem
		{
			public TypeItem(ClerkDocumentTypeRow type) { Type = type; }
			public ClerkDocumentTypeRow Type { get; }
			public override string ToString() { return Type.IsActive ? Type.Label : Type.Label + Strings.Get("ClerkDoc_InactiveSuffix"); }
		}

		/// <summary>
		/// Uses the same inactive-suffix rule as TypeItem, for duties.
		/// </summary>
		private sealed class DutyItem
		{
			public DutyItem(ClerkDutyRow duty) { Duty = duty; }
			public ClerkDutyRow Duty { get; }
			public override string ToString() { return Duty.IsActive ? Duty.Label : Duty.Label + Strings.Get("ClerkDoc_InactiveSuffix"); }
		}

		private sealed class RecipientItem
		{
			public RecipientItem(ClerkRecipientRow recipient) { Recipient = recipient; }
			public ClerkRecipientRow Recipient { get; }
			/// <summary>
			/// Formatting is done by ClerkDocumentCatalog.RecipientDisplay. The localized to and cc
			/// words are passed in alongside the recipient's Kind.
			/// </summary>
			public override string ToString()
			{
				return ClerkDocumentCatalog.RecipientDisplay(Recipient.PersonName, Recipient.RoleName, Recipient.TeamName, Recipient.Email, Recipient.SlotLabel, Recipient.Kind, Strings.Get("ClerkDoc_Kind_to"), Strings.Get("ClerkDoc_Kind_cc"));
			}
		}

		private sealed class MeetingKindItem
		{
			public MeetingKindItem(int typeId, string code, string label) { TypeId = typeId; Code = code; Label = label; }
			public int TypeId { get; }
			public string Code { get; }
			public string Label { get; }
			public override string ToString() { return Label; }
		}

		/// <summary>
		/// Mode is the quorum setting value. Label is fixed text given at construction, not looked
		/// up in ToString.
		/// </summary>
		private sealed class KindQuorumChoice
		{
			public KindQuorumChoice(int mode, string label) { Mode = mode; Label = label; }
			public int Mode { get; }
			public string Label { get; }
			public override string ToString() { return Label; }
		}
	}
}
