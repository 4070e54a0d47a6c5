using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net.Mail;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo.HelpForms
{
    /// <summary>
    /// Sends the documentation by email to a coworker: the button on the help
    /// pages, and the sender, body and status texts of the message.
    ///
    /// The download line is in the language of the manual page the form was
    /// opened from, not the language of the application.
    /// </summary>
    public static class HelpManualMail
    {
        /// <summary>Shown while an email is being sent.</summary>
        public const string SendingStatus = "Sending…";

        /// <summary>Shown when the address in the box is not one to send to.</summary>
        public const string InvalidEmail = "Please enter a valid email address.";

        /// <summary>
        /// The subject line, in the language of the application.
        /// </summary>
        public static string Subject
        {
            get { return Strings.Gen_Email_ManualSubject; }
        }

        /// <summary>
        /// The download line that goes in the message, in the language of the manual
        /// the person is reading. One line of text containing the URL.
        /// </summary>
        public static string DownloadLine(string manualLanguage)
        {
            // With no manual language given, the current manual language is used.
            string url = UserManualLinks.UrlFor(manualLanguage ?? UserManualLanguage.CurrentCode);
            return string.Format(System.Globalization.CultureInfo.CurrentCulture,
                                 Strings.Gen_Email_ManualDownload, url);
        }

        /// <summary>
        /// The paragraph about the product.
        /// </summary>
        public static string ProductParagraph
        {
            get { return Strings.Gen_Email_ManualProduct; }
        }

        /// <summary>
        /// The line telling the recipient who to speak to about buying.
        /// </summary>
        public static string SalesLine
        {
            get { return Strings.Gen_Email_ManualSales; }
        }

        /// <summary>
        /// Gives a documentation form the button that emails the manual.
        ///
        /// The button is created here once and placed on the form's bottom bar.
        /// It uses RockPillButton.CenterText, so that the differing translations
        /// of its label all sit in the middle of it.
        /// </summary>
        public static void Place(Form form)
        {
            if (form == null || form.IsDisposed)
            {
                return;
            }

            // Only a form that has its own bottom bar gets the button, and only once.
            RockBottomBar bar = null;
            // Only the direct children are searched, so a bottom bar nested inside a panel is not
            // found.
            foreach (Control child in form.Controls)
            {
                if (child is RockBottomBar candidate)
                {
                    bar = candidate;
                    break;
                }
            }
            // The button's name is the marker that stops a second call from adding a second
            // button.
            if (bar == null || bar.Controls["ButtonEmailToCoworker"] != null)
            {
                return;
            }

            RockPillButton button = new RockPillButton
            {
                Name = "ButtonEmailToCoworker",
                Text = Strings.HelpManualMail_ButtonEmailManual_Text,
                AccessibleName = Strings.HelpManualMail_ButtonEmailManual_Text,
                CenterText = true,
                IsLight = true,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular,
                                GraphicsUnit.Point, 0),
                ForeColor = RockTheme.Header,
                BackColor = RockTheme.Header,
                UseVisualStyleBackColor = false,
                Location = new System.Drawing.Point(16, 12),
                Size = new System.Drawing.Size(220, 48),
                TabIndex = 10
            };
            LorleVelToolTips.Set(button, "HelpManualMail_ButtonEmailToCoworker_ToolTip", false);
            button.Click += (_, _) =>
            {
                // The handler holds on to the form, so it checks that the form still exists before
                // opening the email form over it.
                if (!form.IsDisposed)
                {
                    FormEmailUserManual.Show(form);
                }
            };
            RockBottomBarLayout.Remember(button);
            bar.Controls.Add(button);
            // Fill-docked controls are docked last, so they take only the area the
            // bottom bar leaves.
            KeepFillAboveBottomBar(form);

            // A short form is enlarged, then laid out as it will be shown.
            if (form.ClientSize.Height < 760)
            {
                // The width is never made smaller, only raised to at least 1100.
                form.ClientSize = new Size(Math.Max(form.ClientSize.Width, 1100), 780);
            }
            // Layout is done here, before the form is shown, so the new button and the Fill order
            // take effect at once.
            form.PerformLayout();
            RockBottomBarLayout.ArrangeForm(form);

            // Every RichTextBox is scrolled back to its start.
            foreach (Control child in form.Controls)
            {
                BringTextToTop(child);
            }
        }

        /// <summary>
        /// Moves every Fill-docked control to the front of the form's z-order, so it
        /// is docked after the bottom bar.
        /// </summary>
        private static void KeepFillAboveBottomBar(Form form)
        {
            // Collect first, then move, so the collection is not changed while it
            // is being read.
            List<Control> fillers = new List<Control>();
            foreach (Control child in form.Controls)
            {
                if (child.Dock == DockStyle.Fill)
                {
                    fillers.Add(child);
                }
            }

            foreach (Control child in fillers)
            {
                // Index 0 is docked last, so each filler ends up in front of the bottom bar.
                form.Controls.SetChildIndex(child, 0);
            }
        }

        private static void BringTextToTop(Control control)
        {
            if (control is RichTextBox box)
            {
                box.SelectionStart = 0;
                box.SelectionLength = 0;
                box.ScrollToCaret();
            }
            foreach (Control child in control.Controls)
            {
                BringTextToTop(child);
            }
        }

        /// <summary>
        /// The person signed in, as "Name &lt;address&gt;". Empty when nobody is signed
        /// in. PeopleDatabase.GetPersonById may return a row with another PersonId
        /// when the id is unknown, so the lookup is checked.
        /// </summary>
        public static string SignedInSender()
        {
            try
            {
                PrineZo.Security.CurrentUser user = PrineZo.Security.UserContext.Current;
                if (user == null)
                {
                    return string.Empty;
                }

                string accountEmail = (user.Username ?? string.Empty).Trim();
                string name = string.Empty;
                string contactEmail = string.Empty;
                if (user.PersonId > 0)
                {
                    PeopleDatabase.Person person =
                        PeopleDatabase.Instance.GetPersonById(user.PersonId, false);
                    // A mismatched id means no such person, and then the name and contact address
                    // stay empty.
                    if (person.PersonId == user.PersonId)
                    {
                        string preferred = (person.PreferredName ?? string.Empty).Trim();
                        string first = (person.FirstName ?? string.Empty).Trim();
                        string last = (person.LastName ?? string.Empty).Trim();
                        // For example, preferred "Sam", first "Samuel", last "Ng" gives "Sam Ng";
                        // with no preferred name it gives "Samuel Ng".
                        name = preferred.Length > 0 ? preferred : (first + " " + last).Trim();
                        // The preferred name alone would lose the surname.
                        if (preferred.Length > 0 && last.Length > 0 &&
                            name.IndexOf(last, StringComparison.OrdinalIgnoreCase) < 0)
                        {
                            name = (name + " " + last).Trim();
                        }
                        contactEmail = (person.Email ?? string.Empty).Trim();
                    }
                }

                // The account name is used as the display name only when it is not an address, so
                // an address is never shown as a name.
                if (name.Length == 0 && !IsValidRecipient(accountEmail))
                {
                    name = accountEmail;
                }
                // An invalid contact email falls back to the account name when that name is a
                // valid address.
                if (!IsValidRecipient(contactEmail) && IsValidRecipient(accountEmail))
                {
                    contactEmail = accountEmail;
                }
                return FormatSender(name, contactEmail);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// The From line for a name and an address: "Name &lt;address&gt;", the bare
        /// address when there is no name, and the bare name when the address is not
        /// valid.
        /// </summary>
        public static string FormatSender(string name, string email)
        {
            string cleanName = (name ?? string.Empty).Trim();
            string cleanEmail = (email ?? string.Empty).Trim();
            bool hasEmail = IsValidRecipient(cleanEmail);
            if (cleanName.Length > 0 && hasEmail)
            {
                return cleanName + " <" + cleanEmail + ">";
            }
            if (hasEmail)
            {
                return cleanEmail;
            }
            return cleanName;
        }

        /// <summary>
        /// A from line that already contains an address, read into the email and the
        /// name. Accepts a bare 'name@domain' and a bracketed 'name &lt;name@domain&gt;';
        /// a line with no valid address reads as no address at all.
        /// </summary>
        public static bool TryReadReplyTo(string from, out string email, out string name)
        {
            email = string.Empty;
            name = string.Empty;

            string sender = (from ?? string.Empty).Trim();
            if (sender.Length == 0)
            {
                return false;
            }

            // MailAddress handles a well-formed line; the word scan below covers text it rejects.
            if (TryParseAddress(sender, out string parsedEmail, out string parsedName) &&
                IsValidRecipient(parsedEmail))
            {
                email = parsedEmail;
                name = parsedName;
                return true;
            }

            string[] words = sender.Split(new[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = words.Length - 1; i >= 0; i--)
            {
                string candidate = words[i].Trim('<', '>', '"', '\'');
                if (IsValidRecipient(candidate))
                {
                    email = candidate;
                    // Replace removes every occurrence of that word, not only the one found.
                    name = sender.Replace(words[i], string.Empty, StringComparison.Ordinal)
                                 .Trim(' ', ',', ';', '<', '>', '"', '\'');
                    return true;
                }
            }

            email = string.Empty;
            name = string.Empty;
            return false;
        }

        /// <summary>
        /// True only for an address that contains an '@' and that MailAddress reads
        /// back as exactly the same text.
        /// </summary>
        public static bool IsValidRecipient(string email)
        {
            string candidate = (email ?? string.Empty).Trim();
            if (candidate.Length == 0 || candidate.IndexOf('@') < 0)
            {
                return false;
            }
            try
            {
                MailAddress address = new MailAddress(candidate);
                // The text must come back unchanged, so a display name or angle brackets make it
                // invalid here.
                return address.Address == candidate;
            }
            catch (FormatException)
            {
                return false;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// The whole message body: what the person wrote, who it is from, the download
        /// line, and the two paragraphs about the product, separated by blank lines.
        /// </summary>
        public static string BuildBody(string message, string from, string manualLanguage = null)
        {
            List<string> parts = new List<string>();
            string typed = (message ?? string.Empty).Trim();
            if (typed.Length > 0)
            {
                parts.Add(typed);
            }

            string sender = (from ?? string.Empty).Trim();
            if (sender.Length > 0)
            {
                parts.Add(string.Format(System.Globalization.CultureInfo.CurrentCulture,
                                        Strings.Gen_Email_ManualFrom, sender));
            }

            parts.Add(DownloadLine(manualLanguage));
            parts.Add(ProductParagraph);
            parts.Add(SalesLine);
            // An empty message or sender leaves out its part, so no double blank line appears.
            return string.Join("\r\n\r\n", parts);
        }

        /// <summary>The outcome of a send: whose address the documentation is going to.</summary>
        public static string SentStatus(string recipient)
        {
            // Uses the current culture for formatting, since no culture is passed.
            return string.Format(Strings.Gen_Email_ManualSent, (recipient ?? string.Empty).Trim());
        }

        private static bool TryParseAddress(string text, out string email, out string name)
        {
            email = string.Empty;
            name = string.Empty;
            try
            {
                MailAddress address = new MailAddress(text);
                email = address.Address ?? string.Empty;
                name = address.DisplayName ?? string.Empty;
                // An empty address counts as a failure even when parsing succeeds.
                return email.Length > 0;
            }
            catch (FormatException)
            {
                return false;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }
    }
}
