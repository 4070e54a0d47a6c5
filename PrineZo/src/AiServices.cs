using System;

namespace PrineZo
{
    /// <summary>
    /// The booth's one public door to artificial intelligence. Help, Checks and Imagine all go
    /// through this class, so none of them knows which company answers.
    ///
    /// It does two things and then steps aside:
    ///  1. Decides whether a feature may run at all, as ONE answer (the operator's switch, a
    ///     capable brain, and a key), so a screen asks here rather than reading three settings.
    ///  2. Hands the screens the active brain, its key and the model the operator chose.
    /// </summary>
    public static class AiServices
    {
        /// <summary>The one brain that will be asked, as the catalog names it.</summary>
        public static IAiProvider Active()
        {
            // Every call below asks the catalog again, so a change of provider takes effect on the
            // next call.
            return AiProviderCatalog.Active();
        }

        /// <summary>The active brain's own key, read from where the Devices desk keeps it.</summary>
        public static string ReadActiveKey()
        {
            // The key is kept per provider id, so switching providers never sends one provider's
            // key to another.
            return XaiApiKeyStore.ReadProviderKey(Active().Id);
        }

        /// <summary>
        /// The active brain's own remembered model, else its default. Never another brain's: a
        /// model id from one provider is not a model on another.
        /// </summary>
        public static string ReadActiveModel()
        {
            IAiProvider provider = Active();
            string saved = XaiApiKeyStore.ReadProviderModel(provider.Id);
            // An empty saved model means none was chosen, and the provider's default is used.
            return saved.Length > 0 ? saved : provider.DefaultTextModel;
        }

        /// <summary>
        /// Help may run only when it is wanted, the brain can do text chat, and a key is kept for it.
        /// </summary>
        public static bool HelpEnabled()
        {
            IAiProvider provider = Active();
            // All three conditions must hold; a key alone or the switch alone does not enable
            // Help.
            return AiFeatureSwitch.Allowed(
                XaiApiKeyStore.ReadUseHelp(),
                provider.Supports(AiCapability.TextChat),
                XaiApiKeyStore.ReadProviderKey(provider.Id).Length > 0);
        }

        /// <summary>
        /// Checks may run only when check reading is allowed, the brain can see, and a key is kept for it.
        /// </summary>
        public static bool ChecksEnabled()
        {
            IAiProvider provider = Active();
            return AiFeatureSwitch.Allowed(
                CheckReadingAllowed(),
                provider.Supports(AiCapability.Vision),
                XaiApiKeyStore.ReadProviderKey(provider.Id).Length > 0);
        }

        /// <summary>
        /// Imagine may run only when it is wanted, the brain can make a picture, and a key is kept
        /// for it. A switch alone is not permission to call out.
        /// </summary>
        public static bool ImagesEnabled()
        {
            IAiProvider provider = Active();
            return AiFeatureSwitch.Allowed(
                XaiApiKeyStore.ReadUseImages(),
                provider.Supports(AiCapability.ImageGeneration),
                XaiApiKeyStore.ReadProviderKey(provider.Id).Length > 0);
        }

        /// <summary>
        /// Makes one image through the active brain. Returns null when images are off, or whatever
        /// the brain returns when the request does not come back with a picture.
        /// </summary>
        public static async System.Threading.Tasks.Task<System.Drawing.Image> GenerateImageAsync(string prompt, string savePath)
        {
            // A gate inside the call as well, so a screen that skipped the check still cannot call
            // out.
            if (!ImagesEnabled()) return null;

            IAiProvider provider = Active();
            // The key is read again at call time, not cached.
            return await provider.GenerateImageAsync(ReadActiveKey(), prompt, savePath);
        }

        /// <summary>Makes one image at a chosen aspect ratio and quality, the two the Imagine Studio's boards choose.</summary>
        public static async System.Threading.Tasks.Task<System.Drawing.Image> GenerateImageAsync(string prompt, string savePath, string aspectRatio, string quality)
        {
            // The same gate applies, so a chosen ratio or quality never bypasses the switch,
            // capability and key check.
            if (!ImagesEnabled()) return null;
            IAiProvider provider = Active();
            return await provider.GenerateImageAsync(ReadActiveKey(), prompt, savePath, aspectRatio, quality);
        }

        /// <summary>
        /// Whether check amounts may be read, from the saved setting; on when the setting cannot be read.
        /// </summary>
        private static bool CheckReadingAllowed()
        {
            try
            {
                return PrineZo.Properties.Settings.Default.UseGrokVisionForCheckAmounts;
            }
            catch (Exception)
            {
                // When the setting is unreadable, a missing key is still checked in ChecksEnabled
                // and blocks the call.
                return true; // unreadable setting: default on, the operator's key is what stops calls
            }
        }
    }
}
