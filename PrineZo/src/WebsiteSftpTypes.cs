namespace PrineZo;

/// <summary>What it takes to sign in to the church website's host over SFTP.</summary>
public sealed class WebsiteSftpLogin
{
    public string Host { get; init; } = string.Empty;
    public int Port { get; init; } = 22;
    public string User { get; init; } = string.Empty;
    public string Password { get; init; } = string.Empty;
    public string KeyPath { get; init; } = string.Empty;
}

/// <summary>The result of a connection test: Ok, and a code ("ok", "password", "unreachable").</summary>
public sealed class WebsiteConnectResult
{
    public bool Ok { get; init; }
    public string Code { get; init; } = string.Empty;
}
