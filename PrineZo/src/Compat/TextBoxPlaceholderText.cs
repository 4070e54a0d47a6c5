using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace System;

// net48 (and Mono's Windows Forms) has no TextBox.PlaceholderText (it came with .NET Core 3.0).
// The text is kept with the box; the box does not draw it.
internal static class TextBoxPlaceholderTextCompat
{
    static readonly ConditionalWeakTable<TextBox, string> Texts = new ConditionalWeakTable<TextBox, string>();

    extension(TextBox box)
    {
        public string PlaceholderText
        {
            get => Texts.TryGetValue(box, out string text) ? text : string.Empty;
            set
            {
                Texts.Remove(box);
                Texts.Add(box, value ?? string.Empty);
            }
        }
    }
}
