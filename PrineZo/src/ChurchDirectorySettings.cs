/*
 * Phone-list options for the directory, plus the constant table name; the phone list is included
 * by default.
 */
namespace PrineZo
{
	public sealed class ChurchDirectorySettings
	{
		public const string Table = "church_directory_settings";

		public bool IncludePhoneList { get; set; } = true;
		public bool PhoneListAfterCover { get; set; }
		public bool Stored { get; set; }
	}
}
