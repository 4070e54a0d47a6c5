using System;

namespace PrineZo
{
    /// <summary>The database account lacks a privilege the backup or restore step needs.</summary>
    public sealed class DatabasePrivilegeException : Exception
    {
        public DatabasePrivilegeException(string message, Exception? inner = null) : base(message, inner) { }
    }
}
