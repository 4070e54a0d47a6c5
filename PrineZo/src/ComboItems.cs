using System;
using System.Collections;
using System.Windows.Forms;

namespace PrineZo;

/// <summary>
/// Loads an IList of items into a WinForms combo's Items.
/// BeginUpdate/EndUpdate keep the drop-down stable while items are swapped.
/// </summary>
public static class ComboItems
{
    public static object[] ToItemArray(IList? items)
    {
        if (items is null || items.Count == 0)
            return Array.Empty<object>();

        // The array is filled first, so a failing list is caught before the combo is cleared.
        var array = new object[items.Count];
        for (var i = 0; i < items.Count; i++)
            array[i] = items[i]!;
        return array;
    }

    public static void Replace(ComboBox? combo, IList? items)
    {
        if (combo is null)
            return;

        var array = ToItemArray(items);
        // EndUpdate in finally makes sure the combo starts redrawing again even if AddRange
        // throws.
        combo.BeginUpdate();
        try
        {
            combo.Items.Clear();
            // With no items, the combo is simply left empty.
            if (array.Length > 0)
                combo.Items.AddRange(array);
        }
        finally
        {
            combo.EndUpdate();
        }
    }
}
