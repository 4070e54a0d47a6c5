/*
 * Lets the user edit the Service Recap settings and writes them back through ServiceRecapStore.
 * The constructor runs a fixed chain: the designer builds the controls, Adopt gives them short
 * field names, ApplyWords sets localised text and fills the combos, WireEvents attaches tooltips
 * and change handlers, and LoadSettings fills the controls from the store unless the designer is
 * hosting the control. Every change handler calls Save, which rebuilds a whole
 * ServiceRecapSettings from the controls. The _loading flag, shared by LoadSettings and Save,
 * keeps the handlers from saving while values are being loaded. Combo positions and stored codes
 * are translated by switch tables whose order must match the Fill order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo
{
    // Pure view: the Service Recap settings surface.
    //
    // Every toggle, field and note on it is the control the designer gave
    // it — a RockToggle for a flag, a combo for a choice, a textbox for a
    // key, a label for a note.
    //
    // The combo entries localise, so each combo's entries are filled here
    // together with the label wording.
    //
    // Saving is on the spot: every control resaves ServiceRecapStore the
    // moment it changes.

    public sealed partial class ServiceRecapSettingsHost : UserControl
    {
        /// <summary>
        /// Short aliases for the designer controls; they are null until Adopt runs, so Adopt must
        /// come before any method that touches them.
        /// </summary>
        private RockToggle _autoDraft  = null!;
        private RockToggle _autoPublish = null!;
        private RockToggle _captions   = null!;
        private RockToggle _prefill    = null!;
        private RockToggle _english    = null!;

        private ComboBox _what     = null!;
        private ComboBox _source   = null!;
        private ComboBox _language = null!;
        private ComboBox _backup   = null!;

        private TextBox _key = null!;
        private Label _captionNote = null!;

        /// <summary>
        /// True only while LoadSettings is copying stored values into the controls, so the change
        /// handlers it triggers skip saving.
        /// </summary>
        private bool _loading;

        public ServiceRecapSettingsHost()
        {
            InitializeComponent();
            Adopt();
            ApplyWords();
            WireEvents();

            // In the designer, stop before touching ServiceRecapStore; the controls keep their
            // text and empty selections.
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime) return;
            LoadSettings();
        }

        // ----- binding ------------------------------------------------

        private void Adopt()
        {
            _autoDraft   = ToggleRecap_AutoDraft;
            _autoPublish = ToggleRecap_AutoPublish;
            _captions    = ToggleRecap_Captions;
            _prefill     = ToggleRecap_Prefill;
            _english     = ToggleRecap_English;

            _what     = ComboRecap_What;
            _source   = ComboRecap_Source;
            _language = ComboRecap_Language;
            _backup   = ComboRecap_Backup;

            _key         = TextBoxRecapBackupKey;
            _captionNote = LabelRecapCaptionNote;
        }

        /// <summary>
        /// Must run before LoadSettings, because the SelectedIndex values set there need the combo
        /// items to exist already.
        /// </summary>
        private void ApplyWords()
        {
            // Title
            LabelRecapSettingsTitle.Text = Strings.Get("Recap_SettingsTitle");

            // Toggles — text belongs here, the widget does the drawing.
            _autoDraft.Text   = Strings.Get("Recap_AutoDraft");
            _autoPublish.Text = Strings.Get("Recap_AutoPublish");
            _captions.Text    = Strings.Get("Recap_Captions");
            _prefill.Text     = Strings.Get("Recap_Prefill");
            _english.Text     = Strings.Get("Recap_English");

            // Row labels
            LabelRecap_What.Text     = Strings.Get("Recap_What");
            LabelRecap_Source.Text   = Strings.Get("Recap_Source");
            LabelRecap_Language.Text = Strings.Get("Recap_Language");
            LabelRecap_Backup.Text   = Strings.Get("Recap_Backup");
            LabelRecap_Key.Text      = Strings.Get("Recap_Key");
            _captionNote.Text        = Strings.Get("Recap_CaptionNote");

            // Combo entries
            Fill(_what,     new[] { Strings.Get("Recap_SermonOnly"),
                                    Strings.Get("Recap_Whole") });
            Fill(_source,   new[] { Strings.Get("Recap_SourceMux"),
                                    Strings.Get("Recap_SourcePc"),
                                    Strings.Get("Recap_SourceKey") });
            // Language names are written in their own language and are not looked up, so each
            // reads the same in every UI language; this order must match the language switches in
            // LoadSettings, Save and ApplyCaptionLanguage.
            Fill(_language, new[] { "English", "Español",
                                    "Português (Brasil)", "한국어" });
            Fill(_backup,   new[] { Strings.Get("Recap_BackupOff"),
                                    Strings.Get("Recap_BackupOpenAi"),
                                    Strings.Get("Recap_BackupDeepgram"),
                                    Strings.Get("Recap_BackupAssembly"),
                                    Strings.Get("Recap_BackupWhisper") });
        }

        /// <summary>
        /// Handlers are attached before LoadSettings runs, so loading fires them; _loading is what
        /// keeps that from saving.
        /// </summary>
        private void WireEvents()
        {
            // Help text, one per real control.
            LorleVelToolTips.Set(_autoDraft,   "Recap_AutoDraft_ToolTip", false);
            LorleVelToolTips.Set(_autoPublish, "Recap_AutoPublish_ToolTip", false);
            LorleVelToolTips.Set(_captions,    "Recap_Captions_ToolTip", false);
            LorleVelToolTips.Set(_prefill,     "Recap_Prefill_ToolTip", false);
            LorleVelToolTips.Set(_english,     "Recap_English_ToolTip", false);
            LorleVelToolTips.Set(_what,        "Recap_What_ToolTip", false);
            LorleVelToolTips.Set(_source,      "Recap_Source_ToolTip", false);
            LorleVelToolTips.Set(_language,    "Recap_Language_ToolTip", false);
            LorleVelToolTips.Set(_backup,      "Recap_Backup_ToolTip", false);
            LorleVelToolTips.Set(_key,         "Recap_Key_ToolTip", false);
            LorleVelToolTips.Set(_captionNote, "Recap_CaptionNote_ToolTip", false);

            // Every control saves on the spot — there is no Save control.
            _autoDraft.CheckedChanged   += (_, _) => Save();
            _autoPublish.CheckedChanged += (_, _) => Save();
            _captions.CheckedChanged    += (_, _) => Save();
            _prefill.CheckedChanged     += (_, _) => Save();
            _english.CheckedChanged     += (_, _) => Save();

            _what.SelectedIndexChanged     += (_, _) => Save();
            _source.SelectedIndexChanged   += (_, _) => Save();
            _language.SelectedIndexChanged += (_, _) => Save();
            _backup.SelectedIndexChanged   += (_, _) => Save();

            // The key is saved when the box is left, not per keystroke.
            _key.Leave += (_, _) => Save();
        }

        /// <summary>
        /// Clears before adding, so filling twice does not duplicate entries; clearing also drops
        /// any current selection.
        /// </summary>
        private static void Fill(ComboBox box, string[] items)
        {
            box.Items.Clear();
            box.Items.AddRange(items);
        }

        // ----- load / save --------------------------------------------

        private void LoadSettings()
        {
            // Set before the first control change, because each assignment below can raise a
            // handler that calls Save.
            _loading = true;

            var s = ServiceRecapStore.LoadSettings();

            _autoDraft.Checked   = s.AutoDraft;
            _autoPublish.Checked = s.AutoPublish;
            _captions.Checked    = s.CaptionsOnVideo;
            _prefill.Checked     = s.PrefillSermonNotes;
            _english.Checked     = s.AlsoIncludeEnglish;

            // Position 0 is the sermon-only entry and position 1 the whole entry, matching the
            // Fill order.
            _what.SelectedIndex   = s.SermonOnly ? 0 : 1;

            // Any code other than "pc" or "key", including null or an unknown value, selects
            // position 0, the Mux entry.
            _source.SelectedIndex = s.TranscriptionSource switch
            {
                "pc"  => 1,
                "key" => 2,
                _     => 0,
            };

            // The stored language is normalised first; for example "pt-BR" picks position 2,
            // "Português (Brasil)", and anything unrecognised falls back to English.
            _language.SelectedIndex = ServiceRecapLanguage.Normalize(s.RecapLanguage) switch
            {
                "es"    => 1,
                "pt-BR" => 2,
                "ko"    => 3,
                _       => 0,
            };

            _backup.SelectedIndex = s.BackupTranscription switch
            {
                "openai"   => 1,
                "deepgram" => 2,
                "assembly" => 3,
                "whisper"  => 4,
                _          => 0,
            };

            // The key box masks its text; the key is saved only when the box loses focus.
            _key.Text = s.BackupApiKey;

            // Cleared before ApplyCaptionLanguage, so a forced change to the captions toggle there
            // is no longer suppressed by the loading guard.
            _loading = false;
            ApplyCaptionLanguage();
        }

        // Resaves everything, the moment it changes. There is no Save
        // control, so this is the whole of saving.
        private void Save()
        {
            // Skips saves raised while LoadSettings is filling the controls, which would otherwise
            // write half-loaded values.
            if (_loading) return;

            // Runs first so the captions toggle reflects the language chosen now, before its state
            // is read below.
            ApplyCaptionLanguage();

            // A fresh settings object is built from every control, so each save writes all fields,
            // not just the one that changed. CaptionsOnVideo is true only when the toggle is both
            // enabled and on. A combo with no selection (-1) maps to its default code.
            var s = new ServiceRecapSettings
            {
                AutoDraft            = _autoDraft.Checked,
                AutoPublish          = _autoPublish.Checked,
                CaptionsOnVideo      = _captions.Enabled && _captions.Checked,
                PrefillSermonNotes   = _prefill.Checked,
                AlsoIncludeEnglish   = _english.Checked,

                WhatToTranscribe     = _what.SelectedIndex == 1 ? "whole" : "sermon",

                TranscriptionSource  = _source.SelectedIndex switch
                {
                    1 => "pc",
                    2 => "key",
                    _ => "mux",
                },

                RecapLanguage        = _language.SelectedIndex switch
                {
                    1 => "es",
                    2 => "pt-BR",
                    3 => "ko",
                    _ => "en",
                },

                BackupTranscription  = _backup.SelectedIndex switch
                {
                    1 => "openai",
                    2 => "deepgram",
                    3 => "assembly",
                    4 => "whisper",
                    _ => "off",
                },

                BackupApiKey         = _key.Text ?? string.Empty,
            };

            // Called for every toggle or combo change, and for the key only when its box loses
            // focus.
            ServiceRecapStore.SaveSettings(s);
        }

        // ----- UI polish ----------------------------------------------

        // Captions only exist where Mux supports the chosen language. When
        // it does not, the toggle is greyed out and switched off, the note
        // is shown, and Save writes CaptionsOnVideo as false.
        private void ApplyCaptionLanguage()
        {
            // Same position-to-code table as Save; if the language list changes, both must change
            // together.
            string code = _language.SelectedIndex switch
            {
                1 => "es",
                2 => "pt-BR",
                3 => "ko",
                _ => "en",
            };

            bool ok = ServiceRecapLanguage.MuxCaptionsAvailable(code);
            _captions.Enabled = ok;
            _captionNote.Visible = !ok;
            // Turning the toggle off here keeps the stored flag false even though CaptionsOnVideo
            // also checks Enabled.
            if (!ok) _captions.Checked = false;
        }
    }
}
