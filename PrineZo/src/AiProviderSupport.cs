/*
 * Shared helpers that the AI provider classes call: fixed wording for settings and key tests, a
 * fallback for a blank model id, trimming chat history to the last six non-blank turns, saving
 * generated image bytes to disk and returning them as a drawing image, PNG encoding, and notices
 * for image features a provider lacks. The class holds no state, and each method works only on its
 * arguments. The two notice methods are the exception: they show a prompt through the main
 * window's instance and swallow any exception that raises.
 */
using System;
using System.Collections.Generic;

namespace PrineZo
{
    /// <summary>
    /// Small choices the AI providers share, kept in one place so two of them
    /// cannot word a setting differently.
    /// </summary>
    internal static class AiProviderSupport
    {
        public const string VoiceSentence =
            "Dictation (speech in) and Annunciation (speech out) are chosen separately. "
            + "A provider that cannot speak leaves announcements on Windows speech.";

        public const string KeyWorks = "The API key works.";

        /// <summary>
        /// The chosen model when there is one, otherwise the provider's own
        /// default.
        /// </summary>
        public static string ModelOr(string modelId, string fallback)
        {
            // Null and whitespace-only ids both count as empty, so " " with fallback "m" returns
            // "m"; a chosen id comes back trimmed.
            string chosen = (modelId ?? string.Empty).Trim();
            return chosen.Length == 0 ? fallback : chosen;
        }

        public static AskLorleVelResult NeedKey(string providerName)
        {
            return AskLorleVelResult.Failed("Paste a " + providerName + " API key first.");
        }

        public static AskLorleVelResult TestReply(AskLorleVelResult result)
        {
            // A successful test swaps whatever the model replied for the fixed KeyWorks sentence,
            // while a failure passes through with its own error.
            return result.Ok ? AskLorleVelResult.Answer(KeyWorks) : result;
        }

        public static List<AskLorleVelTurn> Recent(IReadOnlyList<AskLorleVelTurn> earlier)
        {
            List<AskLorleVelTurn> kept = new List<AskLorleVelTurn>();
            if (earlier == null) return kept;
            // Keeps at most the last six turns: with ten turns, start is 4 and turns 4 to 9 are
            // checked. Blank turns in that window are dropped and not replaced from earlier ones,
            // so fewer than six may come back.
            int start = Math.Max(0, earlier.Count - 6);
            for (int i = start; i < earlier.Count; i++)
            {
                AskLorleVelTurn turn = earlier[i];
                if (!string.IsNullOrWhiteSpace(turn.Text)) kept.Add(turn);
            }
            return kept;
        }

        /// <summary>
        /// Writes the generated image to savePath and returns a drawing copy
        /// of it. Returns null on empty input.
        /// </summary>
        public static System.Drawing.Image SaveBitmap(byte[] bytes, string savePath)
        {
            if (bytes == null || bytes.Length == 0 || string.IsNullOrWhiteSpace(savePath)) return null;
            string folder = System.IO.Path.GetDirectoryName(savePath);
            if (!string.IsNullOrEmpty(folder)) System.IO.Directory.CreateDirectory(folder);
            // The bytes reach disk before they are decoded, so the file exists even if the Bitmap
            // constructor below throws.
            System.IO.File.WriteAllBytes(savePath, bytes);
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream(bytes))
            using (System.Drawing.Bitmap loaded = new System.Drawing.Bitmap(ms))
            {
                // Copying into a new Bitmap gives an image that no longer depends on the memory
                // stream, which is disposed along with the loaded bitmap when the using blocks
                // end.
                return new System.Drawing.Bitmap(loaded);
            }
        }

        public static byte[] PngBytes(System.Drawing.Image source)
        {
            // The PNG is encoded from a fresh copy, so the caller's image is only read and never
            // saved or disposed here.
            using (System.Drawing.Bitmap copy = new System.Drawing.Bitmap(source))
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                copy.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                return ms.ToArray();
            }
        }

        public static System.Threading.Tasks.Task<ImagineEditResult> EditUnavailable(string providerName)
        {
            try
            {
                PrineZoMain.Instance.PromptForResponse("Edit image",
                    providerName + " can create a new image. Editing an existing image is available with xAI Grok.",
                    "Continue", false, "", "", false, "", false);
            }
            catch (Exception)
            {
            }
            // Completes at once with null, the result callers get when no edit happened.
            return System.Threading.Tasks.Task.FromResult<ImagineEditResult>(null);
        }

        public static void ImageUnavailable(string sentence)
        {
            try
            {
                PrineZoMain main = PrineZoMain.Instance;
                // Unlike EditUnavailable, this checks for a missing main instance before
                // prompting.
                if (main != null)
                    main.PromptForResponse("Image", sentence, "Continue", false, "", "", false, "", false);
            }
            catch (Exception)
            {
            }
        }
    }
}
