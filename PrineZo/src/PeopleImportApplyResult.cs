/*
 * Carries the outcome of a people import apply: a saved flag, per-kind counts, a problem message
 * and the names that were skipped.
 */
using System.Collections.Generic;
using MySqlConnector;

namespace PrineZo;

public sealed class PeopleImportApplyResult
{
    public bool Saved { get; set; }
    public int Linked { get; set; }
    public int Created { get; set; }
    public int HouseholdsCreated { get; set; }
    public int Skipped { get; set; }
    public int BirthDatesFilled { get; set; }
    public int AnniversariesFilled { get; set; }
    /// <summary>
    /// Starts as an empty string, not null, so callers can test its length directly.
    /// </summary>
    public string Problem { get; set; } = string.Empty;
    public List<string> NameSkips { get; } = new();
}
