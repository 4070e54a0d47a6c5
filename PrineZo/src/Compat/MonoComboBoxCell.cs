using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using HarmonyLib;

namespace PrineZo;

// Mono's combo box grid cell shows its stored value (an account id, say) when it is not being
// edited, and parses the chosen item's display text as if it were the value itself, so choosing
// another item fails to convert and the cell keeps its old value. Windows Forms looks both up among
// the items (DisplayMember shown, ValueMember stored); on Mono, the cell does the same.
internal static class MonoComboBoxCell
{
    [ModuleInitializer]
    internal static void Install()
    {
        if (System.Type.GetType("Mono.Runtime") == null)
        {
            return;
        }
        MethodInfo formatted = typeof(DataGridViewComboBoxCell).GetMethod("GetFormattedValue", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
        MethodInfo parse = typeof(DataGridViewComboBoxCell).GetMethod("ParseFormattedValue", BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
        Harmony harmony = new Harmony("org.lorlevel.mono-combo-cell");
        if (formatted != null)
        {
            harmony.Patch(formatted, postfix: new HarmonyMethod(typeof(MonoComboBoxCell), nameof(FormattedPostfix)));
        }
        if (parse != null)
        {
            harmony.Patch(parse, prefix: new HarmonyMethod(typeof(MonoComboBoxCell), nameof(ParsePrefix)));
        }
    }

    static void FormattedPostfix(DataGridViewComboBoxCell __instance, object value, ref object __result)
    {
        if (value != null && TryFind(__instance, __instance.ValueMember, value, __instance.DisplayMember, out object display))
        {
            __result = display?.ToString() ?? string.Empty;
        }
    }

    static bool ParsePrefix(DataGridViewComboBoxCell __instance, object formattedValue, ref object __result)
    {
        if (formattedValue is string text && TryFind(__instance, __instance.DisplayMember, text, __instance.ValueMember, out object stored))
        {
            __result = stored;
            return false;
        }
        return true;
    }

    // The item whose matchMember equals match (as text when match is text), and its resultMember.
    static bool TryFind(DataGridViewComboBoxCell cell, string matchMember, object match, string resultMember, out object result)
    {
        result = null;
        if (!(cell.DataSource is IList items) || string.IsNullOrEmpty(cell.ValueMember) || string.IsNullOrEmpty(cell.DisplayMember))
        {
            return false;
        }
        foreach (object item in items)
        {
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(item);
            object candidate = properties[matchMember]?.GetValue(item);
            if (match is string text ? string.Equals(candidate?.ToString(), text, System.StringComparison.Ordinal) : Equals(candidate, match))
            {
                result = properties[resultMember]?.GetValue(item);
                return true;
            }
        }
        return false;
    }
}
