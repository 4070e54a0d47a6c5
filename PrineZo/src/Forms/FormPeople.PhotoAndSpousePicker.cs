/*
 * Manages the people form's portrait box and its spouse row. The photo path is as follows:
 * ShowPersonPhoto reads the stored bytes on a worker thread, ChangePersonPicture captures, shrinks
 * and saves a new image through PortraitJpeg, and every image change goes through SetPersonPhoto.
 * SetPersonPhoto uses the box's Tag value "owned" to decide which images it must dispose, and
 * falls back to a silhouette chosen from the gender and birth date currently on the form. The
 * spouse row is built once by InstallSpousePicker, filled by ShowSpouse from the person's couple
 * record and reset by ClearSpouse. Picking a spouse in the type-ahead stores _spousePersonId and
 * marks the form dirty. The file also holds a prompt before a picked person overwrites hand-typed
 * details, and a sample fill for screen checks.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using PrineZo.UI;
using static PrineZo.UI.RockTheme;

namespace PrineZo.Forms;

public partial class FormPeople : Form
{
    /// <summary>Asks before a picked person replaces details that were typed by hand.</summary>
    private bool ConfirmReplaceTypedEntry()
    {
        // When no box differs from its auto-fill baseline, it returns true without prompting, so
        // the caller goes ahead and loads the picked person.
        if (!HasUnsavedTypedEntry()) return true;
        string load = Strings.Get("People_PersonPick_ReplaceLoad");
        string keep = Strings.Get("People_PersonPick_ReplaceKeep");
        string answer = FormPromptResponse.Show(Strings.Get("People_PersonPick_ReplaceTitle"),
            Strings.Get("People_PersonPick_ReplaceMessage"),
            load, false, "",
            keep, false, "",
            false, this, true, false, "People_PersonPick_ReplaceLoad_ToolTip", "People_PersonPick_ReplaceKeep_ToolTip",
            "", "", true, false);
        // Only the exact load label counts as consent, so any other answer from the prompt keeps
        // the typed details.
        return answer == load;
    }

    /// <summary>True when a typed box differs from what auto-fill put there.</summary>
    private bool HasUnsavedTypedEntry()
    {
        try
        {
            // Each box is compared with what auto-fill last stored for it. A box with no stored
            // baseline is compared with an empty string, so any non-blank text in it counts as
            // typed.
            foreach (Control box in TypedEntryBoxes())
            {
                string typed = (box.Text ?? string.Empty).Trim();
                string baseline = _autoFillBaseline.TryGetValue(box, out var filled) ? (filled ?? string.Empty).Trim() : string.Empty;
                // Both sides are trimmed and compared without regard to case under the current
                // culture, so " smith" against a baseline of "Smith" counts as untouched.
                if (string.Equals(typed, baseline, StringComparison.CurrentCultureIgnoreCase)) continue;

                // A preferred name that only repeats the first name counts as untouched.
                if (ReferenceEquals(box, TextBoxPersonPreferredName)
                    && string.Equals(typed, (TextBoxPersonFirstName.Text ?? string.Empty).Trim(), StringComparison.CurrentCultureIgnoreCase))
                    continue;
                // The first box that differs is enough to report typed details.
                return true;
            }
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("People could not check for typed details before loading a person.", ex);
            // If the check throws, the form's dirty flag decides instead, so the prompt still
            // appears when edits were recorded.
            return _isDirty;
        }
        // Reached when every box matched its baseline, or when there were no boxes to check.
        return false;
    }

    /// <summary>The age in years, or an empty string when it is unknown or implausible.</summary>
    private static string AgeText(DateTime? birthDate)
    {
        // The age is computed against today's date, and it is null when the birth date is unknown.
        int? age = CalendarDay.Age(birthDate, DateTime.Today);
        // An age of 130 or more is treated as implausible and shows nothing; 129 would still be
        // shown.
        if (!age.HasValue || age.Value >= 130) return string.Empty;
        return age.Value.ToString(System.Globalization.CultureInfo.CurrentCulture);
    }

    #region << Photo >>
    /// <summary>Adds the photo box and its Take Picture button, and gives the box its
    /// own colour so a face on near-white paper still has an edge.</summary>
    private void InstallPersonPhoto()
    {
        // The card holds both the picture and its button and is added to PanelBody, so
        // PlacePersonPhoto can move them together.
        _photoCard = new RockCardPanel
        {
            Name = "PanelPersonPhoto",
            BackColor = RockTheme.Card,
            TabStop = false
        };
        // Zoom keeps the picture's aspect ratio inside the box, and the fixed grey background
        // fills the space around it.
        _personPhoto = new PictureBox
        {
            Name = "PictureBoxPersonPhoto",
            BackColor = ColorTranslator.FromHtml("#ECECEC"),
            SizeMode = PictureBoxSizeMode.Zoom,
            TabStop = false
        };
        LorleVelToolTips.Set(_personPhoto, "People_PictureBoxPersonPhoto_ToolTip");
        _buttonChangePicture = new RockPillButton
        {
            Name = "ButtonPeopleChangePicture",
            Font = new Font("Segoe UI Semibold", 13F, FontStyle.Regular, GraphicsUnit.Point, 0),
            Text = Strings.Get("ChurchDirectory_ButtonChangePicture_Text"),
            CenterText = true,
            WrapText = true,
            IsLight = true,
            ForeColor = RockTheme.Header,
            BackColor = Color.WhiteSmoke,
            FlatStyle = FlatStyle.Flat,
            UseVisualStyleBackColor = false
        };
        LorleVelToolTips.Set(_buttonChangePicture, "People_ButtonChangePicture_ToolTip");
        // The button is the only way into the camera capture and removal path.
        _buttonChangePicture.Click += (_, _) => ChangePersonPicture();
        _photoCard.Controls.Add(_personPhoto);
        _photoCard.Controls.Add(_buttonChangePicture);
        PanelBody.Controls.Add(_photoCard);

        // Show the right silhouette from the start.
        SetPersonPhoto(null);
    }

    /// <summary>Places the photo box in the region PlacePanes found for it.</summary>
    private void PlacePersonPhoto(Rectangle column)
    {
        // Does nothing until InstallPersonPhoto has created all three controls.
        if (_photoCard is null || _personPhoto is null || _buttonChangePicture is null) return;
        // A region with no width or no height hides the card, for example when the layout found no
        // room for it.
        _photoCard.Visible = column.Width > 0 && column.Height > 0;
        if (!_photoCard.Visible) return;
        _photoCard.Bounds = column;

        // The picture and the button share the column inside a margin.
        int margin = 10;
        // The card keeps a 10 px margin on each side, and the inner size is never less than 1. For
        // a 300×500 column, PlacePhoto gets 280×480. The rectangles it returns are relative to
        // that inner area, so both are shifted by the margin.
        var (photoBounds, buttonBounds) = PeopleFormLayout.PlacePhoto(
            Math.Max(1, column.Width - margin * 2), Math.Max(1, column.Height - margin * 2), 44);
        photoBounds.Offset(margin, margin);
        buttonBounds.Offset(margin, margin);
        _personPhoto.Bounds = photoBounds;
        _buttonChangePicture.Bounds = buttonBounds;
        // Brought to the front so it draws above sibling panes in PanelBody.
        _photoCard.BringToFront();
    }

    /// <summary>
    /// Shows the saved picture, or the silhouette when there isn't one.
    /// The image is read off the UI thread, and only the newest refresh is applied.
    /// </summary>
    private async void ShowPersonPhoto()
    {
        if (_personPhoto is null) return;
        // Each call bumps the counter, and the captured value is checked after the await so only
        // the newest refresh is applied. For example, a read for one person starts at generation 5
        // and the user switches person (generation 6). When the first read finishes, 5 differs
        // from 6 and its result is dropped.
        int generation = ++_photoGeneration;
        // The id is captured before the await so the worker reads the person who was current when
        // this refresh started.
        int personId = _currentPersonId;
        // An unsaved person (id 0 or less) has no stored portrait, so the silhouette is shown
        // without a database read.
        if (personId <= 0)
        {
            SetPersonPhoto(null);
            return;
        }

        byte[]? portrait;
        try
        {
            // The read runs on a pool thread, and ConfigureAwait(true) resumes on the UI thread,
            // which SetPersonPhoto needs because it touches controls.
            portrait = await Task.Run(() => PeopleDatabase.Instance.GetPersonPortrait(personId))
                                  .ConfigureAwait(true);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("People: the photo could not be read for person " + personId + ".", ex);
            // On a failed read the image already in the box stays and the error is only logged.
            return;
        }
        // The form may have closed, or a newer refresh may have started, while the read was
        // running.
        if (IsDisposed || generation != _photoGeneration) return;
        // PhotoFromBytes gives null for missing or unreadable bytes, which SetPersonPhoto turns
        // into the silhouette.
        SetPersonPhoto(PhotoFromBytes(portrait));
    }

    /// <summary>
    /// Opens the camera for this person and saves the picture as the person's portrait.
    /// </summary>
    private void ChangePersonPicture()
    {
        // Portraits are stored against a saved person id, so with none the user is told and
        // nothing opens.
        if (_currentPersonId <= 0)
        {
            OwnedDialog.ShowMessage(this, Strings.Get("People_Photo_NeedPerson"), Strings.Get("People_Photo_Title"),
                MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }

        // The id is captured before the camera dialog so the save goes to the person the user
        // started with, and the check at the end compares against it.
        int personId = _currentPersonId;
        var captured = FormTakePicture.Instance.ShowForCapture(
            this, Camera.CameraPhotoContext.Person());
        // A null capture means no picture came back. If the camera form reports that the user
        // cleared the picture, the removal path runs, and it asks for its own confirmation.
        if (captured is null)
        {
            if (FormTakePicture.Instance.LastCaptureCleared)
                RemovePersonPhoto(personId);
            return;
        }

        byte[]? bytes;
        // The captured image is disposed as soon as it has been encoded; only the JPEG bytes are
        // kept.
        using (captured)
            bytes = PortraitJpeg(captured, personId);
        // Nothing is written to the database when encoding produced no bytes.
        if (bytes is null || bytes.Length == 0)
        {
            SimpleFileLogger.LogWarning("People: the picture for person " + personId + " could not be converted to JPEG.", null);
            return;
        }
        // A false result means the save failed. The user is warned and the box keeps showing what
        // it showed before.
        if (!PeopleDatabase.Instance.UpdatePersonPortrait(personId, bytes))
        {
            SimpleFileLogger.LogWarning("People: the photo could not be saved for person " + personId + " (" + bytes.Length + " bytes JPEG). See the error just before this entry.", null);
            OwnedDialog.ShowMessage(this, Strings.Get("People_Photo_SaveFailed"), Strings.Get("People_Photo_Title"),
                MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }

        // The picture is shown only if the same person is still current. It is decoded from the
        // saved bytes, so the box shows exactly what was stored.
        if (personId == _currentPersonId)
            SetPersonPhoto(PhotoFromBytes(bytes));
    }

    /// <summary>
    /// Clears the person's portrait after the user confirms, and puts the silhouette back.
    /// </summary>
    private void RemovePersonPhoto(int personId)
    {
        // The portrait is read first. When there is none there is nothing to remove, and the
        // display is simply refreshed to the silhouette.
        byte[]? existing = PeopleDatabase.Instance.GetPersonPortrait(personId);
        if (existing is null || existing.Length == 0)
        {
            ShowPersonPhoto();
            return;
        }

        // The name for the prompt comes from the first and last name boxes as typed, with a
        // fallback word when both are blank.
        string name = (TextBoxPersonFirstName.Text + " " + TextBoxPersonLastName.Text).Trim();
        if (name.Length == 0) name = Strings.Get("Household_Unnamed");
        string remove = Strings.Get("People_Photo_RemoveWord");
        string answer = FormPromptResponse.Show(Strings.Get("People_Photo_RemoveTitle"),
            string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.Get("People_Photo_ConfirmRemove"), name),
            remove, false, "",
            Strings.Get("Household_Cancel"), false, "",
            false, this, true, true, "", "", "", "", false, false);
        // Only an exact ordinal match with the remove word goes on; cancelling or any other answer
        // keeps the portrait.
        if (!string.Equals(answer, remove, StringComparison.Ordinal)) return;

        // Passing null clears the stored portrait.
        if (!PeopleDatabase.Instance.UpdatePersonPortrait(personId, null))
        {
            SimpleFileLogger.LogWarning("People: the photo could not be removed for person " + personId + ".", null);
            OwnedDialog.ShowMessage(this, Strings.Get("People_Photo_SaveFailed"), Strings.Get("People_Photo_Title"),
                MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }
        // The display is reloaded from the database rather than set straight to the silhouette, so
        // the box reflects what is actually stored.
        ShowPersonPhoto();
    }

    /// <summary>
    /// Shows what was read, or the silhouette matching this person when there is no photo.
    /// An image of our own is disposed when it is replaced.
    /// </summary>
    private void SetPersonPhoto(Image? image)
    {
        // The method takes ownership of the image it is given, so the image is disposed even when
        // the box does not exist yet.
        if (_personPhoto is null)
        {
            image?.Dispose();
            return;
        }
        Image? previous = _personPhoto.Image;
        // The "owned" tag marks images decoded here. Silhouettes from PersonPlaceholder are never
        // tagged, so this method never disposes them.
        bool previousIsOurs = string.Equals(_personPhoto.Tag as string, "owned", StringComparison.Ordinal);
        // With no image, the silhouette is picked from the gender and birth date currently shown,
        // even if they are not saved yet.
        _personPhoto.Image = image ?? PersonPlaceholder.For(ShownGender(), ShownBirthDate());
        _personPhoto.Tag = image != null ? "owned" : null;
        // The old image is disposed after the new one is assigned, and only if it was owned and is
        // not the object now shown. This way the box never paints a disposed image.
        if (previousIsOurs && !ReferenceEquals(previous, _personPhoto.Image)) previous?.Dispose();
    }

    /// <summary>
    /// Scales the picture to the few kilobytes a card needs and encodes it.
    /// </summary>
    private static byte[]? PortraitJpeg(Image captured, int personId)
    {
        int originalWidth = captured.Width, originalHeight = captured.Height;
        // The longest side is capped at 800 px, and images are never enlarged. A 3000×2000 capture
        // gets scale 800/3000 and becomes 800×533; a 640×480 capture keeps scale 1. Max(1, …)
        // guards against a zero-sized image.
        double scale = Math.Min(1.0, 800d / (double)Math.Max(1, Math.Max(originalWidth, originalHeight)));
        int width = Math.Max(1, (int)Math.Round(originalWidth * scale));
        int height = Math.Max(1, (int)Math.Round(originalHeight * scale));
        // Drawing onto a new bitmap produces a separate image at the target size, whatever the
        // capture's own format.
        using var resized = new Bitmap(width, height);
        using (var graphics = Graphics.FromImage(resized))
        {
            graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
            // The canvas is cleared to white first, so transparent parts of the capture come out
            // white in the JPEG.
            graphics.Clear(Color.White);
            graphics.DrawImage(captured, 0, 0, width, height);
        }

        byte[]? best = null;
        // Qualities are tried from high to low until the encoding fits PortraitTargetBytes. If
        // none fits, the quality-55 result is returned even though it is over the target.
        foreach (long quality in new[] { 85L, 75L, 65L, 55L })
        {
            best = FamilyDatabase.Instance.ImageToByteArray(resized, quality);
            if (best is not null && best.Length <= PortraitTargetBytes) break;
        }
        // The log records the original and scaled sizes and the final byte count, with 0 when
        // encoding returned null.
        SimpleFileLogger.LogInfo("People: picture for person " + personId + " scaled from "
            + originalWidth + "x" + originalHeight + " to " + width + "x" + height + ", "
            + (best?.Length ?? 0) + " bytes JPEG.");
        return best;
    }

    /// <summary>The gender as a word, from the open form, whether or not it is saved yet.</summary>
    private string ShownGender() =>
        (_genderList?.SelectedItem?.ToString() ?? string.Empty) switch
        {
            var g when g == Strings.AddPerson_Male => "Male",
            var g when g == Strings.AddPerson_Female => "Female",
            _ => string.Empty
        };

    /// <summary>
    /// The date counts only when the picker's checkbox is ticked; unticked means unknown. The time
    /// of day is dropped.
    /// </summary>
    private DateTime? ShownBirthDate() =>
        _birthDate is { Checked: true } ? _birthDate.Value.Date : (DateTime?)null;

    /// <summary>
    /// Updates the silhouette after a change of gender or date of birth, unless a photo is shown.
    /// </summary>
    private void RefreshPhotoPlaceholder()
    {
        // A real photo is left alone; only a silhouette is swapped. Silhouettes are not tagged as
        // owned, so replacing one disposes nothing.
        if (_personPhoto is null || string.Equals(_personPhoto.Tag as string, "owned", StringComparison.Ordinal)) return;
        _personPhoto.Image = PersonPlaceholder.For(ShownGender(), ShownBirthDate());
    }

    /// <summary>A bitmap copy, or null when the bytes are not a picture.</summary>
    private static Image? PhotoFromBytes(byte[]? bytes)
    {
        // Missing or empty bytes give null, which callers show as the silhouette.
        if (bytes is null || bytes.Length == 0) return null;
        try
        {
            // Image.FromStream needs its stream for the image's whole lifetime, so a separate
            // Bitmap copy is returned, and the stream and the decoded image are disposed on
            // leaving.
            using var stream = new MemoryStream(bytes);
            using var image = Image.FromStream(stream);
            return new Bitmap(image);
        }
        catch (ArgumentException)
        {
            // Image.FromStream throws ArgumentException for data that is not a valid image. Other
            // exceptions are not caught here.
            return null;
        }
    }

    // Fills the form with invented people for a screen check, so the screenshot
    // shows what the window exists to show.
    private void FillScreenCheckSample()
    {
        // The form's flags are raised before any field is written, and the finally block runs even
        // if a step below throws.
        _suppressDirty = true; _loadingPerson = true; _contact.SuppressLookup = true; _refreshingEveryone = true;
        try
        {
            FitPeopleToWorkingArea();
            var selected = SamplePerson(1, "Helen", "Marlowe", "Helen", "(404) 555-0148", "helen.marlowe@example.com");
            var first = SamplePerson(2, "Ada", "Okonkwo", "Ada", "(404) 555-0199", "ada.okonkwo@example.com");
            var third = SamplePerson(3, "Jon", "Rivera", "Jon", "(404) 555-0172", "jon.rivera@example.com");
            // The selected sample is second in both lists, matching SelectedIndex 1 below, so the
            // combo items, _everyone and _shown line up by index.
            _everyone = new List<PeopleDatabase.Person> { first, selected, third };
            _shown = new List<PeopleDatabase.Person>(_everyone);
            var labels = new object[]
            {
                PersonIdentity.DirectoryLabel(first),
                PersonIdentity.DirectoryLabel(selected),
                PersonIdentity.DirectoryLabel(third)
            };
            ComboItems.Replace(ComboBoxEveryone, labels);
            ComboBoxEveryone.SelectedIndex = 1;
            // The person and family ids are set as if the selected sample had been loaded.
            _currentPersonId = selected.PersonId;
            _familyId = selected.FamilyId;
            TextBoxPersonFirstName.Text = selected.FirstName;
            TextBoxPersonLastName.Text = selected.LastName;
            TextBoxPersonPreferredName.Text = selected.PreferredName;
            TextBoxPersonPhone.Text = selected.CellPhone;
            TextBoxPersonEmail.Text = selected.Email;
            TextBoxPersonStreetAddress.Text = "742 Cedar Hollow Rd";
            TextBoxPersonAptNum.Text = "12";
            TextBoxPersonCity.Text = "Brookfield";
            TextBoxPersonZipCode.Text = "30599";
            _countryStateSelector.SelectCountryAndRegion("United States - US", "Georgia - GA");
            TextBoxPersonComments.Text = "Sample comment for a screen check. Nothing here is stored.\r\n"
                + "Line two keeps the comments box from collapsing.\r\n"
                + "Line three is still fictional Grace Community text.\r\n"
                + "Line four is the last sample line.";
            TextBoxWebsitePassword.Text = "sample-only";
            TextBoxWebsitePasswordConfirm.Text = "sample-only";
            LabelWebsitePasswordStatus.Text = "Sample only. No website password is saved.";
            ShowPhoneHint();
            // The task controls are optional; the sample tasks are added only when all three
            // exist.
            if (_personTaskList is not null && _personTaskStatus is not null && _personTaskAdd is not null)
            {
                _personTaskList.Items.Clear();
                _personTaskList.Items.Add("Call Ada Okonkwo — sample task");
                _personTaskList.Items.Add("Bring a visitor card on Sunday");
                _personTaskStatus.Text = "Two sample tasks. Nothing is saved.";
                _personTaskAdd.Enabled = true;
            }
            ShowScreenCheckClasses();
            if (_middleName is not null)
            {
                _middleName.Text = "Grace";
            }
            ShowBirthDate(new DateTime(1984, 4, 3));
            CheckBoxChurchMember.Checked = true;
            ShowMemberSince(new DateTime(2014, 3, 12));
            // Layout runs last, so sizes account for the sample text just filled in.
            ApplyPeopleScreenLayout();
        }
        finally
        {
            _refreshingEveryone = false; _loadingPerson = false; _suppressDirty = true; _contact.SuppressLookup = true;
        }
    }

    private void ShowScreenCheckClasses()
    {
        // The class panel is optional, and without it no sample classes are shown.
        if (_classAge is null) return;
        // The birth year is counted back from the current year, so the sample person is 42 or 41
        // depending on the date.
        var person = new ClassAgePerson(
            1,
            "Marlowe, Helen",
            new DateTime(DateTime.Today.Year - 42, 4, 3),
            null,
            null,
            null,
            false);
        var classes = new[]
        {
            new ClassAgeOption(1, "Adult Bible Study", 30, 70, true, "Room 12, Grace Hall", "Whitfield, Dana", null, null, "Sundays 9:30"),
            new ClassAgeOption(2, "Welcome Class", 18, 99, true, "Room 4", "Ada Okonkwo", null, null, "Sundays 11:00")
        };
        // One sample person and two class options are passed to the class panel.
        _classAge.ShowPeople(new[] { person }, classes, true, null);
    }

    /// <summary>
    /// Every sample shares family id 1, and the phone number is also used as ListTieBreaker.
    /// </summary>
    private static PeopleDatabase.Person SamplePerson(int id, string first, string last, string preferred, string phone, string email)
    {
        return new PeopleDatabase.Person
        {
            PersonId = id,
            FamilyId = 1,
            FirstName = first,
            LastName = last,
            PreferredName = preferred,
            Gender = string.Empty,
            MaritalStatus = string.Empty,
            Email = email,
            CellPhone = phone,
            Comments = string.Empty,
            ListTieBreaker = phone
        };
    }
    #endregion << Photo >>
    #region << Spouse >>
    // Lines up the detail rows, then adds the Married checkbox, its label, the spouse
    // caption and the spouse name box with its type-ahead picker.

    private void InstallSpousePicker()
    {
        // Without the details panel, none of the spouse controls are created, and every later
        // spouse method returns early.
        if (_moreDetailsPanel is null) return;

        // Controls the designer placed at these left edges move to new columns and widths.
        var leftByIndex = new Dictionary<int, (int Left, int Width)>
        {
            // Keys are the exact left edges the designer gave. A control at left 156 moves to left
            // 124 and becomes 130 px wide, keeping its top and height. A control at any other left
            // edge is not moved.
            [8] = (8, 110), [156] = (124, 130), [344] = (260, 90), [472] = (356, 100), [620] = (462, 150)
        };
        foreach (Control control in _moreDetailsPanel.Controls)
        {
            if (!leftByIndex.TryGetValue(control.Left, out var placement)) continue;
            control.Bounds = new Rectangle(placement.Left, control.Top, placement.Width, control.Height);
        }
        // The locations given here are only a starting point; the code below recomputes them from
        // the preferred sizes.
        _married = new CheckBox
        {
            Name = "_married", Text = Strings.Get("People_Married"),
            Location = new Point(620, 28), AutoSize = true, MinimumSize = new Size(0, 32),
            Font = new Font("Segoe UI", 12F)
        };
        LorleVelToolTips.Set(_married, "People_Married_Tip");
        _marriedTo = new Label
        {
            Name = "_marriedTo", Text = Strings.Get("People_MarriedTo"),
            Location = new Point(714, 28), AutoSize = true, MinimumSize = new Size(0, 32),
            Font = new Font("Segoe UI", 12F), TextAlign = ContentAlignment.MiddleLeft
        };
        LorleVelToolTips.Set(_marriedTo, "People_MarriedTo_Tip");
        _spouseCaption = new Label
        {
            Name = "_spouseCaption", Text = Strings.Get("People_Spouse"),
            Location = new Point(746, 4), AutoSize = true,
            Font = new Font("Segoe UI", 9F), AutoEllipsis = true,
            TextAlign = ContentAlignment.BottomLeft
        };
        LorleVelToolTips.Set(_spouseCaption, "People_SpouseCaption_Tip");
        _spouseName = new TextBox
        {
            Name = "_spouseName", Bounds = new Rectangle(746, 28, 200, 32),
            Font = new Font("Segoe UI", 12F)
        };
        LorleVelToolTips.Set(_spouseName, "People_SpouseName_Tip");
        _moreDetailsPanel.Controls.Add(_married);
        _moreDetailsPanel.Controls.Add(_marriedTo);
        _moreDetailsPanel.Controls.Add(_spouseCaption);
        _moreDetailsPanel.Controls.Add(_spouseName);

        // The checkbox and its label take their preferred sizes, and the caption and
        // the spouse field start right after them.
        _married.Size = _married.PreferredSize;
        // The label starts 2 px to the right of the checkbox, and the caption and field start 4 px
        // after the label.
        _marriedTo.Location = new Point(_married.Right + 2, 28);
        _marriedTo.Size = _marriedTo.PreferredSize;
        int rowLeft = _marriedTo.Right + 4;
        _spouseCaption.Left = rowLeft;
        _spouseName.Left = rowLeft;

        // Narrow the spouse field when the panel has less room, but not to 120 px or less.
        int fieldWidth = _moreDetailsPanel.ClientSize.Width - rowLeft - 4;
        // The field is only ever narrowed. With a client width of 1000 and rowLeft 820, the fit is
        // 176, below 200, so the width becomes 176. With rowLeft 900 the fit is 96, which is 120
        // or less, so the field stays 200 wide.
        if (fieldWidth > 120 && fieldWidth < _spouseName.Width) _spouseName.Width = fieldWidth;

        if (_genderList is not null)
        {
            // A change of gender updates the spouse tooltip hint and lays the row out again.
            _genderList.SelectedIndexChanged += (_, _) =>
            {
                ShowSpouseHint();
            };
        }
        // Unticking Married hides the spouse suggestions.
        _married.CheckedChanged += (_, _) =>
        {
            if (!_married.Checked) _spouseAhead?.Hide();
        };
        // The type-ahead reads the spouse name box, shows its suggestions in PanelBody and offers
        // only people that SpouseFits accepts.
        _spouseAhead = new PersonTypeAhead(_spouseName, PanelBody)
        {
            Filter = SpouseFits
        };
        _spouseAhead.Picked += (_, _) =>
        {
            // A pick without a selected person stores 0. A real pick ticks Married and marks the
            // form dirty.
            _spousePersonId = _spouseAhead.Selected?.PersonId ?? 0;
            if (_spousePersonId > 0 && _married is not null) _married.Checked = true;
            _isDirty = true;
        };
        // Clearing the box resets only the spouse id; Married keeps its state.
        _spouseAhead.Cleared += (_, _) => _spousePersonId = 0;
    }

    /// <summary>
    /// Adds a gender hint to the spouse field's tooltip while the gender is not set,
    /// resets the caption when no couple is loaded, and lays the row out again.
    /// </summary>
    private void ShowSpouseHint()
    {
        if (_spouseName is null) return;
        // The gender is read from the form's combo, not from the saved record.
        bool genderUnknown = OwnGenderLetter().Length == 0;
        // With no gender set, a hint in the UI language is appended to the tooltip. Otherwise the
        // plain tooltip is restored.
        if (genderUnknown)
            LorleVelToolTips.SetWords(_spouseName, Strings.Get("People_SpouseName_Tip") + " " + GenderHint());
        else
            LorleVelToolTips.Set(_spouseName, "People_SpouseName_Tip", true);
        // The caption is reset only when no couple is loaded, so an anniversary caption set by
        // ShowSpouse survives.
        if (_spouseCaption is not null && _loadedCouple is null) _spouseCaption.Text = Strings.Get("People_Spouse");
        LayOutSpouseRow();
    }

    // Places the checkbox, its label, the caption above them and the spouse field after them,
    // keeping the field's right edge.
    private void LayOutSpouseRow()
    {
        if (_married is null || _marriedTo is null || _spouseName is null || _moreDetailsPanel is null) return;
        // Looks in the panel for a control named ButtonMic followed by the field's name. It may
        // not exist, and the last step depends on whether it does.
        var mic = _moreDetailsPanel.Controls["ButtonMic" + _spouseName.Name];
        // The field's current right edge is remembered before anything moves, so the field grows
        // or shrinks leftward and keeps its right end.
        int rightLimit = _spouseName.Right;
        // Release the maximum sizes so the checkbox and the label take their full widths.
        _married.MaximumSize = Size.Empty;
        _married.Size = _married.PreferredSize;
        _marriedTo.MaximumSize = Size.Empty;
        _marriedTo.AutoSize = true;
        // The label is measured with 8 px of slack, then AutoSize is turned off so the bounds set
        // next hold. The label is at least 24 px wide and at least as tall as the checkbox.
        int labelWidth = TextRenderer.MeasureText(_marriedTo.Text, _marriedTo.Font).Width + 8;
        _marriedTo.AutoSize = false;
        _marriedTo.Bounds = new Rectangle(_married.Right + 4, _married.Top, Math.Max(labelWidth, 24),
            Math.Max(_married.Height, _marriedTo.PreferredSize.Height));
        int fieldLeft = _marriedTo.Right + 4;
        if (_spouseCaption is not null)
        {
            _spouseCaption.AutoSize = false;
            _spouseCaption.AutoEllipsis = false;
            _spouseCaption.MaximumSize = Size.Empty;
            var wanted = TextRenderer.MeasureText(_spouseCaption.Text, _spouseCaption.Font,
                new Size(int.MaxValue, int.MaxValue),
                TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine);
            // The caption sits above the field, left-aligned with the checkbox. It is at least 16
            // px tall, and its top is never above 2 px.
            int height = Math.Max(16, wanted.Height + 2);
            int caption_top = Math.Max(2, _spouseName.Top - height - 1);
            int left = _married.Left;
            int maximum = Math.Max(40, _moreDetailsPanel.ClientSize.Width - 8 - left);
            // The width is the measured text plus 8, at least 48, and capped by the room to the
            // panel edge, which is never taken as less than 40. A 60 px text gets 68 px, but with
            // a 300 px panel and left 250 the cap is 42.
            int width = Math.Min(maximum, Math.Max(48, wanted.Width + 8));
            _spouseCaption.Bounds = new Rectangle(left, caption_top, width, height);
        }
        if (mic is null)
        {
            // Without the microphone control, the field runs from just after the label to the
            // remembered right edge and is at least 80 px wide.
            _spouseName.SetBounds(fieldLeft, _spouseName.Top, Math.Max(80, rightLimit - fieldLeft),
                _spouseName.Height);
            return;
        }
        // With the microphone control, the field is at least 120 px wide.
        int reach = Math.Max(120, rightLimit - fieldLeft);
        _spouseName.SetBounds(fieldLeft, _spouseName.Top, reach, _spouseName.Height);
        if (_spouseName.Left < fieldLeft + 40) _spouseName.SetBounds(fieldLeft, _spouseName.Top, reach - 1, _spouseName.Height);
    }

    private static string GenderHint()
    {
        // The two-letter UI language selects the hint, and any language not listed gets the
        // English text.
        string two = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
        return two switch
        {
            "es" => "Elija el género para escoger cónyuge",
            "pt" => "Defina o gênero para escolher o cônjuge",
            "ko" => "배우자를 고르려면 성별을 정하세요",
            _ => "Set Gender to pick a spouse"
        };
    }

    /// <summary>Whether a person may be picked as spouse: not the person shown, and not of the
    /// same gender when both genders are known.</summary>
    private bool SpouseFits(PeopleDatabase.Person p)
    {
        // The shown person is excluded only when they have a saved id; on an unsaved form, no one
        // is excluded by id.
        if (p.PersonId == _currentPersonId && _currentPersonId > 0) return false;
        string own = OwnGenderLetter();
        string theirs = PrineZoDatabase.GenderLetter(p.Gender);
        // With own "M" and theirs "F" the person fits; "M" with "M" is rejected; if either side is
        // blank the person fits.
        return own.Length == 0 || theirs.Length == 0 || own != theirs;
    }

    /// <summary>
    /// Shows an information box owned by this form, titled with the Married label's text.
    /// </summary>
    private void ShowSpouseNote(string message) =>
        MessageBox.Show(this, message, Strings.Get("People_Married"), MessageBoxButtons.OK, MessageBoxIcon.Information);

    /// <summary>
    /// The only letters this returns are M and F; SpouseFits compares them with
    /// PrineZoDatabase.GenderLetter's result for the candidate.
    /// </summary>
    private string OwnGenderLetter() =>
        (_genderList?.SelectedItem?.ToString() ?? string.Empty) switch
        {
            var g when g == Strings.AddPerson_Male => "M",
            var g when g == Strings.AddPerson_Female => "F",
            _ => string.Empty
        };

    private void ShowSpouse(int personId)
    {
        // Clearing first means a person without a couple record ends with an empty, unticked row.
        ClearSpouse();
        if (_married is null || _spouseName is null || _spouseAhead is null || personId <= 0) return;
        _loadedCouple = PrineZoDatabase.Instance.GetCoupleForPerson(personId);
        if (_loadedCouple is null) return;
        bool asMale = _loadedCouple.HusbandPersonId == personId;   // any other value reads as female
        // The spouse's id and first name are taken from the side of the couple record opposite the
        // shown person.
        _spousePersonId = asMale ? _loadedCouple.WifePersonId : _loadedCouple.HusbandPersonId;
        string name = asMale ? _loadedCouple.WifeFirstName : _loadedCouple.HusbandFirstName;
        _married.Checked = true;
        // The first name is shown at once without a linked person, so a spouse who is not in the
        // database (id 0) still has a name in the box.
        _spouseAhead.SetPerson(null, name);

        // Show the spouse's full name when the spouse is in the database.
        if (_spousePersonId > 0)
        {
            // When the lookup returns a real record (id above 0), the box gets the linked person
            // and the full name.
            var spouse = PeopleDatabase.Instance.GetPersonById(_spousePersonId);
            if (spouse.PersonId > 0)
                _spouseAhead.SetPerson(spouse, (spouse.FirstName + " " + spouse.LastName).Trim());
        }
        // The caption carries the anniversary when the couple has one.
        if (_spouseCaption is not null && _loadedCouple.AnniversaryDate is { } anniversary)
        {
            // The caption shows the anniversary. It stays because ShowSpouseHint resets the
            // caption only when no couple is loaded.
            _spouseCaption.Text = string.Format(Strings.Get("People_SpouseWithDate"), PrineZoDatabase.AnniversaryText(anniversary));
        }
    }

    private void ClearSpouse()
    {
        // The couple is dropped first, so ShowSpouseHint at the end restores the plain caption.
        _loadedCouple = null;
        _spousePersonId = 0;
        // Unticking Married also fires CheckedChanged, which hides any open suggestions.
        if (_married is not null) _married.Checked = false;
        _spouseAhead?.SetPerson(null, string.Empty);
        if (_spouseCaption is not null) _spouseCaption.Text = Strings.Get("People_Spouse");
        // Re-applies the gender hint to the tooltip and lays the spouse row out again.
        ShowSpouseHint();
    }
    #endregion << Spouse >>
}
