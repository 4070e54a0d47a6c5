using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace RENDAVIA
{
    /// <summary>
    /// A component that enables form dragging by adding drag functionality to existing controls.
    /// Supports design-time selection of controls and forms.
    /// </summary>
    [ToolboxItem(true)]
    [DefaultEvent("DragStarted")]
    [Description("Enables dragging of a form or control by clicking and dragging a target control.")]
    public class SG71DragControl : Component
    {
        #region Private Fields
        
        /// <summary>
        /// The component hooks the mouse events of another control instead of deriving from it.
        /// Setting TargetControl moves these handlers, and Dispose takes them off.
        /// </summary>
        private Control _targetControl;
        private Form _dragForm;
        private bool _isDragging = false;
        private Point _dragStartPoint;
        private Point _formStartPoint;
        private bool _enabled = true;
        private bool _dragAnywhere = false;
        private string _targetControlName = "";
        private string _dragFormName = "";
        
        #endregion
        
        #region Public Properties
        
        /// <summary>
        /// The control that will be used to initiate dragging.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Control TargetControl
        {
            get => _targetControl;
            set
            {
                // The old control's handlers are removed first, so reassigning never leaves a
                // control that still drags or double-fires.
                if (_targetControl != null)
                {
                    _targetControl.MouseDown -= OnMouseDown;
                    _targetControl.MouseMove -= OnMouseMove;
                    _targetControl.MouseUp -= OnMouseUp;
                }
                
                _targetControl = value;
                // The name is kept in step with the reference so the name-based property shows the
                // current target.
                _targetControlName = value?.Name ?? "";
                
                if (_targetControl != null)
                {
                    _targetControl.MouseDown += OnMouseDown;
                    _targetControl.MouseMove += OnMouseMove;
                    _targetControl.MouseUp += OnMouseUp;
                }
            }
        }
        
        /// <summary>
        /// The form that will be dragged. If not set, will use the form containing TargetControl.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Form DragForm
        {
            get => _dragForm;
            set
            {
                _dragForm = value;
                _dragFormName = value?.Name ?? "";
            }
        }
        
        /// <summary>
        /// Name of the target control for design-time selection.
        /// </summary>
        [Category("RENDAVIA")]
        [Description("Name of the control that will trigger the drag when clicked and dragged.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [TypeConverter(typeof(ControlNameConverter))]
        public string TargetControlName
        {
            get => _targetControlName;
            set
            {
                _targetControlName = value;
                // The lookup runs only when the component is sited, which in practice means inside
                // a designer. At run time this setter only stores the name; the control it found is
                // written by the designer as TargetControl, which hooks it at run time.
                if (!string.IsNullOrEmpty(value) && Site != null)
                {
                    // Find the control by name at design time
                    IDesignerHost host = (IDesignerHost)Site.GetService(typeof(IDesignerHost));
                    if (host != null)
                    {
                        var rootControl = host.RootComponent as ContainerControl;
                        if (rootControl != null)
                        {
                            TargetControl = FindControlRecursive(rootControl, value);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Name of the form to drag for design-time selection.
        /// </summary>
        [Category("RENDAVIA")]
        [Description("Name of the form to drag. If empty, will attempt to find the parent form of the target control.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [TypeConverter(typeof(FormNameConverter))]
        public string DragFormName
        {
            get => _dragFormName;
            set
            {
                _dragFormName = value;
                if (!string.IsNullOrEmpty(value) && Site != null)
                {
                    IDesignerHost host = (IDesignerHost)Site.GetService(typeof(IDesignerHost));
                    if (host != null)
                    {
                        var rootControl = host.RootComponent as ContainerControl;
                        if (rootControl != null)
                        {
                            // A name that matches a non-Form control gives null, which clears
                            // DragForm.
                            DragForm = FindControlRecursive(rootControl, value) as Form;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Helper method to find a control recursively by name.
        /// </summary>
        private Control FindControlRecursive(Control parent, string name)
        {
            // The search is depth-first and returns the first match. The root is tested first, so
            // a name shared with the root resolves to the root.
            if (parent.Name == name) return parent;
            
            foreach (Control child in parent.Controls)
            {
                if (child.Name == name) return child;
                if (child.HasChildren)
                {
                    var result = FindControlRecursive(child, name);
                    if (result != null) return result;
                }
            }
            return null;
        }
        
        /// <summary>
        /// Enable or disable the drag functionality.
        /// </summary>
        [Category("RENDAVIA")]
        [DefaultValue(true)]
        [Description("Enable or disable dragging functionality.")]
        public bool Enabled
        {
            get => _enabled;
            set => _enabled = value;
        }
        
        /// <summary>
        /// When true, dragging can be initiated by clicking anywhere on the target control.
        /// When false, only allows dragging when clicking on empty areas of the target control.
        /// </summary>
        [Category("RENDAVIA")]
        [DefaultValue(false)]
        [Description("When true, allows dragging from anywhere on the target control. When false, only drags when clicking on empty areas (not on child controls).")]
        public bool DragAnywhere
        {
            get => _dragAnywhere;
            set => _dragAnywhere = value;
        }
        
        /// <summary>
        /// Opacity level during drag (0.5 - 1.0). Set to 1.0 to disable opacity change.
        /// </summary>
        [Category("RENDAVIA")]
        [Description("Opacity level during drag (0.5 - 1.0). Set to 1.0 to disable opacity change.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public float DragOpacity { get; set; } = 1.0f;
        
        #endregion
        
        #region Events
        
        /// <summary>
        /// Event fired when drag operation starts.
        /// </summary>
        public event EventHandler DragStarted;
        
        /// <summary>
        /// Event fired when drag operation ends.
        /// </summary>
        public event EventHandler DragEnded;
        
        #endregion
        
        #region Constructor
        
        public SG71DragControl()
        {
        }
        
        public SG71DragControl(IContainer container)
        {
            container.Add(this);
        }
        
        #endregion
        
        #region Private Methods
        
        private void OnMouseDown(object sender, MouseEventArgs e)
        {
            // Only the left button starts a drag. When Enabled is false, new drags cannot start.
            if (!_enabled || e.Button != MouseButtons.Left) return;
            
            var formToDrag = GetFormToDrag();
            if (formToDrag == null) return;
            
            // Check if we should allow dragging
            if (!_dragAnywhere)
            {
                // Only allow dragging from empty areas (not on child controls)
                Control clickedControl = sender as Control;
                if (clickedControl != null)
                {
                    // GetChildAtPoint returns only direct children. A press on a child's own
                    // surface never reaches this handler anyway, because only the target control
                    // is hooked.
                    Control childAtPoint = clickedControl.GetChildAtPoint(e.Location);
                    if (childAtPoint != null && childAtPoint != clickedControl)
                    {
                        // Clicked on a child control, don't initiate drag
                        return;
                    }
                }
            }
            
            _isDragging = true;
            // Screen coordinates are used instead of e.Location. The target control may move along
            // with the form, which would make client coordinates shift under the cursor.
            _dragStartPoint = Cursor.Position;
            _formStartPoint = formToDrag.Location;
            
            // Apply drag opacity if set
            if (DragOpacity < 1.0f && DragOpacity >= 0.5f)
            {
                formToDrag.Opacity = DragOpacity;
            }
            
            DragStarted?.Invoke(this, EventArgs.Empty);
        }
        
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            // Clearing Enabled during a drag stops the form moving, but _isDragging stays set
            // until MouseUp.
            if (!_isDragging || !_enabled) return;
            
            var formToDrag = GetFormToDrag();
            if (formToDrag == null) return;
            
            Point currentPoint = Cursor.Position;
            int deltaX = currentPoint.X - _dragStartPoint.X;
            int deltaY = currentPoint.Y - _dragStartPoint.Y;
            
            // The new position is the start location plus the total cursor offset, not a
            // step-by-step sum. For example, a form at (100,50) with the cursor moved by (+30,−10)
            // ends at (130,40), so no rounding error builds up.
            formToDrag.Location = new Point(
                _formStartPoint.X + deltaX,
                _formStartPoint.Y + deltaY
            );
        }
        
        private void OnMouseUp(object sender, MouseEventArgs e)
        {
            if (!_isDragging) return;
            
            _isDragging = false;
            var formToDrag = GetFormToDrag();
            // Opacity is restored to 1.0, not to its value before the drag. A form that was
            // already translucent ends up fully opaque.
            if (formToDrag != null && DragOpacity < 1.0f)
            {
                formToDrag.Opacity = 1.0;
            }
            
            DragEnded?.Invoke(this, EventArgs.Empty);
        }
        
        private Form GetFormToDrag()
        {
            // An explicit DragForm wins. Otherwise the form is looked up on every call, so moving
            // the target to another form is picked up.
            if (_dragForm != null)
                return _dragForm;
            
            if (_targetControl != null)
                return _targetControl.FindForm();
            
            return null;
        }
        
        #endregion
        
        #region Dispose
        
        protected override void Dispose(bool disposing)
        {
            if (disposing && _targetControl != null)
            {
                _targetControl.MouseDown -= OnMouseDown;
                _targetControl.MouseMove -= OnMouseMove;
                _targetControl.MouseUp -= OnMouseUp;
            }
            base.Dispose(disposing);
        }
        
        #endregion
    }
}
