namespace PrineZo;

/// <summary>One passage waiting, already matched, on its way from the detector to a reel.</summary>
public sealed class ScriptureQueueCard
{
    public Guid Id { get; init; } = Guid.NewGuid();
    /// <summary>What was heard, kept whole so a wrongly resolved reference is never
    /// the only record of what was said.</summary>
    public string Heard { get; init; } = string.Empty;
    public ScriptureReference Reference { get; set; }
    public double Confidence { get; init; }
    /// <summary>True when the reference matched the listening notes.</summary>
    public bool FromNotes { get; init; }
    /// <summary>A few opening words from the passage.</summary>
    public string Preview { get; set; } = string.Empty;
}

/// <summary>One kept-versus-dropped verdict for a heard sentence.</summary>
public sealed class ScriptureQueueDecision
{
    public IReadOnlyList<ScriptureQueueCard> Added { get; init; } = Array.Empty<ScriptureQueueCard>();
    public int RejectedLow { get; init; }
    public int RejectedRepeat { get; init; }
}

/// <summary>
/// The pure decision step between "words were heard" and "a reel card is waiting". Keeping
/// this free of devices and timers is what makes the threshold, the notes boost and the
/// repeat cooldown testable on their own.
/// </summary>
public sealed class ScriptureListenQueue
{
    private readonly List<ScriptureQueueCard> _waiting = new();
    private readonly Dictionary<string, DateTime> _recent = new(StringComparer.Ordinal);
    private readonly List<ScriptureReference> _hints = new();
    private ScriptureContext _context = ScriptureContext.None;

    /// <summary>Below this confidence a sentence is dropped.</summary>
    public double Threshold { get; set; } = 0.75;
    /// <summary>How long the same reference stays quiet after it has been queued.</summary>
    public TimeSpan Cooldown { get; set; } = TimeSpan.FromSeconds(30);
    /// <summary>The operator's automatic-show toggle.</summary>
    public bool AutoShow { get; set; }
    public IReadOnlyList<ScriptureQueueCard> Waiting => _waiting;

    /// <summary>Listening notes - parses in the same book and chapter get a confidence boost.</summary>
    public void SetHints(IEnumerable<ScriptureReference> hints)
    {
        _hints.Clear();
        if (hints != null) _hints.AddRange(hints);
    }

    /// <remarks>A parse matching the notes gets a small boost before it is compared with the threshold.</remarks>
    public ScriptureQueueDecision Consider(string heard, DateTime utcNow)
    {
        var parsed = SpokenScripture.Parse(heard, _context);
        // The parse context carries over to the next sentence, so a later "verse five" can resolve
        // against the book and chapter heard before.
        _context = parsed.Context;
        var added = new List<ScriptureQueueCard>();
        int low = 0, repeat = 0;
        foreach (var hit in parsed.Hits)
        {
            bool hinted = MatchesHint(hit.Reference);
            // Notes boost is 0.16, capped at 0.99: a 0.62 hit becomes 0.78 and passes the default
            // 0.75 threshold.
            double confidence = hinted ? Math.Min(0.99, hit.Confidence + 0.16) : hit.Confidence;
            if (confidence < Threshold) { low++; continue; }
            string key = hit.Reference.Key;
            // Same key within Cooldown counts as a repeat; with 30 seconds, a hit at 10:00:20
            // after one at 10:00:00 is dropped, at 10:00:31 it is kept.
            if (_recent.TryGetValue(key, out var last) && utcNow - last < Cooldown) { repeat++; continue; }
            var card = new ScriptureQueueCard
            {
                Heard = heard ?? string.Empty,
                Reference = hit.Reference,
                Confidence = confidence,
                FromNotes = hinted
            };
            _waiting.Add(card);
            // Only kept cards restart the cooldown, so dropped low or repeat hits never extend it.
            _recent[key] = utcNow;
            added.Add(card);
        }
        return new ScriptureQueueDecision { Added = added, RejectedLow = low, RejectedRepeat = repeat };
    }

    /// <summary>Takes a waiting card out of the queue and hands it over for a reel card.</summary>
    public bool TryTake(Guid id, out ScriptureQueueCard card)
    {
        int index = _waiting.FindIndex(item => item.Id == id);
        // On a miss the out card is a new blank card, not null, and it is not in the queue.
        if (index < 0) { card = new ScriptureQueueCard(); return false; }
        card = _waiting[index];
        _waiting.RemoveAt(index);
        return true;
    }

    /// <summary>Removes a waiting card without showing it.</summary>
    public bool TryDismiss(Guid id) => TryTake(id, out _);

    public bool TryReplace(Guid id, ScriptureReference reference)
    {
        int index = _waiting.FindIndex(item => item.Id == id);
        if (index < 0) return false;
        _waiting[index].Reference = reference;
        // Preview belonged to the old reference, so it is cleared for refilling.
        _waiting[index].Preview = string.Empty;
        // Stamps the new reference as recent so the detector does not queue it again right after
        // the operator chose it.
        _recent[reference.Key] = DateTime.UtcNow;
        return true;
    }

    /// <summary>Corrects a waiting card from typed reference text.</summary>
    public bool TryEdit(Guid id, string typed)
    {
        int index = _waiting.FindIndex(item => item.Id == id);
        if (index < 0) return false;
        // Parsed without the running context, so typed text must name its own book and chapter.
        var parsed = SpokenScripture.Parse(typed);
        // Text that yields no reference leaves the card unchanged; only the first hit is used when
        // several parse.
        if (parsed.Hits.Count == 0) return false;
        _waiting[index].Reference = parsed.Hits[0].Reference;
        _waiting[index].Preview = string.Empty;
        _recent[parsed.Hits[0].Reference.Key] = DateTime.UtcNow;
        return true;
    }

    /// <summary>Adds a card the detector missed, typed by hand.</summary>
    public bool TryAddTyped(string typed, DateTime utcNow)
    {
        var parsed = SpokenScripture.Parse(typed);
        if (parsed.Hits.Count == 0) return false;
        var reference = parsed.Hits[0].Reference;
        _waiting.Add(new ScriptureQueueCard
        {
            Heard = typed ?? string.Empty,
            Reference = reference,
            Confidence = 1.0,
            FromNotes = MatchesHint(reference)
        });
        _recent[reference.Key] = utcNow;
        return true;
    }

    /// <summary>The stage-feed line: the reference and its opening words.</summary>
    public static string StageLine(ScriptureQueueCard card)
    {
        string line = card.Reference.Display;
        // Two spaces separate reference and preview; a blank preview leaves only the reference.
        if (!string.IsNullOrWhiteSpace(card.Preview)) line += "  " + card.Preview.Trim();
        return line;
    }

    private bool MatchesHint(ScriptureReference reference)
    {
        foreach (var hint in _hints)
            if (string.Equals(hint.Book, reference.Book, StringComparison.OrdinalIgnoreCase)
                && hint.Chapter == reference.Chapter) return true;
        return false;
    }
}
