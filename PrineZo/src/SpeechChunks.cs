using System.Text;

namespace PrineZo;

/// <summary>
/// Cuts a text into short pieces for the voice program, at sentence ends where it can, so the
/// first piece is spoken while the next ones are still being made.
/// </summary>
public static class SpeechChunks
{
    /// <summary>Longest piece, in characters, before a long sentence is cut at a comma or space.</summary>
    public const int MaxChunk = 240;

    public static List<string> Split(string text)
    {
        var chunks = new List<string>();
        if (string.IsNullOrWhiteSpace(text))
        {
            return chunks;
        }

        var sentence = new StringBuilder();
        var normal = text.Replace("\r\n", "\n").Replace('\r', '\n');
        for (int i = 0; i < normal.Length; i++)
        {
            char c = normal[i];
            sentence.Append(c == '\n' ? ' ' : c);
            bool end = c == '\n'
                || ((c == '.' || c == '!' || c == '?' || c == ';') && (i + 1 >= normal.Length || char.IsWhiteSpace(normal[i + 1])));
            if (end)
            {
                AddSentence(chunks, sentence.ToString());
                sentence.Clear();
            }
        }

        AddSentence(chunks, sentence.ToString());
        return chunks;
    }

    private static void AddSentence(List<string> chunks, string sentence)
    {
        var rest = sentence.Trim();
        while (rest.Length > MaxChunk)
        {
            // A long sentence is cut at the last comma, else the last space, before the limit.
            int cut = rest.LastIndexOf(',', MaxChunk - 1);
            if (cut <= 0) cut = rest.LastIndexOf(' ', MaxChunk - 1);
            if (cut <= 0) cut = MaxChunk - 1;
            chunks.Add(rest.Substring(0, cut + 1).Trim());
            rest = rest.Substring(cut + 1).Trim();
        }

        // A piece with no letter or digit (a lone dash, say) gives the voice nothing to say.
        if (rest.Any(char.IsLetterOrDigit))
        {
            chunks.Add(rest);
        }
    }
}
