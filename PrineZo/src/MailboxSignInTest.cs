using System.Threading;
using System.Threading.Tasks;
using MailKit.Net.Imap;

namespace PrineZo;

/// <summary>
/// The producer's own test of a mailbox's server address and password, kept with the
/// parts that need no window. A test that works never proves the application reads mail,
/// it only proves these settings connect and sign in.
/// The password given on the window is used for the test and is never kept on disk.
/// </summary>
public readonly record struct MailboxSignInResult(bool Ok, string Detail);

/// <summary>
/// MailKit's Timeout is in milliseconds, so 20000 is 20 seconds.
/// </summary>
public static class MailboxSignInTest
{
    public static async Task<MailboxSignInResult> TryAsync(
        string host,
        int port,
        string address,
        string password,
        CancellationToken cancellationToken)
    {
        using ImapClient client = new();
        // Keep this short: a wrong port often waits rather than being refused.
        client.Timeout = 20000;

        try
        {
            // The true argument asks for SSL from the start of the connection, so a port that
            // expects STARTTLS or plain text fails here.
            await client.ConnectAsync(host, port, true, cancellationToken);
            await client.AuthenticateAsync(address, password, cancellationToken);

            var inbox = client.Inbox;
            // The inbox is opened read-only so the test proves mailbox access without changing any
            // message flags.
            await inbox.OpenAsync(MailKit.FolderAccess.ReadOnly, cancellationToken);

            // This is a clean logout. A failure here still reports the test as failed, even after
            // the sign-in worked.
            await client.DisconnectAsync(true, cancellationToken);
            return new MailboxSignInResult(true, string.Empty);
        }
        catch (System.Exception ex)
        {
            // Never keep the password in what is shown or logged.
            return new MailboxSignInResult(false, FormsMailboxLogin.WithoutSecret(ex.Message, password));
        }
    }
}
