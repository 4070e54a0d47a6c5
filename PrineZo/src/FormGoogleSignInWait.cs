using PrineZo.UI;

namespace PrineZo
{
    /// <summary>
    /// The box shown while a Google sign-in is finishing. It stays on top and states what is
    /// happening; closing it without an OK result tells the caller to abandon the sign-in.
    /// </summary>
    public partial class FormGoogleSignInWait : Form
    {
        /// <summary>Raised once when the box closes without an OK result — Cancel, alt-F4 or the window's own X.</summary>
        public event EventHandler? CancelRequested;

        /// <summary>
        /// Guards CancelRequested so it fires at most once, even if closing is attempted again
        /// after a handler runs.
        /// </summary>
        private bool _cancelRaised;

        public FormGoogleSignInWait()
        {
            InitializeComponent();

            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
        }

        /// <summary>Closes the box with a Cancel result; <see cref="OnFormClosing"/> raises <see cref="CancelRequested"/>.</summary>
        private void ButtonCancelWait_Click(object? sender, EventArgs e)
        {
            // Setting DialogResult on a modal form starts the close; the event itself is raised in
            // OnFormClosing, not here.
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Every close path that is not OK raises <see cref="CancelRequested"/>
        /// so the half-done sign-in is abandoned either way.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Checked before base.OnFormClosing, so handlers see the request even when a
            // FormClosing subscriber later cancels the close.
            if (!_cancelRaised && DialogResult != DialogResult.OK)
            {
                _cancelRaised = true;
                CancelRequested?.Invoke(this, EventArgs.Empty);
            }

            base.OnFormClosing(e);
        }
    }
}
