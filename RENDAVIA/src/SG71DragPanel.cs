/*
 * Provides design-time dropdowns of control and form names for SG71DragControl, and a panel that
 * moves its parent form when dragged with the left button. Both converters reach the designer host
 * through the drag component's Site, walk the designed root's control tree depth-first and put an
 * empty entry first. Without a sited host they return an empty list. The panel records the
 * cursor's screen position and the form location on press, places the form at that location plus
 * the cursor offset on each move, and clears the drag flag on release.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections.Generic;

namespace RENDAVIA
{    /// <summary>
    /// TypeConverter that provides a dropdown list of control names for design-time selection.
    /// </summary>
    public class ControlNameConverter : TypeConverter
    {
        /// <summary>
        /// Turns on a dropdown list for the property in the property grid.
        /// </summary>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }
        
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return false; // Allow custom values too
        }
        
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // Names are listed only for an SG71DragControl, so any other instance or a null
            // context gets an empty list.
            var dragControl = context?.Instance as SG71DragControl;
            if (dragControl == null)
                return new StandardValuesCollection(Array.Empty<string>());
            
            // Get the root control (usually the form being designed)
            IDesignerHost host = (IDesignerHost)dragControl.Site?.GetService(typeof(IDesignerHost));
            if (host == null)
                return new StandardValuesCollection(Array.Empty<string>());
            
            ContainerControl rootControl = host.RootComponent as ContainerControl;
            if (rootControl == null)
                return new StandardValuesCollection(Array.Empty<string>());
            
            var controlNames = new List<string> { "" }; // Empty option
            // The root's own name is not added here, only the names of its descendants.
            CollectControlNames(rootControl, controlNames);
            
            return new StandardValuesCollection(controlNames);
        }
        
        private void CollectControlNames(Control parent, List<string> names)
        {
            // Depth-first, each parent before its children. Unnamed controls are skipped but still
            // searched, and a duplicate name appears once for each control that carries it.
            foreach (Control control in parent.Controls)
            {
                if (!string.IsNullOrEmpty(control.Name))
                    names.Add(control.Name);
                
                if (control.HasChildren)
                    CollectControlNames(control, names);
            }
        }
    }
    
    /// <summary>
    /// TypeConverter that provides a dropdown list of form names for design-time selection.
    /// </summary>
    public class FormNameConverter : TypeConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }
        
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return false; // Allow custom values too
        }
        
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            var dragControl = context?.Instance as SG71DragControl;
            if (dragControl == null)
                return new StandardValuesCollection(Array.Empty<string>());
            
            // Get the root control (usually the form being designed)
            IDesignerHost host = (IDesignerHost)dragControl.Site?.GetService(typeof(IDesignerHost));
            if (host == null)
                return new StandardValuesCollection(Array.Empty<string>());
            
            ContainerControl rootControl = host.RootComponent as ContainerControl;
            if (rootControl == null)
                return new StandardValuesCollection(Array.Empty<string>());
            
            var formNames = new List<string> { "" }; // Empty option
            CollectFormNames(rootControl, formNames);
            
            return new StandardValuesCollection(formNames);
        }
        
        /// <summary>
        /// Unlike the control list, this also checks the node passed in, so a designed Form lists
        /// its own name. Nested controls appear only if they are Forms.
        /// </summary>
        private void CollectFormNames(Control parent, List<string> names)
        {
            // Include the root form itself
            if (parent is Form && !string.IsNullOrEmpty(parent.Name))
                names.Add(parent.Name);
            
            // Check child controls
            foreach (Control control in parent.Controls)
            {
                if (control is Form && !string.IsNullOrEmpty(control.Name))
                    names.Add(control.Name);
                
                if (control.HasChildren)
                    CollectFormNames(control, names);
            }
        }
    }
    
    /// <summary>
    /// A panel control with built-in drag functionality.
    /// </summary>
    [ToolboxItem(true)]
    [Description("A panel that can be used as a drag handle for moving its parent form.")]
    public class SG71DragPanel : Panel
    {
        #region Private Fields
        
        /// <summary>
        /// Set only by a left press that found a parent form, and cleared by any button release.
        /// </summary>
        private bool _isDragging = false;
        private Point _dragStartPoint;
        /// <summary>
        /// Together with _dragStartPoint, these hold the values at press. Each move adds the total
        /// cursor offset to this stored location instead of adding up per-move deltas, so skipped
        /// moves cause no drift.
        /// </summary>
        private Point _formStartPoint;
        private bool _enabled = true;
        /// <summary>
        /// The constructor copies this into Cursor.
        /// </summary>
        private Cursor _dragCursor = Cursors.SizeAll;
        
        #endregion
        
        #region Public Properties
        
        [Category("RENDAVIA")]
        [DefaultValue(true)]
        public bool DragEnabled
        {
            get => _enabled;
            set => _enabled = value;
        }
        
        /// <summary>
        /// When true, dragging this panel will move the parent form.
        /// </summary>
        [Category("RENDAVIA")]
        [DefaultValue(true)]
        [Description("When true, dragging this panel will move the parent form.")]
        public bool MoveParentForm { get; set; } = true;
        
        [Category("RENDAVIA")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Cursor DragCursor
        {
            get => _dragCursor;
            set => _dragCursor = value;
        }
        
        #endregion
        
        #region Constructor
        
        public SG71DragPanel()
        {
            // Setting BackColor to Transparent requires SupportsTransparentBackColor, which this
            // call turns on first.
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Color.Transparent;
            Cursor = _dragCursor;
        }
        
        #endregion
        
        #region Event Handlers
        
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // The base call runs first, so MouseDown handlers still fire when dragging is
            // disabled.
            base.OnMouseDown(e);
            
            if (!_enabled || e.Button != MouseButtons.Left) return;
            
            if (MoveParentForm)
            {
                var parentForm = this.FindForm();
                if (parentForm != null)
                {
                    _isDragging = true;
                    // Screen coordinates are used because they are unaffected by the form moving
                    // under the mouse, unlike e.Location.
                    _dragStartPoint = Cursor.Position;
                    _formStartPoint = parentForm.Location;
                }
            }
        }
        
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            
            // Checked on every move so that turning DragEnabled off in mid-drag stops the movement
            // at once.
            if (!_isDragging || !_enabled) return;
            
            var parentForm = this.FindForm();
            if (parentForm != null)
            {
                Point currentPoint = Cursor.Position;
                // For example, with the form at (100,100), a press at (400,300) and the cursor now
                // at (420,290), the form moves to (120,90).
                int deltaX = currentPoint.X - _dragStartPoint.X;
                int deltaY = currentPoint.Y - _dragStartPoint.Y;
                
                parentForm.Location = new Point(
                    _formStartPoint.X + deltaX,
                    _formStartPoint.Y + deltaY
                );
            }
        }
        
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // Any button's release ends the drag, not just the left one.
            _isDragging = false;
        }
        
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            
            // Draw drag handle indicator
            if (_enabled && MoveParentForm)
            {
                using (Pen handlePen = new Pen(Color.FromArgb(60, 60, 65), 1))
                {
                    int centerX = Width / 2;
                    int centerY = Height / 2;
                    
                    // Draw drag handle lines
                    for (int i = -1; i <= 1; i++)
                    {
                        e.Graphics.DrawLine(handlePen, 
                            centerX - 8, centerY + (i * 3),
                            centerX + 8, centerY + (i * 3));
                    }
                }
            }
        }
        
        #endregion
    }
}
