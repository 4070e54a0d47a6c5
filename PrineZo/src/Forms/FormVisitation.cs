/*
 * Lists visitation requests read from the database and lets the user mark the selected one as
 * visited. On load the requests go into _requests, and one list row is built for each request in
 * the same order, so a row index is also an index into _requests. The Done button is enabled only
 * while one row is selected. Its handler marks the request completed, stamps today's date, appends
 * the typed note, records the signed-in user's person id when it is positive, and writes the
 * request back. After a successful write it clears the note and reloads the list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace PrineZo.Forms
{
    /// <summary>
    /// The pastoral visit requests still open (oldest first). A visit that was made is marked
    /// done here, with the date and a note.
    /// </summary>
    public sealed class FormVisitation : Form
    {
        private readonly VisitationRequestsDatabase _database = new VisitationRequestsDatabase();
        /// <summary>
        /// Kept in the same order as the rows of ListRequests; ButtonDone_Click finds its request
        /// by the selected row index, so both are always rebuilt together.
        /// </summary>
        private readonly List<VisitationRequestsDatabase.VisitationRequest> _requests = new List<VisitationRequestsDatabase.VisitationRequest>();

        private readonly ListView ListRequests = new ListView();
        private readonly Label LabelComments = new Label();
        private readonly TextBox TextComments = new TextBox();
        private readonly Button ButtonDone = new Button();
        private readonly Button ButtonClose = new Button();

        public FormVisitation()
        {
            Name = "FormVisitation";
            Text = Strings.Get("Visitation_Form_Text");
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(820, 520);

            ListRequests.Name = "ListRequests";
            ListRequests.View = View.Details;
            ListRequests.FullRowSelect = true;
            ListRequests.MultiSelect = false;
            ListRequests.HideSelection = false;
            ListRequests.Location = new Point(20, 20);
            ListRequests.Size = new Size(780, 330);
            ListRequests.Columns.Add(Strings.Get("Visitation_ColumnRequested_Text"), 120);
            ListRequests.Columns.Add(Strings.Get("Visitation_ColumnPerson_Text"), 200);
            ListRequests.Columns.Add(Strings.Get("Visitation_ColumnRequestor_Text"), 180);
            ListRequests.Columns.Add(Strings.Get("Visitation_ColumnReason_Text"), 270);
            // MultiSelect is false, so in practice Done is enabled whenever a row is selected and
            // disabled when the selection is cleared.
            ListRequests.SelectedIndexChanged += (_, _) => ButtonDone.Enabled = ListRequests.SelectedIndices.Count == 1;

            LabelComments.Name = "LabelComments";
            LabelComments.Text = Strings.Get("Visitation_LabelComments_Text");
            LabelComments.Location = new Point(20, 360);
            LabelComments.Size = new Size(780, 24);

            TextComments.Name = "TextComments";
            TextComments.Multiline = true;
            TextComments.Location = new Point(20, 386);
            TextComments.Size = new Size(780, 70);

            ButtonDone.Name = "ButtonDone";
            ButtonDone.Text = Strings.Get("Visitation_ButtonDone_Text");
            ButtonDone.Location = new Point(540, 470);
            ButtonDone.Size = new Size(140, 36);
            ButtonDone.Enabled = false;
            ButtonDone.Click += ButtonDone_Click;

            ButtonClose.Name = "ButtonClose";
            ButtonClose.Text = Strings.Get("Visitation_ButtonClose_Text");
            ButtonClose.Location = new Point(690, 470);
            ButtonClose.Size = new Size(110, 36);
            ButtonClose.Click += (_, _) => Close();

            Controls.AddRange(new Control[] { ListRequests, LabelComments, TextComments, ButtonDone, ButtonClose });
            // Pressing Escape clicks ButtonClose, which closes the form.
            CancelButton = ButtonClose;

            // The database is read when the form loads, not when it is constructed.
            Load += (_, _) => LoadRequests();
        }

        private void LoadRequests()
        {
            // Both collections are cleared first so a reload after an update neither duplicates
            // rows nor shifts row indexes away from _requests.
            _requests.Clear();
            ListRequests.Items.Clear();
            try
            {
                _requests.AddRange(_database.GetPendingVisitationRequests());
            }
            catch (Exception ex)
            {
                // A read failure is only logged; the form still opens and shows rows for whatever
                // reached _requests.
                SimpleFileLogger.LogError("Visitation requests could not be read.", ex);
            }

            foreach (VisitationRequestsDatabase.VisitationRequest request in _requests)
            {
                // The first column is the requested date in the current culture's short date
                // pattern.
                var item = new ListViewItem(request.RequestedDate.ToString("d", CultureInfo.CurrentCulture));
                item.SubItems.Add(PersonName(request.VisitedPersonId));
                item.SubItems.Add(PersonName(request.RequestorPersonId));
                item.SubItems.Add(request.Reason ?? string.Empty);
                ListRequests.Items.Add(item);
            }
        }

        /// <summary>
        /// Returns "First Last" trimmed, for example "Ann" when the last name is null. When both
        /// names are empty it returns the id as text. A zero or negative id gives an empty cell,
        /// and a failed lookup is logged and also returns the id.
        /// </summary>
        private static string PersonName(int personId)
        {
            if (personId <= 0) return string.Empty;
            try
            {
                PeopleDatabase.Person person = PeopleDatabase.Instance.GetPersonById(personId, false);
                string full = ((person.FirstName ?? string.Empty) + " " + (person.LastName ?? string.Empty)).Trim();
                return full.Length > 0 ? full : personId.ToString(CultureInfo.CurrentCulture);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("A person for a visitation request could not be read.", ex);
                return personId.ToString(CultureInfo.CurrentCulture);
            }
        }

        private void ButtonDone_Click(object sender, EventArgs e)
        {
            if (ListRequests.SelectedIndices.Count != 1) return;
            // The selected row index maps straight into _requests because LoadRequests adds the
            // rows in list order.
            VisitationRequestsDatabase.VisitationRequest request = _requests[ListRequests.SelectedIndices[0]];
            request.Completed = true;
            request.VisitedDate = DateTime.Today;
            string note = TextComments.Text.Trim();
            if (note.Length > 0)
            {
                // A new note goes after any existing comments on a new line: "Called" plus
                // "Visited" becomes "Called", a line break, then "Visited". A blank note leaves
                // the comments unchanged.
                request.Comments = string.IsNullOrWhiteSpace(request.Comments) ? note : request.Comments + Environment.NewLine + note;
            }
            // With no current user, byPerson is null, and the lifted comparison null > 0 is false,
            // so VisitedByPersonId stays as it was; the same happens for a zero or negative id.
            int? byPerson = PrineZo.Security.UserContext.Current?.PersonId;
            if (byPerson > 0) request.VisitedByPersonId = byPerson;

            // Only a successful update clears the note box and rereads the list from the database.
            if (_database.UpdateVisitationRequest(request))
            {
                TextComments.Clear();
                LoadRequests();
            }
        }
    }
}
