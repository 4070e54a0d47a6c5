namespace LorleVel.HostedDb;

/// <summary>A MySQL or MariaDB authentication name and host mask.</summary>
public readonly record struct MysqlAccount(string User, string Host);
