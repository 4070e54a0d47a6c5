using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Word = Microsoft.Office.Interop.Word;

namespace PrineZo;

/// <summary>
/// Handles the all-too-common Office case where the assembly exists, but the installed
/// Word/PowerPoint app cannot be started by COM.
/// </summary>
public static class OfficeApplicationMissing
{
    // COM error numbers are checked along the whole exception chain.
    public const int ClassNotRegistered = unchecked((int)0x80040154); // REGDB_E_CLASSNOTREG
    public const int RpcDisconnected = unchecked((int)0x80010108); // Word/PowerPoint app disappeared
    public const int InvalidClassString = unchecked((int)0x800401F3);
    public static readonly Guid WordApplicationClsid = new Guid("000209FF-0000-0000-C000-000000000046");

    public static bool IsMissing(Exception? error)
    {
        // Walks the whole InnerException chain, so a missing-Office error wrapped by another layer
        // is still found.
        for (Exception? current = error; current != null; current = current.InnerException)
        {
            if (current is OfficeApplicationMissingException)
                return true;
            // Only class-not-registered and invalid-class-string codes count as missing; a
            // disconnect does not.
            if (current is COMException com && IsMissingHresult(com.HResult))
                return true;
            // Mono has no COM activation ("Unmanaged activation is not supported"): no Office
            // program can be started there.
            if (current is NotImplementedException && Type.GetType("Mono.Runtime") != null)
                return true;
            // Message text is checked too, so a wrapper that drops the COM code but keeps its
            // wording still counts.
            if (MentionsMissing(current.Message))
                return true;
        }

        return false;
    }

    public static string MessageFor(OfficeProgram program)
    {
        // Any program other than PowerPoint gets the Word text.
        return Strings.Get(program == OfficeProgram.PowerPoint
            ? "Office_PowerPointMissing"
            : "Office_WordMissing");
    }

    public static string TitleFor(OfficeProgram program)
    {
        return Strings.Get(program == OfficeProgram.PowerPoint
            ? "Office_PowerPointMissing_Title"
            : "Office_WordMissing_Title");
    }

    public static void Show(IWin32Window? owner, OfficeProgram program)
    {
        OwnedDialog.ShowMessage(owner, MessageFor(program), TitleFor(program), MessageBoxButtons.OK, MessageBoxIcon.Information);
    }

    /// <summary>
    /// Starts Word through its ProgID, falling back to its CLSID.
    /// </summary>
    public static Word.Application OpenWord()
    {
        try
        {
            // A null ProgID lookup falls back to the fixed CLSID; only when both fail is the class
            // treated as not registered.
            Type? type = Type.GetTypeFromProgID("Word.Application")
                ?? Type.GetTypeFromCLSID(WordApplicationClsid);
            if (type == null)
                throw new COMException("Word.Application is not registered.", ClassNotRegistered);

            object instance = Activator.CreateInstance(type)
                ?? throw new COMException("Word.Application did not start.", unchecked((int)0x80004005));
            return (Word.Application)instance;
        }
        catch (Exception error) when (IsMissing(error))
        {
            // Only errors that IsMissing recognises are wrapped; any other start failure
            // propagates unchanged.
            throw new OfficeApplicationMissingException(OfficeProgram.Word, error);
        }
    }

    /// <summary>Late Word operations can legitimately disconnect after the useful export work is done.</summary>
    public static bool IsDisconnected(Exception? error)
    {
        return error is COMException com && com.HResult == RpcDisconnected;
    }

    /// <summary>
    /// COM cleanup must not mask the primary result/failure. If Word already disconnected,
    /// only the local RCW is released.
    /// </summary>
    public static void CloseWordDocument(Word.Document? document)
    {
        if (document == null) return;
        // The cast to the underscore interface picks the Close method rather than the event of the
        // same name.
        try { ((Word._Document)document).Close(); }
        catch (COMException error) when (IsDisconnected(error)) { }
        finally { ReleaseCom(document); }
    }

    public static void QuitWord(Word.Application? application)
    {
        if (application == null) return;
        try { ((Word._Application)application).Quit(); }
        catch (COMException error) when (IsDisconnected(error)) { }
        finally { ReleaseCom(application); }
    }

    private static void ReleaseCom(object? com)
    {
        try
        {
            // Non-COM objects are skipped; an already detached wrapper or disconnected server is
            // ignored so cleanup never throws over the caller's result.
            if (Marshal.IsComObject(com))
                Marshal.ReleaseComObject(com);
        }
        catch (COMException error) when (IsDisconnected(error)) { }
        catch (InvalidComObjectException) { }
    }

    private static bool IsMissingHresult(int hresult)
    {
        return hresult == ClassNotRegistered ||
               hresult == InvalidClassString;
    }

    private static bool MentionsMissing(string? text)
    {
        if (string.IsNullOrEmpty(text)) return false;
        return text.Contains("Class not registered", StringComparison.OrdinalIgnoreCase) ||
               text.Contains("REGDB_E_CLASSNOTREG", StringComparison.OrdinalIgnoreCase) ||
               text.Contains("80040154", StringComparison.OrdinalIgnoreCase) ||
               text.Contains("800401F3", StringComparison.OrdinalIgnoreCase) ||
               text.Contains("is not registered", StringComparison.OrdinalIgnoreCase);
    }
}
