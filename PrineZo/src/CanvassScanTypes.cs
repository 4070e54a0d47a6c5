namespace PrineZo
{
    /// <summary>One point of an area's outline.</summary>
    public readonly struct CanvassCorner
    {
        public CanvassCorner(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    /// <summary>The box an area lies in, by its four edges.</summary>
    public readonly struct CanvassBounds
    {
        public CanvassBounds(double south, double west, double north, double east)
        {
            South = south;
            West = west;
            North = north;
            East = east;
        }

        public double South { get; }
        public double West { get; }
        public double North { get; }
        public double East { get; }
    }

    /// <summary>A house or business found on the map, before it is filed under its street.</summary>
    public sealed class OverpassStop
    {
        /// <summary>"house" or "business".</summary>
        public string Kind { get; init; } = "house";
        public string Street { get; init; } = string.Empty;
        public string Address { get; init; } = string.Empty;
        public string PlaceName { get; init; } = string.Empty;
        public double Latitude { get; init; }
        public double Longitude { get; init; }
        /// <summary>The OpenStreetMap key ("node/123") that makes a second import recognise the stop.</summary>
        public string OsmKey { get; init; } = string.Empty;
    }

    /// <summary>One page taken from a scanned file: its picture and any text layer it carried.</summary>
    public sealed class CanvassScanPage
    {
        public string SourceName { get; init; } = string.Empty;
        /// <summary>1-based page number within the file.</summary>
        public int FilePage { get; init; }
        public byte[] Jpeg { get; init; } = System.Array.Empty<byte>();
        public string Text { get; init; } = string.Empty;
    }

    /// <summary>What was marked in one numbered box of a walk sheet.</summary>
    public sealed class CanvassDoorMark
    {
        public int Line { get; set; }
        public string Result { get; set; } = string.Empty;
        public string First { get; set; } = string.Empty;
        public string Last { get; set; } = string.Empty;
        public string Phone { get; set; } = string.Empty;
        public string Email { get; set; } = string.Empty;
        public string PeopleInHome { get; set; } = string.Empty;
        public string Interests { get; set; } = string.Empty;
        public bool HasChurchHome { get; set; }
        public bool Consent { get; set; }
        public string Note { get; set; } = string.Empty;
        public string Prayer { get; set; } = string.Empty;
    }

    /// <summary>What the reader found on one scanned sheet: its code and the marked boxes.</summary>
    public sealed class CanvassSheetReading
    {
        public string Code { get; set; } = string.Empty;
        public System.Collections.Generic.List<CanvassDoorMark> Doors { get; } = new System.Collections.Generic.List<CanvassDoorMark>();
    }

    /// <summary>One door of a scanned sheet, as the reviewer checks and corrects it before it is saved.</summary>
    public sealed class CanvassReviewDoor
    {
        public int Line { get; set; }
        public int StopId { get; set; }
        public int StreetId { get; set; }
        public int AreaId { get; set; }
        public int TeamId { get; set; }
        public int ClassId { get; set; }
        public int GroupId { get; set; }
        public string Street { get; set; } = string.Empty;
        public string Address { get; set; } = string.Empty;
        public bool DoNotReturn { get; set; }
        public string Result { get; set; } = string.Empty;
        public string First { get; set; } = string.Empty;
        public string Last { get; set; } = string.Empty;
        public string Phone { get; set; } = string.Empty;
        public string Email { get; set; } = string.Empty;
        public string PeopleInHome { get; set; } = string.Empty;
        public string Interests { get; set; } = string.Empty;
        public bool HasChurchHome { get; set; }
        public bool Consent { get; set; }
        public string Note { get; set; } = string.Empty;
        public string Prayer { get; set; } = string.Empty;
        /// <summary>The reviewer has checked this door; only confirmed doors are saved.</summary>
        public bool Confirmed { get; set; }
        public int ChosenPersonId { get; set; }
        public bool ForceNew { get; set; }
        public bool ChoiceResolved { get; set; }
    }

    /// <summary>One scanned page in review: the sheet it was matched to, if any, and its doors.</summary>
    public sealed class CanvassReviewSheet
    {
        public string SourceName { get; set; } = string.Empty;
        public int FilePage { get; set; }
        public string Code { get; set; } = string.Empty;
        /// <summary>The code was found among the printed sheets.</summary>
        public bool Known { get; set; }
        public string Street { get; set; } = string.Empty;
        public System.Collections.Generic.List<CanvassReviewDoor> Doors { get; set; } = new System.Collections.Generic.List<CanvassReviewDoor>();
    }

    /// <summary>Every scanned page of one import, with the printed sheets they can be matched to.</summary>
    public sealed class CanvassReviewBatch
    {
        public System.Collections.Generic.List<CanvassReviewSheet> Sheets { get; } = new System.Collections.Generic.List<CanvassReviewSheet>();
        public System.Collections.Generic.Dictionary<string, CanvassSheetPage> Catalog { get; } =
            new System.Collections.Generic.Dictionary<string, CanvassSheetPage>(System.StringComparer.OrdinalIgnoreCase);
    }
}
