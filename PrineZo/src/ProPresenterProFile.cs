/*
 * Produces a minimal ProPresenter presentation as protobuf-encoded bytes and saves it as a .pro
 * file. Presentation assembles the top-level message from nested messages that the private helpers
 * build with their own ProtoWriter and return as byte arrays, embedded as length-delimited fields.
 * TryWrite and SafeFile turn the name into a file name and write the bytes, while ProtoWriter does
 * all the wire encoding.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace PrineZo
{
    public static class ProPresenterProFile
    {
        public static byte[] Presentation(string name, string notes, string ccliTitle, uint ccliNumber, string author)
        {
            // Blank names fall back to "LorleVel", and a name that ForPlaylist reduces to empty
            // falls back again below.
            string title = SongLyricCards.ForPlaylist(string.IsNullOrWhiteSpace(name) ? "LorleVel" : name.Trim());
            if (title.Length == 0)
            {
                title = "LorleVel";
            }
            // The cue id is written into both the cue group and the cue, which ties the one group
            // to the one cue; every call makes new GUIDs, so the same inputs never give identical
            // bytes.
            string cueId = Guid.NewGuid().ToString("D");
            string groupId = Guid.NewGuid().ToString("D");
            var presentation = new ProtoWriter();
            presentation.WriteMessage(1, ApplicationInfo());
            presentation.WriteMessage(2, Uuid(Guid.NewGuid().ToString("D")));
            presentation.WriteString(3, title);
            // Notes pass through the same ForPlaylist cleanup as the title; null notes become an
            // empty string field rather than being left out.
            presentation.WriteString(7, SongLyricCards.ForPlaylist(notes ?? string.Empty));
            presentation.WriteMessage(12, CueGroup(groupId, cueId));
            presentation.WriteMessage(13, Cue(cueId, title));
            // The CCLI message is written only when at least one of its three parts is set.
            if (!string.IsNullOrWhiteSpace(ccliTitle) || ccliNumber > 0 || !string.IsNullOrWhiteSpace(author))
            {
                presentation.WriteMessage(14, Ccli(author, ccliTitle, ccliNumber));
            }
            return presentation.ToArray();
        }

        /// <summary>
        /// Creates the folder if missing and writes name.pro there, replacing any file of that
        /// name; only I/O and access errors become a false result with their message, and other
        /// exceptions propagate.
        /// </summary>
        public static bool TryWrite(string folder, string name, byte[] bytes, out string path, out string error)
        {
            path = string.Empty;
            error = string.Empty;
            if (string.IsNullOrWhiteSpace(folder))
            {
                error = "The ProPresenter library folder is blank.";
                return false;
            }
            if (bytes == null || bytes.Length == 0)
            {
                error = "The ProPresenter file was empty.";
                return false;
            }
            try
            {
                Directory.CreateDirectory(folder);
                path = Path.Combine(folder, SafeFile(name) + ".pro");
                File.WriteAllBytes(path, bytes);
                return true;
            }
            catch (Exception caught) when (caught is IOException || caught is UnauthorizedAccessException)
            {
                error = caught.Message;
                path = string.Empty;
                return false;
            }
        }

        /// <summary>
        /// Example: "Amazing: Grace?" where ':' and '?' are invalid becomes "Amazing  Grace " after
        /// replacement and "Amazing Grace" once whitespace runs collapse and the ends are trimmed.
        /// </summary>
        public static string SafeFile(string name)
        {
            string result = (name ?? string.Empty).Trim();
            foreach (char bad in Path.GetInvalidFileNameChars()) result = result.Replace(bad, ' ');
            result = Regex.Replace(result, @"\s+", " ").Trim();
            return result.Length == 0 ? "LorleVel" : result;
        }

        private static byte[] ApplicationInfo()
        {
            var version = new ProtoWriter();
            version.WriteVarintField(1, 7);
            version.WriteVarintField(2, 9);
            version.WriteVarintField(3, 0);
            var info = new ProtoWriter();
            info.WriteVarintField(1, 2);
            info.WriteVarintField(3, 1);
            info.WriteMessage(4, version.ToArray());
            return info.ToArray();
        }

        private static byte[] Uuid(string value)
        {
            var writer = new ProtoWriter();
            writer.WriteString(1, value);
            return writer.ToArray();
        }

        private static byte[] CueGroup(string groupId, string cueId)
        {
            var inner = new ProtoWriter();
            inner.WriteMessage(1, Uuid(groupId));
            inner.WriteString(2, "Slides");
            var group = new ProtoWriter();
            group.WriteMessage(1, inner.ToArray());
            group.WriteMessage(2, Uuid(cueId));
            return group.ToArray();
        }

        private static byte[] Cue(string cueId, string name)
        {
            var cue = new ProtoWriter();
            cue.WriteMessage(1, Uuid(cueId));
            cue.WriteString(2, name);
            cue.WriteVarintField(12, 1);
            return cue.ToArray();
        }

        private static byte[] Ccli(string author, string title, uint number)
        {
            var ccli = new ProtoWriter();
            if (!string.IsNullOrWhiteSpace(author)) ccli.WriteString(1, SongLyricCards.ForPlaylist(author.Trim()));
            if (!string.IsNullOrWhiteSpace(title)) ccli.WriteString(3, SongLyricCards.ForPlaylist(title.Trim()));
            // Each CCLI part is left out when blank or zero, so the message holds only what was
            // given.
            if (number > 0) ccli.WriteVarintField(6, number);
            return ccli.ToArray();
        }
    }

    /// <summary>
    /// Appends protobuf wire-format fields to an in-memory stream in call order; ToArray can be
    /// called at any time and returns everything written so far.
    /// </summary>
    public sealed class ProtoWriter
    {
        private readonly MemoryStream _stream = new MemoryStream();

        public void WriteString(int field, string value)
        {
            // The length prefix counts UTF-8 bytes, not characters, so "é" is written with length
            // 2.
            byte[] bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
            WriteKey(field, 2);
            WriteVarint((ulong)bytes.Length);
            _stream.Write(bytes, 0, bytes.Length);
        }

        public void WriteMessage(int field, byte[] message)
        {
            // A null message is written as a present but zero-length field, not skipped.
            byte[] bytes = message ?? Array.Empty<byte>();
            WriteKey(field, 2);
            WriteVarint((ulong)bytes.Length);
            _stream.Write(bytes, 0, bytes.Length);
        }

        public void WriteVarintField(int field, ulong value)
        {
            WriteKey(field, 0);
            WriteVarint(value);
        }

        public byte[] ToArray()
        {
            return _stream.ToArray();
        }

        private void WriteKey(int field, int wire)
        {
            // The key packs the field number above the three-bit wire type: field 3 with wire type
            // 2 gives (3 << 3) | 2 = 26.
            WriteVarint((ulong)((field << 3) | wire));
        }

        private void WriteVarint(ulong value)
        {
            // Emits 7 bits per byte, lowest first, setting the top bit on all but the last: 300
            // becomes 0xAC then 0x02, and 0 is a single 0x00 byte.
            while (value > 0x7f)
            {
                _stream.WriteByte((byte)((value & 0x7f) | 0x80));
                value >>= 7;
            }
            _stream.WriteByte((byte)value);
        }
    }
}
