/*
 * Builds the list of MySQL accounts that must use an encrypted connection. For each church that is
 * provisioned and whose database is not deleted, its database and website logins are added with
 * host "%".
 */
using System.Collections.Generic;

namespace LorleVel.HostedDb;

/// <summary>The accounts a church requires to use an encrypted connection.</summary>
public static class ChurchAccountTls
{
    public static IReadOnlyList<MysqlAccount> Accounts(IEnumerable<ChurchRecord> churches)
    {
        var accounts = new List<MysqlAccount>();
        var seen = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
        foreach (var church in churches)
        {
            if (church.Provisioned && !church.DatabaseDeleted)
            {
                Add(accounts, seen, church.DatabaseUser);
                Add(accounts, seen, church.WebsiteUser);
            }
        }
        return accounts;
    }

    private static void Add(List<MysqlAccount> accounts, HashSet<string> seen, string user)
    {
        // Names that fail IsSafeName are skipped. The case-insensitive set keeps a login shared by
        // two churches, or differing only in case, from appearing twice.
        if (!MysqlPrivilegeScript.IsSafeName(user) || !seen.Add(user))
        {
            return;
        }
        accounts.Add(new MysqlAccount(user, "%"));
    }
}
