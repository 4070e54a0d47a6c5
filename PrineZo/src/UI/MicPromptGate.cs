namespace PrineZo.UI
{
    // A counted gate that keeps prompts quiet while it is held or while
    // dictation is listening.
    public static class MicPromptGate
    {
        static int _held;

        public static bool Quiet
        {
            // Quiet also holds while dictation listens, even with no Hold taken.
            get { return _held > 0 || DictationService.IsListening; }
        }

        public static void Hold()
        {
            _held++;
        }

        public static void Release()
        {
            // An extra Release is ignored, so the count never goes negative; each Hold still needs
            // its own Release.
            if (_held > 0)
                _held--;
        }
    }
}
