/*
 * Builds an in-memory media library of five items that cover distinct rights cases. These are an
 * item with no rights assigned, a licensed item with a credit and an expiry, two church-owned
 * items with limited uses, and a video showing people and a minor with no release on file. Every
 * item comes from Item, which tags it "sample" and gives it its own freshly encoded 16x16 JPEG
 * thumbnail.
 */
namespace PrineZo;

/// <summary>Sample media data for the smart grid.</summary>
public static class MediaSmartGridSample
{
  public static MediaLibraryBrowse Create()
  {
    MediaItem freePhoto = Item(1, "Photo", "Easter sunrise", "sunrise.jpg");
    MediaItem licensed = Item(2, "Background", "Advent background", "advent.jpg");
    // The expiry is relative to the day Create runs, so it always lies 21 days ahead.
    licensed.Rights = new MediaRights
    {
      License = "Licensed",
      Credit = "Lightstock",
      AllowedUses = new List<string> { "Slides", "Stream" },
      Expires = DateTime.Today.AddDays(21)
    };

    MediaItem logo = Item(3, "Logo", "Church logo", "logo.png");
    logo.Rights = new MediaRights
    {
      License = "Church-owned",
      AllowedUses = new List<string> { "Slides", "Print" }
    };

    MediaItem baptism = Item(4, "Video", "Baptism video", "baptism.mp4");
    baptism.Rights = new MediaRights
    {
      PeopleShown = true,
      MinorShown = true,
      ReleaseOnFile = false
    };

    MediaItem restricted = Item(5, "Video", "Choir clip", "choir.mp4");
    restricted.Rights = new MediaRights
    {
      License = "Church-owned",
      AllowedUses = new List<string> { "Slides" }
    };

    MediaItem[] all = new[] { freePhoto, licensed, logo, baptism, restricted };
    // The All collection is placed ahead of the defaults, and the rights-free photo is returned as
    // First.
    return new MediaLibraryBrowse
    {
      Items = all,
      Collections = MediaCollection.Defaults
        .Prepend(MediaCollection.All).ToList(),
      InboxCount = 3,
      First = freePhoto
    };
  }

  static MediaItem Item(int id, string kind, string title, string file)
  {
    // Each call encodes a new thumbnail, so no two items share a byte array.
    return new MediaItem
    {
      Id = id,
      Kind = kind,
      Title = title,
      FileName = file,
      Tags = new[] { "sample" },
      Thumbnail = TinyJpeg()
    };
  }

  static byte[] TinyJpeg()
  {
    using Bitmap bitmap = new(16, 16);
    using (Graphics g = Graphics.FromImage(bitmap))
    {
      g.Clear(Color.FromArgb(108, 142, 191));
    }
    using MemoryStream ms = new();
    // The Graphics block has already closed, so drawing is finished before encoding. ToArray
    // copies the JPEG bytes out before the stream is disposed.
    bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
    return ms.ToArray();
  }
}
