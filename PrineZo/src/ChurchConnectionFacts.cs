/*
 * Holds an immutable snapshot of connection details. A null server, database or user becomes an
 * empty string, and the password itself is never kept, only whether one is set.
 */
namespace PrineZo
{
    public readonly struct ChurchConnectionFacts
    {
        public ChurchConnectionFacts(string server, string database, string user, bool passwordIsSet, bool opensDatabaseOnThisPc)
        {
            Server = server ?? string.Empty;
            Database = database ?? string.Empty;
            User = user ?? string.Empty;
            PasswordIsSet = passwordIsSet;
            OpensDatabaseOnThisPc = opensDatabaseOnThisPc;
        }

        public string Server { get; }
        public string Database { get; }
        public string User { get; }
        public bool PasswordIsSet { get; }
        public bool OpensDatabaseOnThisPc { get; }
    }
}
