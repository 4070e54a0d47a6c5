/*
 * Holds the SQL schema for a schedule file, plus a format id and a minimum version string. The
 * script makes an info name/value table, a presentation table of ordered items, a text table tied
 * to a presentation by uid and slot, and six resource tables that share one three-column shape.
 */
namespace PrineZo;

public static class EasyWorshipScheduleTemplate
{
    public const string FormatId = "lorlevel-ewsx-1";
    public const string MinimumVersion = "6.5.1.0";

    /// <summary>
    /// The text table's name contains a hyphen, so it must stay double-quoted in the SQL to parse.
    /// Apart from the uid key, song_id is the only presentation column without NOT NULL; the other
    /// optional text columns default to empty strings.
    /// </summary>
    public const string Sql = """
CREATE TABLE info (
  name TEXT PRIMARY KEY,
  value TEXT NOT NULL
);
CREATE TABLE presentation (
  uid TEXT PRIMARY KEY,
  sort_order INTEGER NOT NULL,
  item_kind TEXT NOT NULL,
  title TEXT NOT NULL,
  author TEXT NOT NULL DEFAULT '',
  copyright TEXT NOT NULL DEFAULT '',
  copyright_administrator TEXT NOT NULL DEFAULT '',
  ccli TEXT NOT NULL DEFAULT '',
  song_id INTEGER,
  theme TEXT NOT NULL DEFAULT '',
  media_file TEXT NOT NULL DEFAULT ''
);
CREATE TABLE "resource-text" (
  id INTEGER PRIMARY KEY,
  presentation_uid TEXT NOT NULL,
  slot INTEGER NOT NULL,
  body TEXT NOT NULL
);
CREATE TABLE resource_audio (id INTEGER PRIMARY KEY, presentation_uid TEXT, body TEXT);
CREATE TABLE resource_color (id INTEGER PRIMARY KEY, presentation_uid TEXT, body TEXT);
CREATE TABLE resource_dvd (id INTEGER PRIMARY KEY, presentation_uid TEXT, body TEXT);
CREATE TABLE resource_image (id INTEGER PRIMARY KEY, presentation_uid TEXT, body TEXT);
CREATE TABLE resource_video (id INTEGER PRIMARY KEY, presentation_uid TEXT, body TEXT);
CREATE TABLE resource_web (id INTEGER PRIMARY KEY, presentation_uid TEXT, body TEXT);
""";
}
