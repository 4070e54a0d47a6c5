/*
 * Maps storage provider ids to fixed S3 endpoint host names. AddressFor trims and lower-cases the
 * id and returns the host for a known provider. Normalize turns any unknown id into Other.
 */
namespace PrineZo;

using System;

/// <summary>S3-compatible storage providers and the endpoint address each one needs.</summary>
public static class S3Providers
{
    public const string Backblaze = "backblaze";
    public const string Contabo = "contabo";
    public const string Wasabi = "wasabi";
    public const string Amazon = "amazon";
    public const string Other = "other";

    public static readonly string[] Ids = { Backblaze, Contabo, Wasabi, Amazon, Other };

    public static string AddressFor(string providerId)
    {
        string id = (providerId ?? string.Empty).Trim().ToLowerInvariant();
        if (id == Backblaze)
        {
            return "s3.us-east-005.backblazeb2.com";
        }
        if (id == Contabo)
        {
            return "eu2.contabostorage.com";
        }
        if (id == Wasabi)
        {
            return "s3.wasabisys.com";
        }
        if (id == Amazon)
        {
            return "s3.amazonaws.com";
        }
        // Other and unknown ids get an empty address, leaving it for the caller to fill in.
        return string.Empty;
    }

    public static string Normalize(string providerId)
    {
        string id = (providerId ?? string.Empty).Trim().ToLowerInvariant();
        // The comparison is ordinal against the lower-cased id, so "Wasabi" normalizes to wasabi.
        foreach (var known in Ids)
        {
            if (string.Equals(known, id, StringComparison.Ordinal))
            {
                return known;
            }
        }
        return Other;
    }
}
