using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace PrineZo;

/// <summary>
/// The translations a service can quote, with each one's credit line and the publisher's limit on
/// quoting without written permission (public-domain translations have none).
/// </summary>
public static class ScriptureQuotation
{
    public sealed class Rule
    {
        public Rule(string id, string name, bool licensed, int verseLimit, string credit)
        {
            Id = id; Name = name; Licensed = licensed; VerseLimit = verseLimit; Credit = credit;
        }

        public string Id { get; }
        public string Name { get; }
        /// <summary>Its words may not be shipped; they are pasted in per service.</summary>
        public bool Licensed { get; }
        /// <summary>Verses that may be quoted without written permission; 0 for no limit.</summary>
        public int VerseLimit { get; }
        public string Credit { get; }
    }

    public static readonly Rule Kjv = new("kjv", "King James Version (KJV)", false, 0,
        "Scripture quotations are from the King James Version.");
    public static readonly Rule Web = new("web", "World English Bible (WEB)", false, 0,
        "Scripture quotations are from the World English Bible (public domain).");
    public static readonly Rule Asv = new("asv", "American Standard Version (ASV)", false, 0,
        "Scripture quotations are from the American Standard Version (public domain).");
    public static readonly Rule Niv = new("niv", "New International Version (NIV)", true, 500,
        "Scripture quotations taken from The Holy Bible, New International Version® NIV®. Used by permission. All rights reserved worldwide.");
    public static readonly Rule Esv = new("esv", "English Standard Version (ESV)", true, 1000,
        "Scripture quotations are from the ESV® Bible (The Holy Bible, English Standard Version®), © 2001 by Crossway. Used by permission. All rights reserved.");
    public static readonly Rule Nkjv = new("nkjv", "New King James Version (NKJV)", true, 1000,
        "Scripture taken from the New King James Version®. Copyright © 1982 by Thomas Nelson. Used by permission. All rights reserved.");
    public static readonly Rule Nlt = new("nlt", "New Living Translation (NLT)", true, 500,
        "Scripture quotations are taken from the Holy Bible, New Living Translation, copyright © 1996, 2004, 2015 by Tyndale House Foundation. Used by permission. All rights reserved.");
    public static readonly Rule Csb = new("csb", "Christian Standard Bible (CSB)", true, 1000,
        "Scripture quotations marked CSB have been taken from the Christian Standard Bible®, Copyright © 2017 by Holman Bible Publishers. Used by permission.");
    public static readonly Rule Nasb = new("nasb", "New American Standard Bible (NASB)", true, 1000,
        "Scripture quotations taken from the (NASB®) New American Standard Bible®, Copyright © 1960, 1971, 1977, 1995, 2020 by The Lockman Foundation. Used by permission. All rights reserved.");

    /// <summary>The translations offered, in the order the pickers list them.</summary>
    public static IReadOnlyList<Rule> Choices { get; } = new[] { Kjv, Web, Asv, Niv, Esv, Nkjv, Nlt, Csb, Nasb };

    /// <summary>The rule for a translation id or name, ignoring case; King James for a blank or unknown one.</summary>
    public static Rule Find(string? translation)
    {
        string wanted = (translation ?? string.Empty).Trim();
        if (wanted.Length == 0) return Kjv;
        return Choices.FirstOrDefault(rule => string.Equals(rule.Id, wanted, StringComparison.OrdinalIgnoreCase)
                                            || string.Equals(rule.Name, wanted, StringComparison.OrdinalIgnoreCase))
            ?? Kjv;
    }

    /// <summary>"John 3:16", or "John 3:16-18" for a range.</summary>
    public static string Reference(string book, int chapter, int verse, int through)
    {
        string name = (book ?? string.Empty).Trim();
        return through > verse
            ? string.Format(CultureInfo.InvariantCulture, "{0} {1}:{2}-{3}", name, chapter, verse, through)
            : string.Format(CultureInfo.InvariantCulture, "{0} {1}:{2}", name, chapter, verse);
    }

    /// <summary>
    /// The warning for quoting <paramref name="verses"/> more verses of a translation when the plan
    /// already quotes <paramref name="planVerses"/>: over the publisher's verse limit, or as much as
    /// the whole book. Empty when the quotation is within the limits or the translation has none.
    /// </summary>
    public static string Warning(string? translation, int planVerses, int verses, int bookVerses)
    {
        Rule rule = Find(translation);
        if (!rule.Licensed || rule.VerseLimit <= 0) return string.Empty;
        int total = Math.Max(0, planVerses) + Math.Max(0, verses);
        if (total > rule.VerseLimit)
        {
            return string.Format(CultureInfo.CurrentCulture, Strings.Get("ScripturePicker_LimitVerses"),
                rule.Name, total.ToString(CultureInfo.CurrentCulture), rule.VerseLimit.ToString(CultureInfo.CurrentCulture));
        }
        if (bookVerses > 0 && Math.Max(0, verses) >= bookVerses)
        {
            return string.Format(CultureInfo.CurrentCulture, Strings.Get("ScripturePicker_LimitBook"), rule.Name);
        }
        return string.Empty;
    }

    /// <summary>Verses the plan's scripture lines already quote in a translation.</summary>
    public static int PlanVerses(IReadOnlyList<WorshipPlanItem>? plan, string? translation)
    {
        if (plan == null) return 0;
        string id = Find(translation).Id;
        int total = 0;
        foreach (WorshipPlanItem item in plan)
        {
            if (item == null || WorshipItemKinds.Normalize(item.Kind) != "scripture") continue;
            if (!string.Equals(Find(WorshipItemCapture.Get(item.ItemJson, "translation")).Id, id, StringComparison.Ordinal)) continue;
            if (int.TryParse(WorshipItemCapture.Get(item.ItemJson, "verses"), NumberStyles.None, CultureInfo.InvariantCulture, out int stored) && stored > 0)
            {
                total += stored;
            }
            else if (ScripturePlanReference.TryParts(item.Scripture, out _, out _, out int start, out int end))
            {
                total += end - start + 1;
            }
        }
        return total;
    }

    /// <summary>Adds the chosen translation, words, credit and verse count to a line's captured fields.</summary>
    public static string Store(string? json, string? translation, string? body, string? credit, int verses)
    {
        Dictionary<string, string> map;
        try
        {
            map = string.IsNullOrWhiteSpace(json)
                ? new Dictionary<string, string>()
                : JsonSerializer.Deserialize<Dictionary<string, string>>(json!) ?? new Dictionary<string, string>();
        }
        catch (JsonException)
        {
            map = new Dictionary<string, string>();
        }
        map["translation"] = Find(translation).Id;
        map["body"] = (body ?? string.Empty).Trim();
        map["credit"] = (credit ?? string.Empty).Trim();
        map["verses"] = Math.Max(0, verses).ToString(CultureInfo.InvariantCulture);
        return JsonSerializer.Serialize(map);
    }
}
