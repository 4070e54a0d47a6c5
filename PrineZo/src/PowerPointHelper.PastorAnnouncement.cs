/*
 * Reads nursery schedule emails from the active church's mailbox over IMAP and hands their text to
 * NurseryEmailSchedule.BodyForMonth, which picks the text for a deck date. TryRead calls
 * ReadPieces, which connects, searches the inbox by subject and turns each message into a
 * NurseryMailPiece whose body comes from PlainBody. When the text part has no line breaks,
 * PlainBody rebuilds lines from the HTML part with MimeKit's tokenizer. The Append helpers share
 * one StringBuilder so that a space never follows a space or newline and a newline never follows a
 * newline. On the TryRead path, failures are logged as warnings and end in a null or empty result
 * instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Data;
using System.IO;
using Microsoft.Office.Interop.PowerPoint;
using Microsoft.Office.Core;
using Microsoft.Win32;
using MailKit.Net.Imap;
using MailKit.Search;
using MimeKit.Text;
using System.Security.Cryptography;

namespace PrineZo
{
    public static class NurseryScheduleMail
    {
        public static string TryRead(DateTime deckDate)
        {
            // Any exception from connecting, authenticating, fetching or from BodyForMonth is
            // caught here and logged, and the method returns null, so callers must treat null as
            // having no schedule text.
            try
            {
                return NurseryEmailSchedule.BodyForMonth(ReadPieces(), deckDate);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning(
                    "The nursery schedule email could not be read. " + ex.Message, null);
                return null;
            }
        }

        public static string PlainBody(string textBody, string htmlBody)
        {
            // A null text part becomes empty. If the HTML yields only whitespace, for example when
            // everything sits inside a style block, the method falls back to that text part.
            string text = textBody ?? string.Empty;
            // A text part that already has line breaks is usable as it is. Some schedule emails
            // send one long line and keep the breaks only in the HTML part.
            if (ContainsLineBreak(text) || string.IsNullOrWhiteSpace(htmlBody))
            {
                return text;
            }
            string lines = HtmlLines(htmlBody);
            return string.IsNullOrWhiteSpace(lines) ? text : lines;
        }

        private static List<NurseryMailPiece> ReadPieces()
        {
            // The list is returned empty when settings are missing or there is no inbox, and
            // BodyForMonth then receives an empty list.
            List<NurseryMailPiece> pieces = new List<NurseryMailPiece>();
            ChurchMailboxLogin mailbox = ChurchMailboxLogin.ForActiveChurch();
            if (!mailbox.IsReady)
            {
                SimpleFileLogger.LogWarning(
                    "The nursery schedule email was not read. " + mailbox.MissingSettingMessage(), null);
                return pieces;
            }

            using (ImapClient client = new ImapClient())
            {
                // MailKit takes this in milliseconds, so 30000 is 30 seconds.
                client.Timeout = 30000;
                // The true argument asks for an SSL/TLS connection from the start.
                client.Connect(mailbox.Host, mailbox.Port, true);
                client.Authenticate(mailbox.Address, mailbox.Password);
                MailKit.IMailFolder inbox = client.Inbox;
                if (inbox == null)
                {
                    return pieces;
                }
                // Read-only access uses IMAP EXAMINE, so fetching the messages does not mark them
                // as seen.
                inbox.Open(MailKit.FolderAccess.ReadOnly);
                // Only the 40 newest matching emails are read.
                System.Collections.Generic.IList<MailKit.UniqueId> found =
                    inbox.Search(SearchQuery.SubjectContains("Nursery Schedule"));
                // Sorting by UID ascending and taking the last 40 keeps the highest UIDs, which
                // IMAP assigns in increasing order as messages arrive. With 55 matches, the ones
                // ranked 16 to 55 are read, oldest first.
                foreach (MailKit.UniqueId id in System.Linq.Enumerable.OrderBy(found, x => x.Id).TakeLast(40))
                {
                    MimeKit.MimeMessage message = inbox.GetMessage(id);
                    pieces.Add(new NurseryMailPiece
                    {
                        Subject = message.Subject ?? string.Empty,
                        Body = PlainBody(message.TextBody, message.HtmlBody),
                        Received = message.Date
                    });
                }
                return pieces;
            }
        }

        private static bool ContainsLineBreak(string text)
        {
            return text.Contains('\n', StringComparison.Ordinal)
                || text.Contains('\r', StringComparison.Ordinal);
        }

        /// <summary>
        /// Rebuilds the lines of the HTML part: rows, paragraphs, list items and breaks start a
        /// new line, table cells are separated by spaces, and style and script content is skipped.
        /// </summary>
        private static string HtmlLines(string html)
        {
            try
            {
                // Tracing "<tr><td>Jan 5</td><td>Ann</td></tr><tr>…" gives "Jan 5 Ann \n…". Each
                // td end tag adds a space, the tr end tag adds the newline, and the next tr adds
                // nothing because the text already ends in '\n'. Trailing spaces before a newline
                // are kept.
                using (StringReader reader = new StringReader(html))
                {
                    HtmlTokenizer tokenizer = new HtmlTokenizer(reader);
                    // Entities such as &amp; and &nbsp; arrive in data tokens as their characters,
                    // and &nbsp; then counts as whitespace.
                    tokenizer.DecodeCharacterReferences = true;
                    System.Text.StringBuilder text = new System.Text.StringBuilder();
                    bool hidden = false;
                    HtmlToken token;
                    while (tokenizer.ReadNextToken(out token))
                    {
                        if (token is HtmlTagToken tag)
                        {
                            if (tag.Id == HtmlTagId.Style || tag.Id == HtmlTagId.Script)
                            {
                                // The flag is set by an opening style or script tag and cleared by
                                // any closing one, without tracking nesting.
                                hidden = !tag.IsEndTag;
                            }
                            else if (!hidden)
                            {
                                // Only the tag Id is checked, so start and end tags of these kinds
                                // both break the line.
                                if (BreaksLine(tag))
                                {
                                    AppendScheduleLine(text);
                                }
                                else if (CellBoundary(tag))
                                {
                                    AppendScheduleSpace(text);
                                }
                            }
                        }
                        else if (!hidden && token is HtmlDataToken data && data.Data != null)
                        {
                            AppendScheduleWords(text, data.Data);
                        }
                    }
                    return text.ToString();
                }
            }
            catch (Exception ex) when (ex is IOException || ex is ArgumentException
                                       || ex is FormatException || ex is InvalidOperationException)
            {
                return UnreadableHtml(ex);
            }
        }

        private static string UnreadableHtml(Exception ex)
        {
            SimpleFileLogger.LogWarning(
                "The nursery schedule HTML could not be read. " + ex.Message, null);
            return string.Empty;
        }

        private static bool BreaksLine(HtmlTagToken tag)
        {
            return tag.Id == HtmlTagId.Br || tag.Id == HtmlTagId.TR
                || tag.Id == HtmlTagId.P || tag.Id == HtmlTagId.Div
                || tag.Id == HtmlTagId.LI;
        }

        private static bool CellBoundary(HtmlTagToken tag)
        {
            return tag.Id == HtmlTagId.TD || tag.Id == HtmlTagId.TH;
        }

        /// <summary>
        /// Leading whitespace is dropped when the builder is empty, so "  Ann\n Lee " on an empty
        /// builder gives "Ann Lee ".
        /// </summary>
        private static void AppendScheduleWords(System.Text.StringBuilder text, string data)
        {
            // Each run of whitespace becomes a single space.
            foreach (char c in data)
            {
                if (char.IsWhiteSpace(c))
                {
                    AppendScheduleSpace(text);
                }
                else
                {
                    text.Append(c);
                }
            }
        }

        private static void AppendScheduleSpace(System.Text.StringBuilder text)
        {
            // This check means the text never starts with a space.
            if (text.Length == 0)
            {
                return;
            }
            char last = text[text.Length - 1];
            if (last != ' ' && last != '\n')
            {
                text.Append(' ');
            }
        }

        private static void AppendScheduleLine(System.Text.StringBuilder text)
        {
            // This keeps the text from starting with a newline or holding blank lines.
            if (text.Length == 0 || text[text.Length - 1] == '\n')
            {
                return;
            }
            text.Append('\n');
        }
    }
}
