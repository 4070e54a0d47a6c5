/*
 * Reads the signer subject of a downloaded file and checks that it matches the running program's
 * publisher. SubjectOf works only on Windows and only for an existing file, and it returns a
 * subject only after WinVerifyTrust accepts the file's signature; otherwise it returns null. The
 * comparison collapses runs of white space and ignores case, and a blank subject on either side is
 * never a match. SignatureVerifies owns two unmanaged buffers and frees them before it returns.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;

namespace PrineZo
{
    public static class AuthenticodePublisher
    {
        /// <summary>Compares two publisher subjects after collapsing their white space.</summary>
        public static bool SamePublisher(string runningSubject, string downloadedSubject)
        {
            // Collapsing turns "CN=Foo,   O=Bar" and "CN=Foo, O=Bar" into the same text, so
            // spacing or line breaks alone never cause a mismatch.
            string a = Collapse(runningSubject);
            string b = Collapse(downloadedSubject);

            // Without this, two blank subjects would compare equal and count as a match.
            if (a.Length == 0 || b.Length == 0)
            {
                return false;
            }

            // The comparison is ordinal and ignores case, so "cn=foo" matches "CN=Foo" and no
            // culture rules apply.
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>False when there is no publisher to compare against, else whether the publishers match.</summary>
        public static bool PublisherAccepted(string runningSubject, string downloadedSubject)
        {
            // A blank running subject rejects every download, whatever the downloaded subject is.
            if (Collapse(runningSubject).Length == 0)
            {
                return false;
            }

            return SamePublisher(runningSubject, downloadedSubject);
        }

        /// <summary>
        /// These values go into the WinTrustData fields set in SignatureVerifies: no UI, no
        /// revocation check, a file target, a verify call followed by a close call, and the
        /// provider flags.
        /// </summary>
        private const uint UiNone = 2;
        private const uint RevokeNone = 0;
        private const uint ChoiceFile = 1;
        private const uint StateVerify = 1;
        private const uint StateClose = 2;
        private const uint SaferFlag = 0x100;
        private const uint CacheOnlyUrlRetrieval = 0x1000;

        private static readonly Guid VerifyAction = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");

        [DllImport("wintrust.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        private static extern int WinVerifyTrust(nint hwnd, [MarshalAs(UnmanagedType.LPStruct)] Guid action,
            ref WinTrustData data);

        /// <summary>
        /// The struct is marshalled by layout into native memory, so its field order must stay as
        /// it is, and cbStruct carries its size.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WinTrustFileInfo
        {
            public uint cbStruct;
            public nint pcwszFilePath;
            public nint hFile;
            public nint pgKnownSubject;
        }

        /// <summary>
        /// The struct is passed by ref to WinVerifyTrust, so its field order must stay as it is;
        /// cbStruct tells the callee its size.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WinTrustData
        {
            public uint cbStruct;
            public nint pPolicyCallbackData;
            public nint pSIPClientData;
            public uint dwUIChoice;
            public uint fdwRevocationChecks;
            public uint dwUnionChoice;
            public nint pFile;
            public uint dwStateAction;
            public nint hWVTStateData;
            public nint pwszURLReference;
            public uint dwProvFlags;
            public uint dwUIContext;
            public nint pSignatureSettings;
        }

        /// <summary>The subject on a downloaded update. Null when none can be read.</summary>
        public static string SubjectOf(string path)
        {
            // Returns null without touching the file when not on Windows, when the path is blank,
            // or when no file exists there.
            if (!OperatingSystem.IsWindows() || string.IsNullOrWhiteSpace(path) || !File.Exists(path))
            {
                return null;
            }

            // The signature is verified before its subject is read.
            if (!SignatureVerifies(path))
            {
                return null;
            }

            try
            {
                using X509Certificate signer = X509Certificate.CreateFromSignedFile(path);
                using var cert = new X509Certificate2(signer);
                // The subject is trimmed, and a blank subject becomes null, so callers see a
                // single "no subject" value.
                string subject = cert.Subject?.Trim() ?? "";

                return subject.Length == 0 ? null : subject;
            }

            catch (Exception ex)
            {
                SimpleFileLogger.LogInfo("The update signature could not be read. " + ex.Message);

                return null;
            }
        }

        private static string Collapse(string subject)
        {
            if (string.IsNullOrWhiteSpace(subject))
            {
                return "";
            }

            // A null separator splits on any white space, and RemoveEmptyEntries drops the gaps
            // between repeated separators.
            string[] words = subject.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);

            return string.Join(" ", words);
        }

        private static bool SignatureVerifies(string path)
        {
            nint filePtr = IntPtr.Zero;
            nint fileInfoPtr = IntPtr.Zero;

            try
            {
                // The path is copied into unmanaged UTF-16 memory because the file info struct
                // holds only a raw pointer to it.
                filePtr = Marshal.StringToHGlobalUni(path);

                var fileInfo = new WinTrustFileInfo
                {
                    cbStruct = (uint)Marshal.SizeOf<WinTrustFileInfo>(),
                    pcwszFilePath = filePtr
                };

                fileInfoPtr = Marshal.AllocHGlobal(Marshal.SizeOf<WinTrustFileInfo>());
                Marshal.StructureToPtr(fileInfo, fileInfoPtr, false);

                var data = new WinTrustData
                {
                    cbStruct = (uint)Marshal.SizeOf<WinTrustData>(),
                    dwUIChoice = UiNone,
                    fdwRevocationChecks = RevokeNone,
                    dwUnionChoice = ChoiceFile,
                    pFile = fileInfoPtr,
                    dwStateAction = StateVerify,
                    dwProvFlags = SaferFlag | CacheOnlyUrlRetrieval
                };

                // Only a return of zero counts as a verified signature.
                int verified = WinVerifyTrust(IntPtr.Zero, VerifyAction, ref data);

                // The second call, with the close action, releases the state from the verify call.
                // A failure there is only logged and does not change the result.
                data.dwStateAction = StateClose;
                int closed = WinVerifyTrust(IntPtr.Zero, VerifyAction, ref data);

                if (closed != 0)
                {
                    SimpleFileLogger.LogInfo("The update signature check could not be closed. Code "
                        + closed + ".");
                }

                return verified == 0;
            }

            catch (Exception ex)
            {
                SimpleFileLogger.LogInfo("The update signature could not be checked. " + ex.Message);

                return false;
            }

            finally
            {
                // The finally block frees both buffers on success or on an exception; the zero
                // check skips a buffer that was never allocated.
                if (fileInfoPtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(fileInfoPtr);
                }

                if (filePtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(filePtr);
                }
            }
        }
    }
}
