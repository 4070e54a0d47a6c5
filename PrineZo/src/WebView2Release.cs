/*
 * Makes sure each watched WebView2 is stopped, hidden and disposed when its form closes. Watch
 * hooks the view's parent and handle events so that, whenever the view ends up in a form, Bind
 * attaches one FormClosed handler to that form. The ConditionalWeakTable records which forms are
 * bound without keeping them alive. On close, DetachChildren gathers every WebView2 in the form's
 * control tree and detaches each one.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Web.WebView2.WinForms;

namespace PrineZo
{
    /// <summary>
    /// Stops, hides and disposes embedded browser views when the form that holds them closes.
    /// </summary>
    public static class WebView2Release
    {
        private static readonly ConditionalWeakTable<Form, object> Bound =
            new ConditionalWeakTable<Form, object>();

        public static void Watch(WebView2 view)
        {
            if (view == null || view.IsDisposed)
                return;

            // Removing before adding keeps a single subscription when Watch is called again for
            // the same view.
            view.ParentChanged -= OnParentChanged;
            view.ParentChanged += OnParentChanged;
            view.HandleCreated -= OnHandleCreated;
            view.HandleCreated += OnHandleCreated;
            GraphicsWebView.Arm(view);
            // The view may have no form yet; Bind ignores null, and the event handlers try again
            // when the parent or handle changes.
            Bind(view.FindForm());
        }

        public static void Bind(Form form)
        {
            // A form already in the table is skipped, so FormClosed is hooked only once per form.
            if (form == null || form.IsDisposed || Bound.TryGetValue(form, out _))
                return;

            Bound.Add(form, form);
            form.FormClosed += OnFormClosed;
        }

        public static void DetachChildren(Control root)
        {
            if (root == null || root.IsDisposed)
                return;

            // Views are all collected before any is disposed, because disposing a control removes
            // it from its parent's Controls while the walk is still indexing them.
            var views = new List<WebView2>();
            Collect(root, views);
            for (int i = 0; i < views.Count; i++)
                Detach(views[i]);
        }

        public static void Detach(WebView2 view)
        {
            if (view == null || view.IsDisposed)
                return;

            // The steps run in order: stop, hide only if a handle exists, then dispose, with
            // IsDisposed checked again before each. Only InvalidOperationException and
            // COMException are logged; other exceptions propagate.
            try
            {
                Stop(view);

                if (!view.IsDisposed && view.IsHandleCreated && view.Visible)
                    view.Visible = false;

                if (!view.IsDisposed)
                    view.Dispose();
            }
            catch (Exception ex) when (ex is InvalidOperationException || ex is COMException)
            {
                SimpleFileLogger.LogWarning(
                    "A browser view could not be closed before its window. " + ex.GetType().Name, null);
            }
        }

        private static void OnParentChanged(object sender, EventArgs e)
        {
            if (sender is WebView2 view && !view.IsDisposed)
                Bind(view.FindForm());
        }

        private static void OnHandleCreated(object sender, EventArgs e)
        {
            if (sender is WebView2 view && !view.IsDisposed)
                Bind(view.FindForm());
        }

        private static void OnFormClosed(object sender, FormClosedEventArgs e)
        {
            if (sender is Form form)
                DetachChildren(form);
        }

        private static void Collect(Control root, List<WebView2> views)
        {
            if (root is WebView2 view)
                views.Add(view);

            Control.ControlCollection children = root.Controls;
            for (int i = 0; i < children.Count; i++)
                Collect(children[i], views);
        }

        private static void Stop(WebView2 view)
        {
            Microsoft.Web.WebView2.Core.CoreWebView2 core;
            try
            {
                // Reading CoreWebView2 can throw, and it is null before the core is initialized;
                // either way there is nothing to stop.
                core = view.CoreWebView2;
            }
            catch (Exception ex) when (ex is InvalidOperationException || ex is COMException)
            {
                return;
            }

            if (core == null)
                return;

            try
            {
                // A failed stop is ignored so that Detach still hides and disposes the view.
                core.Stop();
            }
            catch (Exception ex) when (ex is InvalidOperationException || ex is COMException)
            {
            }
        }
    }
}
