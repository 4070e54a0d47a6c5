/*
 * Picks which form should own a modal dialog. Resolve snapshots the open forms and the active form
 * as ModalWindowState values. ChooseOwner applies the preference order to those states, and
 * Resolve maps the chosen index back to a form, falling back to the requested form when nothing
 * else fits.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace PrineZo
{
    public static class ModalDialogOwner
    {
        /// <summary>
        /// Negative sentinels so they can never clash with an index into the open-forms list.
        /// </summary>
        public const int UseRequested = -1;
        public const int UseNone = -2;

        public static Form Resolve(Form requested, Form? except = null)
        {
            if (requested == null) throw new ArgumentNullException(nameof(requested));

            Form? activeCandidate;
            // An InvalidOperationException from Form.ActiveForm is treated as having no active
            // form.
            try { activeCandidate = Form.ActiveForm; }
            catch (InvalidOperationException) { activeCandidate = null; }

            var copy = new List<Form>();
            foreach (Form open in Application.OpenForms)
                if (open != null) copy.Add(open);

            int exceptIndex = IndexOf(copy, except);
            int activeIndex = IndexOf(copy, activeCandidate);
            // An active form that is not in Application.OpenForms cannot be expressed as an index
            // for ChooseOwner, so it is taken directly when usable and not excluded.
            if (activeCandidate != null && activeIndex < 0 && IsUsable(StateOf(activeCandidate)) && activeCandidate != except)
                return activeCandidate;

            int selected = ChooseOwner(StateOf(requested), activeIndex,
                copy.ConvertAll(StateOf), exceptIndex);

            if (selected == UseRequested && requested != except) return requested;
            if (selected >= 0) return copy[selected];
            // Also reached when ChooseOwner picked UseRequested but requested equals except, or
            // when it found nothing usable.
            return requested;
        }

        /// <summary>
        /// Order of preference: the requested form if usable, then the active form unless it is the
        /// excluded one, then the last usable form in list order. For example, a hidden requested
        /// form, no active form, forms 0 and 2 usable and except = 2 gives 0.
        /// </summary>
        public static int ChooseOwner(ModalWindowState requested, int activeIndex,
            IReadOnlyList<ModalWindowState> open, int exceptIndex)
        {
            if (IsUsable(requested)) return UseRequested;
            if (activeIndex >= 0 && activeIndex != exceptIndex && activeIndex < open.Count
                && IsUsable(open[activeIndex]))
                return activeIndex;

            int topmost = UseNone;
            for (int index = 0; index < open.Count; index++)
                if (index != exceptIndex && IsUsable(open[index])) topmost = index;
            return topmost;
        }

        /// <summary>
        /// The Modal flag plays no part in this test.
        /// </summary>
        public static bool IsUsable(ModalWindowState state) =>
            state.Alive && state.Visible && state.Enabled;

        private static ModalWindowState StateOf(Form? form)
        {
            if (form == null || form.IsDisposed)
                return new ModalWindowState(false, false, false, false);

            return new ModalWindowState(true, form.Visible, form.Modal, form.Enabled);
        }

        private static int IndexOf(List<Form> open, Form? form)
        {
            if (form == null) return -1;
            for (int index = 0; index < open.Count; index++)
                if (open[index] == form) return index;
            return -1;
        }
    }
}
