/*
 * Races the uncancellable DNS lookup against a delay that ends only when the token is cancelled.
 */
using System.Net;

namespace System.Net;

/// <summary>net48 lacks Dns.GetHostAddressesAsync(string, CancellationToken); the lookup itself cannot be cancelled there, so the wait is.</summary>
internal static class DnsGetHostAddressesAsyncToken
{
    extension(Dns)
    {
        public static async Task<IPAddress[]> GetHostAddressesAsync(string hostNameOrAddress, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var lookup = Dns.GetHostAddressesAsync(hostNameOrAddress);
            // With an infinite timeout, this delay task ends only through cancellation.
            var cancelled = Task.Delay(Timeout.Infinite, cancellationToken);
            if (await Task.WhenAny(lookup, cancelled).ConfigureAwait(false) != lookup)
            {
                // The delay finished first, so the token was cancelled and
                // OperationCanceledException is thrown.
                cancellationToken.ThrowIfCancellationRequested();
            }

            // Returns the addresses, or rethrows the lookup's fault.
            return await lookup.ConfigureAwait(false);
        }
    }
}
