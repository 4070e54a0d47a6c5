using System.Runtime.InteropServices;

namespace PrineZo;

/// <summary>
/// Opens a church network folder before Restic writes or reads a snapshot.
/// When a username is given, the share root is signed in to with that username and password.
/// </summary>
public static class ChurchNetworkShare
{
    /// <summary>
    /// The fields keep the Win32 NETRESOURCE order and use Unicode strings, to match the
    /// wide-character import below.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct NetResource
    {
        public int Scope;
        public int Type;
        public int DisplayType;
        public int Usage;
        public string LocalName;
        public string RemoteName;
        public string Comment;
        public string Provider;
    }

    [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
    private static extern int WNetAddConnection2(ref NetResource resource, string password, string user, int flags);

    /// <summary>Sign in to the shared folder root, for example \\ChurchServer\Backups.</summary>
    public static bool TryConnect(string path, string user, string password)
    {
        // No username means the folder needs no sign-in, so the caller goes on as if connected.
        if (string.IsNullOrWhiteSpace(user))
        {
            return true;
        }

        var root = ShareRoot(path);
        if (root.Length == 0)
        {
            SimpleFileLogger.LogWarning("Database copy: the church network folder needs a path such as \\\\ChurchServer\\Backups.");
            return false;
        }
        // On a non-Windows site, SMB is owned by the deployment. The app never starts a mount command.
        if (!OperatingSystem.IsWindows())
        {
            SimpleFileLogger.LogWarning("Database copy: the church network sign-in is only used on Windows.");
            return false;
        }
        try
        {
            // Type 1 asks for a disk share. Only the share root is passed, because Windows signs
            // in to a share and not to a subfolder.
            var resource = new NetResource { Type = 1, RemoteName = root };
            // A null password is sent as empty, and the username is trimmed so stray spaces typed
            // in settings do not cause a failed sign-in.
            var result = WNetAddConnection2(ref resource, password ?? string.Empty, user.Trim(), 0);
            // 0 means connected and 1219 means this computer already has a connection to that
            // server, so the folder can be used either way.
            if (result == 0 || result == 1219)
            {
                return true;
            }
            SimpleFileLogger.LogWarning("Database copy: Windows did not accept the church network sign-in. Code " + result.ToString(System.Globalization.CultureInfo.InvariantCulture) + ".");
            return false;
        }
        catch (System.Exception ex)
        {
            SimpleFileLogger.LogWarning("Database copy: the church network folder could not be opened.", ex);
            return false;
        }
    }

    /// <summary>Checks LorleVel can save and remove a small test file at the folder shown.</summary>
    public static bool TryTouch(string path, out string detail)
    {
        var target = (path ?? string.Empty).Trim();
        if (target.Length == 0)
        {
            detail = "Type the folder path first.";
            return false;
        }
        try
        {
            // Creating the folder first lets a new backup folder pass the test, and the test file
            // is written and removed again.
            System.IO.Directory.CreateDirectory(target);
            // The Guid in the name keeps the test file from replacing a real file in the folder.
            var probe = System.IO.Path.Combine(target, "lorlevel-connection-test-" + System.Guid.NewGuid().ToString("N") + ".tmp");
            System.IO.File.WriteAllText(probe, "ok");
            System.IO.File.Delete(probe);
            detail = "LorleVel can save to " + target + ".";
            return true;
        }
        catch (System.Exception ex)
        {
            SimpleFileLogger.LogWarning("Database copy: the church network folder could not be written.", ex);
            detail = "LorleVel could not save a file in that folder.";
            return false;
        }
    }

    private static string ShareRoot(string path)
    {
        var target = (path ?? string.Empty).Trim();
        if (!target.StartsWith("\\\\", System.StringComparison.Ordinal))
        {
            return string.Empty;
        }
        // Example: "\\ChurchServer\Backups\Weekly" gives "\\ChurchServer\Backups". A path with
        // only a server name gives empty, since there is no share to sign in to.
        var parts = target.Trim('\\').Split(new[] { '\\' }, System.StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length < 2)
        {
            return string.Empty;
        }
        return "\\\\" + parts[0] + "\\" + parts[1];
    }
}
