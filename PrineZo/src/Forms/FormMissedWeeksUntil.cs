/*
 * Shows a fixed-size dialog with one date picker, preset to the given start date, for choosing a
 * snooze end date. Callers read ChosenDate once the snooze button has set DialogResult to OK. The
 * close button only closes the form, so a ShowDialog caller gets Cancel instead. Help and close
 * sit on a bar docked at the bottom, while the snooze button sits on the form above it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo.Forms
{
    // Ask for the date the person snoozes missed-week tracking until.
    public class FormMissedWeeksUntil : Form
    {
        private readonly DateTimePicker _date = new DateTimePicker();

        /// <summary>
        /// Returns only the date part of the picker's value, so any time of day becomes midnight of
        /// the chosen day.
        /// </summary>
        public DateTime ChosenDate => _date.Value.Date;

        public FormMissedWeeksUntil(DateTime start)
        {
            LorleVelToolTips.Set(_date, "MissedWeeksUntil_DateSnooze_ToolTip");
            Name             = "FormMissedWeeksUntil";
            Text             = Strings.Get("MissedWeeks_SnoozeDate");
            ClientSize       = new Size(520, 220);
            StartPosition    = FormStartPosition.CenterParent;
            FormBorderStyle  = FormBorderStyle.FixedDialog;
            MaximizeBox      = false;
            MinimizeBox      = false;
            AutoScaleMode    = AutoScaleMode.Dpi;
            BackColor        = RockTheme.Page;
            Font             = new Font("Segoe UI", 12F);

            _date.Name        = "DateSnooze";
            _date.Bounds      = new Rectangle(24, 24, 280, 36);
            _date.Font        = new Font("Segoe UI", 16F);
            _date.Format      = DateTimePickerFormat.Short;
            // The picker rejects values outside its MinDate and MaxDate range with an exception,
            // so start must fall inside that range.
            _date.Value       = start.Date;
            Controls.Add(_date);

            var bar   = new RockBottomBar { Dock = DockStyle.Bottom, Height = 72 };
            var help  = new RockPillButton
            {
                Name       = "ButtonHelp",
                Text       = Strings.Get("MissedWeeks_Help"),
                CenterText = true,
                IsDanger   = true,
                ForeColor  = RockTheme.Danger,
                Font       = new Font("Segoe UI Semibold", 15F),
                Bounds     = new Rectangle(212, 12, 120, 48)
            };
            help.Click += (_, _) => PrineZo.HelpForms.FormGeneralHelp.Show(this, Text, Strings.Get("MissedWeeks_SnoozeHelp"), "People and households");
            var close = new RockPillButton
            {
                Name       = "ButtonClose",
                Text       = Strings.Get("MissedWeeks_Close"),
                CenterText = true,
                IsLight    = true,
                ForeColor  = RockTheme.Header,
                Font       = new Font("Segoe UI Semibold", 15F),
                Bounds     = new Rectangle(344, 12, 160, 48)
            };
            // Leaves DialogResult unset, so callers must not read ChosenDate as a chosen snooze.
            close.Click += (_, _) => Close();

            var ok = new RockPillButton
            {
                Name       = "ButtonSnooze",
                Text       = Strings.Get("MissedWeeks_SnoozeDate"),
                CenterText = true,
                IsPrimary  = true,
                Font       = new Font("Segoe UI Semibold", 14F),
                Bounds     = new Rectangle(250, 80, 240, 48)
            };
            LorleVelToolTips.Set(ok, "MissedWeeksUntil_ButtonSnooze_ToolTip");
            // Setting OK is the signal that tells the caller ChosenDate holds a confirmed choice.
            ok.Click += (_, _) => { DialogResult = DialogResult.OK; Close(); };

            bar.Controls.Add(help);
            bar.Controls.Add(close);
            // The bar takes the bottom 72 of the 220-pixel client height, starting at y 148, so
            // this button at y 80 to 128 stays visible above it.
            Controls.Add(ok);
            Controls.Add(bar);

            LorleVelToolTips.Attach(this);
            PrineZo.UI.RockMnemonic.Apply(this);
        }
    }
}
