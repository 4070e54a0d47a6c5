/*
 * Assigns localized tooltips to Windows Forms controls, tab pages, grid and list columns, and tool
 * strip items. Each text is found by a key built from the type name of a containing form or user
 * control plus the control name. Attach wires a root so that Apply runs on load, on show, on
 * parent change, and for children added after the form is marked ready. Apply walks the control
 * tree, then the host form's tool strips found by reflection. Set and SetWords assign single tips
 * and defer until the control reaches a form. All state sits in weak tables keyed by control, and
 * each form shares one ToolTip obtained through For.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;

namespace PrineZo.UI
{
    // Shows a tooltip for each Windows Forms control, looked up from localized strings.
    // Strings use <FormName>_<ControlName>_ToolTip, where FormName excludes the "Form" prefix.
    public static class LorleVelToolTips
    {
        /// <summary>
        /// Placeholder value for the weak tables used as sets, where only the presence of a key
        /// matters.
        /// </summary>
        private static readonly object Marker = new();
        /// <summary>
        /// Holds ToolTips created here, one per form. A designer ToolTip is not stored, so For
        /// repeats the reflection search on each call for forms that have one.
        /// </summary>
        private static readonly ConditionalWeakTable<Control, ToolTip> Created = new();
        /// <summary>
        /// Holds roots already passed to Attach; TryAdd makes a second Attach on the same root a
        /// no-op, so its handlers are wired once.
        /// </summary>
        private static readonly ConditionalWeakTable<Control, object> Attached = new();
        /// <summary>
        /// Holds forms whose full Apply has finished; OnControlAdded handles late-added controls
        /// only once their form is in here.
        /// </summary>
        private static readonly ConditionalWeakTable<Control, object> Ready = new();
        /// <summary>
        /// Ensures the header MouseMove and MouseLeave handlers are added to each list only once.
        /// </summary>
        private static readonly ConditionalWeakTable<ListView, object> ListHeadersWired = new();
        /// <summary>
        /// Holds the resource key recorded by Set, kept until a lookup succeeds.
        /// ConditionalWeakTable.Add throws on an existing key, which is why Set removes before
        /// adding.
        /// </summary>
        private static readonly ConditionalWeakTable<Control, string> Pending = new();
        /// <summary>
        /// Holds the controls that already have centred MouseEnter and MouseLeave handlers.
        /// </summary>
        private static readonly ConditionalWeakTable<Control, object> Centered = new();
        // Per-control options from Set: "locked", "larger", "nowrap", "focus".
        private static readonly ConditionalWeakTable<Control, HashSet<string>> Flags = new();
        /// <summary>
        /// Creates the flag set on first use; adding a flag twice has no effect.
        /// </summary>
        private static void Mark(Control control, string flag) => Flags.GetOrCreateValue(control).Add(flag);
        /// <summary>
        /// Returns false for a control that has never been marked.
        /// </summary>
        private static bool Has(Control control, string flag) => Flags.TryGetValue(control, out var flags) && flags.Contains(flag);

        // Called after a form or user control is populated. New controls may be revisited later.
        public static void Attach(Control root)
        {
            // A null root, or one attached before, stops here.
            if (root == null || !Attached.TryAdd(root, Marker)) return;
            // Subscribes ControlAdded across the whole current subtree, so later additions are
            // seen.
            Watch(root);
            // Re-runs Apply when the root moves, since Apply does nothing until the root has a
            // form to host the ToolTip.
            root.ParentChanged += (_, _) => Apply(root);
            if (root is Form form)
            {
                // Load and Shown both apply. Repeating is harmless because Assign leaves any
                // control that already has a tip alone.
                form.Load += (_, _) => Apply(root);
                form.Shown += (_, _) => Apply(root);
            }
            else if (root is UserControl userControl)
            {
                userControl.Load += (_, _) => Apply(root);
            }
            // If the handle already exists, the load events may have passed, so tips are applied
            // now.
            if (root.IsHandleCreated) Apply(root);
        }

        // Set one tooltip; if the control has no form yet, it is applied once it joins one.
        // centerTooltip shows it centred under the control, for small round buttons whose tip
        // would otherwise open off to the side of the pointer. Also: showWhenFocused shows the tip
        // while the control has keyboard focus; larger allows a wider popup; wrap: false or
        // singleLine keeps it on one line; array applies the key to the child controls too;
        // readOnly (or localize: false) keeps this tip from later Set and Refresh calls; apply:
        // false only records the key for the next Attach pass; readingStarted shows the tip now;
        // speakOnEnter / mirrorToAccessibility copy it to AccessibleDescription for screen readers;
        // richTextBody turns RTF text into plain text; isKeyText: false treats resourceKey as the
        // text itself; force replaces any tip, even on an info popup or a locked control.
        public static void Set(Control control, string resourceKey, bool replace = false, bool centerTooltip = false,
            bool showWhenFocused = false, bool centerText = false, bool centered = false, bool larger = false,
            bool array = false, bool readOnly = false, bool apply = true, bool wrap = true, bool singleLine = false,
            bool replaceExisting = false, bool readingStarted = false, bool speakOnEnter = false,
            bool mirrorToAccessibility = false, bool richTextBody = false, bool isKeyText = true, bool force = false,
            bool localize = true)
        {
            // An empty key does nothing; info popups and locked controls are skipped unless force
            // is set.
            if (control == null || string.IsNullOrEmpty(resourceKey) || (!force && (IsInfoPopup(control) || Has(control, "locked")))) return;
            // The alias parameters fold into the main ones: replaceExisting and force imply
            // replace, centerText and centered imply centerTooltip, singleLine turns wrap off, and
            // mirrorToAccessibility implies speakOnEnter.
            replace |= replaceExisting || force;
            centerTooltip |= centerText || centered;
            wrap &= !singleLine;
            speakOnEnter |= mirrorToAccessibility;
            // Children receive the folded options but array stays false, so only direct children
            // are reached, not grandchildren.
            if (array) foreach (Control child in control.Controls) Set(child, resourceKey, replace, centerTooltip, showWhenFocused, larger: larger, readOnly: readOnly, apply: apply, wrap: wrap, readingStarted: readingStarted, speakOnEnter: speakOnEnter, richTextBody: richTextBody, isKeyText: isKeyText, force: force, localize: localize);
            // Locking is recorded after the guard, so this call still applies. Later calls without
            // force, including those from Refresh, then stop at the guard.
            if (readOnly || !localize) Mark(control, "locked");
            if (larger) Mark(control, "larger");
            if (!wrap) Mark(control, "nowrap");
            // Wiring before any text exists is fine, because the centred handler reads the tip
            // only when the pointer enters.
            if (centerTooltip) CenterUnder(control);
            if (showWhenFocused) ShowOnFocus(control);
            // On this path the argument is shown as given through SetWords; Pending,
            // readingStarted, speakOnEnter and richTextBody are not used.
            if (!isKeyText)
            {
                SetWords(control, resourceKey);
                return;
            }
            // Replaces any earlier key. The key stays pending until a lookup succeeds, so Assign
            // and Refresh can retry it.
            Pending.Remove(control);
            Pending.Add(control, resourceKey);
            // With apply false, the key is only used when a later Apply reaches Assign and the
            // control has no tip yet.
            if (!apply) return;
            // Without a form there is no ToolTip host, so the work waits for this control's own
            // ParentChanged.
            if (control.FindForm() == null && !(control is Form))
            {
                control.ParentChanged += OnParentChanged;
            }
            else
            {
                ApplyWindowlessPending();
            }

            void OnParentChanged(object? sender, EventArgs e)
            {
                // The handler unsubscribes itself only once a form is found, so it keeps listening
                // through intermediate parents.
                if (control.FindForm() == null) return;
                control.ParentChanged -= OnParentChanged;
                ApplyWindowlessPending();
            }

            void ApplyWindowlessPending()
            {
                // The check is repeated because the call can arrive through either path.
                if (control.FindForm() == null && !(control is Form)) return;
                string text = Strings.Get(resourceKey);
                // A blank result, or one equal to the key, counts as missing; the tip is left
                // alone and the key stays pending.
                if (string.IsNullOrWhiteSpace(text) || text == resourceKey) return;
                // Only text starting with the RTF header is parsed; a throwaway RichTextBox yields
                // its plain text and is disposed right away.
                if (richTextBody && text.StartsWith(@"{\rtf", StringComparison.Ordinal))
                {
                    using RichTextBox rtf = new() { Rtf = text };
                    text = rtf.Text;
                }
                if (speakOnEnter) control.AccessibleDescription = text;
                ToolTip tip = For(control);
                // Pops the tip at once, 4 pixels below the control, for the ToolTip's
                // AutoPopDelay.
                if (readingStarted && control.Visible) tip.Show(text, control, 0, control.Height + 4, tip.AutoPopDelay);
                // Without replace, an existing tip wins over the localized one.
                if (replace || string.IsNullOrEmpty(tip.GetToolTip(control))) tip.SetToolTip(control, text);
                // Tab pages show tips through their own ToolTipText and TabControl.ShowToolTips,
                // not through the ToolTip component.
                if (control is TabPage tab && (replace || string.IsNullOrEmpty(tab.ToolTipText)))
                {
                    tab.ToolTipText = text;
                    if (tab.Parent is TabControl tabControl) tabControl.ShowToolTips = true;
                }
                // Cleared only after a successful lookup, so failed keys remain for later retries.
                Pending.Remove(control);
            }
        }

        /// <summary>
        /// The "focus" flag keeps Enter and Leave from being wired twice. The current tip shows 4
        /// pixels below the control for 5000 ms and hides on Leave.
        /// </summary>
        private static void ShowOnFocus(Control control)
        {
            if (Has(control, "focus")) return;
            Mark(control, "focus");
            control.Enter += (_, _) =>
            {
                if (control.FindForm() == null) return;
                string text = For(control).GetToolTip(control);
                if (!string.IsNullOrEmpty(text)) For(control).Show(text, control, 0, control.Height + 4, 5000);
            };
            control.Leave += (_, _) =>
            {
                if (control.FindForm() != null) For(control).Hide(control);
            };
        }

        private static void CenterUnder(Control control)
        {
            // Wired once per control; the text is read when the pointer arrives, so a later Set
            // or SetWords is what shows.
            if (!Centered.TryAdd(control, Marker)) return;
            control.MouseEnter += (_, _) =>
            {
                if (control.FindForm() == null) return;
                ToolTip tip = For(control);
                string text = tip.GetToolTip(control);
                if (string.IsNullOrEmpty(text)) return;
                // Wrapped text is measured at most 420 wide. For a 32-pixel button with text
                // measuring 100 wide, width is min(440, max(116, 80)) = 116 and x is (32 − 116) /
                // 2 = −42, so the tip is centred under the button.
                Size measured = TextRenderer.MeasureText(text, SystemFonts.MessageBoxFont,
                    new Size(420, 4000), TextFormatFlags.WordBreak);
                int width = Math.Min(440, Math.Max(measured.Width + 16, 80));
                tip.Show(text, control, (control.Width - width) / 2, control.Height + 4, tip.AutoPopDelay);
            };
            control.MouseLeave += (_, _) =>
            {
                if (control.FindForm() != null) For(control).Hide(control);
            };
        }

        // Use for dynamic status text; the current text becomes hoverable until it changes again.
        public static void SetWords(Control control, string text, bool clearWhenBlank = false)
        {
            // Blank text is ignored unless clearWhenBlank is set, in which case the tip becomes an
            // empty string. Unlike Set, no locked check is made here.
            if (control == null || IsInfoPopup(control) || (string.IsNullOrWhiteSpace(text) && !clearWhenBlank)) return;
            string words = string.IsNullOrWhiteSpace(text) ? string.Empty : text;
            if (control.FindForm() == null && !(control is Form))
            {
                control.ParentChanged += OnParentChanged;
            }
            else
            {
                ApplyWords();
            }

            void OnParentChanged(object? sender, EventArgs e)
            {
                if (control.FindForm() == null) return;
                control.ParentChanged -= OnParentChanged;
                ApplyWords();
            }

            void ApplyWords()
            {
                if (control.FindForm() == null && !(control is Form)) return;
                // Always overwrites the current tip, unlike Set without replace.
                For(control).SetToolTip(control, words);
            }
        }

        /// <summary>
        /// Reassigns the tip of every named control under root from current strings, always with
        /// replace.
        /// </summary>
        public static void Refresh(Control root)
        {
            if (root == null) return;
            RefreshTree(root);
        }

        private static void RefreshTree(Control control)
        {
            if (!IsInfoPopup(control) && !string.IsNullOrEmpty(control.Name))
            {
                Form? form = control as Form ?? control.FindForm();
                if (form != null)
                {
                    // Uses a still-pending key when present; otherwise builds the key from the
                    // form's type name, never from an intermediate user control.
                    string key = Pending.TryGetValue(control, out var selectedKey) && !string.IsNullOrEmpty(selectedKey)
                        ? selectedKey
                        : Key(form.GetType().Name, control.Name);
                    Set(control, key, replace: true);
                }
            }
            // Iterates a snapshot of the children, so changes to the Controls collection during
            // the pass do not disturb the loop.
            Control[] children = new Control[control.Controls.Count];
            control.Controls.CopyTo(children, 0);
            foreach (Control child in children) RefreshTree(child);
        }

        public static bool IsInfoPopup(string? controlName)
        {
            // Matching is ordinal and case-sensitive; a null or empty name is never an info popup.
            if (string.IsNullOrEmpty(controlName)) return false;
            return controlName.Contains("InfoIcon", StringComparison.Ordinal)
                || controlName.Contains("InfoPopup", StringComparison.Ordinal)
                || controlName.Contains("InfoGlyph", StringComparison.Ordinal);
        }

        public static bool IsInfoPopup(Control? control)
        {
            if (control == null) return false;
            if (IsInfoPopup(control.Name)) return true;
            // The Tag marker, unlike the name markers, matches regardless of case.
            return control.Tag is string tag && tag.Contains("info-popup", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// For example, type FormSettings and control chkAuto give "Settings_chkAuto_ToolTip".
        /// </summary>
        public static string Key(string typeName, string controlName) => $"{Prefix(typeName)}_{controlName}_ToolTip";

        public static string Prefix(string? typeName)
        {
            string value = typeName ?? string.Empty;
            // The main window type maps to the "Main" prefix, e.g. PrineZoMain_btnPlay_ToolTip
            // becomes Main_btnPlay_ToolTip.
            if (value == "PrineZoMain") value = "Main";
            else if (value.StartsWith("Form", StringComparison.Ordinal)) value = value.Substring(4);
            // Any character that is not a letter or digit becomes an underscore, so a generic type
            // name such as ListForm`1 gives ListForm_1. A type named exactly Form leaves nothing,
            // which falls back to "Form".
            StringBuilder sb = new(value.Length);
            foreach (char c in value) sb.Append(char.IsLetterOrDigit(c) ? c : '_');
            return sb.Length == 0 ? "Form" : sb.ToString();
        }

        private static void Watch(Control control)
        {
            // Removing before adding keeps exactly one subscription of the static handler, however
            // often Watch runs.
            control.ControlAdded -= OnControlAdded;
            control.ControlAdded += OnControlAdded;
            foreach (Control child in control.Controls) Watch(child);
        }

        private static void OnControlAdded(object? sender, ControlEventArgs e)
        {
            // The added control's subtree is watched. Tips are applied only once the form is
            // ready; earlier additions are covered by the full Apply.
            Watch(e.Control);
            Form? form = e.Control.FindForm();
            if (form != null && Ready.TryGetValue(form, out _)) Apply(e.Control);
        }

        private static void Apply(Control root)
        {
            // Does nothing while root has no form.
            if (!TryHost(root, out Control host, out ToolTip? tip)) return;
            ApplyTree(host, root, tip!);

            // The tool strip pass and the ready mark happen only when root is the host form or is
            // itself a Form, not for partial Applies on subtrees.
            if (!ReferenceEquals(root, host) && root is not Form) return;
            ApplyOwnedItems(host);
            Ready.TryAdd(host, Marker);
        }

        private static void ApplyTree(Control host, Control control, ToolTip tip)
        {
            ApplyControl(host, control, tip);
            foreach (Control child in control.Controls) ApplyTree(host, child, tip);
        }

        private static void ApplyControl(Control host, Control control, ToolTip tip)
        {
            if (IsInfoPopup(control)) return;
            if (control is TabPage tab)
            {
                // Tab pages get only name-based text, and only when they have no ToolTipText yet.
                string? text = TextFor(tab);
                if (!string.IsNullOrEmpty(text) && string.IsNullOrEmpty(tab.ToolTipText)) tab.ToolTipText = text;
                if (tab.Parent is TabControl parentTabs && !string.IsNullOrEmpty(tab.ToolTipText))
                {
                    parentTabs.ShowToolTips = true;
                }
                return;
            }
            if (control is DataGridView grid)
            {
                // Grids and lists get column tips as well as a tip of their own.
                ApplyGrid(host, grid);
                Assign(tip, control);
                return;
            }
            if (control is ListView list)
            {
                WireListHeaders(host, list, tip);
                Assign(tip, control);
                return;
            }
            Assign(tip, control);
        }

        private static void Assign(ToolTip tip, Control control)
        {
            // A pending key is tried first, and only if the control has no tip yet. On failure,
            // the name-based lookup below still runs.
            if (Pending.TryGetValue(control, out string? key) && string.IsNullOrEmpty(tip.GetToolTip(control)))
            {
                string text = Strings.Get(key);
                if (!string.IsNullOrWhiteSpace(text) && text != key)
                {
                    tip.SetToolTip(control, text);
                    Pending.Remove(control);
                    return;
                }
            }
            // Name lookup needs a name and an empty tip, so tips from Set or earlier passes are
            // never overwritten here.
            if (string.IsNullOrEmpty(control.Name) || !string.IsNullOrEmpty(tip.GetToolTip(control))) return;
            string? value = TextFor(control);
            if (!string.IsNullOrEmpty(value)) tip.SetToolTip(control, value);
        }

        private static void ApplyGrid(Control host, DataGridView grid)
        {
            for (int i = 0; i < grid.Columns.Count; i++)
            {
                DataGridViewColumn column = grid.Columns[i];
                if (!string.IsNullOrEmpty(column.ToolTipText)) continue;
                string? value = null;
                // Keys are looked up with the host's prefixes. On FormMain, grid gridFiles and
                // column colSize try "Main_gridFiles_colSize_ToolTip", then the index form
                // "Main_gridFiles_Column2_ToolTip".
                if (!string.IsNullOrEmpty(column.Name)) value = TextForNames(host, grid.Name + "_" + column.Name);
                if (string.IsNullOrEmpty(value)) value = TextForNames(host, grid.Name + "_Column" + i);
                if (!string.IsNullOrEmpty(value)) column.ToolTipText = value;
            }
            // Keeps a single handler; a newly added column re-runs Apply on the grid, and columns
            // that already have ToolTipText are skipped.
            grid.ColumnAdded -= GridColumnAdded;
            grid.ColumnAdded += GridColumnAdded;
        }

        private static void GridColumnAdded(object? sender, DataGridViewColumnEventArgs e)
        {
            // The grid is neither host nor Form, so this Apply stops before the tool strip pass.
            if (sender is DataGridView grid) Apply(grid);
        }

        private static void WireListHeaders(Control host, ListView list, ToolTip tip)
        {
            if (!ListHeadersWired.TryAdd(list, Marker)) return;
            // Index of the column whose tip is showing, or −1 if none; one per list, captured by
            // both handlers.
            int shown = -1;
            list.MouseMove += (_, e) =>
            {
                // The header height is estimated as the font height plus 8, not measured.
                int headerHeight = list.Font.Height + 8;
                if (list.View != View.Details || e.Y > headerHeight)
                {
                    if (shown != -1)
                    {
                        tip.Hide(list);
                        shown = -1;
                    }
                    return;
                }
                int index = ColumnIndexAt(list, e.X);
                // Moving within the same header does nothing, so the tip is not reshown on every
                // pixel.
                if (index == shown) return;
                shown = index;
                string? text = index >= 0 && index < list.Columns.Count ? ColumnText(host, list, index) : null;
                if (string.IsNullOrEmpty(text))
                {
                    tip.Hide(list);
                    return;
                }
                // Shown 8 pixels right of the pointer and headerHeight below it, for 5000 ms.
                tip.Show(text, list, e.Location + new Size(8, headerHeight), 5000);
            };
            list.MouseLeave += (_, _) =>
            {
                tip.Hide(list);
                shown = -1;
            };
        }

        private static string? ColumnText(Control host, ListView list, int index)
        {
            ColumnHeader column = list.Columns[index];
            string? value = null;
            if (!string.IsNullOrEmpty(column.Name)) value = TextForNames(host, list.Name + "_" + column.Name);
            if (string.IsNullOrEmpty(value)) value = TextForNames(host, list.Name + "_Column" + index);
            return value;
        }

        /// <summary>
        /// Sums column widths from x = 0. With widths 100 and 60, x = 130 gives 1 and x = 170 gives
        /// −1.
        /// </summary>
        private static int ColumnIndexAt(ListView list, int x)
        {
            int left = 0;
            for (int i = 0; i < list.Columns.Count; i++)
            {
                int right = left + list.Columns[i].Width;
                if (x >= left && x < right) return i;
                left = right;
            }
            return -1;
        }

        private static void ApplyOwnedItems(Control host)
        {
            // Walks from the most derived type up to, but not including, object, so fields
            // declared in base form classes count too.
            for (Type? type = host.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object? value = field.GetValue(host);
                    if (value is ToolStrip strip)
                    {
                        foreach (ToolStripItem item in strip.Items) ApplyItem(host, item);
                    }
                    else if (value is ContextMenuStrip menu)
                    {
                        foreach (ToolStripItem item in menu.Items) ApplyItem(host, item);
                    }
                }
            }
        }

        private static void ApplyItem(Control host, ToolStripItem item)
        {
            if (IsInfoPopup(item.Name)) return;
            ToolStrip? owner = item.Owner;
            // Without ShowItemToolTips the strip would not display item tips at all.
            if (owner != null) owner.ShowItemToolTips = true;
            if (string.IsNullOrEmpty(item.ToolTipText))
            {
                string? value = TextForNames(host, item.Name);
                if (!string.IsNullOrEmpty(value)) item.ToolTipText = value;
            }
            // AutoToolTip is turned off once text exists, so the strip shows ToolTipText rather
            // than the item's own Text.
            if (!string.IsNullOrEmpty(item.ToolTipText)) item.AutoToolTip = false;
            if (item is ToolStripDropDownItem dropDown)
            {
                // Drop-down children are handled recursively, so nested menus are covered.
                foreach (ToolStripItem child in dropDown.DropDownItems) ApplyItem(host, child);
            }
        }

        private static string? TextFor(Control control)
        {
            return TextForNames(control, control.Name);
        }

        private static string? TextForNames(Control control, string? controlName)
        {
            if (string.IsNullOrEmpty(controlName) || IsInfoPopup(controlName)) return null;
            List<Control> containers = new();
            // Candidate prefixes run from the nearest enclosing Form or UserControl outward, then
            // the form if not yet listed. A control that is itself a Form or UserControl goes
            // first.
            for (Control? p = control.Parent; p != null; p = p.Parent) if (p is Form || p is UserControl) containers.Add(p);
            Form? form = control.FindForm();
            if (form != null && !containers.Contains(form)) containers.Add(form);
            if ((control is Form || control is UserControl) && !containers.Contains(control)) containers.Insert(0, control);

            // The first container with a string wins. For btnGo in PlayerPanel on FormMain,
            // "PlayerPanel_btnGo_ToolTip" is tried before "Main_btnGo_ToolTip".
            foreach (Control container in containers)
            {
                string? text = Lookup(container.GetType().Name, controlName);
                if (!string.IsNullOrEmpty(text)) return text;
            }
            return null;
        }

        private static string? Lookup(string typeName, string controlName)
        {
            if (string.IsNullOrEmpty(controlName)) return null;
            string key = Key(typeName, controlName);
            string text = Strings.Get(key);
            // A blank result, or one equal to the key, is reported as null.
            return !string.IsNullOrWhiteSpace(text) && text != key ? text : null;
        }

        private static bool TryHost(Control root, out Control host, out ToolTip? tip)
        {
            // A root that is a Form hosts itself.
            Form? form = root.FindForm() ?? root as Form;
            if (form == null)
            {
                host = root;
                tip = null;
                return false;
            }
            host = form;
            tip = For(form);
            return true;
        }

        private static ToolTip For(Control control)
        {
            // A control with no form must itself be a Form for the cast to hold.
            Form host = control.FindForm() ?? (Form)control;
            if (Created.TryGetValue(host, out ToolTip? existing)) return existing;

            // Honor a ToolTip component defined by the generated InitializeComponent. Otherwise create
            // one that lives as long as the form.
            ToolTip? designerTip = FindDesignerTip(host);
            if (designerTip != null)
            {
                Fit(designerTip);
                return designerTip;
            }

            // GetValue runs the factory once per form. ShowAlways lets tips appear while the form
            // is inactive.
            var tip = Created.GetValue(host, owner =>
            {
                ToolTip toolTip = new()
                {
                    AutoPopDelay = 10000,
                    InitialDelay = 500,
                    ReshowDelay = 200,
                    ShowAlways = true
                };
                // The ToolTip is disposed together with its form.
                owner.Disposed += (_, _) => toolTip.Dispose();
                return toolTip;
            });
            Fit(tip);
            return tip;
        }

        private static void Fit(ToolTip tip)
        {
            // Fit runs on every For call, so the handler is removed before adding to keep one
            // subscription.
            tip.Popup -= SizePopup;
            tip.Popup += SizePopup;
        }

        // Gives the popup its own measured, word-wrapped size so long tips are not squeezed.
        private static void SizePopup(object? sender, PopupEventArgs e)
        {
            // Without an associated control or text, the default size is kept.
            if (sender is not ToolTip tip || e.AssociatedControl == null) return;
            string? text = tip.GetToolTip(e.AssociatedControl);
            if (string.IsNullOrEmpty(text)) return;
            bool oneLine = Has(e.AssociatedControl, "nowrap");
            // The "larger" flag raises the maximum width from 440 to 640.
            int max = Has(e.AssociatedControl, "larger") ? 640 : 440;
            System.Drawing.Size measured = TextRenderer.MeasureText(text, System.Drawing.SystemFonts.MessageBoxFont,
                new System.Drawing.Size(max - 20, 4000), oneLine ? TextFormatFlags.SingleLine : TextFormatFlags.WordBreak);
            // The width is clamped to 80 to 440 pixels (640 for larger) with padding; text measuring
            // 300x45 gives a 316x57 popup. A single-line tip keeps its full width.
            e.ToolTipSize = new System.Drawing.Size(oneLine ? measured.Width + 16 : System.Math.Min(max, System.Math.Max(measured.Width + 16, 80)),
                                                    measured.Height + 12);
        }

        private static ToolTip? FindDesignerTip(Form form)
        {
            for (Type? type = form.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                // Only fields of exactly type ToolTip count; the first non-null one found from the
                // most derived type is used.
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.FieldType != typeof(ToolTip)) continue;
                    if (field.GetValue(form) is ToolTip tip) return tip;
                }
            }
            return null;
        }
    }
}
