/*
 * Reads one RGB frame from a video file through Media Foundation's source reader and returns it as
 * a GDI+ bitmap on a thread-pool task. Read tries an advanced-processing graph first and a basic
 * one second. Each attempt in ReadCore starts Media Foundation once per process, configures reader
 * attributes, asks for RGB32 output, checks the frame size the reader accepted, optionally seeks,
 * reads up to four samples and copies the locked buffer row by row into a bitmap. PlanCopy checks
 * buffer bounds before any pixel memory is read. Failures are logged through a throttle table
 * shared by every call and end in null, while HRESULTs that GraphicsDeviceSession counts as device
 * loss are thrown after logging.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace PrineZo
{
    public static class VideoThumbnailReader
    {
        private const int MfVersion = 0x00020070;
        private const int MfStartupNoSocket = 0x1;
        private const int FirstVideoStream = -4; // MF_SOURCE_READER_FIRST_VIDEO_STREAM
        private const int VtI8 = 20;
        private const int EndOfStream = 0x2;
        private const int CurrentTypeChanged = 0x20;
        private const int ReaderError = 0x1;
        /// <summary>
        /// Bounds for the basic graph, checked regardless of orientation: the long edge against
        /// 1920 and the short edge against 1080, so 1080x1920 portrait fits like 1920x1080.
        /// </summary>
        public const int ManagedScaleMaxLong = 1920;
        public const int ManagedScaleMaxShort = 1080;
        /// <summary>
        /// 0 before Media Foundation has been started, 1 after a start attempt has claimed it;
        /// EnsureStarted resets it to 0 when startup fails.
        /// </summary>
        private static int _started;
        /// <summary>
        /// Guards Noted, which Note and NotePath use from any thread-pool thread running a read.
        /// </summary>
        private static readonly object NoteGate = new object();
        /// <summary>
        /// Maps a log key to the TickCount64 value of its last write so the same message is written
        /// at most once per 2000 ms.
        /// </summary>
        private static readonly Dictionary<string, long> Noted =
            new Dictionary<string, long>(StringComparer.Ordinal);

        private static readonly Guid MfReadWriteEnableHardwareTransforms =
            new Guid("a634a91c-822b-41b9-a494-4de4643612b0");
        private static readonly Guid MfSourceReaderEnableVideoProcessing =
            new Guid("fb394f3d-ccf1-42ee-bbb3-f9b845d5681d");
        private static readonly Guid MfSourceReaderEnableAdvancedVideoProcessing =
            new Guid("0f81da2c-b537-4672-a8b2-a681b17307a3");
        private static readonly Guid MfMtDefaultStride =
            new Guid("644b4e48-1e02-4516-b0eb-c01ca9d49ac6");
        private static readonly Guid MfMtMajorType =
            new Guid("48eba18e-f8c9-4687-bf11-0a74c9f96a8f");
        private static readonly Guid MfMtSubType =
            new Guid("f7e34c9a-42e8-4714-b74b-cb29d72c35e5");
        private static readonly Guid MfMtFrameSize =
            new Guid("1652c33d-d6b2-4012-b834-72030849a37d");
        private static readonly Guid MfMediaTypeVideo =
            new Guid("73646976-0000-0010-8000-00AA00389B71");
        private static readonly Guid MfVideoFormatRgb32 =
            new Guid("00000016-0000-0010-8000-00AA00389B71");

        [DllImport("mfplat.dll")]
        private static extern int MFStartup(int version, int flags);

        [DllImport("mfplat.dll")]
        private static extern int MFCreateAttributes(out IntPtr attributes, int initialSize);

        [DllImport("mfplat.dll")]
        private static extern int MFCreateMediaType(out IntPtr mediaType);

        [DllImport("mfreadwrite.dll", CharSet = CharSet.Unicode)]
        private static extern int MFCreateSourceReaderFromURL(
            string url,
            IntPtr attributes,
            out IntPtr reader);

        /// <summary>
        /// Sixteen bytes: a 2-byte variant type, three reserved shorts and an 8-byte payload,
        /// enough for the VT_I8 position passed to SetCurrentPosition.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct PropVariant
        {
            public short Vt;
            public short Reserved1;
            public short Reserved2;
            public short Reserved3;
            public long Value;
        }

        /// <summary>
        /// The SlotNN placeholders only hold vtable positions, so GetUINT32, GetUINT64, SetUINT32,
        /// SetUINT64 and SetGUID land on their COM slots; the declaration order must not change.
        /// </summary>
        [ComImport]
        [Guid("2cd2d921-c447-44a7-a13c-4adabfc247e3")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IMFAttributes
        {
            void Slot00();
            void Slot01();
            void Slot02();
            void Slot03();
            [PreserveSig]
            int GetUINT32(ref Guid key, out int value);
            [PreserveSig]
            int GetUINT64(ref Guid key, out long value);
            void Slot06();
            void Slot07();
            void Slot08();
            void Slot09();
            void Slot10();
            void Slot11();
            void Slot12();
            void Slot13();
            void Slot14();
            void Slot15();
            void Slot16();
            void Slot17();
            [PreserveSig]
            int SetUINT32(ref Guid key, int value);
            [PreserveSig]
            int SetUINT64(ref Guid key, long value);
            void Slot20();
            [PreserveSig]
            int SetGUID(ref Guid key, ref Guid value);
        }

        [ComImport]
        [Guid("045fa593-8799-42b8-bc8d-8968c6453507")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IMFMediaBuffer
        {
            [PreserveSig]
            int Lock(out IntPtr data, out int maxLength, out int currentLength);
            [PreserveSig]
            int Unlock();
        }

        /// <summary>
        /// The A and S placeholders fill the vtable entries before ConvertToContiguousBuffer, the
        /// only method called here.
        /// </summary>
        [ComImport]
        [Guid("c40a00f2-b93a-4d80-ae8c-5a1c634f58e4")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IMFSample
        {
            void A00(); void A01(); void A02(); void A03(); void A04();
            void A05(); void A06(); void A07(); void A08(); void A09();
            void A10(); void A11(); void A12(); void A13(); void A14();
            void A15(); void A16(); void A17(); void A18(); void A19();
            void A20(); void A21(); void A22(); void A23(); void A24();
            void A25(); void A26(); void A27(); void A28(); void A29();
            void S0(); void S1(); void S2(); void S3(); void S4();
            void S5(); void S6(); void S7();
            [PreserveSig]
            int ConvertToContiguousBuffer(out IMFMediaBuffer buffer);
        }

        [ComImport]
        [Guid("70ae66f2-c809-4e4f-8915-bdcb406b7993")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IMFSourceReader
        {
            void Slot00();
            void Slot01();
            [PreserveSig]
            int GetNativeMediaType(int streamIndex, int mediaTypeIndex, out IntPtr mediaType);
            [PreserveSig]
            int GetCurrentMediaType(int streamIndex, out IntPtr mediaType);
            [PreserveSig]
            int SetCurrentMediaType(int streamIndex, IntPtr reserved, IntPtr mediaType);
            [PreserveSig]
            int SetCurrentPosition(ref Guid timeFormat, ref PropVariant position);
            [PreserveSig]
            int ReadSample(
                int streamIndex,
                int controlFlags,
                out int actualStream,
                out int flags,
                out long timestamp,
                out IntPtr sample);
        }

        /// <summary>
        /// Puts width in the high 32 bits and height in the low 32. The uint cast stops a negative
        /// height from sign-extending over the width bits; 1920x1080 packs to (1920 &lt;&lt; 32) |
        /// 1080.
        /// </summary>
        public static long PackFrameSize(int width, int height)
        {
            return (((long)width) << 32) | (uint)height;
        }

        /// <summary>
        /// Inverse of PackFrameSize. A low half above int.MaxValue comes back negative, which the
        /// callers' &lt;= 0 checks reject.
        /// </summary>
        public static void UnpackFrameSize(long packed, out int width, out int height)
        {
            width = (int)(packed >> 32);
            height = (int)(packed & 0xffffffff);
        }

        /// <summary>
        /// Passes advanced and its negation as the first two arguments, so ConfigureAttributes sees
        /// exactly one of Advanced or Basic set.
        /// </summary>
        public static ThumbnailReaderFlags FlagsFor(bool advanced)
        {
            return new ThumbnailReaderFlags(advanced, !advanced, false, false, false);
        }

        /// <summary>
        /// Zero or negative sizes never fit. 2560x1440 fails because its long edge exceeds 1920;
        /// 1440x1080 fits.
        /// </summary>
        public static bool FitsManagedScale(int width, int height)
        {
            if (width <= 0 || height <= 0) return false;
            int longEdge = Math.Max(width, height);
            int shortEdge = Math.Min(width, height);
            return longEdge <= ManagedScaleMaxLong && shortEdge <= ManagedScaleMaxShort;
        }

        /// <summary>
        /// Same plan with a 1280x1280 cap on width, height and buffer size.
        /// </summary>
        public static ThumbnailCopyPlan PlanCopy(
            int width, int height, int bufferBytes, int defaultStride)
        {
            return PlanCopy(
                width, height, bufferBytes, defaultStride, 1280, 1280);
        }

        /// <summary>
        /// Returns whether the buffer can be copied, the stride to use and the byte count it
        /// expects. With stride 0 the stride is derived: 640x360 with a 967680-byte buffer gives
        /// 967680 / 360 = 2688, which is at least the 2560 row bytes, so 2688 is used. A negative
        /// stride is checked by its absolute value. Rejected plans still carry stride and expected
        /// size for logging, with the expectation clamped to int.MaxValue when the product
        /// overflows.
        /// </summary>
        public static ThumbnailCopyPlan PlanCopy(
            int width, int height, int bufferBytes, int defaultStride,
            int maxWidth, int maxHeight)
        {
            if (width <= 0 || height <= 0
                || width > maxWidth || height > maxHeight)
                return new ThumbnailCopyPlan(false, defaultStride, 0);
            int rowBytes = width * 4;
            int stride = defaultStride;
            if (stride == 0)
            {
                stride = rowBytes;
                // A buffer that does not divide evenly by height keeps the tight stride of width *
                // 4.
                if (bufferBytes > 0 && bufferBytes % height == 0)
                {
                    int padded = bufferBytes / height;
                    if (padded >= rowBytes) stride = padded;
                }
            }
            int abs = Math.Abs(stride);
            long expected = (long)abs * (long)height;
            int expectedInt = expected > int.MaxValue ? int.MaxValue : (int)expected;
            if (abs < rowBytes || expected > int.MaxValue
                || bufferBytes < expected)
                return new ThumbnailCopyPlan(false, stride, expectedInt);
            // Caps the buffer itself at maxWidth * maxHeight * 4 bytes, 6553600 for the 1280
            // default, so a large padded buffer is refused even when its geometry matches.
            long maxBytes = (long)Math.Max(1, maxWidth)
                * (long)Math.Max(1, maxHeight) * 4L;
            if (bufferBytes > maxBytes)
                return new ThumbnailCopyPlan(false, stride, expectedInt);
            return new ThumbnailCopyPlan(true, stride, expectedInt);
        }

        /// <summary>
        /// Runs the blocking read on the thread pool; device-loss exceptions surface through the
        /// returned task.
        /// </summary>
        public static Task<Image> ReadAsync(VideoFrameRequest request)
        {
            return Task.Run(() => Read(request));
        }

        /// <summary>
        /// A null or blank path returns null without starting Media Foundation.
        /// </summary>
        private static Image Read(VideoFrameRequest request)
        {
            if (string.IsNullOrWhiteSpace(request.Path)) return null;
            // Try the best graph first. A failure has already been
            // logged where it occurred, so retain the plainer path as
            // the troubleshooting fallback instead of aborting. Fatal
            // device faults propagate before that fallback.
            Image full = ReadCore(request, true);
            if (full != null) return full;
            return ReadCore(request, false);
        }

        /// <summary>
        /// Builds one source-reader graph and reads one frame. Every COM object is tracked in a
        /// local so the finally block can release whatever was reached, whichever step returned
        /// early. Returns null on any logged failure.
        /// </summary>
        private static Image ReadCore(VideoFrameRequest request, bool advanced)
        {
            string pathName = advanced ? "advanced" : "basic";
            // When Media Foundation has not started, the attempt ends with null after
            // EnsureStarted has logged the reason.
            if (!EnsureStarted(request.Path)) return null;

            IntPtr attributesPointer = IntPtr.Zero;
            IntPtr readerPointer = IntPtr.Zero;
            IntPtr nativePointer = IntPtr.Zero;
            IntPtr outputPointer = IntPtr.Zero;
            IntPtr samplePointer = IntPtr.Zero;
            IntPtr bufferPointer = IntPtr.Zero;
            bool locked = false;
            object attributesObject = null;
            object readerObject = null;
            object nativeObject = null;
            object outputObject = null;
            object sampleObject = null;
            IMFMediaBuffer bufferObject = null;
            object currentOutput = null;

            try
            {
                // The 4 is only an initial capacity hint for the attribute store.
                int hr = MFCreateAttributes(out attributesPointer, 4);
                if (Failed(hr))
                {
                    Note("MFCreateAttributes", request.Path, hr, pathName);
                    return null;
                }
                // From here the wrapper owns the reference and attributesPointer is zero, so the
                // finally block does not release it twice.
                var attributes = TakeOwnership<IMFAttributes>(ref attributesPointer);
                attributesObject = attributes;
                ConfigureAttributes(attributes, advanced);

                // The pointer from GetIUnknownForObject carries its own reference, released right
                // after the call even if the call throws.
                IntPtr source = Marshal.GetIUnknownForObject(attributes);
                try { hr = MFCreateSourceReaderFromURL(request.Path, source, out readerPointer); }
                finally { Marshal.Release(source); }
                if (Failed(hr))
                {
                    Note("MFCreateSourceReaderFromURL", request.Path, hr, pathName);
                    ThrowIfRecoverable(hr);
                    return null;
                }
                var reader = TakeOwnership<IMFSourceReader>(ref readerPointer);
                readerObject = reader;

                // Media type index 0 is the first native type of the first video stream; its frame
                // size decides the fitted and requested sizes.
                hr = reader.GetNativeMediaType(FirstVideoStream, 0, out nativePointer);
                if (Failed(hr) || nativePointer == IntPtr.Zero)
                {
                    Note("GetNativeMediaType", request.Path, hr, pathName);
                    ThrowIfRecoverable(hr);
                    return null;
                }
                var native = TakeOwnership<IMFAttributes>(ref nativePointer);
                nativeObject = native;
                Guid frameKey = MfMtFrameSize;
                hr = native.GetUINT64(ref frameKey, out long packed);
                if (Failed(hr))
                {
                    Note("GetUINT64", request.Path, hr, pathName + " MF_MT_FRAME_SIZE");
                    ThrowIfRecoverable(hr);
                    return null;
                }
                UnpackFrameSize(packed, out int nativeWidth, out int nativeHeight);
                // The requested long edge is at least 16 pixels.
                int longDimension = Math.Max(16, request.Width);
                // Fall back to a 16:9 size for streams that do not
                // publish a usable MF_MT_FRAME_SIZE.
                Size scaled = nativeWidth <= 0 || nativeHeight <= 0
                    ? new Size(Math.Min(1280, longDimension),
                        Math.Max(16, Math.Min(1280, longDimension) * 9 / 16))
                    : WorshipVideoFrame.Fit(
                        nativeWidth, nativeHeight, longDimension, longDimension);
                // The basic graph only decodes and converts. Frame
                // processing remains in the advanced transform, so
                // do not ask the plain path to allocate anything
                // beyond 1920x1080.
                if (!advanced && !FitsManagedScale(nativeWidth, nativeHeight))
                {
                    // Logged with hr 0 because no call failed; the size check alone stops the
                    // basic attempt.
                    Note("basic native", request.Path, 0,
                        nativeWidth.ToString(CultureInfo.InvariantCulture) + "x"
                        + nativeHeight.ToString(CultureInfo.InvariantCulture)
                        + " is above 1920x1080");
                    return null;
                }
                // Rejects a fitted size outside 1..1280 on either side before any output type is
                // created.
                if (scaled.Width <= 0 || scaled.Height <= 0
                    || scaled.Width > 1280
                    || scaled.Height > 1280)
                {
                    Note("fitted size", request.Path, 0,
                        pathName + " "
                        + scaled.Width.ToString(CultureInfo.InvariantCulture)
                        + "x"
                        + scaled.Height.ToString(CultureInfo.InvariantCulture));
                    return null;
                }
                // The advanced graph is asked for the fitted size and scales inside Media
                // Foundation; the basic graph is asked for the native size and is downscaled after
                // the copy.
                Size requested = advanced ? scaled
                    : new Size(nativeWidth, nativeHeight);
                // Bounds for the frame the reader actually delivers: 1280 on both edges for
                // advanced, 1920x1080 by orientation for basic.
                int safeLong = advanced
                    ? 1280
                    : ManagedScaleMaxLong;
                int safeShort = advanced
                    ? 1280
                    : ManagedScaleMaxShort;

                hr = MFCreateMediaType(out outputPointer);
                if (Failed(hr) || outputPointer == IntPtr.Zero)
                {
                    Note("MFCreateMediaType", request.Path, hr, pathName);
                    ThrowIfRecoverable(hr);
                    return null;
                }
                var output = TakeOwnership<IMFAttributes>(ref outputPointer);
                outputObject = output;
                Guid majorKey = MfMtMajorType;
                Guid video = MfMediaTypeVideo;
                output.SetGUID(ref majorKey, ref video);
                Guid subtypeKey = MfMtSubType;
                Guid rgb32 = MfVideoFormatRgb32;
                output.SetGUID(ref subtypeKey, ref rgb32);
                // Reuses frameKey from the native type query, since both name the same frame-size
                // attribute.
                output.SetUINT64(ref frameKey, PackFrameSize(requested.Width, requested.Height));

                IntPtr mediaType = Marshal.GetIUnknownForObject(output);
                try { hr = reader.SetCurrentMediaType(FirstVideoStream, IntPtr.Zero, mediaType); }
                finally { Marshal.Release(mediaType); }
                if (Failed(hr))
                {
                    Note("SetCurrentMediaType", request.Path, hr,
                        pathName + " asked "
                        + requested.Width.ToString(CultureInfo.InvariantCulture) + "x"
                        + requested.Height.ToString(CultureInfo.InvariantCulture));
                    ThrowIfRecoverable(hr);
                    return null;
                }
                // Width, height and stride are read back from the reader's current type rather
                // than taken from the request, and that type is held in currentOutput until the
                // finally block.
                if (!TryAcceptedFrame(reader, request.Path, pathName,
                        safeLong, safeShort, out int actualWidth, out int actualHeight,
                        out int actualStride, ref currentOutput))
                    return null;
                // Set the media type first, then move the same stream.
                if (request.At > TimeSpan.Zero)
                {
                    // The position is in TimeSpan ticks, 100-nanosecond units, which is what an
                    // empty time-format GUID denotes for the source reader; two seconds becomes
                    // 20000000.
                    var position = new PropVariant
                    {
                        Vt = VtI8,
                        Value = request.At.Ticks
                    };
                    // Zero or negative At skips this block and reads from the start.
                    Guid timeFormat = Guid.Empty;
                    reader.SetCurrentPosition(ref timeFormat, ref position);
                }

                // A read can succeed without a sample, for example when only the type-change flag
                // is set, so up to four reads are tried and the loop ends once a sample arrives.
                for (int attempt = 0; attempt < 4 && samplePointer == IntPtr.Zero; attempt++)
                {
                    hr = reader.ReadSample(
                        FirstVideoStream, 0, out int actual, out int flags,
                        out long timestamp, out samplePointer);
                    if (Failed(hr) || (flags & ReaderError) != 0)
                    {
                        Note("ReadSample", request.Path, hr,
                            pathName + " flags="
                            + flags.ToString(CultureInfo.InvariantCulture));
                        ThrowIfRecoverable(hr);
                        return null;
                    }
                    // End of stream that still delivers a sample leaves the loop and that sample
                    // is used.
                    if ((flags & EndOfStream) != 0 && samplePointer == IntPtr.Zero)
                    {
                        Note("ReadSample end", request.Path, hr, pathName + " end of stream");
                        return null;
                    }
                    if ((flags & CurrentTypeChanged) != 0)
                    {
                        // Updating width/height/stride here prevents a
                        // width-dependent stride from being copied
                        // with the stale type's geometry.
                        if (!TryAcceptedFrame(reader, request.Path, pathName,
                                safeLong, safeShort, out actualWidth, out actualHeight,
                                out actualStride, ref currentOutput))
                            return null;
                    }
                }
                // Reached when all four reads succeeded without producing a sample.
                if (samplePointer == IntPtr.Zero)
                {
                    Note("ReadSample none", request.Path, hr, pathName + " no sample");
                    return null;
                }

                // The sample wrapper takes over the reference and samplePointer becomes zero.
                var sample = TakeOwnership<IMFSample>(ref samplePointer);
                sampleObject = sample;
                hr = sample.ConvertToContiguousBuffer(out IMFMediaBuffer buffer);
                // Stored before the check so the finally block releases a buffer even when the
                // call reported failure.
                bufferObject = buffer;
                if (Failed(hr) || buffer == null)
                {
                    Note("contiguous buffer", request.Path, hr, pathName);
                    ThrowIfRecoverable(hr);
                    return null;
                }
                // current is the valid byte count and is what PlanCopy checks against the expected
                // stride times height.
                hr = buffer.Lock(out bufferPointer, out int max, out int current);
                if (Failed(hr) || bufferPointer == IntPtr.Zero)
                {
                    Note("buffer lock", request.Path, hr,
                        pathName + " current=" + current.ToString(CultureInfo.InvariantCulture));
                    ThrowIfRecoverable(hr);
                    return null;
                }
                // Marks the buffer as locked so the finally block unlocks it if CopyRgb throws.
                locked = true;
                // Both copy bounds become the larger limit because PlanCopy checks width and
                // height separately; with 1920 for basic, a 1080x1920 portrait frame passes, and
                // its orientation has already been checked in TryAcceptedFrame.
                int copyMaxLong = Math.Max(safeLong, safeShort);
                int copyMaxShort = copyMaxLong;
                Bitmap image = CopyRgb(bufferPointer, current,
                    actualWidth, actualHeight, actualStride, request.Path, pathName,
                    copyMaxLong, copyMaxShort);
                // The bitmap holds its own copy of the pixels, so the buffer is unlocked before
                // any further work.
                buffer.Unlock();
                locked = false;
                if (image != null && !advanced)
                {
                    // The basic graph decodes at native size, so bring the
                    // frame down to the requested long edge here.
                    image = Downscale(image, Math.Max(16, request.Width));
                }
                // Only a successful frame records which graph produced it.
                if (image != null)
                {
                    NotePath(pathName, request.Path,
                        actualWidth.ToString(CultureInfo.InvariantCulture)
                        + "x" + actualHeight.ToString(CultureInfo.InvariantCulture));
                }
                return image;
            }
            catch (Exception error) when (GraphicsDeviceSession.IsRecoverable(error))
            {
                throw;
            }
            catch (Exception error)
            {
                Note("exception", request.Path, error.HResult,
                    pathName + " " + error.GetBaseException().Message);
                return null;
            }
            finally
            {
                // Derived interface objects also own a COM reference to the
                // same raw object. Release wrappers first so an explicit raw
                // Release below cannot leave a pending wrapper finalizer able
                // to release the same reference a second time.
                ReleaseCom(ref currentOutput);
                ReleaseOwned(ref attributesObject, ref readerObject, ref nativeObject,
                    ref outputObject, ref sampleObject, ref bufferObject, ref locked,
                    ref bufferPointer, ref samplePointer, ref outputPointer,
                    ref nativePointer, ref readerPointer, ref attributesPointer);
            }
        }

        /// <summary>
        /// Sets the hardware-transforms attribute to 0 for both graphs, then enables exactly one
        /// processing attribute; if both flags were set, only the advanced one would be applied.
        /// </summary>
        private static void ConfigureAttributes(IMFAttributes attributes, bool advanced)
        {
            ThumbnailReaderFlags flags = FlagsFor(advanced);
            Guid hardware = MfReadWriteEnableHardwareTransforms;
            attributes.SetUINT32(ref hardware, 0);
            if (flags.Advanced)
            {
                Guid advancedKey = MfSourceReaderEnableAdvancedVideoProcessing;
                attributes.SetUINT32(ref advancedKey, 1);
            }
            else if (flags.Basic)
            {
                Guid basic = MfSourceReaderEnableVideoProcessing;
                attributes.SetUINT32(ref basic, 1);
            }
        }

        /// <summary>
        /// Returns source unchanged when Fit gives the same size. Otherwise it draws into a new
        /// premultiplied bitmap with bicubic filtering and disposes source, so the caller must use
        /// only the returned bitmap.
        /// </summary>
        private static Bitmap Downscale(Bitmap source, int maxEdge)
        {
            Size sized = WorshipVideoFrame.Fit(source.Width, source.Height, maxEdge, 0);
            if (sized.Width == source.Width && sized.Height == source.Height)
                return source;
            var scaled = new Bitmap(
                sized.Width, sized.Height,
                PixelFormat.Format32bppPArgb);
            using (var graphics = Graphics.FromImage(scaled))
            {
                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                graphics.DrawImage(
                    source, new Rectangle(0, 0, sized.Width, sized.Height));
            }
            source.Dispose();
            return scaled;
        }

        /// <summary>
        /// Reads the reader's current output type, keeps it in hold and returns its size and
        /// stride. The outputs start at 0, so a failed call leaves 0 in them.
        /// </summary>
        private static bool TryAcceptedFrame(
            IMFSourceReader reader, string path, string pathName,
            int maxLong, int maxShort, out int width, out int height, out int stride,
            ref object hold)
        {
            width = 0;
            height = 0;
            stride = 0;
            int hr = reader.GetCurrentMediaType(FirstVideoStream, out IntPtr current);
            if (Failed(hr) || current == IntPtr.Zero)
            {
                Note("GetCurrentMediaType", path, hr, pathName);
                ThrowIfRecoverable(hr);
                return false;
            }
            // Taking ownership before releasing hold keeps each reference counted once even when
            // this runs again after a type change.
            var currentAttributes = TakeOwnership<IMFAttributes>(ref current);
            // A type-change carries ownership. The wrapper owns exactly
            // one new COM reference; release the earlier copy before
            // overwriting this variable.
            ReleaseCom(ref hold);
            hold = currentAttributes;
            Guid frameKey = MfMtFrameSize;
            hr = currentAttributes.GetUINT64(ref frameKey, out long packed);
            if (Failed(hr))
            {
                Note("GetUINT64", path, hr, pathName + " current MF_MT_FRAME_SIZE");
                ThrowIfRecoverable(hr);
                return false;
            }
            UnpackFrameSize(packed, out width, out height);
            int longDimension = Math.Max(width, height);
            int shortDimension = Math.Min(width, height);
            // Orientation-independent bound: with 1920 and 1080, both 1920x1080 and 1080x1920
            // pass, while 1920x1200 fails on its short edge.
            if (width <= 0 || height <= 0 || longDimension > maxLong
                || shortDimension > maxShort)
            {
                Note("actual frame", path, 0,
                    pathName + " " + width.ToString(CultureInfo.InvariantCulture)
                    + "x" + height.ToString(CultureInfo.InvariantCulture)
                    + " is above "
                    + maxLong.ToString(CultureInfo.InvariantCulture) + "x"
                    + maxShort.ToString(CultureInfo.InvariantCulture));
                return false;
            }
            // Stride stays 0 when the type has no default-stride attribute, and PlanCopy then
            // derives one from the buffer size.
            Guid strideKey = MfMtDefaultStride;
            if (!Failed(currentAttributes.GetUINT32(ref strideKey, out int value)))
                stride = value;
            return true;
        }

        /// <summary>
        /// Copies width * 4 bytes per row from the locked buffer into a new premultiplied 32-bit
        /// bitmap, skipping the source padding and matching the bitmap's own stride. Bytes are
        /// copied unchanged.
        /// </summary>
        private static Bitmap CopyRgb(
            IntPtr source, int current, int width, int height, int stride,
            string path, string pathName, int maxLong, int maxShort)
        {
            // The plan decides the stride used below; the incoming stride may be 0.
            ThumbnailCopyPlan plan = PlanCopy(width, height, current, stride, maxLong, maxShort);
            if (!plan.Allowed)
            {
                Note("CopyRgb", path, 0,
                    pathName + " actual=" + current.ToString(CultureInfo.InvariantCulture)
                    + " expected=" + plan.ExpectedBytes.ToString(CultureInfo.InvariantCulture)
                    + " size=" + width.ToString(CultureInfo.InvariantCulture) + "x"
                    + height.ToString(CultureInfo.InvariantCulture)
                    + " stride=" + stride.ToString(CultureInfo.InvariantCulture));
                return null;
            }
            int rowBytes = width * 4;
            int ownedStride = plan.Stride;
            int abs = Math.Abs(ownedStride);
            var bitmap = new Bitmap(width, height, PixelFormat.Format32bppPArgb);
            BitmapData data = bitmap.LockBits(
                new Rectangle(0, 0, width, height),
                ImageLockMode.WriteOnly,
                PixelFormat.Format32bppPArgb);
            try
            {
                // A managed row buffer carries each line between the two unmanaged pointers, since
                // their strides can differ.
                byte[] row = new byte[rowBytes];
                for (int y = 0; y < height; y++)
                {
                    // With a negative stride the source is read bottom-up: at height 360, output
                    // row 0 comes from offset 359 * abs and the last row from offset 0.
                    int offset = ownedStride < 0
                        ? (height - 1 - y) * abs
                        : y * ownedStride;
                    Marshal.Copy(IntPtr.Add(source, offset), row, 0, rowBytes);
                    Marshal.Copy(row, 0, IntPtr.Add(data.Scan0, y * data.Stride), rowBytes);
                }
            }
            finally
            {
                // Runs even if a copy throws, so the bitmap is never left locked.
                bitmap.UnlockBits(data);
            }
            return bitmap;
        }

        /// <summary>
        /// Logs which graph produced a thumbnail, throttled per graph name and path for 2000 ms. It
        /// shares the table with Note, and only Note trims it.
        /// </summary>
        private static void NotePath(string pathName, string path, string detail)
        {
            string key = "path " + pathName + "\n" + path;
            long now = Environment.TickCount64;
            lock (NoteGate)
            {
                // TickCount64 is monotonic milliseconds, so the difference is not affected by
                // clock changes.
                if (Noted.TryGetValue(key, out long previous) && now - previous < 2000) return;
                Noted[key] = now;
            }
            SimpleFileLogger.LogInfo(
                "A video thumbnail used " + pathName + " processing. file=" + path
                + (detail.Length == 0 ? string.Empty : " " + detail));
        }

        /// <summary>
        /// Writes one warning per distinct reason, path and detail within 2000 ms. hr is printed as
        /// eight hex digits, so checks that did not call Media Foundation log 0x00000000.
        /// </summary>
        private static void Note(string reason, string path, int hr, string detail)
        {
            string key = reason + "\n" + path + "\n" + detail;
            long now = Environment.TickCount64;
            lock (NoteGate)
            {
                if (Noted.TryGetValue(key, out long previous) && now - previous < 2000) return;
                Noted[key] = now;
                // Keep the throttle table small.
                if (Noted.Count > 64)
                {
                    Noted.Clear();
                    Noted[key] = now;
                }
            }
            // Written outside the lock so file I/O never blocks other threads' throttle checks.
            SimpleFileLogger.LogWarning(
                "A video thumbnail could not be read. " + reason
                + " file=" + path + " hr=0x" + hr.ToString("X8", CultureInfo.InvariantCulture)
                + (detail.Length == 0 ? string.Empty : " " + detail), null);
        }

        /// <summary>
        /// GetObjectForIUnknown gives the runtime wrapper its own reference, so releasing the raw
        /// pointer leaves the wrapper holding the only one; zeroing the pointer stops ReleaseOwned
        /// from releasing it again.
        /// </summary>
        private static T TakeOwnership<T>(ref IntPtr pointer) where T : class
        {
            object value = Marshal.GetObjectForIUnknown(pointer);
            Marshal.Release(pointer);
            pointer = IntPtr.Zero;
            return (T)value;
        }

        /// <summary>
        /// The flag is claimed before MFStartup runs, so only the first caller starts Media
        /// Foundation. A failure resets it to 0, letting a later read retry the startup.
        /// </summary>
        private static bool EnsureStarted(string path)
        {
            if (Interlocked.Exchange(ref _started, 1) == 1) return true;
            int hr = MFStartup(MfVersion, MfStartupNoSocket);
            if (Failed(hr))
            {
                Interlocked.Exchange(ref _started, 0);
                Note("MFStartup", path, hr, string.Empty);
                ThrowIfRecoverable(hr);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns quietly for ordinary errors, so the caller returns null; only HRESULTs that
        /// IsDeviceLoss accepts become a COMException carrying the original code.
        /// </summary>
        private static void ThrowIfRecoverable(int hr)
        {
            // Distinguish a bad file from a lost graphics device at the
            // operation that observed it.
            if (GraphicsDeviceSession.IsDeviceLoss(hr))
                throw new COMException(
                    "Video thumbnail device fault "
                    + hr.ToString("X8", CultureInfo.InvariantCulture), hr);
        }

        /// <summary>
        /// Only negative HRESULTs count as failures, so success codes such as 1 pass.
        /// </summary>
        private static bool Failed(int hr)
        {
            return hr < 0;
        }

        /// <summary>
        /// Unlocks first if the copy did not finish, then releases the wrappers from the last
        /// created to the first. buffer is only the locked data address, not a COM reference, so it
        /// is zeroed without a Release call. The raw pointers are still nonzero only where
        /// TakeOwnership never ran.
        /// </summary>
        private static void ReleaseOwned(
            ref object attributesObject, ref object readerObject, ref object nativeObject,
            ref object outputObject, ref object sampleObject, ref IMFMediaBuffer bufferObject,
            ref bool locked, ref IntPtr buffer, ref IntPtr sample, ref IntPtr outputType,
            ref IntPtr nativeType, ref IntPtr reader, ref IntPtr attributes)
        {
            if (locked && bufferObject != null)
            {
                try { bufferObject.Unlock(); }
                catch (Exception) { }
                locked = false;
            }
            ReleaseCom(ref bufferObject);
            ReleaseCom(ref sampleObject);
            ReleaseCom(ref outputObject);
            ReleaseCom(ref nativeObject);
            ReleaseCom(ref readerObject);
            ReleaseCom(ref attributesObject);
            buffer = IntPtr.Zero;
            ReleasePointer(ref sample);
            ReleasePointer(ref outputType);
            ReleasePointer(ref nativeType);
            ReleasePointer(ref reader);
            ReleasePointer(ref attributes);
        }

        /// <summary>
        /// Drops the wrapper's reference and clears the variable so a second call does nothing;
        /// release errors are ignored because this runs during cleanup.
        /// </summary>
        private static void ReleaseCom<T>(ref T com) where T : class
        {
            if (com == null) return;
            try { Marshal.ReleaseComObject(com); }
            catch (Exception) { }
            com = null;
        }

        private static void Release(ref IMFMediaBuffer bufferObject, ref bool locked,
            ref IntPtr buffer, ref IntPtr sample, ref IntPtr outputType,
            ref IntPtr nativeType, ref IntPtr reader, ref IntPtr attributes)
        {
            if (locked && bufferObject != null)
            {
                try { bufferObject.Unlock(); }
                catch (Exception) { }
                locked = false;
            }
            bufferObject = null;
            buffer = IntPtr.Zero;
            ReleasePointer(ref sample);
            ReleasePointer(ref outputType);
            ReleasePointer(ref nativeType);
            ReleasePointer(ref reader);
            ReleasePointer(ref attributes);
        }

        /// <summary>
        /// Zero pointers are skipped and released ones are zeroed, so repeated calls release each
        /// reference once.
        /// </summary>
        private static void ReleasePointer(ref IntPtr pointer)
        {
            if (pointer == IntPtr.Zero) return;
            try { Marshal.Release(pointer); }
            catch (Exception) { }
            pointer = IntPtr.Zero;
        }
    }
}
