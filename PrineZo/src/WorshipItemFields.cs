/*
 * Builds an edited worship plan item from form input. TryApply copies the existing item, validates
 * duration and start time, then branches on the normalized kind to set the title, ids and a string
 * map of extra settings, which is serialized into ItemJson. The helpers read trimmed text and
 * checkbox values from the input, and Put removes a key instead of storing a blank. Existing
 * ItemJson that cannot be read as a flat string map is kept verbatim. For a video whose existing
 * JSON WorshipVideo can read, the video object is serialized instead of the map.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace PrineZo
{
    public static class WorshipItemFields
    {
        /// <summary>
        /// True unless WorshipFileKind.IsFile classes the kind as a file kind.
        /// </summary>
        public static bool AsksOnInsert( string kind )
        {
            return
                WorshipFileKind.IsFile( kind ) == false;
        }

        /// <summary>
        /// Returns false with errorKey set at the first failed check, and item may then hold partly
        /// applied values. input.Text and input.Checks are read directly, so both must be non-null.
        /// </summary>
        public static bool TryApply(
            WorshipPlanItem existing, string kind,
            WorshipFieldInput input,
            IReadOnlyList<WorshipSong> songs, IReadOnlyList<WorshipFieldPerson> people,
            IReadOnlyList<SongArrangement> arrangements,
            out WorshipPlanItem item, out string errorKey )
        {
            // The out item is assigned first so every return path, including the null-input one,
            // leaves it set.
            item = new WorshipPlanItem();
            errorKey = string.Empty;
            if ( input == null ) {
                errorKey = "Worship_SelectItem";
                return false;
            }
            string clean = WorshipItemKinds.Normalize( kind );

            // The duration parser supplies its own errorKey through the shared out parameter, so a
            // failure here returns that key unchanged.
            if ( WorshipItemCapture.TryParseDuration( Text( input, "duration" ), out int duration, out errorKey ) == false ) {
                return false;
            }
            string timeText = Text( input, "time" );
            TimeSpan? start = existing?.StartTime;
            // A blank time clears any start time. Any other text must parse through
            // ServiceOrderClock or the whole apply fails.
            if ( timeText.Length == 0 ) {
                start = null;
            } else {
                if ( ServiceOrderClock.TryParse( timeText, out TimeSpan value ) == false ) {
                    errorKey = "Worship_TimeFormat";
                    return false;
                }
                start = value;
            }

            // ReadMap gives an empty map for blank JSON and null for JSON that is not a flat
            // string-to-string object. For example, {"heading":"A"} reads, but a nested object or
            // a number value throws and yields null.
            Dictionary<string, string> map = ReadMap( existing?.ItemJson );
            // Structured means old JSON exists but is not a flat map. That JSON is kept verbatim,
            // and every map edit below is dropped at the end.
            bool structured = map == null && string.IsNullOrWhiteSpace( existing?.ItemJson ) == false;
            if ( map == null ) {
                map = new Dictionary<string, string>( StringComparer.Ordinal ) { [ "kind" ] = clean };
            }
            // Set even on a loaded map, so a kind change replaces the stored kind.
            map[ "kind" ] = clean;

            // Fields not covered by the chosen branch carry over from the existing item. Note
            // comes from the input, so a blank note clears it.
            item = new WorshipPlanItem {
                ItemId = existing?.ItemId ?? 0,
                SortOrder = existing?.SortOrder ?? 0,
                Kind = clean,
                Title = existing?.Title ?? string.Empty,
                Note = Text( input, "note" ),
                SongId = existing?.SongId ?? 0,
                PersonId = existing?.PersonId ?? 0,
                Scripture = existing?.Scripture ?? string.Empty,
                SongKey = existing?.SongKey ?? string.Empty,
                ArrangementId = existing?.ArrangementId ?? 0,
                CcliNumber = existing?.CcliNumber ?? string.Empty,
                StartTime = start,
                Video = existing?.Video?.Copy( true ),
                ItemJson = structured ? existing.ItemJson : string.Empty,
                GeneratedDeckId = existing?.GeneratedDeckId ?? 0,
                DurationSeconds = duration
            };
            // Several branches use this title only when it is non-empty, so a blank title field
            // keeps the existing title.
            string line = Text( input, "title" );

            switch ( clean ) {
                case "song":
                    if ( ApplySong( item, input, songs, arrangements, out errorKey ) == false ) {
                        return false;
                    }
                    break;
                case "scripture":
                    string reference = Text( input, "scripture" );
                    if ( ScripturePlanReference.IsValid( reference ) == false ) {
                        errorKey = "Worship_ScriptureFormat";
                        return false;
                    }
                    item.Scripture = reference;
                    item.Title = reference;
                    // Unlike the default branch, the person id is taken from the input without
                    // checking it against the people list.
                    item.PersonId = input.PersonId;
                    Put( map, "translation", Text( input, "translation" ) );
                    WorshipSlideLook.Parse( Text( input, "slideLook" ) ).WriteItem( map );
                    break;
                case "countdown":
                    item.Title = line;
                    Put( map, "until", Text( input, "length" ) );
                    Put( map, "message", Text( input, "message" ) );
                    Put( map, "background", Text( input, "background" ) );
                    // Stored as "1"/"0", while the other flags in this method use "true"/"false".
                    map[ "advance" ] = AdvanceOnZero( input ) ? "1" : "0";
                    break;
                case "text":
                    item.Title = Text( input, "heading" );
                    Put( map, "heading", Text( input, "heading" ) );
                    Put( map, "body", Text( input, "body" ) );
                    PutSlideBackground( map, existing?.ItemJson, Text( input, "background" ) );
                    break;
                case "message":
                    item.Title = Text( input, "message" );
                    Put( map, "text", Text( input, "message" ) );
                    Put( map, "seconds", Text( input, "seconds" ) );
                    PutSlideBackground( map, existing?.ItemJson, Text( input, "background" ) );
                    break;
                case "webpage":
                    string url = Text( input, "url" );
                    if ( url.Length > 0 && url.StartsWith( "https://", StringComparison.OrdinalIgnoreCase ) == false ) {
                        errorKey = "Worship_WebHttps";
                        return false;
                    }
                    item.Title = url.Length > 0 ? url : line;
                    // Written directly rather than through Put, so an empty URL is stored as an
                    // empty value instead of removing the key.
                    map[ "url" ] = url;
                    map[ "refresh" ] = Checked( input, "refresh" ) ? "true" : "false";
                    break;
                case "header":
                    item.Title = Text( input, "heading" );
                    break;
                case "placeholder":
                    item.Title = Text( input, "what" );
                    Put( map, "what", Text( input, "what" ) );
                    Put( map, "who", Text( input, "who" ) );
                    break;
                case "moment":
                    item.Title = Text( input, "name" );
                    Put( map, "name", Text( input, "name" ) );
                    Put( map, "description", Text( input, "description" ) );
                    break;
                case "fade":
                    // The seconds field is the fallback when fadeSeconds is blank, and a blank
                    // color becomes black. Color is validated before seconds, so a bad color is
                    // reported first.
                    string fadeSeconds = Text( input, "fadeSeconds" );
                    if ( fadeSeconds.Length == 0 ) {
                        fadeSeconds = Text( input, "seconds" );
                    }
                    string color = Text( input, "color" );
                    if ( color.Length == 0 ) {
                        color = "black";
                    }
                    if ( WorshipFadeItem.IsKnownColor( color ) == false ) {
                        errorKey = "Worship_FadeColor";
                        return false;
                    }
                    if ( WorshipFadeItem.TryParseSeconds( fadeSeconds, out decimal fadeLength ) == false ) {
                        errorKey = "Worship_FadeSeconds";
                        return false;
                    }
                    WorshipFadeItem.Choice fade = new WorshipFadeItem.Choice( WorshipFadeItem.IsWhite( color ), fadeLength );
                    WorshipFadeItem.Write( map, fade );
                    item.Title = WorshipFadeItem.Title( fade );
                    // Overrides the duration parsed earlier with the length planned for the fade.
                    item.DurationSeconds = WorshipFadeItem.PlannedSeconds( fade.Seconds );
                    break;
                case "camera":
                    item.Title = Text( input, "source" );
                    Put( map, "source", Text( input, "source" ) );
                    Put( map, "sourceType", Text( input, "sourceType" ) );
                    map[ "audio" ] = Checked( input, "audio" ) ? "true" : "false";
                    break;
                case "powerpoint":
                case "image":
                case "audio":
                case "pdf":
                    Put( map, "file", Text( input, "file" ) );
                    if ( line.Length > 0 ) {
                        item.Title = line;
                    }
                    // Powerpoint, image and pdf each add their own key. Audio falls to the last
                    // branch and stores the "over" checkbox as overSlides.
                    if ( clean == "powerpoint" ) {
                        Put( map, "startSlide", Text( input, "startSlide" ) );
                        map[ "loop" ] = Checked( input, "loop" ) ? "true" : "false";
                    } else if ( clean == "image" ) {
                        Put( map, "seconds", Text( input, "seconds" ) );
                    } else if ( clean == "pdf" ) {
                        Put( map, "pages", Text( input, "pages" ) );
                    } else {
                        map[ "overSlides" ] = Checked( input, "over" ) ? "true" : "false";
                    }
                    break;
                case "video":
                    ApplyVideo( item, input, map );
                    if ( line.Length > 0 ) {
                        item.Title = line;
                    }
                    break;
                default:
                    if ( line.Length > 0 ) {
                        item.Title = line;
                    }
                    // A person is applied only when the input id is positive and present in the
                    // list. Otherwise the existing PersonId stays. The person's name fills the
                    // title only when the title is still blank.
                    WorshipFieldPerson person = people?.FirstOrDefault( row =>
                        row.PersonId == input.PersonId && input.PersonId > 0 );
                    if ( person != null ) {
                        item.PersonId = person.PersonId;
                        if ( item.Title.Trim().Length == 0 ) {
                            item.Title = person.Name;
                        }
                    }
                    break;
            }

            // ApplyVideo always sets item.Video, so for videos this hinges on whether WorshipVideo
            // can read the old JSON. If it can, the video object replaces the map as ItemJson. If
            // not, the map is serialized unless the old JSON was structured, in which case it is
            // kept.
            if ( clean == "video" && item.Video != null && WorshipVideo.FromJson( existing?.ItemJson ) != null ) {
                item.ItemJson = WorshipVideo.ToJson( item.Video );
            } else if ( structured == false ) {
                item.ItemJson = JsonSerializer.Serialize( map );
            }
            return true;
        }

        /// <summary>
        /// If the chosen song is not found but the item already has a song, it returns true and
        /// leaves all song fields, including the arrangement, unchanged. Only an item with no song
        /// fails with Worship_ChooseSong.
        /// </summary>
        static bool ApplySong(
            WorshipPlanItem item, WorshipFieldInput input,
            IReadOnlyList<WorshipSong> songs, IReadOnlyList<SongArrangement> arrangements,
            out string errorKey )
        {
            errorKey = string.Empty;
            WorshipSong song = songs?.FirstOrDefault( row => row.SongId == input.SongId && input.SongId > 0 );
            if ( song == null ) {
                if ( item.SongId > 0 ) {
                    return true;
                }
                errorKey = "Worship_ChooseSong";
                return false;
            }
            SongArrangement arrangement = arrangements?.FirstOrDefault( row =>
                row.ArrangementId == input.ArrangementId && input.ArrangementId > 0 );
            item.SongId = song.SongId;
            item.Title = song.Title;
            item.CcliNumber = song.CcliNumber;
            // A matched arrangement supplies the key. Without one the song's key is used and
            // ArrangementId resets to 0.
            item.SongKey = arrangement == null ? song.SongKey : arrangement.SongKey;
            item.ArrangementId = arrangement?.ArrangementId ?? 0;
            return true;
        }

        static void ApplyVideo( WorshipPlanItem item, WorshipFieldInput input, Dictionary<string, string> map )
        {
            // The link field wins over the file field. When both are blank, the reference, file
            // key and source stay as they were.
            string reference = Text( input, "link" );
            if ( reference.Length == 0 ) {
                reference = Text( input, "file" );
            }
            WorshipVideo video = item.Video ?? new WorshipVideo();
            if ( reference.Length > 0 ) {
                video.Reference = reference;
                Put( map, "file", reference );
                if ( string.IsNullOrWhiteSpace( video.Source ) ) {
                    // A source that is already set is kept. Otherwise a path starting with two
                    // backslashes, such as \\srv\clips\a.mp4, is marked "unc", and anything else
                    // "library".
                    video.Source = reference.StartsWith( @"\\", StringComparison.Ordinal ) ? "unc" : "library";
                }
            }
            video.LicenseNote = Text( input, "license" );
            // A missing autoplay checkbox counts as on. Only an explicit false turns autoplay off.
            bool autoplay = input.Checks.TryGetValue( "autoplay", out bool checkedValue ) == false || checkedValue;
            video.Autoplay = autoplay;
            map[ "autoplay" ] = autoplay ? "true" : "false";

            // NumberStyles.None accepts digits only, so "-5" or "1,000" fails to parse and leaves
            // the previous trim value in place.
            if ( int.TryParse( Text( input, "trimStart" ), NumberStyles.None, CultureInfo.InvariantCulture, out int start ) ) {
                video.TrimStartSeconds = start;
            }
            if ( int.TryParse( Text( input, "trimEnd" ), NumberStyles.None, CultureInfo.InvariantCulture, out int end ) ) {
                video.TrimEndSeconds = end;
            }

            item.Video = video;
            // A blank title falls back to the file name without its extension:
            // \\srv\clips\intro.mp4 gives "intro".
            if ( item.Title.Trim().Length == 0 && reference.Length > 0 ) {
                item.Title = Path.GetFileNameWithoutExtension( reference );
            }
        }

        /// <summary>
        /// Starts from the slide look stored in the old JSON. A blank path clears the background,
        /// and a picture or video path sets it with its type. Any other non-empty path leaves the
        /// old background as it was.
        /// </summary>
        static void PutSlideBackground( Dictionary<string, string> map, string itemJson, string path )
        {
            WorshipSlideLook look = WorshipSlideLook.FromItem( itemJson );
            string clean = ( path ?? string.Empty ).Trim();
            if ( clean.Length == 0 ) {
                look = look.WithBackground( string.Empty, string.Empty );
            } else if ( WorshipSlideBackground.IsPictureOrVideo( clean ) ) {
                bool video = WorshipFileKind.FromPath( clean ) == "video";
                look = look.WithBackground( video ? "video" : "picture", clean );
            }
            look.WriteItem( map );
        }

        static Dictionary<string, string> ReadMap( string json )
        {
            if ( string.IsNullOrWhiteSpace( json ) ) {
                return new Dictionary<string, string>( StringComparer.Ordinal );
            }
            try {
                Dictionary<string, string> raw = JsonSerializer.Deserialize<Dictionary<string, string>>( json );
                // A JSON literal null deserializes to null and is treated like unreadable JSON.
                // The copy switches the map to ordinal key comparison.
                return raw == null ? null : new Dictionary<string, string>( raw, StringComparer.Ordinal );
            } catch ( JsonException ) {
                return null;
            }
        }

        static string Text( WorshipFieldInput input, string key )
        {
            // A missing key or a null value reads as an empty string, and other values are
            // trimmed, so callers never get null.
            return input.Text.TryGetValue( key, out string value ) == false ? string.Empty : ( value ?? string.Empty ).Trim();
        }

        static bool Checked( WorshipFieldInput input, string key )
        {
            // A missing checkbox counts as unchecked, unlike autoplay and advance.
            return input.Checks.TryGetValue( key, out bool value ) && value;
        }

        /// <summary>
        /// The next item follows on its own once the count reaches zero.
        /// Countdowns saved before this field existed keep advancing.
        /// </summary>
        static bool AdvanceOnZero( WorshipFieldInput input )
        {
            return input.Checks.TryGetValue( "advance", out bool value ) == false || value;
        }

        /// <summary>
        /// An empty value removes the key, so a cleared field does not linger from the old JSON.
        /// Value must be non-null, which holds for every Text result.
        /// </summary>
        static void Put( Dictionary<string, string> map, string key, string value )
        {
            if ( value.Length == 0 ) {
                map.Remove( key );
                return;
            }
            map[ key ] = value;
        }
    }
}
