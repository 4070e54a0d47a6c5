namespace System.Security.Cryptography;

/// <summary>
/// net48 lacks AuthenticationTagMismatchException (.NET 8): the CryptographicException an AEAD
/// cipher throws when a tag does not match, usually a wrong password.
/// </summary>
internal class AuthenticationTagMismatchException : CryptographicException
{
    public AuthenticationTagMismatchException()
        : base("The computed authentication tag did not match the input authentication tag.")
    {
    }

    public AuthenticationTagMismatchException(string message) : base(message)
    {
    }

    public AuthenticationTagMismatchException(string message, Exception inner) : base(message, inner)
    {
    }
}
