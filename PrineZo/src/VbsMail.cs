/*
 * Sends one VBS email synchronously and logs any failure instead of throwing it, so the caller
 * carries on.
 */
using System;
using System.Collections.Generic;
namespace PrineZo
{
    // Best effort. A missed receipt is not worth losing the registration for.
    static class VbsMail
    {
        public static void TrySend( string to, string subject, string body )
        {
            string recipient = ( to ?? string.Empty ).Trim();
            // Nothing is sent without a recipient or a subject.
            if ( recipient.Length == 0 || string.IsNullOrWhiteSpace( subject ) )
                return;
            try
            {
                // Blocks until the send finishes. A null body is sent as empty text.
                BrevoEmail.Instance.SendChurchNotificationAsync( subject.Trim(), new List<string> { recipient }, body ?? string.Empty ).GetAwaiter().GetResult();
            }
            catch ( Exception ex )
            {
                SimpleFileLogger.LogError( "A VBS email could not be sent.", ex );
            }
        }
    }
}
