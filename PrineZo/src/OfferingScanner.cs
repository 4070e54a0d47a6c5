/*
 * Acquires a single scanned image from a Windows scanner through the WIA automation COM objects
 * and returns it as bytes inside an OfferingScanResult. CaptureFront creates a device manager,
 * lists scanner-type devices, and picks one on its own when the choice is unambiguous or through a
 * chooser form otherwise. It then finds that device again by ID, connects, and transfers its first
 * item as JPEG, falling back to bitmap. CaptureWithDialog hands device choice and settings to the
 * WIA acquire dialog instead. Both entry points turn cancellation into a Cancelled result, log
 * other exceptions, return a failure message rather than throwing, and release the COM object they
 * created in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace PrineZo
{
    public static class OfferingScanner
    {
        /// <summary>
        /// Used both to filter the device list in ListScanners and as the device type passed to
        /// ShowAcquireImage.
        /// </summary>
        private const int ScannerDeviceType = 1;
        private const int ColorIntent = 1;
        private const int MaximizeQuality = 131072;
        private const string JpegFormatId = "{B96B3CAE-0728-11D3-9D7B-0000F81EF32E}";
        private const string BmpFormatId = "{B96B3CAB-0728-11D3-9D7B-0000F81EF32E}";
        /// <summary>
        /// Compared with COMException.ErrorCode in IsCancel to recognise a cancelled WIA operation.
        /// </summary>
        private const int ErrorCancelled = -2147023673;

        /// <summary>
        /// Runs the scan without the WIA dialog. Every outcome comes back as a result object, and
        /// the manager is released on every path once it exists.
        /// </summary>
        public static OfferingScanResult CaptureFront(IWin32Window? owner)
        {
            if (!OperatingSystem.IsWindows())
            {
                return Failed("Scanning is only available on Windows. Load an envelope photo or type the gift.");
            }

            // GetTypeFromProgID returns null when the ProgID is not registered, so a missing WIA
            // install becomes a failure message rather than an exception.
            Type? managerType = Type.GetTypeFromProgID("WIA.DeviceManager");
            if (managerType == null)
            {
                return Failed("Windows scanner support is not available. Load an envelope photo or type the gift.");
            }

            object? manager = null;
            try
            {
                manager = Activator.CreateInstance(managerType);
                List<ScannerListItem> scanners = ListScanners(manager);

                if (scanners.Count == 0)
                {
                    return Failed("No scanner was found. Plug in the Canon CanoScan LiDE 400, load an envelope photo, or type the gift.");
                }

                // The two outcomes differ: cancelled is set when the chooser form is dismissed,
                // while null with cancelled false means the picked ID matched no listed scanner.
                ScannerListItem? scanner = ChooseScanner(owner, scanners, out bool cancelled);
                if (cancelled)
                {
                    return Cancelled("Scan cancelled. Load an envelope photo or type the name and amount.");
                }

                if (scanner == null)
                {
                    return Failed("No scanner was selected. Load an envelope photo or type the gift.");
                }

                // ScanDevice enumerates the same manager's DeviceInfos again, so the manager must
                // stay alive until it returns; the finally block releases it afterwards.
                return ScanDevice(manager, scanner);
            }
            catch (Exception ex)
            {
                // Exceptions from listing, choosing, connecting or transferring all land here, so
                // a cancel raised deep inside WIA is still reported as a cancel.
                if (IsCancel(ex))
                {
                    return Cancelled("Scan cancelled. Load an envelope photo or type the name and amount.");
                }

                SimpleFileLogger.LogError("Offering scan failed", ex);
                return Failed("The scanner did not complete the scan. Use Choose Scanner, load an envelope photo, or type the gift.");
            }
            finally
            {
                // If CreateInstance threw, manager is still null and Release returns without doing
                // anything.
                Release(manager);
            }
        }

        public static OfferingScanResult CaptureWithDialog(IWin32Window? owner)
        {
            if (!OperatingSystem.IsWindows())
            {
                return Failed("Scanning is only available on Windows. Load an envelope photo or type the gift.");
            }

            Type? dialogType = Type.GetTypeFromProgID("WIA.CommonDialog");
            if (dialogType == null)
            {
                return Failed("Windows scanner support is not available. Load an envelope photo or type the gift.");
            }

            object? dialog = null;
            try
            {
                dialog = Activator.CreateInstance(dialogType);
                dynamic dynamicDialog = dialog!;
                // The trailing false asks WIA to return null rather than raise an error on cancel,
                // which is why a null image below is treated as a cancel.
                dynamic imageFile = dynamicDialog.ShowAcquireImage(
                    ScannerDeviceType,
                    ColorIntent,
                    MaximizeQuality,
                    JpegFormatId,
                    true,
                    true,
                    false)!;

                if (imageFile == null)
                {
                    return Cancelled("Scan cancelled. Load an envelope photo or type the name and amount.");
                }

                byte[] bytes = ReadImageFile(imageFile);

                if (bytes == null || bytes.Length == 0)
                {
                    return Failed("The scanner did not return an image. Load an envelope photo or type the gift.");
                }

                // The dialog does not report which device it used, so a generic device name is
                // stored.
                return new OfferingScanResult
                {
                    Success = true,
                    ImageBytes = bytes,
                    DeviceName = "Windows scanner",
                    Message = "Scanned from the Windows scanner window. Review the name and amount, then confirm."
                };
            }
            catch (Exception ex)
            {
                if (IsCancel(ex))
                {
                    return Cancelled("Scan cancelled. Load an envelope photo or type the name and amount.");
                }

                SimpleFileLogger.LogError("Offering scanner dialog failed", ex);
                return Failed("The Windows scanner window did not complete the scan. Load an envelope photo or type the gift.");
            }
            finally
            {
                Release(dialog);
            }
        }

        /// <summary>
        /// ToString returns Name, so the display text is the friendly name while DeviceId is what
        /// the rest of the code uses to find the device.
        /// </summary>
        private sealed class ScannerListItem
        {
            public string Name { get; init; } = string.Empty;
            public string DeviceId { get; init; } = string.Empty;
            public override string ToString() => Name;
        }

        /// <summary>
        /// Builds the list of scanner-type devices. Devices whose type or ID cannot be read are
        /// logged and skipped individually, so one faulty entry does not hide the others.
        /// </summary>
        private static List<ScannerListItem> ListScanners(object manager)
        {
            List<ScannerListItem> results = new List<ScannerListItem>();
            dynamic dynamicManager = manager;
            dynamic device = dynamicManager.DeviceInfos;
            int count = (int)device.Count;

            // WIA collections are indexed from 1, so the loop runs from 1 to Count inclusive.
            for (int i = 1; i <= count; i++)
            {
                dynamic info = device.Item(i);
                int deviceType;
                try
                {
                    deviceType = (int)info.Type;
                }
                catch (Exception exception)
                {
                    SimpleFileLogger.LogError("Could not read a WIA device type", exception);
                    continue;
                }

                if (deviceType != ScannerDeviceType)
                {
                    continue;
                }

                string deviceId;
                try
                {
                    deviceId = (string)info.DeviceID;
                }
                catch (Exception exception)
                {
                    SimpleFileLogger.LogError("Could not read a WIA device id", exception);
                    continue;
                }

                // A blank ID could never be matched later by ScanDevice, so such devices are left
                // out.
                if (string.IsNullOrWhiteSpace(deviceId))
                {
                    continue;
                }

                results.Add(new ScannerListItem
                {
                    Name = ReadDeviceName(info),
                    DeviceId = deviceId
                });
            }

            return results;
        }

        /// <summary>
        /// Picks a scanner without asking when possible. A single scanner is returned directly.
        /// Otherwise, exactly one name matching IsLide400 is returned directly. With three scanners
        /// of which two match, only those two appear in the form; with none matching, all three do.
        /// </summary>
        private static ScannerListItem? ChooseScanner(IWin32Window? owner, List<ScannerListItem> scanners, out bool cancelled)
        {
            cancelled = false;

            if (scanners.Count == 1)
            {
                return scanners[0];
            }

            List<ScannerListItem> preferred = scanners.Where(item => IsLide400(item.Name)).ToList();
            if (preferred.Count == 1)
            {
                return preferred[0];
            }

            List<ScannerListItem> choices = preferred.Count > 1 ? preferred : scanners;
            using FormChooseScanner form = new FormChooseScanner(choices.Select(item => new ScannerChoice(item.Name, item.DeviceId)));
            DialogResult result = OwnedDialog.ShowDialogInFront(owner, form);
            // Closing the form without OK, or pressing OK with nothing selected, counts as a
            // cancel.
            if (result != DialogResult.OK || form.SelectedScanner == null)
            {
                cancelled = true;
                return null;
            }

            string selectedId = form.SelectedScanner.DeviceId;
            // Matches on DeviceId rather than on the form's object, and returns null if the ID is
            // not among the choices.
            return choices.FirstOrDefault(item => item.DeviceId == selectedId);
        }

        /// <summary>
        /// Finds the chosen device by an ordinal ID comparison, connects, sets resolution and
        /// intent, and transfers the first item. Exceptions from Connect or the transfer are not
        /// caught here; they propagate to CaptureFront.
        /// </summary>
        private static OfferingScanResult ScanDevice(object manager, ScannerListItem scanner)
        {
            dynamic dynamicManager = manager;
            dynamic infos = dynamicManager.DeviceInfos;
            int count = (int)infos.Count;

            for (int i = 1; i <= count; i++)
            {
                dynamic info = infos.Item(i);
                string deviceId;
                try
                {
                    deviceId = (string)info.DeviceID;
                }
                catch (Exception exception)
                {
                    SimpleFileLogger.LogError("Could not compare a WIA device id", exception);
                    continue;
                }

                if (!string.Equals(deviceId, scanner.DeviceId, StringComparison.Ordinal))
                {
                    continue;
                }

                dynamic device = info.Connect();
                dynamic items = device.Items;
                if ((int)items.Count < 1)
                {
                    return Failed("The scanner did not offer a scan surface. Use Choose Scanner or load an envelope photo.");
                }

                // Only the first item is scanned; any further items the device lists are ignored.
                dynamic scanItem = items.Item(1);
                // Each property set is attempted on its own and failures are only logged, so the
                // scan proceeds with the device defaults for any property it rejects.
                TrySetProperty(scanItem.Properties, "Horizontal Resolution", 300);
                TrySetProperty(scanItem.Properties, "Vertical Resolution", 300);
                TrySetProperty(scanItem.Properties, "Current Intent", ColorIntent);

                byte[] bytes = Transfer(scanItem);
                if (bytes == null || bytes.Length == 0)
                {
                    return Failed("The scanner did not return an image. Use Choose Scanner or load an envelope photo.");
                }

                return new OfferingScanResult
                {
                    Success = true,
                    ImageBytes = bytes,
                    DeviceName = scanner.Name,
                    Message = "Scanned with " + scanner.Name + ". Review the name and amount, then confirm."
                };
            }

            // Reached when no listed device has the chosen ID, for example when the scanner was
            // unplugged after being listed.
            return Failed("The selected scanner is no longer available. Plug it in and try again.");
        }

        /// <summary>
        /// Tries the JPEG format first and retries once as bitmap after any exception. A failure of
        /// the bitmap transfer is not caught and reaches the caller.
        /// </summary>
        private static byte[] Transfer(object item)
        {
            try
            {
                dynamic image = ((dynamic)item).Transfer(JpegFormatId);
                return ReadImageFile(image);
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Scanner JPEG transfer failed; trying bitmap", exception);
                dynamic image = ((dynamic)item).Transfer(BmpFormatId);
                return ReadImageFile(image);
            }
        }

        /// <summary>
        /// Pulls the raw bytes out of a WIA image file. It returns an empty array, never null, when
        /// the data is neither a byte array nor another array, and callers treat that as "no
        /// image".
        /// </summary>
        private static byte[] ReadImageFile(dynamic imageFile)
        {
            dynamic binaryData = imageFile.FileData;
            object data = binaryData.BinaryData;
            if (data is byte[] bytes)
            {
                return bytes;
            }

            if (data is Array array)
            {
                // A non-byte[] array is copied element by element into a new byte array of the
                // same length.
                byte[] copied = new byte[array.Length];
                array.CopyTo(copied, 0);
                return copied;
            }

            return Array.Empty<byte>();
        }

        /// <summary>
        /// Sets Value through reflection on the property object returned by the indexer. A missing
        /// property name or a rejected value is logged and ignored.
        /// </summary>
        private static void TrySetProperty(object properties, string name, object value)
        {
            try
            {
                object property = ((dynamic)properties)[name];
                property.GetType().InvokeMember("Value", System.Reflection.BindingFlags.SetProperty, null, property, new object[] { value });
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Could not set scanner property " + name, exception);
            }
        }

        /// <summary>
        /// Chooses a display name in this order: the first non-empty Name property, then the last
        /// Description seen, then the device ID, and finally the literal "Scanner". With Name empty
        /// and Description "Flatbed", the result is "Flatbed".
        /// </summary>
        private static string ReadDeviceName(object deviceInfo)
        {
            try
            {
                dynamic properties = ((dynamic)deviceInfo).Properties;
                int count = (int)properties.Count;
                string fallback = string.Empty;

                for (int i = 1; i <= count; i++)
                {
                    dynamic property = properties.Item(i);
                    string name = (string)property.Name;
                    if (name == "Name")
                    {
                        string value = Convert.ToString((object?)property.Value) ?? string.Empty;
                        if (value.Length > 0)
                        {
                            return value;
                        }
                    }

                    if (name == "Description")
                    {
                        fallback = Convert.ToString((object?)property.Value) ?? string.Empty;
                    }
                }

                if (fallback.Length > 0)
                {
                    return fallback;
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Could not read the scanner name", exception);
            }

            // Also reached without any error when both Name and Description were empty.
            try
            {
                return (string)((dynamic)deviceInfo).DeviceID;
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Could not read the scanner device id", exception);
                return "Scanner";
            }
        }

        /// <summary>
        /// Removes spaces before a case-insensitive search, so "lide 400" and "LiDE400" both match,
        /// while a null or blank name never does.
        /// </summary>
        private static bool IsLide400(string? name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return false;
            }

            string normalized = name.Replace(" ", string.Empty);
            return normalized.Contains("LiDE400", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Beyond the specific COM code, any exception whose message contains "cancel" in any
        /// casing is treated as a cancel.
        /// </summary>
        private static bool IsCancel(Exception ex)
        {
            if (ex is COMException com && com.ErrorCode == ErrorCancelled)
            {
                return true;
            }

            return ex.Message.Contains("cancel", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Failed and Cancelled both set Success to false, so callers tell them apart only through
        /// the Cancelled flag.
        /// </summary>
        private static OfferingScanResult Failed(string message)
        {
            return new OfferingScanResult { Success = false, Message = message };
        }

        private static OfferingScanResult Cancelled(string message)
        {
            return new OfferingScanResult { Success = false, Cancelled = true, Message = message };
        }

        /// <summary>
        /// Does nothing for null or non-COM objects. FinalReleaseComObject drops all runtime
        /// references to the COM object, and a failure there is logged rather than thrown, so it
        /// never hides the result already being returned.
        /// </summary>
        private static void Release(object? comObject)
        {
            if (comObject == null || !Marshal.IsComObject(comObject))
            {
                return;
            }

            try
            {
                Marshal.FinalReleaseComObject(comObject);
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Could not release a scanner COM object", exception);
            }
        }
    }
}
