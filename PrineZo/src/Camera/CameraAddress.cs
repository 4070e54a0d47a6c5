using System.Globalization;
using System.Net;
using System.Net.Sockets;

namespace PrineZo.Camera;

/// <summary>
/// A network camera's address as the user typed it: a plain <c>192.168.1.50</c>, or the same with a port
/// and a scheme.
/// </summary>
public sealed class CameraAddress
{
	private CameraAddress(string host, int? port, string scheme)
	{
		Host = host;
		Port = port;
		Scheme = scheme;
	}

	/// <summary>The camera's IP address or host name, without a port.</summary>
	public string Host { get; }

	/// <summary>The port the user typed, or nothing to use the protocol's own.</summary>
	public int? Port { get; }

	/// <summary>"http" or "https" when the user typed the scheme, otherwise nothing.</summary>
	public string? Scheme { get; }

	/// <summary>
	/// Reads an address the user typed. Accepted: <c>192.168.1.50</c>, <c>192.168.1.50:8000</c>,
	/// <c>[fe80::1]:443</c>, and the same with <c>http://</c> or <c>https://</c> in front. Anything else -
	/// including an address with spaces in it - is refused.
	/// </summary>
	public static bool TryParse(string? text, out CameraAddress? address)
	{
		// A refused address leaves the out value null, so a caller that ignores the result gets
		// nothing half-parsed.
		address = null;
		var value = text?.Trim() ?? "";
		if (value.Length is 0 || value.Any(char.IsWhiteSpace)) return false;

		string? scheme = null;
		var schemeEnd = value.IndexOf("://", StringComparison.Ordinal);
		if (schemeEnd >= 0)
		{
			scheme = value[..schemeEnd].ToLowerInvariant();
			if (scheme is not ("http" or "https")) return false;
			value = value[(schemeEnd + 3)..];
		}

		// Anything after a slash is a path or a query string, and a user name written into the address
		// ("user@host") is dropped.
		var valueEnd = value.IndexOfAny(['/', '?', '#']);
		if (valueEnd >= 0) value = value[..valueEnd];
		// The last '@' is used, so a user name that itself holds an '@' is dropped whole.
		var userEnd = value.LastIndexOf('@');
		if (userEnd >= 0) value = value[(userEnd + 1)..];

		string host;
		int? port = null;
		if (value.StartsWith('['))
		{
			var close = value.IndexOf(']', StringComparison.Ordinal);
			if (close < 0) return false;
			// The brackets are removed, so Host keeps a bare IPv6 literal and ToString puts them
			// back.
			host = value[1..close];
			var rest = value[(close + 1)..];
			if (rest.Length > 0)
			{
				// After the closing bracket only ":port" may follow; "[fe80::1]x" is refused.
				if (!rest.StartsWith(':') || !TryPort(rest[1..], out var bracketed)) return false;
				port = bracketed;
			}
		}
		else if (value.Count(c => c is ':') is 1)
		{
			// One colon is "host:port". None at all is just the host, and two or more are an IPv6 literal.
			var colon = value.IndexOf(':', StringComparison.Ordinal);
			host = value[..colon];
			if (!TryPort(value[(colon + 1)..], out var written)) return false;
			port = written;
		}
		else
		{
			host = value;
		}

		// Text such as ":8000" or "[]" leaves an empty host and is refused here.
		if (host.Length is 0) return false;
		// Only an IP address or a valid DNS name is accepted as the host.
		if (!IPAddress.TryParse(host, out _) && Uri.CheckHostName(host) != UriHostNameType.Dns) return false;

		address = new CameraAddress(host, port, scheme);
		return true;
	}

	/// <summary>
	/// The camera's base address. <paramref name="secure"/> picks HTTPS or HTTP; the port is the one the user
	/// typed when there is one and otherwise the protocol's own - 80 for plain HTTP, 443 for HTTPS.
	/// </summary>
	public Uri BaseUri(bool secure)
	{
		// With no typed port this uses 443 or 80 by the secure flag, not by the scheme the user
		// typed.
		var builder = new UriBuilder(secure ? "https" : "http", Host) { Port = Port ?? (secure ? 443 : 80), Path = "/" };
		return builder.Uri;
	}

	public override string ToString()
	{
		var host = Host.Contains(':') ? $"[{Host}]" : Host; // Uri only takes an IPv6 literal inside brackets
		return Port is null ? host : $"{host}:{Port.Value.ToString(CultureInfo.InvariantCulture)}";
	}

	/// <summary>
	/// Whether the address is on this computer's network - private space, loopback, or link-local.
	/// </summary>
	public static bool IsPrivateLan(IPAddress ip)
	{
		ArgumentNullException.ThrowIfNull(ip);
		if (IPAddress.IsLoopback(ip)) return true;
		if (ip.IsIPv4MappedToIPv6) ip = ip.MapToIPv4();

		if (ip.AddressFamily is AddressFamily.InterNetwork)
		{
			var b = ip.GetAddressBytes();
			return b[0] is 10                                        // 10.0.0.0/8
				|| (b[0] is 172 && b[1] >= 16 && b[1] <= 31)         // 172.16.0.0/12
				|| (b[0] is 192 && b[1] is 168)                      // 192.168.0.0/16
				|| (b[0] is 169 && b[1] is 254)                      // 169.254.0.0/16 link-local
				|| (b[0] is 100 && b[1] >= 64 && b[1] <= 127);       // 100.64.0.0/10 carrier NAT
		}
		if (ip.AddressFamily is AddressFamily.InterNetworkV6)
		{
			var b = ip.GetAddressBytes();
			// (b[0] & 0xFE) is 0xFC matches both fc and fd first bytes.
			return ip.IsIPv6LinkLocal || ip.IsIPv6SiteLocal || (b[0] & 0xFE) is 0xFC; // fc00::/7 unique local
		}
		return false;
	}

	/// <summary>True when every address the name resolves to is on this computer's network.</summary>
	public async Task<bool> IsOnLocalNetworkAsync(CancellationToken cancellationToken)
	{
		// A typed IP is judged without DNS; only a name is resolved.
		if (IPAddress.TryParse(Host, out var literal)) return IsPrivateLan(literal);

		try
		{
			var addresses = await Dns.GetHostAddressesAsync(Host, cancellationToken).ConfigureAwait(false);
			// A name that resolves to nothing is not local, and one public address among private
			// ones makes the whole name not local.
			return addresses.Length is not 0 && addresses.All(IsPrivateLan);
		}
		catch (SocketException)
		{
			return false; // not resolvable right now
		}
	}

	private static bool TryPort(string text, out int port)
		=> int.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out port) && port is > 0 and <= 65535;
}
