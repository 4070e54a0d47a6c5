using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using HarmonyLib;

namespace PrineZo;

// Mono's TableLayoutPanel gives cells to hidden controls too, so a hidden control that shares a cell
// with a shown one (a button that takes the place of two others when it appears) throws in a
// fixed-size table, where Windows Forms places only the visible controls. On Mono, the cell pass
// of its table layout is given the visible controls only; a control that is shown later gets its
// cell in the layout that showing it starts.
internal static class MonoTableLayoutVisibleOnly
{
    /// <summary>Mono's own shown state of a control, whatever its parents show; null elsewhere.</summary>
    internal static readonly PropertyInfo OwnVisible =
        typeof(Control).GetProperty("VisibleInternal", BindingFlags.Instance | BindingFlags.NonPublic);

    [ModuleInitializer]
    internal static void Install()
    {
        MethodInfo cellPass = Type.GetType("Mono.Runtime") == null || OwnVisible == null
            ? null
            : typeof(TableLayoutPanel).Assembly.GetType("System.Windows.Forms.Layout.TableLayout")
                ?.GetMethod("CalculateControlPositions", BindingFlags.Instance | BindingFlags.NonPublic);
        if (cellPass == null)
        {
            return;
        }
        new Harmony("org.lorlevel.mono-table-layout").Patch(cellPass,
            transpiler: new HarmonyMethod(typeof(MonoTableLayoutVisibleOnly), nameof(Transpiler)));
    }

    static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions)
    {
        MethodInfo visibleOnly = typeof(MonoTableLayoutVisibleOnly).GetMethod(nameof(VisibleOnly), BindingFlags.Static | BindingFlags.NonPublic);
        foreach (CodeInstruction instruction in instructions)
        {
            // The pass walks the panel's controls (a control collection, or the arranged-element
            // collection it derives from); nothing else it enumerates.
            if (instruction.operand is MethodInfo called && called.Name == "GetEnumerator"
                && called.DeclaringType.IsAssignableFrom(typeof(Control.ControlCollection)))
            {
                instruction.opcode = OpCodes.Call;
                instruction.operand = visibleOnly;
            }
            yield return instruction;
        }
    }

    static IEnumerator VisibleOnly(IEnumerable controls)
    {
        var shown = new List<Control>();
        foreach (Control control in controls)
        {
            if ((bool)OwnVisible.GetValue(control))
            {
                shown.Add(control);
            }
        }
        return shown.GetEnumerator();
    }
}
