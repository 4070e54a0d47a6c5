using System.Runtime.InteropServices;

namespace PrineZo;

/// <summary>
/// Opens PrineZo.exe in another Windows session from SYSTEM.
///
/// The update task runs as SYSTEM in session 0, which has no desktop for a form to appear on.
/// CreateProcessAsUserW starts the process under the user's own logon token, in that user's
/// session and on their interactive desktop.
/// </summary>
internal static class SessionLauncher
{
    /// <summary>
    /// Required because CreateEnvironmentBlock builds a Unicode block. Without it, the environment
    /// would be read as ANSI.
    /// </summary>
    const uint CreateUnicodeEnvironment = 0x00000400;
    /// <summary>
    /// WTS_INFO_CLASS values for WTSUserName and WTSDomainName.
    /// </summary>
    const int WtsUserName = 5;
    const int WtsDomainName = 7;

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    struct StartupInfo
    {
        public int cb;
        public string? lpReserved;
        public string? lpDesktop;
        public string? lpTitle;
        public int dwX, dwY, dwXSize, dwYSize, dwXCountChars, dwYCountChars;
        public int dwFillAttribute, dwFlags;
        public short wShowWindow, cbReserved2;
        public IntPtr lpReserved2, hStdInput, hStdOutput, hStdError;
    }

    [StructLayout(LayoutKind.Sequential)]
    struct ProcessInformation
    {
        public IntPtr hProcess, hThread;
        public int dwProcessId, dwThreadId;
    }

    [DllImport("wtsapi32.dll", SetLastError = true)]
    static extern bool WTSQueryUserToken(uint sessionId, out IntPtr token);

    [DllImport("wtsapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
    static extern bool WTSQuerySessionInformation(IntPtr server, uint sessionId, int infoClass, out IntPtr buffer, out uint bytes);

    [DllImport("wtsapi32.dll")]
    static extern void WTSFreeMemory(IntPtr memory);

    [DllImport("userenv.dll", SetLastError = true)]
    static extern bool CreateEnvironmentBlock(out IntPtr environment, IntPtr token, bool inherit);

    [DllImport("userenv.dll", SetLastError = true)]
    static extern bool DestroyEnvironmentBlock(IntPtr environment);

    [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
    static extern bool CreateProcessAsUser(IntPtr token, string? applicationName, System.Text.StringBuilder commandLine,
        IntPtr processAttributes, IntPtr threadAttributes, bool inheritHandles, uint creationFlags, IntPtr environment,
        string? currentDirectory, ref StartupInfo startupInfo, out ProcessInformation processInformation);

    [DllImport("kernel32.dll", SetLastError = true)]
    static extern bool CloseHandle(IntPtr handle);

    /// <summary>
    /// Launches <paramref name="exe"/> with <paramref name="arguments"/> as the user in that session.
    /// Returns false with the reason filled in when the session is gone or Windows refuses.
    /// </summary>
    public static bool Launch(int sessionId, string expectedUser, string exe, string arguments, out string error)
    {
        error = "";
        // The signed-in user is looked up first, so a session that was signed out or taken over is
        // refused before any token is requested.
        string? current = SessionUser(sessionId);
        if (current == null)
        {
            error = "Session " + sessionId + " is no longer signed in.";
            return false;
        }
        if (!string.Equals(current, expectedUser, StringComparison.OrdinalIgnoreCase))
        {
            // The session has changed hands since the signal was written. LorleVel is not opened
            // for somebody else.
            error = "Session " + sessionId + " now belongs to " + current + ", not " + expectedUser + ".";
            return false;
        }

        if (!WTSQueryUserToken((uint)sessionId, out IntPtr token))
        {
            error = "Windows did not give the session token (code " + Marshal.GetLastWin32Error() + ").";
            return false;
        }

        IntPtr environment = IntPtr.Zero;
        try
        {
            // The user's profile environment. When it cannot be built, the process gets this
            // process's environment instead.
            if (!CreateEnvironmentBlock(out environment, token, inherit: false))
            {
                environment = IntPtr.Zero;
            }

            // winsta0\default is the interactive desktop. Without it, the window would not appear
            // where the user can see it.
            var startup = new StartupInfo { cb = Marshal.SizeOf<StartupInfo>(), lpDesktop = @"winsta0\default" };
            string commandLine = "\"" + exe + "\"" + (string.IsNullOrEmpty(arguments) ? "" : " " + arguments);
            // CreateProcessAsUserW may modify the command line in place, so it gets a writable
            // buffer with room for the terminator.
            var buffer = new System.Text.StringBuilder(commandLine, commandLine.Length + 1);

            // No handles are inherited, so none of SYSTEM's open handles pass into the user's
            // process. The working folder is the exe's own folder.
            bool ok = CreateProcessAsUser(token, exe, buffer, IntPtr.Zero, IntPtr.Zero, false,
                CreateUnicodeEnvironment, environment, Path.GetDirectoryName(exe), ref startup, out ProcessInformation info);
            if (!ok)
            {
                error = "Windows did not start PrineZo.exe in the session (code " + Marshal.GetLastWin32Error() + ").";
                return false;
            }
            // Both handles are closed at once. The launched process is not waited on.
            CloseHandle(info.hThread);
            CloseHandle(info.hProcess);
            return true;
        }
        finally
        {
            if (environment != IntPtr.Zero)
            {
                DestroyEnvironmentBlock(environment);
            }
            // The token is always closed, including when the launch fails.
            CloseHandle(token);
        }
    }

    /// <summary>
    /// Who is signed in to a session right now, as DOMAIN\user, or null when there is nobody.
    /// </summary>
    static string? SessionUser(int sessionId)
    {
        string? user = SessionText(sessionId, WtsUserName);
        if (string.IsNullOrEmpty(user))
        {
            return null;
        }
        string? domain = SessionText(sessionId, WtsDomainName);
        // Without a domain, the bare user name is returned and compared against expectedUser as it
        // stands.
        return string.IsNullOrEmpty(domain) ? user : domain + "\\" + user;
    }

    static string? SessionText(int sessionId, int infoClass)
    {
        // IntPtr.Zero means the local server.
        if (!WTSQuerySessionInformation(IntPtr.Zero, (uint)sessionId, infoClass, out IntPtr buffer, out _))
        {
            return null;
        }
        try
        {
            return Marshal.PtrToStringUni(buffer);
        }
        finally
        {
            WTSFreeMemory(buffer);
        }
    }
}
