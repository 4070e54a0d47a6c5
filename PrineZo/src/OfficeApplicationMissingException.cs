using System;

namespace PrineZo
{
    /// <summary>
    /// Signals that the required Office program is missing.
    /// </summary>
    public sealed class OfficeApplicationMissingException : InvalidOperationException
    {
        /// <summary>
        /// The message is built from the program, and the original failure is kept as the inner
        /// exception.
        /// </summary>
        public OfficeApplicationMissingException(OfficeProgram program, Exception inner)
            : base(OfficeApplicationMissing.MessageFor(program), inner)
        {
            Program = program;
        }

        public OfficeProgram Program { get; }
    }
}
