using System.Collections.Concurrent;
using System.Net.Security;
using System.Net.Sockets;

namespace PrineZo;

/// <summary>
/// Tells a hosted database from one the church runs itself by the server's TLS certificate: a
/// hosted server shows a certificate that a public authority vouches for, while a server at the
/// church has none or a self-made one. The answer is asked once per server and kept for the run
/// of the program.
/// </summary>
public static class HostedCertificateCheck
{
    private const int DefaultPort = 3306;
    private const int TimeoutMilliseconds = 5000;
    private const uint ClientSsl = 0x00000800;
    private const uint ClientProtocol41 = 0x00000200;
    private const uint ClientSecureConnection = 0x00008000;

    private static readonly ConcurrentDictionary<string, bool> Answers = new(StringComparer.OrdinalIgnoreCase);

    public static bool UsesPublicCertificate(string server)
    {
        string host = (server ?? string.Empty).Trim();
        if (host.Length == 0) return false;
        return Answers.GetOrAdd(host, Probe);
    }

    /// <summary>
    /// Opens the MySQL connection far enough to start TLS (the server greeting, then the client's
    /// SSL request) and checks the certificate chain and name against the public roots. Any
    /// failure, including a server without TLS, counts as not hosted.
    /// </summary>
    private static bool Probe(string server)
    {
        string host = server;
        int port = DefaultPort;
        int colon = server.LastIndexOf(':');
        if (colon > 0 && server.IndexOf(':') == colon && int.TryParse(server.Substring(colon + 1), out int given))
        {
            host = server.Substring(0, colon);
            port = given;
        }

        try
        {
            using TcpClient client = new TcpClient();
            if (!client.ConnectAsync(host, port).Wait(TimeoutMilliseconds)) return false;
            NetworkStream stream = client.GetStream();
            stream.ReadTimeout = TimeoutMilliseconds;
            stream.WriteTimeout = TimeoutMilliseconds;

            byte[] greeting = ReadPacket(stream, out _);
            if (!ServerOffersTls(greeting)) return false;

            byte[] request = new byte[4 + 32];
            request[0] = 32;
            request[3] = 1;
            uint flags = ClientSsl | ClientProtocol41 | ClientSecureConnection;
            BitConverter.GetBytes(flags).CopyTo(request, 4);
            BitConverter.GetBytes(16 * 1024 * 1024).CopyTo(request, 8);
            request[12] = 33;
            stream.Write(request, 0, request.Length);

            bool trusted = false;
            using SslStream tls = new SslStream(stream, false, (_, _, _, errors) =>
            {
                trusted = errors == SslPolicyErrors.None;
                return true;
            });
            tls.AuthenticateAsClient(host);
            return trusted;
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogWarning("The database server certificate could not be checked. Server: " + server, exception);
            return false;
        }
    }

    private static bool ServerOffersTls(byte[] greeting)
    {
        // Protocol 10: version byte, server version text, connection id, 8 bytes of scramble and a
        // filler, then the lower two bytes of the capability flags.
        if (greeting.Length < 1 || greeting[0] != 10) return false;
        int end = Array.IndexOf(greeting, (byte)0, 1);
        int flagsAt = end + 1 + 4 + 8 + 1;
        if (end < 0 || flagsAt + 2 > greeting.Length) return false;
        uint lower = (uint)(greeting[flagsAt] | (greeting[flagsAt + 1] << 8));
        return (lower & ClientSsl) != 0;
    }

    private static byte[] ReadPacket(Stream stream, out byte sequence)
    {
        byte[] header = ReadExactly(stream, 4);
        int length = header[0] | (header[1] << 8) | (header[2] << 16);
        sequence = header[3];
        return ReadExactly(stream, length);
    }

    private static byte[] ReadExactly(Stream stream, int count)
    {
        byte[] buffer = new byte[count];
        int read = 0;
        while (read < count)
        {
            int got = stream.Read(buffer, read, count - read);
            if (got <= 0) throw new EndOfStreamException("The database server closed the connection.");
            read += got;
        }
        return buffer;
    }
}
