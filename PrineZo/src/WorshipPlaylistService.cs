/*
 * Builds one service plan into output for the chosen presentation program. BuildAsync asks
 * WorshipPlaylistDecision for the included and missing slots. For programs other than ProPresenter
 * it writes a program folder. For ProPresenter it may write .pro documents into the library folder
 * and, when the method allows and the API is reachable, writes the playlist through
 * ProPresenterPlaylistWriter, storing the returned folder and playlist ids in
 * WorshipPlaylistMemory. Whenever the API route fails or is not taken, a drag-in folder is written
 * and the operator is prompted. The outcome's Missing list is recopied from the assembly after
 * each step that can add to it, so the mail built by EmailMissing includes API refusals and
 * file-write failures.
 */
using System.Globalization;
using System.Text;
using LorleVel.HostedDb;

namespace PrineZo;

/// <summary>Turns one plan into presentation files and the computer's presentation program's playlist, and remembers which playlist is last so the next
/// one is replaced rather than piled up. ProPresenter uses its HTTP API and the library folder;
/// EasyWorship, OpenLP, and FreeShow write a presentation-program folder and order it there.</summary>
public static class WorshipPlaylistService
{
    /// <summary>Builds the playlist for one service. <paramref name="announcementsFolder"/>, <paramref name="prayerFolder"/> and <paramref name="sermonFolder"/> are the PowerPoint folders;
    /// <paramref name="songs"/> is the library list used to name the song slots. <paramref name="proMethod"/> is the ProPresenter build method
    /// (PresentationProMethod codes).</summary>
    public static async Task<WorshipBuildOutcome> BuildAsync(WorshipPlan plan, WorshipDecks decks, bool useProPresenter, string? versionJson,
        IReadOnlyList<string> libraryNames, IWorshipProPresenter api, WorshipPlannerSettings settings, WorshipPlaylistMemory memory,
        CancellationToken cancellationToken, string? announcementsFolder = null, string? prayerFolder = null, string? sermonFolder = null,
        IEnumerable<WorshipSong>? songs = null, string? proMethod = null)
    {
        // The /version reply, or its absence, is only logged on the ProPresenter route.
        LogVersion(useProPresenter, versionJson);
        PlaylistAssembly assembly = WorshipPlaylistDecision.Assemble(plan, libraryNames, decks.Announcements, decks.Prayer, decks.Sermon, plan.ServiceDate, announcementsFolder, prayerFolder, sermonFolder, songs, useProPresenter);
        foreach (string item in assembly.Missing) SimpleFileLogger.LogWarning(item);

        // An unrecognized program is treated as EasyWorship for notes and folder writing.
        string program = useProPresenter
            ? "ProPresenter"
            : PresentationSoftware.IsEasyWorship
                ? "EasyWorship"
                : PresentationSoftware.IsOpenLp
                    ? "OpenLP"
                    : PresentationSoftware.IsFreeShow ? "FreeShow" : "EasyWorship";
        // Route starts as ProFile for ProPresenter; later branches can change it to DragIn.
        WorshipBuildOutcome outcome = new()
        {
            Route = useProPresenter ? PlaylistRoute.ProFile : PlaylistRoute.EasyWorship,
            Missing = assembly.Missing.ToList(),
            Included = assembly.Included.Select(slot => slot.Name).ToList(),
            Notes = WorshipProgramSupport.NotesFor(plan, program)
        };
        // Every program other than ProPresenter goes through the EasyWorship folder writer;
        // FreeShow and OpenLP then get their own extra files in that folder. An empty folder path
        // from the writer selects the Worship_RouteEasy message instead of the ready message.
        if (!useProPresenter)
        {
            Dictionary<string, string> itemFiles = WorshipEasyItemFiles.Map(decks, settings.GeneratedDecks);
            outcome.Folder = EasyWorshipFolderWriter.Write(OutputRoot(settings), plan, itemFiles, songs);
            if (string.Equals(program, "FreeShow", StringComparison.OrdinalIgnoreCase)) WorshipProgramFiles.WriteFreeShow(outcome.Folder, plan);
            else if (string.Equals(program, "OpenLP", StringComparison.OrdinalIgnoreCase)) WorshipProgramFiles.WriteOpenLp(outcome.Folder, plan);
            outcome.Message = outcome.Folder.Length == 0
                ? Strings.Get("Worship_RouteEasy")
                : string.Format(CultureInfo.CurrentCulture, Strings.Get("Worship_EasyReady"), outcome.Folder);
            return outcome;
        }

        // trodden means the /version reply is in the tested set. reachable needs both an api
        // object and a non-blank version. PresentationLaunchChoice uses the method and
        // reachability to decide whether to write files and whether to call the API.
        bool trodden = ProPresenterVersionGate.IsTested(versionJson);
        bool reachable = api is not null && !string.IsNullOrWhiteSpace(versionJson);
        string method = PresentationProMethod.Canonical(proMethod);
        var (copyFiles, callApi, _) = PresentationLaunchChoice.Plan("ProPresenter", method, reachable);

        PackagedFiles packaged = new();
        if (copyFiles)
        {
            // On an untested version no files are written. The version error is kept and joined to
            // whatever message the API route produces.
            if (!trodden)
            {
                SimpleFileLogger.LogWarning("This ProPresenter version is not in the tested set. ProPresenter GET /version "
                    + (versionJson ?? string.Empty));
                packaged = new PackagedFiles { Error = Strings.Get("Worship_RouteVersion") };
            }
            else
            {
                packaged = TryWritePackaged(settings.LibraryFolder, assembly);
            }
        }

        // TryWritePackaged can add a write failure to assembly.Missing, so the outcome's list is
        // copied again here.
        outcome.Missing = assembly.Missing.ToList();
        if (callApi && api is not null)
        {
            string playlistName = WorshipPlaylistDecision.PlaylistName(plan.ServiceDate, plan.ServiceName);
            // previousId is the id stored under this playlist name by an earlier successful build,
            // or null if there was none.
            memory.Playlists.TryGetValue(playlistName, out string? previousId);
            IReadOnlyList<ProPresenterMediaCue> mediaCues = ProPresenterMediaCue.FromItems(plan.Items);
            ProPresenterPlaylistResult written = await ProPresenterPlaylistWriter
                .WriteAsync(
                    api,
                    playlistName,
                    outcome.Included,
                    memory.FolderId,
                    previousId,
                    cancellationToken,
                    mediaCues,
                    assembly.Included)
                .ConfigureAwait(false);
            // The writer's unresolved items are merged into Missing before success is checked, so
            // the failure path reports them too.
            ApplyResolution(assembly, outcome, written);
            if (!written.Ok)
            {
                outcome.Route = PlaylistRoute.DragIn;
                outcome.Folder = WorshipDragInFolder.Write(OutputRoot(settings), plan, decks);
                outcome.PromptOperator = true;
                // When the writer resolved nothing, returned status 0 and gave exactly the
                // Worship_ProNoneResolved text, that error is shown as it is and kept out of
                // Missing. Any other failure is wrapped in Worship_RoutePlaylist and its error
                // joins the missing checklist.
                bool nothingResolved = written.NothingResolved && written.Status == 0
                    && string.Equals(written.Error, Strings.Get("Worship_ProNoneResolved"), StringComparison.Ordinal);
                outcome.Message = nothingResolved
                    ? Join(written.Error, packaged.Error)
                    : Join(
                        string.Format(CultureInfo.CurrentCulture, Strings.Get("Worship_RoutePlaylist"), written.Error),
                        packaged.Error);
                if (!nothingResolved) RememberFailure(assembly, outcome, written.Error);
                return outcome;
            }

            // Ids are stored only on success; the scheduler saves the memory after all plans.
            memory.FolderId = written.FolderId;
            memory.Playlists[playlistName] = written.PlaylistId;
            outcome.Route = PlaylistRoute.ProFile;
            // On success there are three possible messages. If files were written, the message
            // names the library path and any other Documents folder. If the file step was tried
            // and failed, the build still ends in drag-in, with the playlist-ok note and the file
            // error. Otherwise, including a file step that had no deck to write, the local-route
            // message is used.
            if (copyFiles && packaged.WroteFile)
                outcome.Message = Join(string.Format(CultureInfo.CurrentCulture, Strings.Get("Worship_RoutePro"), packaged.Path), OtherSentence(packaged.Other));
            else if (copyFiles && !packaged.Ok)
            {
                outcome.Route = PlaylistRoute.DragIn;
                outcome.Folder = WorshipDragInFolder.Write(OutputRoot(settings), plan, decks);
                outcome.PromptOperator = true;
                outcome.Message = Join(Strings.Get("Worship_RoutePlaylistOk"), packaged.Error);
            }
            else outcome.Message = Strings.Get("Worship_RouteLocal");
            // A note about media cues is added to whichever message was chosen.
            if (mediaCues.Count > 0) outcome.Message += " " + Strings.Get("ProMedia_PushNote");
            return outcome;
        }

        // Reached when the plan does not call the API or there is no api object. The message joins
        // the unreachable text naming host:port, the drag instruction, and either the
        // written-files sentence or the packaging error.
        outcome.Route = PlaylistRoute.DragIn;
        outcome.Folder = WorshipDragInFolder.Write(OutputRoot(settings), plan, decks);
        outcome.PromptOperator = true;
        string address = ProPresenterAddress();
        string why = string.Format(CultureInfo.CurrentCulture, Strings.Get("Worship_ProUnreachable"), address);
        string files = packaged.WroteFile
            ? Join(string.Format(CultureInfo.CurrentCulture, Strings.Get("Worship_ProFilesOnly"), packaged.Path), OtherSentence(packaged.Other))
            : packaged.Error;
        outcome.Message = Join(why, Strings.Get("Worship_RouteDrag"), files);
        return outcome;
    }

    /// <summary>Reads the item names of every library in ProPresenter. No connection simply means nothing matches
    /// and every song is listed as missing.</summary>
    public static async Task<IReadOnlyList<string>> LibraryNamesAsync(IWorshipProPresenter api, CancellationToken cancellationToken)
    {
        var names = new List<string>();
        if (api is null) return names;
        string body = await api.GetAsync("/v1/libraries", cancellationToken).ConfigureAwait(false);
        // Each library with a non-empty id is fetched in turn, one request per library. Names are
        // deduplicated ignoring case, keeping the first spelling and first-seen order. A failed
        // request throws to the caller; in the scheduler that leaves the list empty.
        foreach ((string id, _) in ProPresenterPlaylistJson.ParseNamedIds(body))
        {
            if (id.Length == 0) continue;
            string itemBody = await api.GetAsync("/v1/library/" + Uri.EscapeDataString(id), cancellationToken).ConfigureAwait(false);
            foreach (string item in ProPresenterPlaylistJson.ParseLibraryItemNames(itemBody))
            {
                if (!names.Contains(item, StringComparer.OrdinalIgnoreCase))
                    names.Add(item);
            }
        }
        return names;
    }

    /// <summary>Queues a mail with the missing checklist. Returns false when nothing is missing or there is no valid address.</summary>
    public static bool EmailMissing(WorshipPlan plan, WorshipBuildOutcome outcome, IEnumerable<string> addresses)
    {
        if (outcome.Missing.Count == 0 || addresses is null) return false;
        List<string> to = [];
        foreach (string raw in addresses)
        {
            string a = (raw ?? string.Empty).Trim();
            if (a.Length > 0 && a.Contains('@', StringComparison.Ordinal) && !to.Contains(a, StringComparer.OrdinalIgnoreCase)) to.Add(a);
        }
        if (to.Count == 0) return false;
        // The body holds the playlist name, the outcome message, a blank line, and then one
        // missing entry per line. The subject date uses invariant yyyy-MM-dd, so it does not vary
        // with culture.
        StringBuilder body = new();
        body.AppendLine(WorshipPlaylistDecision.PlaylistName(plan.ServiceDate, plan.ServiceName));
        body.AppendLine(outcome.Message);
        body.AppendLine();
        foreach (string line in outcome.Missing) body.AppendLine(line);
        return MailOutbox.TryEnqueue(new QueuedMail
        {
            Subject = "Worship playlist " + plan.ServiceDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
            Recipients = to,
            Body = body.ToString()
        });
    }

    /// <summary>Writes a ProPresenter .pro document for each PowerPoint slot of the plan into the library folder.
    /// Returns Ok with the written path, or Error; never throws.</summary>
    static PackagedFiles TryWritePackaged(string folder, PlaylistAssembly assembly)
    {
        // If normalizing yields nothing, the raw folder is used after trimming spaces and
        // surrounding quotes. A result that is still empty is reported as a blank library folder.
        string normalized = WorshipLibraryFolder.Normalize(folder);
        if (normalized.Length == 0) normalized = (folder ?? string.Empty).Trim().Trim('"');
        if (normalized.Length == 0) return new PackagedFiles { Error = Strings.Get("Worship_LibraryFolderBlank") };
        string other = WorshipLibraryFolder.OtherDocuments(normalized);
        WorshipLibraryFolderState provenAbsent = WorshipLibraryFolder.Check(normalized);
        // A missing folder stops here only when another Documents folder exists to point to; a
        // missing folder with no alternative goes on to the write loop. A folder that is not
        // writable always stops here.
        if (provenAbsent == WorshipLibraryFolderState.Missing && !string.IsNullOrEmpty(other))
        {
            string message = WorshipLibraryFolder.Message(provenAbsent, normalized);
            SimpleFileLogger.LogWarning(message);
            return new PackagedFiles { Error = message, Path = normalized, Other = other };
        }
        if (provenAbsent == WorshipLibraryFolderState.NotWritable)
        {
            string message = WorshipLibraryFolder.Message(provenAbsent, normalized);
            SimpleFileLogger.LogWarning(message);
            return new PackagedFiles { Error = message, Path = normalized, Other = other };
        }

        bool wrote = false;
        foreach (PlaylistSlot slot in assembly.Included)
        {
            // Only deck slots whose source is a PowerPoint deck get a document, built with a note
            // naming the source path.
            if (!(slot.IsDeck && WorshipPowerPoint.IsDeck(slot.SourcePath))) continue;
            string note = string.Format(CultureInfo.CurrentCulture, Strings.Get("Worship_ProPlaceholderNote"), slot.SourcePath);
            byte[] doc = ProPresenterProFile.Presentation(slot.Name, note, string.Empty, 0, string.Empty);
            // The first failed write ends the loop. Its message is added once to the missing
            // checklist and returned, so files already written stay and later slots are skipped.
            if (!ProPresenterProFile.TryWrite(normalized, slot.Name, doc, out _, out string error))
            {
                string drag = string.Format(CultureInfo.CurrentCulture, Strings.Get("Worship_RouteFile"), normalized, error);
                SimpleFileLogger.LogWarning("Could not write the ProPresenter file for " + slot.Name + ". " + error);
                if (!assembly.Missing.Contains(drag)) assembly.Missing.Add(drag);
                return new PackagedFiles { Error = drag, Path = normalized, Other = other };
            }
            wrote = true;
        }

        if (wrote) SimpleFileLogger.LogInfo("ProPresenter library files were written in " + normalized
            + (string.IsNullOrEmpty(other) ? "." : ". Another Documents folder is " + other + "."));
        // Ok with WroteFile false means no slot was a deck; BuildAsync then shows the local-route
        // message.
        return new PackagedFiles { Ok = true, WroteFile = wrote, Path = normalized, Other = other };
    }

    static void LogVersion(bool useProPresenter, string? versionJson)
    {
        if (!useProPresenter) return;
        if (string.IsNullOrWhiteSpace(versionJson)) SimpleFileLogger.LogWarning("ProPresenter GET /version returned no body.");
        else SimpleFileLogger.LogInfo("ProPresenter GET /version " + versionJson);
    }

    static string ProPresenterAddress()
    {
        try { return ProPresenterConnectionSettings.Host() + ":" + ProPresenterConnectionSettings.Port().ToString(CultureInfo.InvariantCulture); }
        catch (Exception error)
        {
            SimpleFileLogger.LogWarning("Could not read the ProPresenter address. " + error.Message);
            return "127.0.0.1:" + 1025.ToString(CultureInfo.InvariantCulture);
        }
    }

    static string? OtherSentence(string? other)
    {
        return string.IsNullOrEmpty(other) ? null : string.Format(CultureInfo.CurrentCulture, Strings.Get("Worship_LibraryFolderOther"), other);
    }

    static string Join(params string?[] parts)
    {
        // Each part is trimmed, and blanks and exact repeats are dropped before joining with
        // single spaces. For example, ("A. ", null, "A.", "B.") gives "A. B.".
        var pieces = new List<string>();
        foreach (string? part in parts)
        {
            string t = (part ?? string.Empty).Trim();
            if (t.Length > 0 && !pieces.Contains(t)) pieces.Add(t);
        }
        return string.Join(" ", pieces);
    }

    /// <summary>The included list becomes what ProPresenter reports; anything it refused joins the missing checklist.</summary>
    static void ApplyResolution(PlaylistAssembly assembly, WorshipBuildOutcome outcome, ProPresenterPlaylistResult written)
    {
        // Each unresolved entry is added once. On success the included list becomes the names the
        // writer sent; on failure the refused names are removed from it, compared ignoring case.
        foreach (string miss in written.Unresolved) if (!assembly.Missing.Contains(miss)) assembly.Missing.Add(miss);
        if (written.Ok) outcome.Included = written.SentNames.ToList();
        else outcome.Included = outcome.Included.Where(name => !written.UnresolvedNames.Any(miss => string.Equals(miss, name, StringComparison.OrdinalIgnoreCase))).ToList();
        outcome.Missing = assembly.Missing.ToList();
    }

    static void RememberFailure(PlaylistAssembly assembly, WorshipBuildOutcome outcome, string error)
    {
        // A non-blank error is added once to the missing list, and the list is recopied to the
        // outcome.
        string message = (error ?? string.Empty).Trim();
        if (message.Length > 0 && !assembly.Missing.Contains(message)) assembly.Missing.Add(message);
        outcome.Missing = assembly.Missing.ToList();
    }

    /// <summary>Where builds write: the chosen output folder, or worship-output under the local data directory.</summary>
    public static string OutputRoot(WorshipPlannerSettings settings)
    {
        // A null settings object or a blank OutputFolder gives worship-output under the data
        // directory.
        string chosen = (settings?.OutputFolder ?? string.Empty).Trim();
        return chosen.Length > 0 ? chosen : System.IO.Path.Combine(LocalDatabaseSettings.DataDirectory, "worship-output");
    }

    /// <summary>
    /// The result of the library-file step: either Ok, with WroteFile telling whether any file was
    /// written, or an Error with the path and other Documents folder for the message. The default
    /// instance has Ok false and an empty Error, which is what BuildAsync sees when no file copy
    /// was planned.
    /// </summary>
    sealed class PackagedFiles
    {
        public bool Ok { get; init; }
        public bool WroteFile { get; init; }
        public string Path { get; init; } = string.Empty;
        public string? Other { get; init; }
        public string Error { get; init; } = string.Empty;
    }
}
