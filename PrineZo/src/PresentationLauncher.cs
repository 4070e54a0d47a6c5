/*
 * Maps a presentation program choice to an installed executable, builds the localized
 * not-installed message for it, and starts it. Each public method first passes the choice through
 * PresentationSoftware.Canonical and then branches on one of four names: OpenLP, ProPresenter,
 * FreeShow and EasyWorship. TryStart uses FindExecutable and MissingMessage together. It launches
 * only ProPresenter, FreeShow or EasyWorship and reports any other choice as a failure.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace PrineZo
{
    /// <summary>
    /// Finds and starts the presentation program chosen for the service.
    /// </summary>
    public static class PresentationLauncher
    {
        /// <summary>
        /// The executable to launch for the chosen presentation program, or null when none is found.
        /// </summary>
        public static string FindExecutable(string choice, string savedOpenLpPath)
        {
            string server = PresentationSoftware.Canonical(choice);
            if (server == "OpenLP")
            {
                // FindOpenLp runs even when a saved path is given, because it is evaluated as an
                // argument before the call.
                return InstalledDesktopPrograms.ResolveSavedOrFound(savedOpenLpPath, InstalledDesktopPrograms.FindOpenLp());
            }

            if (server == "ProPresenter")
            {
                return InstalledDesktopPrograms.FindProPresenter();
            }

            if (server == "FreeShow")
            {
                return InstalledDesktopPrograms.FindFreeShow();
            }

            if (server == "EasyWorship")
            {
                return FindEasyWorship();
            }

            // Any name outside the four handled ones returns null.
            return null;
        }

        /// <summary>
        /// Where EasyWorship lives, if it's here at all: the saved path first, then the usual
        /// Program Files folders.
        /// </summary>
        public static string FindEasyWorship()
        {
            try
            {
                // Any exception while loading the saved settings is swallowed, so a failed read
                // falls through to the standard folders.
                string saved = PresentationPcFile.LoadSettings(null).ExecutablePath;
                // The saved path is used only if the file still exists there.
                if (!string.IsNullOrWhiteSpace(saved) && File.Exists(saved))
                {
                    return saved;
                }
            }
            catch (System.Exception)
            {
            }

            string programFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            string programFilesX86 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
            // ProgramFiles is checked before ProgramFilesX86, and the first existing file wins.
            foreach (string candidate in new[]
            {
                Path.Combine(programFiles, "EasyWorship", "EasyWorship.exe"),
                Path.Combine(programFilesX86, "EasyWorship", "EasyWorship.exe")
            })
            {
                if (!string.IsNullOrWhiteSpace(candidate) && File.Exists(candidate))
                {
                    return candidate;
                }
            }

            return null;
        }

        public static string MissingMessage(string choice)
        {
            string server = PresentationSoftware.Canonical(choice);
            if (server == "OpenLP")
            {
                // OpenLP has its own message. The other three share one pattern, filled with the
                // program's display name.
                return Strings.LiveStream_OpenLpNotInstalled;
            }

            if (server == "ProPresenter")
            {
                return string.Format(Strings.LiveStream_ProgramNotInstalled,
                    Strings.LiveStream_PresentationProPresenter);
            }

            if (server == "FreeShow")
            {
                return string.Format(Strings.LiveStream_ProgramNotInstalled,
                    Strings.LiveStream_PresentationFreeShow);
            }

            if (server == "EasyWorship")
            {
                return string.Format(Strings.LiveStream_ProgramNotInstalled,
                    Strings.Get("LiveStream_PresentationEasyWorship"));
            }

            // An unrecognized choice yields an empty message, which TryStart also hands back as
            // its error.
            return string.Empty;
        }

        public static bool TryStart(string choice, out string error)
        {
            error = string.Empty;

            string server = PresentationSoftware.Canonical(choice);
            // OpenLP is excluded here, so TryStart returns false with its not-installed message
            // even when it is installed.
            if (server != "ProPresenter"
                && server != "FreeShow"
                && server != "EasyWorship")
            {
                error = MissingMessage(server);
                return false;
            }

            // No saved path is passed, since OpenLP, the only case that reads one, never reaches
            // this call.
            string exe = FindExecutable(server, null);
            if (string.IsNullOrWhiteSpace(exe))
            {
                error = MissingMessage(server);
                return false;
            }

            try
            {
                // Runs through the shell with the executable's own folder as the working
                // directory; a null directory becomes empty.
                Process.Start(new ProcessStartInfo
                {
                    FileName = exe,
                    UseShellExecute = true,
                    WorkingDirectory = Path.GetDirectoryName(exe) ?? string.Empty
                });
                return true;
            }
            catch (Exception ex)
            {
                // Only FreeShow remains for the last branch, since the guard above admits just
                // three names.
                string programName = server == "ProPresenter"
                    ? Strings.LiveStream_PresentationProPresenter
                    : server == "EasyWorship"
                        ? Strings.Get("LiveStream_PresentationEasyWorship")
                        : Strings.LiveStream_PresentationFreeShow;
                // The placeholders are filled by Replace: {0} with the program name and {1} with
                // the exception message.
                error = Strings.LiveStream_ProgramOpenFailed
                    .Replace("{0}", programName)
                    .Replace("{1}", ex.Message);
                return false;
            }
        }
    }
}
