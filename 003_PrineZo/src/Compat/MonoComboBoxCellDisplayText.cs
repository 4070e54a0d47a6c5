using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using HarmonyLib;

namespace PrineZo;

// Mono's combo box grid cell shows its stored value (an account id, say) when it is not being
// edited, where Windows Forms shows the matching item's DisplayMember text. On Mono, the cell's
// formatted value is looked up in its data source the way Windows Forms does it.
internal static class MonoComboBoxCellDisplayText
{
    [ModuleInitializer]
    internal static void Install()
    {
        MethodInfo formatted = System.Type.GetType("Mono.Runtime") == null
            ? null
            : typeof(DataGridViewComboBoxCell).GetMethod("GetFormattedValue", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
        if (formatted == null)
        {
            return;
        }
        new Harmony("org.lorlevel.mono-combo-cell-text").Patch(formatted,
            postfix: new HarmonyMethod(typeof(MonoComboBoxCellDisplayText), nameof(Postfix)));
    }

    static void Postfix(DataGridViewComboBoxCell __instance, object value, ref object __result)
    {
        if (value == null || !(__instance.DataSource is IList items)
            || string.IsNullOrEmpty(__instance.ValueMember) || string.IsNullOrEmpty(__instance.DisplayMember))
        {
            return;
        }
        foreach (object item in items)
        {
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(item);
            if (Equals(properties[__instance.ValueMember]?.GetValue(item), value))
            {
                __result = properties[__instance.DisplayMember]?.GetValue(item)?.ToString() ?? string.Empty;
                return;
            }
        }
    }
}
