using System;
using System.Collections.Generic;

namespace PrineZo
{
    /// <summary>
    /// One labeled pin. A null X or Y means the pin is not placed.
    /// </summary>
    public sealed class ClassMapPin
    {
        public int Id { get; init; }
        public string Label { get; init; } = string.Empty;
        /// <summary>
        /// Both X and Y must be set for the pin to count as placed.
        /// </summary>
        public double? X { get; init; }
        public double? Y { get; init; }
        public bool Highlight { get; init; }
    }

    /// <summary>
    /// Everything a class location sheet draws.
    /// </summary>
    public sealed class ClassLocationSheet
    {
        public string ClassName { get; init; } = string.Empty;
        public IReadOnlyList<string> Teachers { get; init; } = Array.Empty<string>();
        public string RoomNumber { get; init; } = string.Empty;
        public string RoomDescription { get; init; } = string.Empty;
        public string BuildingName { get; init; } = string.Empty;
        public string FloorName { get; init; } = string.Empty;
        /// <summary>
        /// This is the only settable property, so it can be filled in after the sheet is built.
        /// </summary>
        public string PhoneUrl { get; set; } = string.Empty;
        public IReadOnlyList<ClassMapPin> CampusPins { get; init; } = Array.Empty<ClassMapPin>();
        public IReadOnlyList<ClassMapPin> RoomPins { get; init; } = Array.Empty<ClassMapPin>();
        public bool LinkedRoom { get; init; }

        public string MeetingLine { get; init; } = string.Empty;

        public string AgeLine { get; init; } = string.Empty;

        public byte[] CampusPicture { get; init; }
        public byte[] FloorPicture { get; init; }

        /// <summary>
        /// True when any highlighted pin has a position.
        /// </summary>
        public static bool HighlightPlaced(IReadOnlyList<ClassMapPin> pins)
        {
            // Pins that are placed but not highlighted do not count.
            foreach (var pin in pins)
                if (pin.Highlight && pin.X != null && pin.Y != null) return true;
            return false;
        }

        /// <summary>
        /// Why this sheet is only part of what it could be. Empty when nothing is missing.
        /// </summary>
        public IReadOnlyList<string> NoteKeys()
        {
            var notes = new List<string>();
            // Without a linked room no map notes are given, because the maps depend on that room.
            if (!LinkedRoom)
            {
                notes.Add("ClassMap_NoteNoRoom");
                return notes;
            }
            // A picture that is null or has zero length is treated as missing.
            bool hasCampus = CampusPicture != null && CampusPicture.Length > 0;
            bool hasFloor = FloorPicture != null && FloorPicture.Length > 0;
            // A missing campus picture hides the building-pin note, since a pin needs a picture.
            // The floor map follows the same rule.
            if (!hasCampus) notes.Add("ClassMap_NoteNoCampus");
            else if (!HighlightPlaced(CampusPins)) notes.Add("ClassMap_NoteNoBuildingPin");
            if (!hasFloor) notes.Add("ClassMap_NoteNoFloor");
            else if (!HighlightPlaced(RoomPins)) notes.Add("ClassMap_NoteNoRoomPin");
            return notes;
        }
    }

    /// <summary>
    /// Where the header, the two maps and the QR code sit on the page.
    /// </summary>
    public readonly record struct ClassMapSlots(System.Drawing.Rectangle Header, System.Drawing.Rectangle Campus, System.Drawing.Rectangle Floor, System.Drawing.Rectangle Qr)
    {
    }
}
