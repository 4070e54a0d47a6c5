namespace PrineZo
{
    // One file handed to Brevo with a message: a name and its bytes
    public readonly struct BrevoAttachment
    {
        public BrevoAttachment(string name, byte[] bytes)
        {
            string clean = string.IsNullOrWhiteSpace(name) ? "attachment" : name.Trim();
            // Brevo shows the file's own name; drop any folder a caller left on it
            int slash = System.Math.Max(clean.LastIndexOf('/'), clean.LastIndexOf('\\'));
            // A trailing slash leaves the name as it was instead of making it empty.
            Name = slash >= 0 && slash < clean.Length - 1 ? clean.Substring(slash + 1) : clean;
            // Null bytes become an empty array, so Bytes is never null.
            Bytes = bytes ?? System.Array.Empty<byte>();
        }

        public string Name { get; }

        public byte[] Bytes { get; }
    }
}
