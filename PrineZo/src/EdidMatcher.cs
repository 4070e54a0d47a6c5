using System.Drawing;
using System.Text;

namespace PrineZo;

/// <summary>
/// Matches a saved monitor to a live one on manufacturer, model, and serial.
/// Two monitors of the same model share a manufacturer and model; the serial, then
/// the connector, keeps them apart. A monitor with no serial is accepted at best as
/// <see cref="EdidMatchQuality.ByConnector"/>.
/// </summary>
public static class EdidMatcher
{
    /// <summary>How well the fields match, 0 being no match at all.</summary>
    public static EdidMatchQuality Compare(EdidIdentity saved, EdidIdentity live)
    {
        // Make and model must agree first; serial and connector only decide between panels of the
        // same kind.
        if (!saved.SamePanel(live)) return EdidMatchQuality.None;
        // With both serials present they alone decide: a differing serial rejects even when the
        // connector matches.
        if (saved.Serial.Length > 0 && live.Serial.Length > 0)
            return string.Equals(saved.Serial, live.Serial, StringComparison.OrdinalIgnoreCase)
                ? EdidMatchQuality.Exact : EdidMatchQuality.None;
        if (saved.Connector.Length > 0 && live.Connector.Length > 0)
            return string.Equals(saved.Connector, live.Connector, StringComparison.OrdinalIgnoreCase)
                ? EdidMatchQuality.ByConnector : EdidMatchQuality.None;
        // Same panel with nothing to tell it apart; Match treats two such candidates as a tie.
        return EdidMatchQuality.Ambiguous;
    }

    /// <summary>
    /// Matches every saved monitor to the live one it best corresponds to. A saved
    /// monitor that cannot be matched comes back with <see cref="EdidAssignment.Live"/>
    /// null — unplugged, or ambiguous (<see cref="EdidMatchQuality.Ambiguous"/> in its
    /// Quality meaning two live monitors fit equally well).
    /// </summary>
    public static IReadOnlyList<EdidAssignment> Match(
        IReadOnlyList<PcMonitorRecord> saved, IReadOnlyList<LiveDisplay> live)
    {
        var taken = new HashSet<int>();
        var result = new List<EdidAssignment>(saved.Count);
        for (int s = 0; s < saved.Count; s++)
        {
            PcMonitorRecord record = saved[s];
            int bestIndex = -1;
            EdidMatchQuality best = EdidMatchQuality.None;
            int tied = 0;
            for (int l = 0; l < live.Count; l++)
            {
                // Each live display serves at most one saved record; earlier saved records claim
                // first, so list order affects the result.
                if (taken.Contains(l)) continue;
                EdidMatchQuality quality = Compare(record.Identity, live[l].Identity);
                if (quality == EdidMatchQuality.None) continue;
                // Relies on the enum ordering None < Ambiguous < ByConnector < Exact, so a
                // stronger match replaces a weaker one.
                if (quality > best)
                {
                    best = quality;
                    bestIndex = l;
                    tied = 1;
                }
                else if (quality == best)
                {
                    tied++;
                }
            }
            // Only a single best candidate is taken; two equally good live monitors leave the
            // record unassigned rather than picking one.
            if (bestIndex >= 0 && tied == 1)
            {
                taken.Add(bestIndex);
                result.Add(new EdidAssignment(record, live[bestIndex], best));
            }
            else
            {
                // With no candidate tied stays 0 and the row reports None, meaning unplugged.
                result.Add(new EdidAssignment(record, null, tied > 1 ? EdidMatchQuality.Ambiguous : EdidMatchQuality.None));
            }
        }
        return result;
    }

    /// <summary>
    /// Reads a 128 byte EDID block the way a PC reads one out of the registry:
    /// manufacturer from the packed id at bytes 8-9, model and serial from the
    /// display descriptors at 54, 72, 90 and 108. The block must start with the fixed
    /// 00 FF FF FF FF FF FF 00 header — a first byte of zero is not proof the block is real.
    /// </summary>
    public static EdidIdentity ParseBlock(byte[] edid, string connector)
    {
        if (edid == null || edid.Length < 128 || !IsHeader(edid)) return EdidIdentity.Create("", "", "", connector);
        string manufacturer = ManufacturerId(edid[8], edid[9]);
        string model = "";
        string serial = "";
        // Four 18 byte descriptors start at offset 54; tag 252 is the model name and
        // tag 255 the serial. Other tags are skipped.
        for (int offset = 54; offset <= 108; offset += 18)
        {
            // A display descriptor begins with three zero bytes; a nonzero start is a detailed
            // timing block and carries no text.
            if (edid[offset] != 0 || edid[offset + 1] != 0 || edid[offset + 2] != 0) continue;
            byte tag = edid[offset + 3];
            // Descriptor text occupies the 13 bytes after the tag and a reserved byte, so it
            // starts at offset + 5.
            string text = DescriptorText(edid, offset + 5);
            // Only the first model and first serial descriptor count if a block repeats a tag.
            if (tag == 0xFC && model.Length == 0) model = text;
            else if (tag == 0xFF && serial.Length == 0) serial = text;
        }
        return EdidIdentity.Create(manufacturer, model, serial, connector);
    }

    private static bool IsHeader(byte[] edid)
    {
        if (edid[0] != 0 || edid[7] != 0) return false;
        for (int i = 1; i <= 6; i++) if (edid[i] != 0xFF) return false;
        return true;
    }

    private static string ManufacturerId(byte high, byte low)
    {
        // Three 5 bit letters are packed big-endian with 1 meaning A; bytes 0x10 0xAC give 00100
        // 00101 01100, which reads as DEL.
        int raw = (high << 8) | low;
        char a = (char)('A' + ((raw >> 10) & 0x1F) - 1);
        char b = (char)('A' + ((raw >> 5) & 0x1F) - 1);
        char c = (char)('A' + (raw & 0x1F) - 1);
        return new string(new[] { a, b, c });
    }

    private static string DescriptorText(byte[] edid, int start)
    {
        var builder = new StringBuilder();
        for (int i = start; i < start + 13 && i < edid.Length; i++)
        {
            byte value = edid[i];
            // Text ends at a line feed or zero, and other non-printable bytes are dropped, so the
            // result is plain ASCII.
            if (value == 0x0A || value == 0) break; // string terminator / padding
            if (value >= 0x20 && value < 0x7F) builder.Append((char)value);
        }
        return builder.ToString().Trim();
    }
}

/// <summary>One row of <see cref="EdidMatcher.Match"/>.</summary>
public readonly record struct EdidAssignment(
    PcMonitorRecord Saved,
    LiveDisplay? Live,
    EdidMatchQuality Quality);

/// <summary>A monitor connected to this PC right now.</summary>
public sealed class LiveDisplay
{
    public int Number { get; init; }
    public string FriendlyName { get; init; } = "";
    public string Resolution { get; init; } = "";
    public bool Touch { get; init; }
    public bool Primary { get; init; }

    /// <summary>The display's area on the virtual desktop.</summary>
    public Rectangle Bounds { get; init; }
    public EdidIdentity Identity { get; init; }
}
