/*
 * Pulls plain text for a newsletter from three sources, keeping no formatting. Pasted text only
 * gets line endings normalized and is trimmed. A Word file is read without changes, and its
 * non-empty paragraphs are joined with newlines. A PDF is scanned as raw bytes for bracketed
 * string literals, and those with letters are joined with spaces.
 */
using System.Text;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace PrineZo.Newsletter;

public static class NewsletterImport
{
    public static string FromPaste(string? text)
    {
        // Only CRLF pairs become LF; a lone CR is left as is.
        return (text ?? string.Empty).Replace("\r\n", "\n").Trim();
    }

    /// <summary>Text from a Word file, one line per non-empty paragraph.</summary>
    public static string FromDocx(byte[]? bytes)
    {
        if (bytes == null || bytes.Length == 0)
        {
            return string.Empty;
        }

        using var stream = new MemoryStream(bytes);
        // Opened read-only; bytes that are not a valid Word package make Open throw, and nothing
        // here catches it.
        using var doc = WordprocessingDocument.Open(stream, false);
        var body = doc.MainDocumentPart?.Document?.Body;
        if (body == null)
        {
            return string.Empty;
        }

        var parts = new StringBuilder();
        // Descendants walks the whole body tree, so paragraphs inside table cells are included in
        // document order.
        foreach (var paragraph in body.Descendants<W.Paragraph>())
        {
            // InnerText joins the run texts with no separator, so tabs and line breaks inside a
            // paragraph add no spaces.
            var text = paragraph.InnerText ?? string.Empty;
            if (text.Trim().Length == 0)
            {
                continue;
            }

            if (parts.Length > 0)
            {
                parts.Append('\n');
            }

            parts.Append(text.Trim());
        }

        return parts.ToString().Trim();
    }

    /// <summary>Text from a PDF — the bracketed strings that hold letters.</summary>
    public static string FromPdf(byte[]? bytes)
    {
        // Input shorter than 5 bytes gives empty text.
        if (bytes == null || bytes.Length < 5)
        {
            return string.Empty;
        }

        // Latin-1 maps each byte to exactly one char, so string positions match byte positions.
        var raw = Encoding.Latin1.GetString(bytes);
        var bits = new StringBuilder();
        var i = 0;

        while (i < raw.Length)
        {
            var open = raw.IndexOf('(', i);
            if (open < 0)
            {
                break;
            }

            var j = open + 1;
            var buf = new StringBuilder();
            var esc = false;
            var closed = false;

            // A backslash makes the next char literal, so "\)" adds ")" without ending the string.
            for (; j < raw.Length; j++)
            {
                var ch = raw[j];
                if (esc)
                {
                    buf.Append(ch);
                    esc = false;
                    continue;
                }

                if (ch == '\\')
                {
                    esc = true;
                    continue;
                }

                if (ch == ')')
                {
                    closed = true;
                    break;
                }

                buf.Append(ch);
            }

            // A string with no closing bracket ends the scan, and the text gathered so far is
            // returned.
            if (!closed)
            {
                break;
            }

            var text = buf.ToString().Trim();
            // Drops one-char and letterless strings: "(a)" and "(12)" are skipped, "(Hi)" is kept.
            if (text.Length > 1 && text.Any(char.IsLetter))
            {
                if (bits.Length > 0)
                {
                    bits.Append(' ');
                }

                bits.Append(text);
            }

            // Resumes after the closing bracket so the next search starts past this string.
            i = j + 1;
        }

        return bits.ToString().Trim();
    }
}
