/*
 * Carries the outcome of a general import: a success flag, counts of added, updated and skipped
 * rows, how many funds and classes were added, and error and replacement text.
 */
using MySqlConnector;

namespace PrineZo;

public sealed class GeneralImportResult
{
    public bool Ok { get; init; }
    public int Added { get; init; }
    public int Updated { get; init; }
    public int Skipped { get; init; }
    public int FundsAdded { get; init; }
    public int ClassesAdded { get; init; }
    public string Error { get; init; } = string.Empty;
    public string ReplacedNote { get; init; } = string.Empty;

    /// <summary>
    /// A blank or whitespace error falls back to a generic nothing-saved message.
    /// </summary>
    public static GeneralImportResult Failed(string error)
    {
        return new GeneralImportResult
        {
            Ok = false,
            Error = string.IsNullOrWhiteSpace(error)
                ? "Import did not finish. Nothing was saved."
                : error
        };
    }
}
