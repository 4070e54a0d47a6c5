namespace PrineZo;

// A single member card as the directory pages need it.
public sealed class DirectoryMemberCard
{
    /// <summary>
    /// Fields default to empty text, and the pages treat blank fields as absent.
    /// </summary>
    public string Name { get; set; } = string.Empty;
    public string Phone { get; set; } = string.Empty;
    public string Email { get; set; } = string.Empty;
    public byte[]? Thumbnail { get; set; }
}
