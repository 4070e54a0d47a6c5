/*
 * Builds the file system locations the update flow uses. A shared folder under the machine data
 * directory holds the ready signal and the staged installer. A root inside a given program folder
 * holds the task marker, status, handled and log files. The class also keeps a task path constant
 * and two command line flags.
 */
using System.IO;

namespace PrineZo
{
    public static class UpdatePaths
    {
        public const string TaskPath = "\\LorleVel\\Apply LorleVel Update";

        public static string SharedFolder
        {
            get { return Path.Combine(PrineZoDataFolder.MachineDirectory, "Updates"); }
        }

        public static string ReadyFile
        {
            get { return Path.Combine(SharedFolder, "ready.json"); }
        }

        public static string StagedInstaller(string versionText)
        {
            // The file name comes from UpdateManifest.InstallerFileName, so each version text
            // gives its own staged installer path in the shared folder.
            return Path.Combine(SharedFolder, UpdateManifest.InstallerFileName(versionText));
        }

        public static string ProtectedRoot(string programFolder)
        {
            // The marker, status, handled and log paths below are all built from this root, so
            // renaming it moves all four.
            return Path.Combine(programFolder, "UpdateStaging");
        }

        public static string TaskMarkerFile(string programFolder)
        {
            return Path.Combine(ProtectedRoot(programFolder), "task.txt");
        }

        public static string StatusFile(string programFolder)
        {
            return Path.Combine(ProtectedRoot(programFolder), "status.json");
        }

        public static string HandledFile(string programFolder)
        {
            return Path.Combine(ProtectedRoot(programFolder), "handled.txt");
        }

        public static string TaskLogFolder(string programFolder)
        {
            return Path.Combine(ProtectedRoot(programFolder), "Logs");
        }

        public const string ApplyFlag = "--apply-update";
        public const string ReopenFlag = "--reopen-after-update";
    }
}
