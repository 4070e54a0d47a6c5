namespace PrineZo;

/// <summary>
/// What the librarian's song list picker may see (implementation, 2026-06-21).
///
/// <para>A row is a row of the song library, keyed by song id, so two songs may share a
/// title and are offered as two rows that say which is which. A song that is only a title,
/// with no lyric or attribution, and that matches a plan line or a service template line is
/// a stored placeholder and is not offered.</para>
/// </summary>
public static class LibrarySongList
{
    /// <summary>
    /// True when a song has any lyric or attribution. A row without one is the title
    /// stored apart from the library, not a song the librarian entered.
    /// </summary>
    public static bool HasLibraryBody(WorshipSong? song)
    {
        if (song == null)
        {
            return false;
        }

        return WorshipSongContent.HasUsableLyrics(song.Lyrics)
            || !string.IsNullOrWhiteSpace(song.Author)
            || !string.IsNullOrWhiteSpace(song.Copyright)
            || !string.IsNullOrWhiteSpace(song.CcliNumber);
    }

    /// <summary>
    /// Title groups holding two or more songs, each with its song ids in order, the groups
    /// sorted by title.
    /// </summary>
    public static IReadOnlyList<LibrarySongTitleGroup> SharedTitles(IEnumerable<WorshipSong> songs)
    {
        var groups = new List<LibrarySongTitleGroup>();
        // Duplicate ids are removed first so that one song cannot make its own title look shared.
        foreach (var pair in GroupByTitle(Distinct(songs)))
        {
            if (pair.Value.Count < 2)
            {
                continue;
            }

            var ids = new List<int>();
            foreach (WorshipSong song in pair.Value)
            {
                ids.Add(song.SongId);
            }

            // Ids ascend within each group. The groups themselves are ordered by title below.
            ids.Sort();
            groups.Add(new LibrarySongTitleGroup { Title = pair.Key, SongIds = ids });
        }

        // Culture-aware ordering ignoring case, to match how the rows sort.
        groups.Sort((left, right) =>
            StringComparer.CurrentCultureIgnoreCase.Compare(left.Title, right.Title));
        return groups;
    }

    /// <summary>The rows shown, filtered by what the librarian has typed so far.</summary>
    public static IReadOnlyList<WorshipSongChoice> Rows(
        IEnumerable<WorshipSong> songs,
        LibrarySongCatalog? catalog,
        string? typed)
    {
        // Labels and placeholder checks see only distinct songs with positive ids.
        List<WorshipSong> all = Distinct(songs);
        Dictionary<string, List<WorshipSong>> byTitle = GroupByTitle(all);

        var kept = new List<WorshipSong>();
        foreach (WorshipSong song in all)
        {
            // Removed songs are never offered, but they still count in byTitle for the placeholder
            // test.
            if (song.Removed)
            {
                continue;
            }

            if (IsStoredPlaceholder(song, byTitle, catalog))
            {
                continue;
            }

            kept.Add(song);
        }

        // A shared title earns a distinguishing mark; a unique title reads as itself.
        var labels = new Dictionary<int, string>();
        // Labels are worked out from the kept rows only, so a hidden placeholder does not make a
        // title look shared.
        foreach (WorshipSong song in kept)
        {
            labels[song.SongId] = LabelFor(song, kept);
        }

        // A blank query keeps every row.
        string query = (typed ?? string.Empty).Trim();
        var rows = new List<WorshipSongChoice>();
        foreach (WorshipSong song in kept)
        {
            string label = labels[song.SongId];
            // The query is also tested against the label, so typing part of a CCLI or byline mark
            // still finds the row.
            if (query.Length > 0 && !Matches(song, label, query))
            {
                continue;
            }

            rows.Add(new WorshipSongChoice
            {
                SongId = song.SongId,
                Label = label,
                Search = false
            });
        }

        // Sorting after filtering keeps the order stable: by label, then by song id.
        rows.Sort(Compare);
        return rows;
    }

    /// <summary>Where a song sits among the shown rows, or <c>-1</c>.</summary>
    public static int IndexOfSong(IReadOnlyList<WorshipSongChoice>? rows, int songId)
    {
        // Ids of zero or below are never shown, so they are answered as not found without
        // searching.
        if (rows == null || songId <= 0)
        {
            return -1;
        }

        for (int i = 0; i < rows.Count; i++)
        {
            WorshipSongChoice? row = rows[i];
            // Search rows are skipped, so only real song rows can be selected.
            if (row is { Search: false } && row.SongId == songId)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// A row held as the title a plan line or service slot was stored under, with no
    /// library body behind it. A song with a body is kept whatever its title.
    /// </summary>
    private static bool IsStoredPlaceholder(
        WorshipSong song,
        Dictionary<string, List<WorshipSong>> byTitle,
        LibrarySongCatalog? catalog)
    {
        // Songs with ids of zero or below are always hidden.
        if (song.SongId <= 0)
        {
            return true;
        }

        string title = (song.Title ?? string.Empty).Trim();
        // An empty title is always hidden. A song with a body and a title is always kept.
        if (title.Length == 0 || HasLibraryBody(song))
        {
            return title.Length == 0;
        }

        // A bare title that matches any plan or template line, ignoring case, is treated as a
        // stored placeholder.
        if (catalog != null && MatchesSlotOrItem(title, catalog))
        {
            return true;
        }

        // A bare title held by two or more songs without a body is dropped; a single
        // bare title stays.
        if (!byTitle.TryGetValue(title, out List<WorshipSong>? group))
        {
            return false;
        }

        // Counts the bodiless songs under this title, the song itself included, so two bare copies
        // hide both.
        int unopened = 0;
        foreach (WorshipSong other in group)
        {
            if (!HasLibraryBody(other))
            {
                unopened++;
            }
        }

        return unopened >= 2;
    }

    private static bool MatchesSlotOrItem(string title, LibrarySongCatalog catalog)
    {
        foreach (WorshipTemplateLine slot in catalog.TemplateLines)
        {
            // Titles on both sides are trimmed and compared ignoring case, like GroupByTitle.
            if (string.Equals((slot.Title ?? string.Empty).Trim(), title, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }

        foreach (WorshipPlanItem item in catalog.Items)
        {
            if (string.Equals((item.Title ?? string.Empty).Trim(), title, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }

        return false;
    }

    private static string LabelFor(WorshipSong song, List<WorshipSong> kept)
    {
        string title = (song.Title ?? string.Empty).Trim();
        int sharing = 0;
        foreach (WorshipSong other in kept)
        {
            if (string.Equals((other.Title ?? string.Empty).Trim(), title, StringComparison.OrdinalIgnoreCase))
            {
                sharing++;
            }
        }

        // A title held by a single kept row is shown as it is.
        if (sharing < 2)
        {
            return title;
        }

        string ccli = (song.CcliNumber ?? string.Empty).Trim();
        string author = (song.Author ?? string.Empty).Trim();
        // True when no other song in the group has a different non-empty CCLI number, so the
        // number alone cannot tell the rows apart.
        bool ccliIsSplit = ccli.Length > 0 && SameMark(kept, title,
            row => (row.CcliNumber ?? string.Empty).Trim(), ccli);

        // When the whole group shares the number, the byline is added to tell the
        // rows apart.
        if (ccli.Length > 0 && author.Length > 0 && ccliIsSplit)
        {
            // The format strings take the title as {0}, followed by the CCLI number and/or the
            // author.
            return string.Format(System.Globalization.CultureInfo.CurrentCulture,
                Strings.Get("Worship_LibrarySongCcliAuthor"), title, ccli, author);
        }

        // Otherwise the CCLI number alone is the mark. With neither a number nor an author the row
        // reads as its bare title.
        if (ccli.Length > 0)
        {
            return string.Format(System.Globalization.CultureInfo.CurrentCulture,
                Strings.Get("Worship_LibrarySongCcli"), title, ccli);
        }

        if (author.Length > 0)
        {
            return string.Format(System.Globalization.CultureInfo.CurrentCulture,
                Strings.Get("Worship_LibrarySongAuthor"), title, author);
        }

        return title;
    }

    /// <summary>True when every song of the group shares the value; an empty value never splits.</summary>
    private static bool SameMark(List<WorshipSong> kept, string title, Func<WorshipSong, string> mark, string value)
    {
        foreach (WorshipSong other in kept)
        {
            if (!string.Equals((other.Title ?? string.Empty).Trim(), title, StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }

            string otherMark = mark(other);
            // Songs with no value for this mark are ignored. Only a different non-empty value
            // counts as a split.
            if (otherMark.Length > 0 && !string.Equals(otherMark, value, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
        }

        return true;
    }

    private static bool Matches(WorshipSong song, string label, string query)
    {
        return (song.Title ?? string.Empty).Contains(query, StringComparison.OrdinalIgnoreCase)
            || (song.Author ?? string.Empty).Contains(query, StringComparison.OrdinalIgnoreCase)
            || (song.CcliNumber ?? string.Empty).Contains(query, StringComparison.OrdinalIgnoreCase)
            || label.Contains(query, StringComparison.OrdinalIgnoreCase);
    }

    private static int Compare(WorshipSongChoice left, WorshipSongChoice right)
    {
        int byLabel = StringComparer.CurrentCultureIgnoreCase.Compare(left.Label, right.Label);
        // Song id settles ties, so equal labels keep a fixed order.
        return byLabel != 0 ? byLabel : left.SongId.CompareTo(right.SongId);
    }

    private static List<WorshipSong> Distinct(IEnumerable<WorshipSong> songs)
    {
        var kept = new List<WorshipSong>();
        var seen = new HashSet<int>();
        if (songs == null)
        {
            return kept;
        }

        foreach (WorshipSong song in songs)
        {
            // Null songs, ids of zero or below, and repeated ids are dropped. The first copy of an
            // id wins.
            if (song == null || song.SongId <= 0 || !seen.Add(song.SongId))
            {
                continue;
            }

            kept.Add(song);
        }

        return kept;
    }

    private static Dictionary<string, List<WorshipSong>> GroupByTitle(List<WorshipSong> songs)
    {
        // The key is the trimmed title, compared ignoring case, matching how titles are compared
        // elsewhere.
        var byTitle = new Dictionary<string, List<WorshipSong>>(StringComparer.OrdinalIgnoreCase);
        foreach (WorshipSong song in songs)
        {
            string title = (song.Title ?? string.Empty).Trim();
            if (!byTitle.TryGetValue(title, out List<WorshipSong>? group))
            {
                group = new List<WorshipSong>();
                byTitle[title] = group;
            }

            group.Add(song);
        }

        return byTitle;
    }
}

/// <summary>One title held by two or more songs, with those songs' ids.</summary>
public sealed class LibrarySongTitleGroup
{
    public string Title { get; init; } = string.Empty;

    public IReadOnlyList<int> SongIds { get; init; } = Array.Empty<int>();
}
