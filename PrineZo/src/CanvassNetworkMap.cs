/*
 * Holds a JSON document of homes with map coordinates, per-church tallies and shared streets; it
 * has no behavior, and System.Text.Json fills each property from the snake_case key named in its
 * attribute. The three lists start empty, so a document without one of these keys yields an empty
 * list rather than null.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace PrineZo;

public sealed class CanvassNetworkMap
{
    [JsonPropertyName("homes")]
    public List<Home> Homes { get; set; } = [];

    [JsonPropertyName("totals")]
    public List<Total> Totals { get; set; } = [];

    [JsonPropertyName("shared_streets")]
    public List<SharedStreet> SharedStreets { get; set; } = [];

    /// <summary>
    /// Lat and Lng are plain doubles with no range check, and Step is free text that is not checked
    /// against any set of values.
    /// </summary>
    public sealed class Home
    {
        [JsonPropertyName("lat")]
        public double Lat { get; set; }

        [JsonPropertyName("lng")]
        public double Lng { get; set; }

        [JsonPropertyName("street")]
        public string Street { get; set; } = string.Empty;

        [JsonPropertyName("step")]
        public string Step { get; set; } = string.Empty;

        [JsonPropertyName("believer")]
        public bool Believer { get; set; }

        [JsonPropertyName("churches")]
        public int Churches { get; set; }
    }

    /// <summary>
    /// Each count is an independent integer; nothing here makes them add up to Doors or keeps them
    /// non-negative.
    /// </summary>
    public sealed class Total
    {
        [JsonPropertyName("church")]
        public string Church { get; set; } = string.Empty;

        [JsonPropertyName("yours")]
        public bool Yours { get; set; }

        [JsonPropertyName("doors")]
        public int Doors { get; set; }

        [JsonPropertyName("go")]
        public int Go { get; set; }

        [JsonPropertyName("listen")]
        public int Listen { get; set; }

        [JsonPropertyName("care")]
        public int Care { get; set; }

        [JsonPropertyName("share")]
        public int Share { get; set; }

        [JsonPropertyName("gospel_shared")]
        public int GospelShared { get; set; }

        [JsonPropertyName("believer")]
        public int Believer { get; set; }
    }

    /// <summary>
    /// Repeated street and city pairs stay as separate list entries, since nothing merges them.
    /// </summary>
    public sealed class SharedStreet
    {
        [JsonPropertyName("street")]
        public string Street { get; set; } = string.Empty;

        [JsonPropertyName("city")]
        public string City { get; set; } = string.Empty;

        [JsonPropertyName("churches")]
        public int Churches { get; set; }

        [JsonPropertyName("doors")]
        public int Doors { get; set; }
    }
}
