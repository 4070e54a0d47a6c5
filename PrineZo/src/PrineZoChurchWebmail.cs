/*
 * Works out what the app needs to open a church webmail mailbox: whether the user may open it,
 * which URL to load, which address and password to use, which browser profile folder that mailbox
 * gets, and a script that signs in. ChurchMailbox produces a MailboxOpen. ProfileFolder turns the
 * address into a folder name through SafeKey, and RoundcubeSignInScript turns the address and
 * password into the login script. No member keeps state between calls.
 */
using Microsoft.Win32;
using LorleVel.HostedDb;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Windows.Forms;
using PrineZo.Security;

namespace PrineZo
{
    public readonly struct MailboxOpen
    {
        /// <summary>
        /// The address is trimmed, but the password is kept exactly as passed, with only null
        /// turned into empty.
        /// </summary>
        public MailboxOpen(string address, string password)
        {
            Address = (address ?? string.Empty).Trim();
            Password = password ?? string.Empty;
        }

        public string Address { get; }

        public string Password { get; }

        public bool HasAddress => Address.Length > 0;
    }

    public static class ChurchWebmail
    {
        /// <summary>
        /// Fills the fields with ids rcmloginuser and rcmloginpwd, then clicks the submit button
        /// or, if there is none, submits the form. It returns 'skip' when either field is absent,
        /// otherwise 'submitted' or 'filled'. The __CREDS__ placeholder has to be replaced with a
        /// JSON object before the script can run.
        /// </summary>
        const string RoundcubeScript =
            "(function(){"
            + "var creds=__CREDS__;"
            + "var userBox=document.getElementById('rcmloginuser');"
            + "var passBox=document.getElementById('rcmloginpwd');"
            + "if(!userBox||!passBox)return 'skip';"
            + "userBox.value=creds.user;"
            + "passBox.value=creds.password;"
            + "var submit=document.getElementById('rcmloginsubmit');"
            + "if(submit){submit.click();return 'submitted';}"
            + "if(userBox.form){userBox.form.submit();return 'submitted';}"
            + "return 'filled';"
            + "})()";

        public static readonly Color NavigationBlue = Color.FromArgb(29, 78, 216);
        public static readonly Color NavigationText = Color.White;

        /// <summary>
        /// Kiosk mode refuses whatever the role; otherwise the staff-like check decides.
        /// </summary>
        public static bool MayOpen(string roleName, bool isAdmin, bool kiosk)
        {
            if (kiosk)
                return false;
            return SecondSignInPolicy.IsStaffLike(roleName, isAdmin);
        }

        /// <summary>Saved full URL, or host + /webmail/.</summary>
        public static string WebmailUrl(string stored, string imapHost)
        {
            string configured = (stored ?? string.Empty).Trim();
            if (configured.Length > 0)
            {
                // A saved value that already parses as an absolute http or https URL is returned
                // in its normalized AbsoluteUri form.
                if (TryHttp(configured, out string absolute))
                    return absolute;
                if (!configured.Contains("://", StringComparison.Ordinal)
                    && TryHttp("https://" + configured, out string schemeless))
                    return schemeless;
                return configured;
            }

            string host = (imapHost ?? string.Empty).Trim().TrimEnd('/');
            if (host.Length == 0)
                return string.Empty;
            if (host.Contains("://", StringComparison.Ordinal))
                return host + "/webmail/";
            return "https://" + host + "/webmail/";
        }

        /// <summary>
        /// Live stream mailbox first; otherwise the info address, without a password.
        /// </summary>
        public static MailboxOpen ChurchMailbox(
            string liveStreamAddress,
            string liveStreamPassword,
            string ministryEmail,
            string sermonNotesPassword,
            string infoEmail)
        {
            // Resolve chooses the address and password from its four inputs; a result without '@'
            // counts as no mailbox, and the info address is tried next.
            LiveStreamPptMailbox.Login mailbox = LiveStreamPptMailbox.Resolve(
                liveStreamAddress,
                liveStreamPassword,
                ministryEmail,
                sermonNotesPassword);

            if (mailbox.Address.Contains('@', StringComparison.Ordinal))
                return new MailboxOpen(mailbox.Address, mailbox.Password);

            string reply = (infoEmail ?? string.Empty).Trim();
            // The info address comes with an empty password, so RoundcubeSignInScript returns null
            // for it and no automatic sign-in is attempted.
            if (reply.Contains('@', StringComparison.Ordinal))
                return new MailboxOpen(reply, string.Empty);

            return new MailboxOpen(string.Empty, string.Empty);
        }

        public static string ProfileFolder(string localApplicationData, string address)
        {
            // Without a local application data path, profiles go under the temp folder.
            string root = string.IsNullOrWhiteSpace(localApplicationData)
                ? Path.GetTempPath()
                : localApplicationData.Trim();
            // The last segment is a hash, so each address gets its own profile folder and the
            // address itself never appears in the path.
            return Path.Combine(
                root,
                "PrineZo",
                "WebView2",
                "Mailboxes",
                SafeKey(address));
        }

        public static string SafeKey(string address)
        {
            // The address is trimmed and lower-cased before hashing so that case or spacing
            // differences map to the same folder; the result is 64 lowercase hex characters.
            string text = (address ?? string.Empty).Trim().ToLowerInvariant();
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(text));
            return Convert.ToHexString(hash).ToLowerInvariant();
        }

        /// <summary>Script that fills and submits the webmail login form.</summary>
        public static string RoundcubeSignInScript(string user, string password)
        {
            // Returns null instead of a script when the password is empty or the user is blank.
            if (string.IsNullOrEmpty(password) || string.IsNullOrWhiteSpace(user))
                return null;

            // JSON serialization escapes quotes and other special characters, so the credentials
            // land in the script as an object literal and cannot change the surrounding code.
            string json = JsonSerializer.Serialize(new Dictionary<string, string>
            {
                ["user"] = user.Trim(),
                ["password"] = password,
            });
            return RoundcubeScript.Replace("__CREDS__", json, StringComparison.Ordinal);
        }

        static bool TryHttp(string text, out string absolute)
        {
            absolute = string.Empty;
            if (!Uri.TryCreate(text, UriKind.Absolute, out Uri uri))
                return false;
            // Rejects absolute URIs whose scheme is neither http nor https, such as file or ftp.
            if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
                return false;
            absolute = uri.AbsoluteUri;
            return true;
        }
    }
}
