// A plain stand-in of the DirectShowLib package (not served by any registry). DirectShow is a Windows
// host service: this machine has no capture devices (GetDevicesOfCat answers none) and the graph
// classes are not registered (making one fails as COM would). Only the members this program calls.
using System;
using System.Runtime.InteropServices;

namespace DirectShowLib
{
    internal static class Host
    {
        public static COMException Missing() => new COMException("DirectShow is not available on this machine (class not registered).", unchecked((int)0x80040154));
    }

    public static class FilterCategory
    {
        public static readonly Guid VideoInputDevice = new Guid("860BB310-5D01-11D0-BD3B-00A0C911CE86");
    }

    public static class PinCategory
    {
        public static readonly Guid Preview = new Guid("fb6c4282-0353-11d1-905f-0000c0cc16ba");
    }

    public static class MediaType
    {
        public static readonly Guid Video = new Guid("73646976-0000-0010-8000-00aa00389b71");
    }

    public static class MediaSubType
    {
        public static readonly Guid RGB24 = new Guid("e436eb7d-524f-11ce-9f53-0020af0ba770");
    }

    public static class FormatType
    {
        public static readonly Guid VideoInfo = new Guid("05589f80-c356-11ce-bf01-00aa0055595a");
    }

    public enum OABool
    {
        False = 0,
        True = -1
    }

    [Flags]
    public enum WindowStyle
    {
        Child = 0x40000000,
        ClipChildren = 0x02000000,
        ClipSiblings = 0x04000000
    }

    public class AMMediaType
    {
        public Guid majorType;
        public Guid subType;
        public Guid formatType;
        public IntPtr formatPtr;
    }

    // The video format block a connected media type points at; the bitmap header sits after the two
    // rectangles, the two rates and the frame time (48 bytes).
    [StructLayout(LayoutKind.Explicit)]
    public class VideoInfoHeader
    {
        [FieldOffset(48)] public BitmapInfoHeader BmiHeader;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct BitmapInfoHeader
    {
        public int Size;
        public int Width;
        public int Height;
    }

    public static class DsUtils
    {
        public static void FreeAMMediaType(AMMediaType mediaType)
        {
            if (mediaType.formatPtr != IntPtr.Zero)
                Marshal.FreeCoTaskMem(mediaType.formatPtr);
            mediaType.formatPtr = IntPtr.Zero;
        }
    }

    public class DsDevice
    {
        private DsDevice()
        {
        }

        public object Mon => null;
        public string Name => string.Empty;
        public string DevicePath => string.Empty;

        /// <summary>No devices of any category on this machine.</summary>
        public static DsDevice[] GetDevicesOfCat(Guid filterCategory) => new DsDevice[0];
    }

    public interface IBaseFilter
    {
    }

    public interface IGraphBuilder
    {
    }

    public interface IMediaSample
    {
    }

    public interface IFilterGraph2 : IGraphBuilder
    {
        int AddSourceFilterForMoniker(object pMoniker, object pCtx, string lpcwstrFilterName, out IBaseFilter ppFilter);
        int AddFilter(IBaseFilter pFilter, string pName);
    }

    public interface ICaptureGraphBuilder2
    {
        int SetFiltergraph(IGraphBuilder pfg);
        int RenderStream(Guid PinCategory, Guid MediaType, object pSource, IBaseFilter pfCompressor, IBaseFilter pfRenderer);
    }

    public interface IMediaControl
    {
        int Run();
        int Pause();
        int Stop();
    }

    public interface IVideoWindow
    {
        int put_Owner(IntPtr Owner);
        int put_WindowStyle(WindowStyle WindowStyle);
        int put_Visible(OABool Visible);
        int SetWindowPosition(int Left, int Top, int Width, int Height);
    }

    public interface IBasicVideo
    {
        int GetVideoSize(out int pWidth, out int pHeight);
    }

    public interface ISampleGrabberCB
    {
        int SampleCB(double SampleTime, IMediaSample pSample);
        int BufferCB(double SampleTime, IntPtr pBuffer, int BufferLen);
    }

    public interface ISampleGrabber
    {
        int SetOneShot(bool OneShot);
        int SetMediaType(AMMediaType pType);
        int GetConnectedMediaType(AMMediaType pType);
        int SetBufferSamples(bool BufferThem);
        int SetCallback(ISampleGrabberCB pCallback, int WhichMethodToCallback);
    }

    public class FilterGraph
    {
        public FilterGraph()
        {
            // Throws a COMException, as do the other graph, builder, grabber and renderer
            // constructors below. In DirectShowLib these are COM classes, and new creates the
            // registered DirectShow object.
            throw Host.Missing();
        }
    }

    public class CaptureGraphBuilder2
    {
        public CaptureGraphBuilder2()
        {
            throw Host.Missing();
        }
    }

    public class SampleGrabber
    {
        public SampleGrabber()
        {
            throw Host.Missing();
        }
    }

    public class NullRenderer
    {
        public NullRenderer()
        {
            throw Host.Missing();
        }
    }

    public class VideoRenderer
    {
        public VideoRenderer()
        {
            throw Host.Missing();
        }
    }
}
