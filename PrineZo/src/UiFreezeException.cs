using System;

namespace PrineZo
{
    /// <summary>
    /// Marks a support report about a screen that stopped answering.
    /// The program did not reject a person's input; this text must not make that claim.
    /// </summary>
    public sealed class UiFreezeException : Exception
    {
        /// <summary>
        /// Carries only the text given by the watchdog.
        /// </summary>
        public UiFreezeException(string message)
            : base(message)
        {
        }
    }
}
