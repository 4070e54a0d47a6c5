namespace PrineZo;

/// <summary>The EDID fields that identify one monitor, with the connector it was seen on.</summary>
public readonly record struct EdidIdentity(
    string Manufacturer,
    string Model,
    string Serial,
    string Connector)
{
    /// <summary>Builds an identity with every field trimmed and never null.</summary>
    public static EdidIdentity Create(string? manufacturer, string? model, string? serial, string? connector) =>
        new(Clean(manufacturer), Clean(model), Clean(serial), Clean(connector));

    /// <summary>True when both are the same make and model of panel.</summary>
    public bool SamePanel(EdidIdentity other) =>
        Same(Manufacturer, other.Manufacturer) && Same(Model, other.Model);

    private static string Clean(string? value) => (value ?? string.Empty).Trim();

    private static bool Same(string left, string right) =>
        string.Equals(left, right, StringComparison.OrdinalIgnoreCase);
}
