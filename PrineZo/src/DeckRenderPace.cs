namespace PrineZo
{
    /// <summary>
    /// Keeps one page-render loop running at a time: scrolling while a loop runs only marks that
    /// another pass is wanted, and the loop asks at the end of each pass whether to go again.
    /// </summary>
    public sealed class DeckRenderPace
    {
        private bool _again;

        /// <summary>True while a render loop is running.</summary>
        public bool Busy { get; private set; }

        /// <summary>Notes a scroll; true when the caller should start the loop, false when one already runs.</summary>
        public bool NoteScroll()
        {
            if (Busy)
            {
                _again = true;
                return false;
            }
            Busy = true;
            _again = false;
            return true;
        }

        /// <summary>Notes the end of a pass; true when a scroll came in during it and the loop should run again.</summary>
        public bool NoteFinished()
        {
            if (Busy && _again)
            {
                _again = false;
                return true;
            }
            Busy = false;
            _again = false;
            return false;
        }

        /// <summary>Forgets the running loop and any wanted pass.</summary>
        public void Cancel()
        {
            Busy = false;
            _again = false;
        }
    }
}
