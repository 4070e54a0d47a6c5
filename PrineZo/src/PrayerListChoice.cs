/*
 * One prayer list option, with Kind defaulting to "Church" and an owner id. ToString returns Name,
 * or an empty string when Name is null, so the option always shows some text.
 */
using System.Drawing;
using System.Text.Json;
using System.Windows.Forms;
using static PrineZo.PeopleDatabase;
using static System.Net.Mime.MediaTypeNames;
using Control = System.Windows.Forms.Control;
using Point = System.Drawing.Point;

namespace PrineZo
{
	public sealed class PrayerListChoice
	{
		public string Kind { get; set; } = "Church";
		public string Name { get; set; } = string.Empty;
		public int OwnerId { get; set; }
		public override string ToString() => Name ?? string.Empty;
	}
}
