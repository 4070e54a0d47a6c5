/*
 * Builds the Login screen's help text from resource strings and up to two administrator names, and
 * picks one display name per person from their name parts. Build and AdministratorNote share
 * AdministratorParagraph, which trims the name list through SelectNames and chooses a message by
 * how many names remain.
 */
using PrineZo.Properties;

namespace PrineZo.Forms
{
    /// <summary>
    /// Composer and display-name rules for the Login screen's Help text.
    /// Pure and side-effect free so the notes can be unit-tested without a form or the database.
    /// </summary>
    public static class LoginHelpText
    {
        /// <summary>
        /// Falls back in order: full name, first only, last only, preferred name, then user name.
        /// For example, ("", " Lee ", "Al", "x") gives "Lee". All null gives an empty string.
        /// </summary>
        public static string DisplayName(string firstName, string lastName, string preferredName, string userName)
        {
            string first = (firstName ?? string.Empty).Trim();
            string last = (lastName ?? string.Empty).Trim();
            if (first.Length > 0 && last.Length > 0)
            {
                return first + " " + last;
            }

            if (first.Length > 0)
            {
                return first;
            }

            if (last.Length > 0)
            {
                return last;
            }

            string preferred = (preferredName ?? string.Empty).Trim();
            if (preferred.Length > 0)
            {
                return preferred;
            }

            return (userName ?? string.Empty).Trim();
        }

        /// <summary>
        /// Keeps the first two non-blank names, trimmed, in input order. Duplicates are not
        /// removed, and a null sequence yields an empty list.
        /// </summary>
        public static System.Collections.Generic.IReadOnlyList<string> SelectNames(
            System.Collections.Generic.IEnumerable<string> names)
        {
            var selected = new System.Collections.Generic.List<string>();
            if (names == null)
            {
                return selected;
            }

            foreach (string entry in names)
            {
                string name = (entry ?? string.Empty).Trim();
                if (name.Length == 0)
                {
                    continue;
                }

                selected.Add(name);
                if (selected.Count == 2)
                {
                    break;
                }
            }

            return selected;
        }

        public static string Build(System.Collections.Generic.IReadOnlyList<string> administratorNames)
        {
            // Paragraphs are separated by blank lines, and the text also ends with one.
            return Strings.Login_HelpBody
                + "\r\n\r\n"
                + AdministratorParagraph(administratorNames)
                + "\r\n\r\n"
                + Strings.Login_HelpFirstRun
                + "\r\n\r\n";
        }

        public static string AdministratorNote(System.Collections.Generic.IReadOnlyList<string> administratorNames)
        {
            return AdministratorParagraph(administratorNames);
        }

        /// <summary>
        /// <c>administratorNames</c>: <see langword="null"/> when the names could not be read,
        /// with an empty list meaning nobody was found.
        /// </summary>
        private static string AdministratorParagraph(
            System.Collections.Generic.IReadOnlyList<string> administratorNames)
        {
            string ask = Strings.Login_HelpAskAdmin;

            if (administratorNames == null)
            {
                return ask + Strings.Login_HelpNamesUnreadable;
            }

            // Blank entries are dropped here, so a list of only blank names counts as nobody
            // found, and any name after the second is ignored. For example, [" ", "Ann", "Bo",
            // "Cy"] gives the two-admin message with Ann and Bo.
            System.Collections.Generic.IReadOnlyList<string> names = SelectNames(administratorNames);
            if (names.Count == 0)
            {
                return ask + Strings.Login_HelpNoAdmin;
            }

            if (names.Count == 1)
            {
                return ask + string.Format(Strings.Login_HelpOneAdmin, names[0]);
            }

            return ask + string.Format(Strings.Login_HelpTwoAdmins, names[0], names[1]);
        }
    }
}
