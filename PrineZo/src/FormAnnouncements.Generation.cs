/*
 * Builds the recurring announcement slides in an open PowerPoint deck and sizes, places and fills
 * their text frames. The main method runs security, military, trustees, staff, custom team and
 * church-contact steps in that order. Each step either reuses a template slide it finds by wording
 * or inserts a new slide after the calendar slides. A true flag from an earlier step pushes later
 * insert positions one slide down. Shared helpers insert, paint, tag and fill slides and release
 * every COM object they take. A separate method opens a saved deck, rewrites one slide's text and
 * saves it.
 */
using System.Runtime.InteropServices;
using PpSlideLayout = Microsoft.Office.Interop.PowerPoint.PpSlideLayout;
using MsoTriState = Microsoft.Office.Core.MsoTriState;
using PpApplication = Microsoft.Office.Interop.PowerPoint.Application;
using PpParagraphAlignment = Microsoft.Office.Interop.PowerPoint.PpParagraphAlignment;
using PpPresentation = Microsoft.Office.Interop.PowerPoint.Presentation;
using PpShape = Microsoft.Office.Interop.PowerPoint.Shape;
using PpSlide = Microsoft.Office.Interop.PowerPoint.Slide;

namespace PrineZo;

public partial class FormAnnouncements : Form
{
    private async Task ApplyMilitaryAndChurchContact(PpPresentation pptPresentation, DateTime announcementDate, int insertedSlides)
    {
        // Recurring slides the operator turned OFF on the preview are left out of the deck.
        var includeSecurity = TeamSlideOn("security");
        var includeMilitary = TeamSlideOn("military");
        var includeTrustees = TeamSlideOn("trustees");
        var includeStaff = TeamSlideOn("staff");
        var includeChurchContact = AnnouncementPreviewPlan.Includes(_previewSlides, "church-contact");
        // These four flags are the only record of how many slides sit ahead of each later insert
        // point, so each later Apply call must receive every flag set before it.
        var securityInserted = false;
        var militaryInserted = false;
        var trusteesInserted = false;
        var staffInserted = false;
        var insertedCustomTeamSlides = 0;

        // Each step below edits the still-open deck and then pauses for the operator to
        // review the slide. A review that is not confirmed stops the remaining steps.
        if (includeSecurity)
        {
            // The review callback reruns the same apply call with the same captured arguments. Its
            // return value is discarded, so securityInserted keeps the result of this first run.
            securityInserted = ApplySecuritySlide(pptPresentation, announcementDate, insertedSlides);
            if (!await ReviewKeyAsync(pptPresentation, "security",
                () => { ApplySecuritySlide(pptPresentation, announcementDate, insertedSlides); return Task.CompletedTask; })) return;
        }

        if (includeMilitary)
        {
            militaryInserted = ApplyMilitarySlide(pptPresentation, announcementDate, insertedSlides, securityInserted);
            if (!await ReviewKeyAsync(pptPresentation, "military",
                () => { ApplyMilitarySlide(pptPresentation, announcementDate, insertedSlides, securityInserted); return Task.CompletedTask; })) return;
        }

        if (includeTrustees)
        {
            // Trustees come before staff, so false is passed for trusteesInserted here. Only the
            // staff call below is shifted by a trustee slide.
            trusteesInserted = ApplyRosterSlide(pptPresentation, RecurringSlideKind.Trustees, insertedSlides, securityInserted, militaryInserted, false);
            if (!await ReviewKeyAsync(pptPresentation, "trustees",
                () => { ApplyRosterSlide(pptPresentation, RecurringSlideKind.Trustees, insertedSlides, securityInserted, militaryInserted, false); return Task.CompletedTask; })) return;
        }

        if (includeStaff)
        {
            staffInserted = ApplyRosterSlide(pptPresentation, RecurringSlideKind.Staff, insertedSlides, securityInserted, militaryInserted, trusteesInserted);
            if (!await ReviewKeyAsync(pptPresentation, "staff",
                () => { ApplyRosterSlide(pptPresentation, RecurringSlideKind.Staff, insertedSlides, securityInserted, militaryInserted, trusteesInserted); return Task.CompletedTask; })) return;
        }

        // Custom team slides run their own review loop. They report cancellation through
        // _reviewCancelled instead of a return value, which is why the flag is checked right
        // after.
        insertedCustomTeamSlides = await ApplyCustomTeamSlides(pptPresentation, announcementDate, insertedSlides,
            securityInserted, militaryInserted, trusteesInserted, staffInserted);
        if (_reviewCancelled) return;

        if (includeChurchContact)
        {
            // Counts the slides added after the nursery area. For example, if security and staff
            // were inserted but military and trustees came from the template, and two custom teams
            // were added, afterNursery is 1 + 0 + 0 + 1 + 2 = 4.
            var afterNursery = (securityInserted ? 1 : 0) + (militaryInserted ? 1 : 0) + (trusteesInserted ? 1 : 0) + (staffInserted ? 1 : 0) + insertedCustomTeamSlides;
            ApplyChurchContactSlide(pptPresentation, afterNursery, insertedSlides);
            if (!await ReviewKeyAsync(pptPresentation, "church-contact",
                () => { ApplyChurchContactSlide(pptPresentation, afterNursery, insertedSlides); return Task.CompletedTask; })) return;
        }

        // Finish on the news slide.
        await ReviewKeyAsync(pptPresentation, "news", null);
    }

    // User-built teams added through the Teams ministry, placed after the recurring slides
    // that were inserted above.
    private async Task<int> ApplyCustomTeamSlides(PpPresentation pptPresentation, DateTime announcementDate, int insertedSlides,
        bool securityInserted, bool militaryInserted, bool trusteesInserted, bool staffInserted)
    {
        List<TeamsDatabase.CustomSlide> teams;
        // A failed read is logged and treated as zero teams, so the church-contact and news steps
        // still run.
        try { teams = TeamsDatabase.Instance.CustomSlidesForMonth(announcementDate.Year, announcementDate.Month); }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Could not read custom team slides.", ex);
            return 0;
        }

        // Starts right after the recurring slides. For example, if AfterCalendarInsert returns 12
        // and security was inserted but military was reused from the template, the first custom
        // slide goes at 12 + 1 + 1 = 14.
        var insertAt = RecurringSlideRegistry.AfterCalendarInsert(9, insertedSlides) + 1;
        if (securityInserted) insertAt++;
        if (militaryInserted) insertAt++;
        if (trusteesInserted) insertAt++;
        if (staffInserted) insertAt++;

        var inserted = 0;
        foreach (var team in teams)
        {
            var key = TeamCatalog.PreviewKey(team.TeamId);
            // Teams with no preview key or a blank body are skipped without taking a position, so
            // the next team uses the same insertAt.
            if (key.Length == 0 || string.IsNullOrWhiteSpace(team.Body)) continue;
            if (!AnnouncementPreviewPlan.Includes(_previewSlides, key)) continue;

            // The clamp is redone on every pass because each insert grows Slides.Count. A position
            // past the end becomes Count + 1, which appends the slide.
            if (insertAt < 1) insertAt = 1;
            if (insertAt > pptPresentation.Slides.Count + 1) insertAt = pptPresentation.Slides.Count + 1;

            InsertCenteredTextSlide(pptPresentation, insertAt, team.Name, team.Body);
            PaintInsertedSlide(pptPresentation, insertAt);
            TagSlideKey(pptPresentation, insertAt, key);

            if (!await ReviewKeyAsync(pptPresentation, key, null))
            {
                // Returns the number inserted so far, including the slide that was just shown. The
                // caller reads _reviewCancelled to stop the remaining steps.
                _reviewCancelled = true;
                return inserted;
            }

            // Each next team goes directly after the previous one, so teams keep the order
            // returned by the database.
            insertAt++;
            inserted++;
        }

        return inserted;
    }

    // The security slide goes into the template's own security slide when it has one and is
    // otherwise inserted after the calendar slides.
    private bool ApplySecuritySlide(PpPresentation pptPresentation, DateTime announcementDate, int insertedSlides)
    {
        var content = SecuritySlide(announcementDate);
        var existing = FindSlide(pptPresentation, RecurringSlideRegistry.SecurityMarkers);
        // FindSlide returns 1-based slide numbers and 0 when nothing matches. A found slide gets
        // the body text only, and the method returns false because the deck gained no slide.
        if (existing > 0)
        {
            WriteTemplateSlideText(pptPresentation, existing, content.Body, TemplateTextSpot.Center);
            TagSlideKey(pptPresentation, existing, "security");
            return false;
        }

        // The clamp bounds are 1 through Count + 1. For example, in a 10-slide deck a computed
        // position of 15 becomes 11, which appends the slide at the end.
        var insertAt = RecurringSlideRegistry.AfterCalendarInsert(9, insertedSlides) + 1;
        if (insertAt < 1) insertAt = 1;
        if (insertAt > pptPresentation.Slides.Count + 1) insertAt = pptPresentation.Slides.Count + 1;
        InsertCenteredTextSlide(pptPresentation, insertAt, content.Title, content.Body);
        PaintInsertedSlide(pptPresentation, insertAt);
        TagSlideKey(pptPresentation, insertAt, "security");
        return true;
    }

    private static RecurringSlideContent SecuritySlide(DateTime announcementDate)
    {
        var servers = SecurityScheduleDatabase.Instance.GetServersForMonth(announcementDate.Year, announcementDate.Month);
        var sources = new List<SecuritySlideSource>();
        // A null result leaves the source list empty, and the registry still builds content for
        // the month.
        if (servers != null)
        {
            foreach (var server in servers)
            {
                sources.Add(new SecuritySlideSource
                {
                    ServiceDate = server.ServiceDate,
                    PersonId = server.PersonId,
                    SortOrder = server.SortOrder,
                    Name = server.Name,
                    Post = server.Post
                });
            }
        }

        return RecurringSlideRegistry.Security(sources, announcementDate.Year, announcementDate.Month,
            AnnouncementSlideNotesDatabase.Instance.Read("security"), RecurringSlideLabels.Current);
    }

    private bool ApplyMilitarySlide(PpPresentation pptPresentation, DateTime announcementDate, int insertedSlides, bool securityInserted)
    {
        var members = MilitaryMembersDatabase.Instance.GetSlideMembers();
        var sources = new List<MilitarySlideSource>();
        if (members != null)
        {
            foreach (var member in members)
            {
                sources.Add(new MilitarySlideSource
                {
                    Id = member.Id,
                    Name = string.IsNullOrWhiteSpace(member.SlideName) ? member.DisplayName : member.SlideName,
                    Branch = member.Branch,
                    Rank = member.Rank,
                    Relationship = member.RelationshipNote,
                    ShowOnSlide = member.ShowOnSlide,
                    EndDate = member.EndDate,
                    SortOrder = member.SortOrder
                });
            }
        }

        var content = RecurringSlideRegistry.Military(sources, announcementDate, RecurringSlideLabels.Current);
        var existing = FindSlide(pptPresentation, RecurringSlideRegistry.MilitaryMarkers);
        if (existing > 0)
        {
            WriteTemplateSlideText(pptPresentation, existing, content.Body, TemplateTextSpot.Center);
            TagSlideKey(pptPresentation, existing, "military");
            return false;
        }

        var insertAt = RecurringSlideRegistry.AfterCalendarInsert(9, insertedSlides) + 1;
        // Security is the only recurring slide that can precede military, so it is the only flag
        // that shifts this position.
        if (securityInserted) insertAt++;
        if (insertAt < 1) insertAt = 1;
        if (insertAt > pptPresentation.Slides.Count + 1) insertAt = pptPresentation.Slides.Count + 1;
        InsertCenteredTextSlide(pptPresentation, insertAt, content.Title, content.Body);
        PaintInsertedSlide(pptPresentation, insertAt);
        TagSlideKey(pptPresentation, insertAt, "military");
        return true;
    }

    private bool ApplyRosterSlide(PpPresentation pptPresentation, RecurringSlideKind kind, int insertedSlides,
        bool securityInserted, bool militaryInserted, bool trusteesInserted)
    {
        // Trustees and staff share one path. The kind picks the content builder, the tag key and
        // the template markers together, so these three always match.
        var isStaff = kind == RecurringSlideKind.Staff;
        var content = isStaff ? StaffSlide() : TrusteeSlide();
        var key = isStaff ? "staff" : "trustees";
        var markers = isStaff ? RecurringSlideRegistry.StaffMarkers : RecurringSlideRegistry.TrusteeMarkers;
        var existing = FindSlide(pptPresentation, markers);
        if (existing > 0)
        {
            WriteTemplateSlideText(pptPresentation, existing, content.Body, TemplateTextSpot.Center);
            TagSlideKey(pptPresentation, existing, key);
            return false;
        }

        var insertAt = RecurringSlideRegistry.AfterCalendarInsert(9, insertedSlides) + 1;
        if (securityInserted) insertAt++;
        if (militaryInserted) insertAt++;
        // Only the staff slide moves past a newly inserted trustee slide. The trustee call ignores
        // its own flag.
        if (isStaff && trusteesInserted) insertAt++;
        if (insertAt < 1) insertAt = 1;
        if (insertAt > pptPresentation.Slides.Count + 1) insertAt = pptPresentation.Slides.Count + 1;
        InsertCenteredTextSlide(pptPresentation, insertAt, content.Title, content.Body);
        PaintInsertedSlide(pptPresentation, insertAt);
        TagSlideKey(pptPresentation, insertAt, key);
        return true;
    }

    private static RecurringSlideContent TrusteeSlide()
    {
        var sources = new List<RosterSlideSource>();
        foreach (var (person, trustee) in new TrusteesDatabase().GetActiveTrustees())
        {
            sources.Add(new RosterSlideSource
            {
                PersonId = person.PersonId,
                Name = $"{person.FirstName} {person.LastName}".Trim(),
                Role = trustee.Position
            });
        }

        return RecurringSlideRegistry.RoleList(RecurringSlideKind.Trustees, sources,
            AnnouncementSlideNotesDatabase.Instance.Read("trustees"), RecurringSlideLabels.Current);
    }

    private static RecurringSlideContent StaffSlide()
    {
        var sources = new List<RosterSlideSource>();
        foreach (var (person, staff) in new StaffDatabase().GetActiveStaff())
        {
            sources.Add(new RosterSlideSource
            {
                PersonId = person.PersonId,
                Name = $"{person.FirstName} {person.LastName}".Trim(),
                Role = staff.Position ?? string.Empty
            });
        }

        return RecurringSlideRegistry.RoleList(RecurringSlideKind.Staff, sources,
            AnnouncementSlideNotesDatabase.Instance.Read("staff"), RecurringSlideLabels.Current);
    }

    /// <summary>The church-contact slide: the stay-in-touch title with the website and phone.</summary>
    private static RecurringSlideContent ChurchContactSlide()
    {
        var website = string.Empty;
        var phone = string.Empty;
        // Any failure while reading either value clears both of them, so a website read before the
        // failure is dropped too.
        try
        {
            website = ChurchTenantService.Instance.PreferredWebsiteUrl ?? string.Empty;
            phone = FormApplicationSettings.Instance.UserSettings?.MinistryPhone ?? string.Empty;
        }
        catch (Exception)
        {
            website = string.Empty;
            phone = string.Empty;
        }
        return RecurringSlideRegistry.ChurchContact(website, phone, RecurringSlideLabels.Current);
    }

    private void ApplyChurchContactSlide(PpPresentation pptPresentation, int slidesInsertedAfterNursery, int insertedSlides)
    {
        var content = ChurchContactSlide();
        var existing = FindSlide(pptPresentation, RecurringSlideRegistry.ChurchContactMarkers);
        // A template slide found by its wording takes priority. Otherwise the registry computes
        // the position from the calendar insert count and the number of slides added after the
        // nursery.
        var insertedIndex = existing > 0
            ? existing
            : RecurringSlideRegistry.ChurchContactIndex(insertedSlides, slidesInsertedAfterNursery);
        // An index outside the deck makes the step do nothing. Neither a picture nor text is
        // written.
        if (insertedIndex < 1 || insertedIndex > pptPresentation.Slides.Count)
        {
            return;
        }

        // Prefer a generated picture built from the saved or chosen screenshot. When the
        // picture cannot be written or used, the slide's text is filled in instead.
        var screenshot = AnnouncementSlideNotesDatabase.Instance.Read("church-contact")
            .GetValueOrDefault("screenshot");
        // A media item chosen on the preview overrides the saved screenshot, but only when
        // exporting it yields a non-blank path.
        if (AnnouncementPreviewPlan.MediaFor(_previewSlides, "church-contact") is { } mediaId)
        {
            var pasted = ExportMediaPicture(mediaId);
            if (!string.IsNullOrWhiteSpace(pasted)) screenshot = pasted;
        }

        // The Guid in "N" format is 32 hex digits, so each run writes to its own temp file name.
        var png = Path.Combine(Path.GetTempPath(), "LorleVelChurchContact-" + Guid.NewGuid().ToString("N") + ".png");
        // The text fallback runs when either the picture cannot be written or it cannot be placed
        // on the slide. Because of the short-circuit, placing is never attempted if writing
        // failed.
        if (ChurchContactArt.TryWrite(screenshot, content, png)
            && TryUseGeneratedPictureAsSlide(pptPresentation, insertedIndex, png))
        {
            return;
        }

        WriteTemplateSlideText(pptPresentation, insertedIndex, content.Body, TemplateTextSpot.Center);
    }

    // Template slides are matched to a recurring item by their own wording rather than a position
    // number. Returns the first slide whose text matches the markers, or 0 when the template
    // does not carry that slide at all.
    private static int FindSlide(PpPresentation pptPresentation, IReadOnlyList<string> markers)
    {
        // Slides are scanned from 1 upward, so the lowest-numbered matching slide wins when
        // several match.
        for (var slideNumber = 1; slideNumber <= pptPresentation.Slides.Count; slideNumber++)
        {
            PpSlide? slide = null;
            try
            {
                slide = pptPresentation.Slides[slideNumber];
                if (RecurringSlideRegistry.MatchesMarker(ReadSlideText(slide), markers)) return slideNumber;
            }
            catch (COMException)
            {
                // A slide that cannot be read is skipped, and the finally block still releases it
                // before the next slide is tried.
                continue;
            }
            finally
            {
                if (slide != null) Marshal.ReleaseComObject(slide);
            }
        }

        return 0;
    }

    // Gives the slide the announcement page colour as its own solid background.
    private static void PaintInsertedSlide(PpPresentation pptPresentation, int slideNumber)
    {
        // An out-of-range number is ignored quietly, and any COM error below also leaves the slide
        // with its current background.
        if (slideNumber < 1 || slideNumber > pptPresentation.Slides.Count) return;
        PpSlide? slide = null;
        try
        {
            slide = pptPresentation.Slides[slideNumber];
            // Master-background following has to be switched off first. Otherwise the slide keeps
            // showing the master's background regardless of the fill set below.
            slide.FollowMasterBackground = MsoTriState.msoFalse;
            // ToOle turns the colour into the OLE integer form that the RGB property takes.
            slide.Background.Fill.ForeColor.RGB = System.Drawing.ColorTranslator.ToOle(AnnouncementTheme.Page);
            slide.Background.Fill.Solid();
        }
        catch (COMException)
        {
        }
        finally
        {
            if (slide != null) Marshal.ReleaseComObject(slide);
        }
    }

    // Joins the lines that actually have content, trimmed, so a slide with a missing detail still
    // shows everything that is known.
    private static string JoinSlideLines(params string[] lines)
        => string.Join("\n", lines.Where(line => !string.IsNullOrWhiteSpace(line)).Select(line => line.Trim()));

    // Writes announcement text into a slide already provided by the church's PowerPoint
    // template instead of inserting a new slide on top of it. The text frame is chosen by
    // the requested spot and kept within the slide edges before the text is written.
    private void WriteTemplateSlideText(PpPresentation pptPresentation, int slideNumber, string text, TemplateTextSpot spot)
    {
        if (slideNumber < 1 || slideNumber > pptPresentation.Slides.Count)
        {
            // Problems are reported through Instance.Ask and the step returns without throwing, so
            // the rest of the generation continues.
            Instance.Ask("PowerPoint Slide Missing", $"Slide {slideNumber} does not exist. The deck has {pptPresentation.Slides.Count} slide(s).");
            return;
        }

        PpSlide? slide = null;
        PpShape? textShape = null;
        try
        {
            slide = pptPresentation.Slides[slideNumber];
            var slideWidth = pptPresentation.PageSetup.SlideWidth;
            var slideHeight = pptPresentation.PageSetup.SlideHeight;
            textShape = SelectTemplateTextFrame(slide, slideWidth, slideHeight, spot);
            if (textShape == null)
            {
                Instance.Ask("PowerPoint Slide Error", $"No text box was found on slide {slideNumber}.");
                return;
            }

            // Failing to move or resize the frame does not block the write. The text still goes
            // into the frame where it already is.
            try
            {
                KeepShapeInsideSlide(textShape, slideWidth, slideHeight);
            }
            catch (COMException)
            {
            }

            ApplyCenteredText(textShape, text);
        }
        finally
        {
            if (textShape != null) Marshal.ReleaseComObject(textShape);
            if (slide != null) Marshal.ReleaseComObject(slide);
        }
    }

    private static void InsertCenteredTextSlide(PpPresentation pptPresentation, int insertAt, string title, string body)
    {
        PpSlide? inserted = null;
        try
        {
            // The text layout gives a title placeholder and a body placeholder. Shapes are
            // 1-based, so shape 1 gets the title and shape 2 gets the body.
            inserted = pptPresentation.Slides.Add(insertAt, PpSlideLayout.ppLayoutText);
            var slideWidth = pptPresentation.PageSetup.SlideWidth;
            var slideHeight = pptPresentation.PageSetup.SlideHeight;
            // If the layout yields fewer shapes, the missing parts are skipped rather than
            // failing.
            if (inserted.Shapes.Count >= 1)
            {
                WriteLayoutFrame(inserted.Shapes[1], title, slideWidth, slideHeight);
            }

            if (inserted.Shapes.Count >= 2)
            {
                WriteLayoutFrame(inserted.Shapes[2], body, slideWidth, slideHeight);
            }
        }
        finally
        {
            if (inserted != null) Marshal.ReleaseComObject(inserted);
        }
    }

    private static void WriteLayoutFrame(PpShape shape, string text, float slideWidth, float slideHeight)
    {
        try
        {
            // As with template slides, a COM error while repositioning is ignored so the text is
            // still written.
            KeepShapeInsideSlide(shape, slideWidth, slideHeight);
        }
        catch (COMException)
        {
        }

        ApplyCenteredText(shape, text);
    }

    private static void ApplyCenteredText(PpShape shape, string text)
    {
        var textFrame = shape.TextFrame;
        textFrame.WordWrap = MsoTriState.msoTrue;
        // Auto-sizing is turned off so the frame keeps the size KeepShapeInsideSlide gave it. Long
        // text wraps inside the frame instead of growing past the slide edge.
        textFrame.AutoSize = Microsoft.Office.Interop.PowerPoint.PpAutoSize.ppAutoSizeNone;
        var textRange = textFrame.TextRange;
        // Null text is written as empty, which clears whatever the frame held before.
        textRange.Text = text ?? string.Empty;
        textRange.ParagraphFormat.Alignment = PpParagraphAlignment.ppAlignCenter;
    }

    private static PpShape? SelectTemplateTextFrame(PpSlide slide, float slideWidth, float slideHeight, TemplateTextSpot spot)
    {
        var candidates = new List<PpShape>();
        foreach (PpShape shape in slide.Shapes)
        {
            if (shape.HasTextFrame == MsoTriState.msoTrue)
            {
                candidates.Add(shape);
            }
        }

        if (candidates.Count == 0) return null;
        // With a single text frame there is nothing to choose, so the requested spot is ignored.
        if (candidates.Count == 1) return candidates[0];

        // On a two-column slide the right-hand column is the one furthest right, however the
        // boxes happen to be ordered.
        if (spot == TemplateTextSpot.CenterRight)
        {
            return candidates.OrderByDescending(shape => shape.Left + shape.Width / 2).First();
        }

        if (spot == TemplateTextSpot.Center)
        {
            // Prefer the boxes in the lower part of the slide, below a title.
            var lower = candidates.Where(shape => shape.Top >= slideHeight * 0.35f).ToList();
            var preferred = lower.Count > 0 ? lower : candidates;
            // Among the preferred frames, the one whose horizontal centre is nearest the slide
            // centre wins. Ties go to the larger area.
            return preferred.OrderBy(shape => Math.Abs(shape.Left + shape.Width / 2 - slideWidth / 2))
                .ThenByDescending(shape => shape.Width * shape.Height)
                .First();
        }
        // Any other spot picks the frame whose centre is closest to the slide centre in both
        // directions, using squared distance.
        return candidates.OrderBy(shape =>
        {
            var dx = shape.Left + shape.Width / 2 - slideWidth / 2;
            var dy = shape.Top + shape.Height / 2 - slideHeight / 2;
            return dx * dx + dy * dy;
        }).First();
    }

    private static void KeepShapeInsideSlide(PpShape shape, float slideWidth, float slideHeight)
    {
        // This keeps an 18-point margin on every side, but never shrinks a frame below 40 by 24
        // points. For example, a 720-point-wide slide allows a width of at most 684.
        var maxWidth = Math.Max(40, slideWidth - 36f);
        var maxHeight = Math.Max(24, slideHeight - 36f);
        if (shape.Width > maxWidth) shape.Width = maxWidth;
        if (shape.Height > maxHeight) shape.Height = maxHeight;
        if (shape.Left < 18f) shape.Left = 18f;
        if (shape.Top < 18f) shape.Top = 18f;
        // The frame is shifted left rather than shrunk. For example, on a 720-point-wide slide,
        // Left 600 with Width 200 ends at 800, which is past 702, so Left becomes max(18, 702 -
        // 200) = 502.
        if (shape.Left + shape.Width > slideWidth - 18f) shape.Left = Math.Max(18f, slideWidth - 18f - shape.Width);
        if (shape.Top + shape.Height > slideHeight - 18f) shape.Top = Math.Max(18f, slideHeight - 18f - shape.Height);
    }

    private void ReportCreateProgress(int value)
    {
        // A call from another thread is re-posted to the UI thread. Before the handle exists
        // InvokeRequired is false, so the bar is set directly.
        if (IsHandleCreated && InvokeRequired)
        {
            try
            {
                BeginInvoke(() => ReportCreateProgress(value));
                return;
            }
            catch (InvalidOperationException)
            {
                // If BeginInvoke throws InvalidOperationException, that progress update is
                // dropped.
                return;
            }
        }

        // The value is clamped to the bar's range, so out-of-range values cannot throw when
        // assigned.
        if (value < ProgressBarCreateAnnouncements.Minimum) value = ProgressBarCreateAnnouncements.Minimum;
        if (value > ProgressBarCreateAnnouncements.Maximum) value = ProgressBarCreateAnnouncements.Maximum;
        ProgressBarCreateAnnouncements.Value = value;
        ProgressBarCreateAnnouncements.Visible = true;
        ProgressBarCreateAnnouncements.Refresh();
    }

    private void HideCreateProgress()
    {
        ProgressBarCreateAnnouncements.Value = ProgressBarCreateAnnouncements.Minimum;
        ProgressBarCreateAnnouncements.Visible = false;
    }

    public void SetSlideTextBoxText(string pptFilePath, int slideNumber, string newText)
    {
        if (string.IsNullOrWhiteSpace(pptFilePath) || !File.Exists(pptFilePath))
        {
            Instance.Ask("PowerPoint File Not Found", "The PowerPoint file was not found.");
            return;
        }

        PpApplication? app = null;
        PpPresentation? pptPresentation = null;
        PpSlide? slide = null;
        PpShape? textShape = null;

        try
        {
            app = GeneratedDeckBuilder.OpenApplication();
            // The three msoFalse arguments open the file writable, as a titled presentation, and
            // without a window.
            pptPresentation = app.Presentations.Open(
                pptFilePath,
                MsoTriState.msoFalse,
                MsoTriState.msoFalse,
                MsoTriState.msoFalse);

            if (slideNumber < 1 || slideNumber > pptPresentation.Slides.Count)
            {
                Instance.Ask("PowerPoint Slide Missing", $"Slide {slideNumber} does not exist. The deck has {pptPresentation.Slides.Count} slide(s).");
                return;
            }

            slide = pptPresentation.Slides[slideNumber];
            foreach (PpShape shape in slide.Shapes)
            {
                // The first frame that already holds text is preferred. If none does, the search
                // below takes the first frame of any kind.
                if (shape.HasTextFrame == MsoTriState.msoTrue && shape.TextFrame.HasText == MsoTriState.msoTrue)
                {
                    textShape = shape;
                    break;
                }
            }

            if (textShape == null)
            {
                foreach (PpShape shape in slide.Shapes)
                {
                    if (shape.HasTextFrame == MsoTriState.msoTrue)
                    {
                        textShape = shape;
                        break;
                    }
                }
            }

            if (textShape == null)
            {
                Instance.Ask("PowerPoint Slide Error", $"No text box was found on slide {slideNumber}.");
                return;
            }

            textShape.TextFrame.TextRange.Text = newText ?? string.Empty;
            // The change is saved to the same file. The finally block then releases the shape, the
            // slide, and finally the presentation and application.
            pptPresentation.Save();
        }
        catch (OfficeApplicationMissingException missing)
        {
            // Only a missing Office application is caught here. Other exceptions still run the
            // finally block and then reach the caller.
            OfficeApplicationMissing.Show(this, missing.Program);
        }
        finally
        {
            if (textShape != null) Marshal.ReleaseComObject(textShape);
            if (slide != null) Marshal.ReleaseComObject(slide);
            ReleasePowerPoint(pptPresentation, app);
        }
    }
}
