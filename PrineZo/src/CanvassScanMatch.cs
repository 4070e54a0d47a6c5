namespace PrineZo
{
    /// <summary>
    /// Turns what the reader found on each scanned page, with the plan as it stands, into entries that wait for the type
    /// to check. A page carrying a code is matched to the sheet it carries and will not take answers from another. A page
    /// with no code at all comes back just as it was read, because there is nothing in it to match it to.
    /// </summary>
    public static class CanvassScanMatch
    {
        /// <summary>
        /// Reads are taken in the order the pages were given, which is the order the boxes are laid out. A page that cannot
        /// be read comes through as a reading with no code and with nothing filled in.
        /// </summary>
        public static CanvassReviewBatch Build(
            System.Collections.Generic.IReadOnlyList<CanvassScanPage> pages,
            System.Collections.Generic.IReadOnlyList<CanvassSheetReading> readings,
            System.Collections.Generic.IReadOnlyDictionary<string, CanvassSheetPage> catalog)
        {
            // Entries whose key is blank or whose page is null are dropped here, so every page
            // looked up later is a real one and a blank code never finds a match.
            CanvassReviewBatch batch = new CanvassReviewBatch();
            if (catalog != null)
            {
                foreach (System.Collections.Generic.KeyValuePair<string, CanvassSheetPage> entry in catalog)
                {
                    if (!string.IsNullOrWhiteSpace(entry.Key) && entry.Value != null)
                    {
                        batch.Catalog[entry.Key] = entry.Value;
                    }
                }
            }

            System.Collections.Generic.IReadOnlyList<CanvassScanPage> scanned = pages ?? System.Array.Empty<CanvassScanPage>();
            for (int index = 0; index < scanned.Count; index ++)
            {
                CanvassScanPage page = scanned[index];
                // A reading that is missing, null or past the end of the list stands in as an
                // empty one, so a page is never lost because the reader returned fewer readings
                // than there were pages.
                CanvassSheetReading reading = readings != null && index < readings.Count && readings[index] != null ? readings[index] : new CanvassSheetReading();

                // The code is whatever the reader gave; where it gave none, the page's own text may still carry one.
                string code = CanvassSheetPlan.Normalize(reading.Code);
                if (code.Length == 0)
                {
                    // Normalize returns an empty string for text with no code, so a page with
                    // neither code still reaches Sheet with an empty code and comes back unknown.
                    code = CanvassSheetPlan.Normalize(page.Text);
                }

                batch.Sheets.Add(Sheet(page, reading, code, batch.Catalog));
            }

            return batch;
        }

        /// <summary>Replaces what was read off the sheet with what the plan says it is, keeping the boxes and regions the reader found.</summary>
        public static void Apply(CanvassReviewSheet sheet, CanvassSheetPage page)
        {
            // Later boxes with the same line number replace earlier ones, so each line keeps at
            // most one box going in.
            System.Collections.Generic.Dictionary<int, CanvassReviewDoor> boxes = new System.Collections.Generic.Dictionary<int, CanvassReviewDoor>();
            foreach (CanvassReviewDoor door in sheet.Doors)
            {
                boxes[door.Line] = door;
            }

            sheet.Code = page.Code;
            sheet.Known = true;
            sheet.Street = page.Street ?? string.Empty;
            System.Collections.Generic.List<CanvassReviewDoor> doors = new System.Collections.Generic.List<CanvassReviewDoor>();
            // The doors are rebuilt from the plan's lines, so a box whose line number is past the
            // end of the new page is dropped, and a line with no box starts empty.
            for (int index = 0; index < page.Lines.Count; index ++)
            {
                int lineNumber = index + 1;
                CanvassReviewDoor existing;
                boxes.TryGetValue(lineNumber, out existing);
                // The marks are carried over by copying them into a new mark, so the door built
                // from the plan still shows what was read or typed before.
                CanvassReviewDoor door = FromLine(page, page.Lines[index], lineNumber, MarkOf(existing));
                // What the type has already done to a line is not taken back by a change to the catalogue.
                if (existing != null)
                {
                    door.Confirmed = existing.Confirmed;
                    door.ChosenPersonId = existing.ChosenPersonId;
                    door.ForceNew = existing.ForceNew;
                    door.ChoiceResolved = existing.ChoiceResolved;
                }

                doors.Add(door);
            }

            sheet.Doors = doors;
        }

        private static CanvassReviewSheet Sheet(
            CanvassScanPage page,
            CanvassSheetReading reading,
            string code,
            System.Collections.Generic.IReadOnlyDictionary<string, CanvassSheetPage> catalog)
        {
            CanvassReviewSheet sheet = new CanvassReviewSheet();
            sheet.SourceName = page.SourceName ?? string.Empty;
            sheet.FilePage = page.FilePage;
            sheet.Code = code;
            CanvassSheetPage printed;
            // Finding the code in the catalogue is not enough: its check must also agree with the
            // stops on the page that was found, so an entry filed under a code its lines no longer
            // fit is treated as unknown.
            if (code.Length > 0 && catalog.TryGetValue(code, out printed) && printed != null && CheckMatches(code, printed))
            {
                sheet.Known = true;
                sheet.Street = printed.Street ?? string.Empty;
                System.Collections.Generic.Dictionary<int, CanvassDoorMark> boxes = new System.Collections.Generic.Dictionary<int, CanvassDoorMark>();
                foreach (CanvassDoorMark box in reading.Doors)
                {
                    // Boxes with no line number or a negative one cannot be placed against a
                    // printed line and are left out.
                    if (box.Line > 0)
                    {
                        boxes[box.Line] = box;
                    }
                }

                for (int index = 0; index < printed.Lines.Count; index ++)
                {
                    int lineNumber = index + 1;
                    CanvassDoorMark box;
                    boxes.TryGetValue(lineNumber, out box);
                    // A printed line with no box still gets a door, with its result and names left
                    // empty, so every address on the page can be reviewed.
                    sheet.Doors.Add(FromLine(printed, printed.Lines[index], lineNumber, box));
                }

                return sheet;
            }

            // A code that is not here is taken off the sheet as it was read. A sheet with nothing in it at all still gets a
            // block to fill in, since there is otherwise nothing for its page to stand in for.
            sheet.Known = false;
            if (reading.Doors.Count == 0)
            {
                // A single empty block on line one keeps an unreadable page in the list, so the
                // page can still be looked at and typed in.
                sheet.Doors.Add(new CanvassReviewDoor { Line = 1 });
                return sheet;
            }

            foreach (CanvassDoorMark box in reading.Doors)
            {
                // With no plan to go by, the boxes are kept in the order and number the reader
                // gave them.
                sheet.Doors.Add(FromMark(box));
            }

            return sheet;
        }

        private static bool CheckMatches(string code, CanvassSheetPage printed)
        {
            CanvassSheetCode parsed;
            // A code that will not parse never matches, even if the catalogue holds an entry under
            // that very key.
            if (!CanvassSheetPlan.TryParse(code, out parsed))
            {
                return false;
            }

            System.Collections.Generic.List<int> stopIds = new System.Collections.Generic.List<int>();
            foreach (CanvassWalkLine line in printed.Lines)
            {
                stopIds.Add(line.StopId);
            }

            // The check is compared without regard to case, because Check writes upper case hex
            // while the code may have been typed or read in either case.
            return string.Equals(parsed.Check, CanvassSheetPlan.Check(stopIds), System.StringComparison.OrdinalIgnoreCase);
        }

        private static CanvassDoorMark MarkOf(CanvassReviewDoor door)
        {
            // Returning null here makes FromLine fill every field with its empty default.
            if (door == null)
            {
                return null;
            }

            return new CanvassDoorMark
            {
                Line = door.Line,
                Result = door.Result,
                First = door.First,
                Last = door.Last,
                Phone = door.Phone,
                Email = door.Email,
                PeopleInHome = door.PeopleInHome,
                Interests = door.Interests,
                HasChurchHome = door.HasChurchHome,
                Consent = door.Consent,
                Note = door.Note,
                Prayer = door.Prayer
            };
        }

        private static CanvassReviewDoor FromLine(CanvassSheetPage page, CanvassWalkLine line, int lineNumber, CanvassDoorMark mark)
        {
            return new CanvassReviewDoor
            {
                Line = lineNumber,
                StopId = line.StopId,
                StreetId = line.StreetId > 0 ? line.StreetId : page.StreetId,
                AreaId = line.AreaId > 0 ? line.AreaId : page.AreaId,
                TeamId = line.TeamId > 0 ? line.TeamId : page.TeamId,
                ClassId = line.ClassId,
                GroupId = line.GroupId,
                Street = line.Street.Length > 0 ? line.Street : page.Street,
                Address = line.Address,
                DoNotReturn = line.DoNotReturn,
                Result = mark?.Result ?? string.Empty,
                First = mark?.First ?? string.Empty,
                Last = mark?.Last ?? string.Empty,
                Phone = mark?.Phone ?? string.Empty,
                Email = mark?.Email ?? string.Empty,
                PeopleInHome = mark?.PeopleInHome ?? string.Empty,
                Interests = mark?.Interests ?? string.Empty,
                HasChurchHome = mark?.HasChurchHome ?? false,
                Consent = mark?.Consent ?? false,
                Note = mark?.Note ?? string.Empty,
                Prayer = mark?.Prayer ?? string.Empty,
                Confirmed = false
            };
        }

        private static CanvassReviewDoor FromMark(CanvassDoorMark mark)
        {
            return new CanvassReviewDoor
            {
                Line = mark.Line > 0 ? mark.Line : 1,
                Result = mark.Result,
                First = mark.First,
                Last = mark.Last,
                Phone = mark.Phone,
                Email = mark.Email,
                PeopleInHome = mark.PeopleInHome,
                Interests = mark.Interests,
                HasChurchHome = mark.HasChurchHome,
                Consent = mark.Consent,
                Note = mark.Note,
                Prayer = mark.Prayer,
                Confirmed = false
            };
        }
    }
}
