/*
 * Stores slide decks and templates as folders on disk and reads them back. Each deck lives in a
 * folder named by its slug, which SlugFromName derives from the display name. That folder holds a
 * JSON manifest, a name.txt that overrides the manifest name when read back, a pptx export and,
 * for montages, a rendered music.wav. The folder is chosen by FolderFor: a picked save folder
 * under the slides root wins, then the montage folder, then the one-off folder. Creation runs
 * through TryCreate and TryFromTemplate, which build a deck, refuse a folder that already exists,
 * then call Save. TrySaveTemplate writes a separate template folder that TryFromTemplate later
 * copies back out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace PrineZo;

/// <summary>
/// The library homes: one folder per one-off deck, so the file browser keeps names short.
/// Each deck folder keeps its manifest, its name file and its pptx export side by side,
/// for example one-off/two-step/deck.manifest and one-off/two-step/deck.pptx.
/// </summary>
public static class SlideOneOffStore
{
    public const string PptxName = "deck.pptx";
    public const string PdfName = "deck.pdf";
    public const string ManifestName = "deck.manifest";
    public const string TemplateManifestName = "template.manifest";
    public const string NameFile = "name.txt";
    /// <summary>
    /// Shared by every manifest read and write: indented output, and case-insensitive property
    /// matching on read.
    /// </summary>
    private static readonly System.Text.Json.JsonSerializerOptions JsonOptions = new()
    {
        WriteIndented = true,
        PropertyNameCaseInsensitive = true
    };

    /// <summary>The folder name from a human name, for example "Two Step!" becomes "two-step".</summary>
    public static string SlugFromName(string displayName)
    {
        // A null name is treated as empty, and surrounding spaces never reach the slug.
        var name = (displayName ?? string.Empty).Trim();
        if (name.Length == 0)
            return string.Empty;

        var builder = new System.Text.StringBuilder();
        // Tracks whether the last appended character was a separator, so a run of spaces and
        // punctuation collapses into one dash.
        var lastWasDash = false;
        foreach (var character in name.ToLowerInvariant())
        {
            // Only ASCII lowercase letters and digits are kept; accented and other letters count
            // as separators.
            var alnum = character is >= 'a' and <= 'z' or >= '0' and <= '9';
            // Worked example: "Two Step!" lowercases to "two step!", the space adds one dash, the
            // "!" adds a trailing dash, giving "two-step-", and the Trim below leaves "two-step".
            if (alnum)
            {
                builder.Append(character);
                lastWasDash = false;
            }
            else if (!lastWasDash && builder.Length > 0)
            {
                // The builder.Length check above means leading separators never produce a dash.
                builder.Append('-');
                lastWasDash = true;
            }
        }

        var slug = builder.ToString().Trim('-');
        // The cut is at 40 characters, and the Trim removes a dash left dangling at the cut.
        if (slug.Length > 40)
            slug = slug[..40].Trim('-');

        // A slug that SlideFileName.IsBaseName rejects, such as one left empty by a name with no
        // ASCII letters or digits, falls back to a hashed name.
        if (SlideFileName.IsBaseName(slug))
            return slug;

        // The first 8 hex characters of the SHA-256 of the trimmed name, so the same name always
        // gives the same fallback folder.
        var hash = System.Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(name)))[..8];
        return "deck-" + hash.ToLowerInvariant();
    }

    public static bool TryCreate(string displayName, string? mediaRoot, out OneOffDeck deck, out string code)
    {
        // Passes no deck type and no save folder to the full overload.
        return TryCreate(displayName, mediaRoot, null, null, out deck, out code);
    }

    /// <summary>
    /// Starting a deck: a built-in type lays down its library starter slides and files it
    /// in the home collection for that type; anything else stays the old one-slide deck.
    /// </summary>
    public static bool TryCreate(string displayName, string? mediaRoot, string? deckType, string? saveFolder,
        out OneOffDeck deck, out string code)
    {
        // The out value is set first because every return path must assign it; on failure the
        // caller gets this empty deck.
        deck = new OneOffDeck();
        var name = (displayName ?? string.Empty).Trim();
        var slug = SlugFromName(name);
        if (!SlideFileName.IsBaseName(slug))
        {
            code = "invalid-name";
            return false;
        }

        // Any deck type that SlideDeckTypes.IsKnown rejects is stored as an empty type and gets no
        // default folder.
        var known = SlideDeckTypes.IsKnown(deckType);
        var type = known ? deckType! : string.Empty;

        /* A picked save folder wins; otherwise a known type goes to its default folder. */
        var folder = SlideLibraryLayout.IsDeckFolder(saveFolder) ? saveFolder!
            : known ? SlideDeckTypes.DefaultFolder(type)
            : string.Empty;

        // This check runs after the folder is chosen, so a montage or graduation type fails with
        // the same "invalid-name" code as a bad name.
        if (known && (string.Equals(type, "montage", System.StringComparison.Ordinal)
            || string.Equals(type, "graduation", System.StringComparison.Ordinal)))
        {
            /* Montage and Graduation decks are not created here. */
            code = "invalid-name"; return false;
        }
        /* Only the picked type's starters. Mixing every type would dump the
         * whole library into a deck the user named and pointed at one stack. */
        deck = new OneOffDeck
        {
            Name = name,
            Slug = slug,
            DeckType = type,
            Folder = folder,
            Kind = string.Empty,
            Slides = known ? StarterSlides(type, mediaRoot, name)
                : new System.Collections.Generic.List<OneOffSlide> { new() { Id = "slide-1", Title = name } }
        };
        // The folder is computed from the finished deck, because Folder decides between the
        // save-folder path and the one-off folder. An existing folder is refused, so an earlier
        // deck is never overwritten.
        if (Directory.Exists(FolderFor(deck, mediaRoot)))
        {
            code = "exists";
            return false;
        }

        // Save writes the folder, name file, manifest and pptx. Only after it runs does the deck
        // count as created.
        Save(deck, mediaRoot);
        code = string.Empty;
        return true;
    }

    /// <summary>Naming a save folder: numbers and letters and dashes only, same as decks.</summary>
    public static bool TryCreateSaveFolder(string displayName, string? mediaRoot, out string folder, out string code)
    {
        // The same slug rules as decks, but the slug must also pass SlideLibraryLayout.IsPurpose.
        folder = SlugFromName(displayName);
        if (!SlideLibraryLayout.IsPurpose(folder)) { code = "invalid-name"; return false; }
        var path = SlideLibraryLayout.PurposeFolder(folder, mediaRoot);
        // An existing folder is refused rather than reused, so the caller learns the name is
        // taken.
        if (Directory.Exists(path)) { code = "exists"; return false; }
        Directory.CreateDirectory(path);
        code = string.Empty;
        return true;
    }

    /// <summary>
    /// A new deck of this type: every usable library starter slide for that type, in
    /// order — start first, middle, end last, each by descriptor base name.
    /// </summary>
    public static System.Collections.Generic.List<OneOffSlide> StarterSlides(string deckType, string? mediaRoot, string title)
    {
        // Only starters whose IsUsable is true are kept; the rest are skipped silently.
        var picked = new System.Collections.Generic.List<SlideDocument>();
        foreach (var candidate in SlideLibrary.LoadStarter(SlideDeckTypes.StarterPurpose(deckType), mediaRoot))
        {
            if (candidate.IsUsable)
                picked.Add(candidate);
        }

        // Orders by position rank (start 0, middle 1, end 2), then by descriptor base name,
        // ordinal.
        picked.Sort(CompareStarter);

        var slides = new System.Collections.Generic.List<OneOffSlide>();
        foreach (var document in picked)
        {
            // Starter text fields: the first becomes the title, the rest the body, in library order.
            var texts = new System.Collections.Generic.List<string>();
            // Only text fields with a non-blank default count; image and other field types add
            // nothing.
            foreach (var field in document.Descriptor.Fields)
            {
                if (string.Equals(field.Type, "text", System.StringComparison.Ordinal) && !string.IsNullOrWhiteSpace(field.Default))
                    texts.Add(field.Default!.Trim());
            }

            // Example: defaults "Welcome", "Line A", "Line B" give title "Welcome" and body "Line
            // A\nLine B". With no text defaults, the descriptor name becomes the title.
            var heading = texts.Count > 0 ? texts[0] : document.Descriptor.Name;
            var body = texts.Count > 1 ? string.Join("\n", texts.Skip(1)) : string.Empty;
            // Ids are numbered from the slides already added, so they run slide-1, slide-2 and so
            // on in sorted order.
            slides.Add(new OneOffSlide
            {
                Id = "slide-" + (slides.Count + 1).ToString(System.Globalization.CultureInfo.InvariantCulture),
                Title = heading,
                Body = body,
                Placement = "background",
            });
        }

        // With no usable starter the deck still gets one slide, titled by the deck title or by
        // "Slide" when that is blank.
        if (slides.Count == 0)
            slides.Add(new OneOffSlide { Id = "slide-1", Title = string.IsNullOrWhiteSpace(title) ? "Slide" : title.Trim(), Placement = "background" });

        return slides;
    }

    public static IReadOnlyList<OneOffDeck> List(string? mediaRoot = null)
    {
        // One-off listing forces each deck's slug to its folder name (see ListFolders).
        return ListFolders(SlideLibraryLayout.OneOffRoot(mediaRoot), ManifestName, oneOff: true);
    }

    /// <summary>Any template folder holding its own template.manifest.</summary>
    public static IReadOnlyList<OneOffDeck> ListTemplates(string? mediaRoot = null)
    {
        // oneOff is false, so templates keep the slug stored in their manifest.
        return ListFolders(SlideLibraryLayout.TemplatesRoot(mediaRoot), TemplateManifestName, oneOff: false);
    }

    public static IReadOnlyList<OneOffDeck> ListMontages(string? mediaRoot = null)
    {
        var decks = new System.Collections.Generic.List<OneOffDeck>();
        foreach (var deck in ListFolders(SlideLibraryLayout.MontageRoot(mediaRoot), ManifestName, oneOff: true))
        {
            // A manifest with no kind in the montage root is treated as a montage, so FolderFor
            // later resolves it back to the montage folder.
            if (string.IsNullOrEmpty(deck.Kind))
                deck.Kind = "montage";
            decks.Add(deck);
        }

        return decks;
    }

    /// <summary>
    /// A montage deck from the montage folder; one without a kind counts as a montage.
    /// </summary>
    public static OneOffDeck? LoadMontage(string slug, string? mediaRoot = null)
    {
        // A bad slug returns null before any path is built from it.
        if (!SlideFileName.IsBaseName(slug)) return null;
        var deck = ReadFolder(SlideLibraryLayout.MontageFolder(slug, mediaRoot), ManifestName);
        // The same default as ListMontages, so a loaded deck and a listed deck agree on Kind.
        if (deck is not null && string.IsNullOrEmpty(deck.Kind)) deck.Kind = "montage";
        return deck;
    }

    public static string FolderFor(OneOffDeck deck, string? mediaRoot = null)
    {
        // A null deck gives an empty slug and falls through to the one-off folder.
        var s = deck?.Slug ?? string.Empty;
        // A valid Folder takes priority over Kind, so a montage saved into a picked folder lives
        // there and not in the montage root.
        if (deck is not null && SlideLibraryLayout.IsDeckFolder(deck.Folder))
            return Path.Combine(SlideLibraryLayout.SlidesRoot(mediaRoot), deck.Folder!, s);
        if (deck is not null && string.Equals(deck.Kind, "montage", System.StringComparison.Ordinal))
            return SlideLibraryLayout.MontageFolder(s, mediaRoot);
        return SlideLibraryLayout.OneOffFolder(s, mediaRoot);
    }

    public static OneOffDeck? LoadAt(string folder, string slug, string? mediaRoot = null)
    {
        // Both parts are validated before being joined under the slides root.
        if (!SlideLibraryLayout.IsDeckFolder(folder) || !SlideFileName.IsBaseName(slug)) return null;
        var deck = ReadFolder(Path.Combine(SlideLibraryLayout.SlidesRoot(mediaRoot), folder, slug), ManifestName);
        if (deck is null)
        {
            return null;
        }
        // A manifest without a folder takes the folder it was read from, so a later Save writes
        // back to the same place.
        if (string.IsNullOrEmpty(deck.Folder))
        {
            deck.Folder = folder;
        }
        // Kind is filled before DeckType, so a deck found in the "montage" folder gets both set in
        // one pass.
        if (string.IsNullOrEmpty(deck.Kind) && string.Equals(deck.Folder, "montage", System.StringComparison.Ordinal))
        {
            deck.Kind = "montage";
        }
        if (string.IsNullOrEmpty(deck.DeckType) && string.Equals(deck.Kind, "montage", System.StringComparison.Ordinal))
        {
            deck.DeckType = "montage";
        }
        return deck;
    }

    /// <summary>
    /// One view across every deck folder, each deck tagged with the folder it lives in.
    /// </summary>
    public static IReadOnlyList<OneOffDeck> ListAll(string? mediaRoot = null)
    {
        // Decks sit two levels down, at slides root / folder / slug. Only the first level is
        // scanned here, and ListFolders reads the second.
        var root = SlideLibraryLayout.SlidesRoot(mediaRoot);
        if (!Directory.Exists(root)) return Array.Empty<OneOffDeck>();
        var all = new System.Collections.Generic.List<OneOffDeck>();
        foreach (var path in Directory.GetDirectories(root))
        {
            var folder = Path.GetFileName(path);
            // Subfolders that fail IsDeckFolder are skipped along with every deck inside them.
            if (!SlideLibraryLayout.IsDeckFolder(folder)) continue;
            foreach (var deck in ListFolders(path, ManifestName, oneOff: true))
            {
                // These three defaults match LoadAt, so a deck looks the same whether listed here
                // or loaded there.
                if (string.IsNullOrEmpty(deck.Folder)) deck.Folder = folder;
                if (string.IsNullOrEmpty(deck.Kind) && string.Equals(folder, "montage", System.StringComparison.Ordinal))
                    deck.Kind = "montage";
                if (string.IsNullOrEmpty(deck.DeckType) && string.Equals(deck.Kind, "montage", System.StringComparison.Ordinal))
                    deck.DeckType = "montage";
                all.Add(deck);
            }
        }
        // The per-folder lists are merged, then sorted once more by name, case-insensitive in the
        // current culture.
        return all.OrderBy(item => item.Name, StringComparer.CurrentCultureIgnoreCase).ToList();
    }

    /// <summary>Save-as targets: the built-in types' folders, the one-off folder and any folder on disk.</summary>
    public static IReadOnlyList<string> ListSaveFolders(string? mediaRoot = null)
    {
        // The order is fixed: each type's default folder, then "one-off", then folders found on
        // disk.
        var names = new System.Collections.Generic.List<string>();
        foreach (var type in SlideDeckTypes.All)
            AddFolder(names, SlideDeckTypes.DefaultFolder(type));
        // "one-off" is offered even when no such folder exists yet.
        AddFolder(names, "one-off");
        var root = SlideLibraryLayout.SlidesRoot(mediaRoot);
        if (Directory.Exists(root))
        {
            // Folders on disk that repeat a name already in the list are dropped by AddFolder.
            foreach (var path in Directory.GetDirectories(root))
                AddFolder(names, Path.GetFileName(path));
        }

        return names;
    }

    public static OneOffDeck? Load(string slug, string? mediaRoot = null)
    {
        // Reads only the one-off folder; decks in picked folders need LoadAt, and montages need
        // LoadMontage.
        if (!SlideFileName.IsBaseName(slug))
            return null;

        return ReadFolder(SlideLibraryLayout.OneOffFolder(slug, mediaRoot), ManifestName);
    }

    public static void Save(OneOffDeck deck, string? mediaRoot = null)
    {
        // A null deck or invalid slug is ignored silently; nothing is written and no error is
        // raised.
        if (deck is null || !SlideFileName.IsBaseName(deck.Slug))
            return;

        var folder = FolderFor(deck, mediaRoot);
        Directory.CreateDirectory(folder);
        // Music is rendered before the manifest is serialised, so a new AudioPath set by a
        // successful render is written into it. Its result is not checked here.
        RenderMontageMusic(deck, folder);
        File.WriteAllText(Path.Combine(folder, NameFile), deck.Name ?? string.Empty, System.Text.Encoding.UTF8);
        // The name file is written next to the manifest, and ReadFolder prefers it over the
        // manifest name.
        File.WriteAllText(Path.Combine(folder, ManifestName), JsonSerializer.Serialize(deck, JsonOptions), System.Text.Encoding.UTF8);
        // The pptx is written last, after the manifest is on disk.
        SlideDeckExport.WritePptx(deck, Path.Combine(folder, PptxName));
    }

    /// <summary>Re-renders the picked songs into this deck's audio file.</summary>
    public static bool RenderMontageMusic(OneOffDeck deck, string folder)
    {
        // Decks that are not montages report success without touching audio.
        if (deck is null || !string.Equals(deck.Kind, "montage", System.StringComparison.Ordinal))
            return true;
        // A null source list is replaced by an empty one, which also returns true below.
        deck.AudioSources ??= new System.Collections.Generic.List<string>();
        if (deck.AudioSources.Count == 0)
            return true;
        var path = Path.Combine(folder, "music.wav");
        // Output always goes to music.wav in the deck folder, replacing any earlier render.
        var ok = SlideMontageAudio.TryRender(deck.AudioSources, deck.MusicMode, deck.FadeSeconds,
            SlideMontageAudio.DeckSeconds(deck), path, out var problem);
        if (ok)
        {
            // AudioPath changes only on success.
            deck.AudioPath = path;
            return true;
        }

        // On failure the problem is kept in SlideMontage.LastMusicProblem. The result is true only
        // when the file in the old AudioPath still exists (File.Exists returns false for null), so
        // an earlier render still counts.
        SlideMontage.LastMusicProblem = problem;
        return File.Exists(deck.AudioPath);
    }

    public static string RememberPicture(OneOffSlide slide, string slug, string? mediaRoot,
        byte[] bytes, string? kind = null, string? folder = null)
    {
        // Returns an empty string with no file written when there are no bytes or the slug is
        // invalid.
        if (slide is null || bytes is null || bytes.Length == 0 || !SlideFileName.IsBaseName(slug))
            return string.Empty;
        // The slide id becomes the file name, so an invalid id is replaced before any path is
        // built.
        if (!SlideFileName.IsBaseName(slide.Id))
            slide.Id = OneOffDeckEdits.NextId(null);
        // The same order of choice as FolderFor, but taken from the arguments rather than a deck:
        // picked folder, then montage, then one-off.
        var deckFolder = SlideLibraryLayout.IsDeckFolder(folder)
            ? Path.Combine(SlideLibraryLayout.SlidesRoot(mediaRoot), folder!, slug)
            : string.Equals(kind, "montage", System.StringComparison.Ordinal)
                ? SlideLibraryLayout.MontageFolder(slug, mediaRoot)
                : SlideLibraryLayout.OneOffFolder(slug, mediaRoot);
        var pictures = Path.Combine(deckFolder, "pictures");
        Directory.CreateDirectory(pictures);
        // Bytes starting FF D8 are saved as .jpg; anything else, including one-byte input, is
        // saved as .png.
        var extension = bytes.Length >= 2 && bytes[0] == 0xFF && bytes[1] == 0xD8 ? ".jpg" : ".png";
        var absolute = Path.Combine(pictures, slide.Id + extension);
        // Each slide has one picture file per extension, so saving again for the same slide id
        // replaces the earlier picture.
        File.WriteAllBytes(absolute, bytes);
        // The slide keeps the bytes and the absolute path, so a pptx written in the same session
        // can use either.
        slide.PictureBytes = bytes;
        slide.ImageLocation = absolute;
        return absolute;
    }

    /* A template is a deck folder with its own template.manifest. Each slide is
     * also written out as its own .slide file and a one-slide pptx. */
    public static bool TrySaveTemplate(OneOffDeck deck, string templateName, string? mediaRoot,
        out string slug, out string code)
    {
        // The template name goes through the same slug rules as deck names.
        slug = SlugFromName(templateName);
        if (deck is null || !SlideFileName.IsBaseName(slug))
        {
            code = "invalid-name";
            return false;
        }

        // Templates live in their own root. An existing template folder is refused, never
        // overwritten.
        var folder = SlideLibraryLayout.TemplateFolder(slug, mediaRoot);
        if (Directory.Exists(folder))
        {
            code = "exists";
            return false;
        }

        // The folder is created before any slide is written, because each slide's .slide and .pptx
        // land in it.
        Directory.CreateDirectory(folder);
        var name = (templateName ?? string.Empty).Trim();
        // Folder is not copied, so a template records the kind, type, timing and sort of its
        // source but not where the source was saved.
        var copy = new OneOffDeck
        {
            Name = name,
            Slug = slug,
            Kind = deck.Kind ?? string.Empty,
            DeckType = deck.DeckType ?? string.Empty,
            DefaultSeconds = deck.DefaultSeconds,
            Sort = deck.Sort,
            Slides = new System.Collections.Generic.List<OneOffSlide>()
        };
        // Songs are copied into the template folder itself, so the template still has them if the
        // source deck is deleted.
        CopySongs(deck, copy, folder);
        var used = new System.Collections.Generic.HashSet<string>(StringComparer.Ordinal);
        foreach (var slide in deck.Slides)
        {
            // Each id is kept only if it is valid and not yet used; otherwise the lowest free
            // slide-N is chosen. Example: ids slide-2, slide-2, slide-1 become slide-2, slide-1,
            // slide-3.
            var id = SlideFileName.IsBaseName(slide.Id) && used.Add(slide.Id) ? slide.Id : FreshId(used);
            // Each slide keeps its id where it can; the .slide and .pptx it writes carry the same id.
            var files = Copy(slide);
            files.Id = id;
            copy.Slides.Add(files);
            // The slide is saved as a standalone slide/1 descriptor, built by DescriptorText.
            var slideFile = DescriptorText(files);
            File.WriteAllText(Path.Combine(folder, id + ".slide"), slideFile, System.Text.Encoding.UTF8);
            // Each slide also gets a one-slide pptx whose deck name is the slide title and whose
            // slug is the slide id.
            SlideDeckExport.WritePptx(new OneOffDeck { Name = files.Title, Slug = id, Slides = new System.Collections.Generic.List<OneOffSlide> { files } }, Path.Combine(folder, id + ".pptx"));
        }

        File.WriteAllText(Path.Combine(folder, NameFile), name, System.Text.Encoding.UTF8);
        // The manifest is written last and uses the template manifest name, so List and
        // ListTemplates never mistake one for the other.
        File.WriteAllText(Path.Combine(folder, TemplateManifestName), JsonSerializer.Serialize(copy, JsonOptions), System.Text.Encoding.UTF8);
        code = string.Empty;
        return true;
    }

    public static bool TryFromTemplate(string templateSlug, string folderName, string? mediaRoot,
        out OneOffDeck deck, out string code)
    {
        // Passes no deck type and no save folder, so the template's type and folder decide.
        return TryFromTemplate(templateSlug, folderName, mediaRoot, null, null, out deck, out code);
    }

    /* Copies a template back out as a new deck, with its slides and songs. */
    public static bool TryFromTemplate(string templateSlug, string folderName, string? mediaRoot,
        string? deckType, string? saveFolder,
        out OneOffDeck deck, out string code)
    {
        deck = new OneOffDeck();
        if (!SlideFileName.IsBaseName(templateSlug))
        {
            code = "missing";
            return false;
        }

        // Only a folder holding a template manifest is accepted; a plain deck folder reads as
        // "missing".
        var template = ReadFolder(SlideLibraryLayout.TemplateFolder(templateSlug, mediaRoot), TemplateManifestName);
        if (template is null)
        {
            code = "missing";
            return false;
        }

        var name = (folderName ?? string.Empty).Trim();
        var slug = SlugFromName(name);
        if (!SlideFileName.IsBaseName(slug))
        {
            code = "invalid-name";
            return false;
        }

        var known = SlideDeckTypes.IsKnown(deckType);
        // A known deck type overrides the template's; otherwise the template's type is kept even
        // if it is empty.
        var type = known ? deckType! : template.DeckType ?? string.Empty;
        // A picked save folder wins. Otherwise an unknown type keeps the template's folder, and a
        // known type goes to its default folder.
        var folder = SlideLibraryLayout.IsDeckFolder(saveFolder) ? saveFolder!
            : !known ? template.Folder ?? string.Empty
            : SlideDeckTypes.DefaultFolder(type);
        // Kind follows the same split: an unknown type keeps the template's kind, and a known type
        // is a montage only when that type is "montage".
        var copy = new OneOffDeck
        {
            Name = name,
            Slug = slug,
            Kind = !known ? template.Kind ?? string.Empty : (string.Equals(type, "montage", System.StringComparison.Ordinal) ? "montage" : string.Empty),
            DeckType = type,
            Folder = folder,
            DefaultSeconds = template.DefaultSeconds > 0 ? template.DefaultSeconds : 5,
            Sort = string.IsNullOrEmpty(template.Sort) ? "name" : template.Sort,
            Slides = template.Slides.Select(Copy).ToList()
        };
        // The out deck is assigned before the existence check, so an "exists" failure still hands
        // back the deck that was built.
        deck = copy;
        // An existing target folder is refused, so an existing deck is never overwritten.
        if (Directory.Exists(FolderFor(deck, mediaRoot)))
        {
            code = "exists";
            return false;
        }

        // Songs are copied before Save, because Save renders montage music from the copied
        // AudioSources.
        CopySongs(template, copy, FolderFor(copy, mediaRoot));
        Save(deck, mediaRoot);
        code = string.Empty;
        return true;
    }

    private static void AddFolder(System.Collections.Generic.List<string> names, string? folder)
    {
        // Null or invalid names are skipped.
        if (!SlideLibraryLayout.IsDeckFolder(folder))
            return;

        // The check is case-sensitive, since List.Contains uses the default string comparison.
        if (!names.Contains(folder!))
            names.Add(folder!);
    }

    private static int CompareStarter(SlideDocument left, SlideDocument right)
    {
        // Ranks are 0 to 2, so the difference is always between -2 and 2.
        var byPosition = StarterRank(left) - StarterRank(right);
        if (byPosition != 0)
            return byPosition;

        return string.Compare(left.Descriptor.BaseName, right.Descriptor.BaseName, System.StringComparison.Ordinal);
    }

    private static int StarterRank(SlideDocument document)
    {
        // A missing attribute block or position counts as middle.
        var position = document.Descriptor.Attributes?.Position ?? string.Empty;
        if (string.Equals(position, "start", System.StringComparison.Ordinal)) return 0;
        if (string.Equals(position, "end", System.StringComparison.Ordinal)) return 2;
        return 1;
    }

    private static IReadOnlyList<OneOffDeck> ListFolders(string? root, string manifestName, bool oneOff)
    {
        // A missing root gives an empty list, not an exception.
        if (!Directory.Exists(root))
            return Array.Empty<OneOffDeck>();

        var result = new System.Collections.Generic.List<OneOffDeck>();
        // Only direct subfolders are read; each must hold the manifest itself.
        foreach (var folder in Directory.GetDirectories(root!))
        {
            var deck = ReadFolder(folder, manifestName);
            if (deck is null)
                continue;

            // For one-off decks the folder name wins over the manifest slug, so a folder renamed
            // on disk still loads under its new name.
            if (oneOff && !string.Equals(deck.Slug, Path.GetFileName(folder), System.StringComparison.Ordinal))
                deck.Slug = Path.GetFileName(folder);

            result.Add(deck);
        }

        // Sorted by display name, case-insensitive in the current culture.
        return result.OrderBy(item => item.Name, StringComparer.CurrentCultureIgnoreCase).ToList();
    }

    private static OneOffDeck? ReadFolder(string folder, string manifestName)
    {
        var manifest = Path.Combine(folder, manifestName);
        // A folder with no manifest is not a deck and returns null.
        if (!File.Exists(manifest))
            return null;

        try
        {
            // Unreadable JSON or a file error turns into null through the catches below, so
            // listing simply skips that folder.
            var deck = JsonSerializer.Deserialize<OneOffDeck>(File.ReadAllText(manifest), JsonOptions);
            if (deck is null)
                return null;

            // Null lists are replaced with empty ones, so callers can iterate without checking.
            deck.Slides ??= new System.Collections.Generic.List<OneOffSlide>();
            deck.AudioSources ??= new System.Collections.Generic.List<string>();
            var nameFile = Path.Combine(folder, NameFile);
            if (File.Exists(nameFile))
            {
                // A non-blank name.txt overrides the manifest name; a blank one is ignored.
                var name = File.ReadAllText(nameFile).Trim();
                if (name.Length > 0)
                    deck.Name = name;
            }

            // A manifest without a slug takes its folder name.
            if (string.IsNullOrEmpty(deck.Slug))
                deck.Slug = Path.GetFileName(folder);

            return deck;
        }
        catch (JsonException)
        {
            return null;
        }
        catch (System.IO.IOException)
        {
            return null;
        }
    }

    /// <summary>Copies a deck's songs into the target deck's folder, so a template carries them.</summary>
    private static void CopySongs(OneOffDeck source, OneOffDeck dest, string destFolder)
    {
        // Any mode other than "sequence" is stored as "loop".
        dest.MusicMode = string.Equals(source.MusicMode, "sequence", System.StringComparison.Ordinal) ? "sequence" : "loop";
        // A fade outside 0 to 30 is replaced with 2.
        dest.FadeSeconds = source.FadeSeconds is >= 0 and <= 30 ? source.FadeSeconds : 2;
        var sources = new System.Collections.Generic.List<string>();
        // The source list wins; a single AudioPath is used only when the list is empty.
        if (source.AudioSources is not null && source.AudioSources.Count > 0)
            sources.AddRange(source.AudioSources);
        else if (!string.IsNullOrWhiteSpace(source.AudioPath))
            sources.Add(source.AudioPath!);

        var songs = new System.Collections.Generic.List<string>();
        foreach (var sourcePath in sources)
        {
            // Missing files and files that SlideMontage.IsAudio rejects are skipped and do not use
            // up a song number.
            if (string.IsNullOrWhiteSpace(sourcePath) || !File.Exists(sourcePath) || !SlideMontage.IsAudio(sourcePath))
                continue;
            // The songs subfolder is created only once a song is actually kept.
            var dir = Path.Combine(destFolder, "songs");
            Directory.CreateDirectory(dir);
            var extension = Path.GetExtension(sourcePath);
            // A file with no extension is saved as .wav.
            if (string.IsNullOrEmpty(extension))
                extension = ".wav";
            // Names run song-1, song-2 in kept order, with the extension lowercased, for example
            // "Theme.MP3" becomes song-1.mp3.
            var target = Path.Combine(dir, "song-" + (songs.Count + 1).ToString(System.Globalization.CultureInfo.InvariantCulture) + extension.ToLowerInvariant());
            // A source that already is the target, ignoring case, is not copied onto itself.
            if (!string.Equals(sourcePath, target, System.StringComparison.OrdinalIgnoreCase))
                File.Copy(sourcePath, target, overwrite: true);
            songs.Add(target);
        }

        // AudioSources is replaced even when no song was kept, which leaves an empty list.
        dest.AudioSources = songs;
    }

    private static OneOffSlide Copy(OneOffSlide slide)
    {
        // Field by field; PictureBytes is the same array, not a copy, and the id is left for the
        // caller to change.
        return new OneOffSlide
        {
            Id = slide.Id,
            Title = slide.Title,
            Body = slide.Body,
            ImageSource = slide.ImageSource,
            MediaId = slide.MediaId,
            ImageLocation = slide.ImageLocation,
            Placement = slide.Placement,
            PictureBytes = slide.PictureBytes,
            Seconds = slide.Seconds,
            MediaKind = slide.MediaKind,
            BackgroundOnly = slide.BackgroundOnly
        };
    }

    /// <summary>
    /// Always starts counting at slide-1 and returns the lowest number not yet in the set, adding
    /// it to the set.
    /// </summary>
    private static string FreshId(System.Collections.Generic.HashSet<string> used)
    {
        var number = 1;
        while (true)
        {
            var candidate = "slide-" + number.ToString(System.Globalization.CultureInfo.InvariantCulture);
            number++;
            if (used.Add(candidate))
                return candidate;
        }
    }

    private static string DescriptorText(OneOffSlide slide)
    {
        // An unknown placement is written as "background".
        var slot = SlideImagePlacements.IsKnown(slide.Placement) ? slide.Placement : "background";
        var text = new System.Text.StringBuilder();
        text.AppendLine("format: slide/1");
        // A slide with an empty title is named by its id instead.
        text.Append("name: ").AppendLine(Quote(OneLine(slide.Title.Length == 0 ? slide.Id : slide.Title)));
        text.AppendLine("fields:");
        text.AppendLine("  - name: title");
        text.AppendLine("    type: text");
        text.AppendLine("    source: manual");
        text.AppendLine("    required: yes");
        text.AppendLine("    prompt: \"Title\"");
        // Title and body are flattened to one line and quoted; the body loses its line breaks.
        text.Append("    default: ").AppendLine(Quote(OneLine(slide.Title)));
        text.AppendLine("    anchor: { box: \"Title\" }");
        text.AppendLine("  - name: body");
        text.AppendLine("    type: text");
        text.AppendLine("    source: manual");
        text.AppendLine("    required: no");
        text.AppendLine("    prompt: \"Text\"");
        text.Append("    default: ").AppendLine(Quote(OneLine(slide.Body)));
        text.AppendLine("    anchor: { box: \"Body\" }");
        text.AppendLine("  - name: art");
        text.AppendLine("    type: image");
        text.AppendLine("    source: manual");
        text.AppendLine("    required: no");
        text.AppendLine("    prompt: \"Picture\"");
        text.AppendLine("    anchor: { box: \"Art\" }");
        text.AppendLine("image_slots:");
        text.AppendLine("  - name: art");
        // The placement is written unquoted.
        text.Append("    placement: ").AppendLine(slot);
        text.AppendLine("expires: never");
        return text.ToString();
    }

    /// A quoted field may not span a line, so the multi-line body is joined.
    private static string OneLine(string value)
    {
        // Carriage returns and newlines each become a space. For example, "A\r\nB" becomes "A  B"
        // with two spaces, and trimming touches only the ends.
        return (value ?? string.Empty).Replace("\r", " ").Replace("\n", " ").Trim();
    }
    private static string Quote(string value)
    {
        // Backslashes are escaped before quotes; the other order would double the backslash added
        // in front of each quote. Example: He said "hi" becomes "He said \"hi\"".
        return "\"" + (value ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
    }
}
