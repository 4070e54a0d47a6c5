/*
 * Holds the result of reading a membership CSV: either an error message or the headers, rows,
 * encoding name and delimiter. Ok is true only while Error is empty.
 */
namespace PrineZo;

public sealed class MembershipCsvFile
{
    public string Error { get; init; } = string.Empty;
    public string EncodingName { get; init; } = string.Empty;
    public char Delimiter { get; init; } = ',';
    public IReadOnlyList<string> Headers { get; init; } = Array.Empty<string>();
    public IReadOnlyList<IReadOnlyList<string>> Rows { get; init; } = Array.Empty<IReadOnlyList<string>>();
    public bool Ok => Error.Length == 0;

    /// <summary>
    /// A null error is replaced by a default message, so Failed(null) still yields a result whose
    /// Ok is false.
    /// </summary>
    public static MembershipCsvFile Failed(string error)
    {
        return new MembershipCsvFile
        {
            Error = error ?? "The file could not be read.",
        };
    }
}
