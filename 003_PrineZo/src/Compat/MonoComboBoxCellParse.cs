using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using HarmonyLib;

namespace PrineZo;

// Mono's combo box grid cell parses the chosen item's display text as if it were the value itself,
// so choosing another item (an account by name, say) fails to convert and the cell keeps its old
// value. Windows Forms looks the text up among the items and stores that item's ValueMember; on
// Mono, the cell does the same.
internal static class MonoComboBoxCellParse
{
    [ModuleInitializer]
    internal static void Install()
    {
        MethodInfo parse = System.Type.GetType("Mono.Runtime") == null
            ? null
            : typeof(DataGridViewComboBoxCell).GetMethod("ParseFormattedValue", BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
        if (parse == null)
        {
            return;
        }
        new Harmony("org.lorlevel.mono-combo-cell-parse").Patch(parse,
            prefix: new HarmonyMethod(typeof(MonoComboBoxCellParse), nameof(Prefix)));
    }

    static bool Prefix(DataGridViewComboBoxCell __instance, object formattedValue, ref object __result)
    {
        if (!(formattedValue is string text) || !(__instance.DataSource is IList items)
            || string.IsNullOrEmpty(__instance.ValueMember) || string.IsNullOrEmpty(__instance.DisplayMember))
        {
            return true;
        }
        foreach (object item in items)
        {
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(item);
            if (string.Equals(properties[__instance.DisplayMember]?.GetValue(item)?.ToString(), text, System.StringComparison.Ordinal))
            {
                __result = properties[__instance.ValueMember]?.GetValue(item);
                return false;
            }
        }
        return true;
    }
}
