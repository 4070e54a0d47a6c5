/*
 * Holds a database login, with HasConnection true once both server and database name are
 * non-blank.
 */
namespace PrineZo
{
    public readonly record struct DatabaseLogin
    {
        public string Server { get; init; }

        public string Database { get; init; }

        public string User { get; init; }

        public string Password { get; init; }

        public string SslMode { get; init; }

        public bool HasConnection => !string.IsNullOrWhiteSpace(Server) && !string.IsNullOrWhiteSpace(Database);
    }
}
