using System.Security.Cryptography;
using System.Text;

namespace LorleVel.Licensing;

/// <summary>
/// A support number identifies the covered install and claims support. It is not an activation code and
/// does not gate the application. The licence signature is the only claim about whether cover is valid.
/// 8 random digits are written "SW-####-####". No check digit, it protects nothing this can defend.
/// </summary>
public static class SupportNumbers
{
    public static string Create()
    {
        // Each half is 0 to 9999, padded to four digits, giving 10^8 possible numbers.
        var a = RandomNumberGenerator.GetInt32(0, 10000);
        var b = RandomNumberGenerator.GetInt32(0, 10000);
        return "SW-" + a.ToString("0000") + "-" + b.ToString("0000");
    }

    /// <summary>Accepts pasted text. Returns SW-####-#### or null when it is not eight digits after SW.</summary>
    public static string? Normalize(string? value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return null;
        }

        var upper = new StringBuilder();
        foreach (var c in value)
        {
            // Dashes, spaces and other symbols are dropped, so pasted "sw-4827 9153" still parses.
            if (char.IsAsciiLetterOrDigit(c))
            {
                upper.Append(char.ToUpperInvariant(c));
            }
        }

        var body = upper.ToString();

        // Without a prefix the eight digits are accepted. SW is implied.
        if (body.Length == 8 && body.All(char.IsDigit))
        {
            body = "SW" + body;
        }

        if (body.Length != 10 || !body.StartsWith("SW", StringComparison.Ordinal))
        {
            return null;
        }

        for (var i = 2; i < 10; i++)
        {
            if (!char.IsDigit(body[i]))
            {
                return null;
            }
        }

        return "SW-" + body.Substring(2, 4) + "-" + body.Substring(6, 4);
    }
}
