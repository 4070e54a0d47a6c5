/*
 * Builds the HTML page that lays lyric words, a caption and an optional song credit over a
 * looping, muted video, plus the keys and log lines around it. LyricVideoPage assembles the page
 * from several parts: OverlayCss supplies the static styles, ShadeMarkup the mask layer and
 * LineRows the word rows. FitScript adds the script that sizes the text to the window.
 * LyricPageKey and SameLyricPage let a caller decide whether a page must be rebuilt. LogApplied
 * keeps the last paint line per surface in a locked dictionary and logs only when that line
 * changes; both logging helpers swallow any logging exception.
 */
using System.Text;
using System.Globalization;

namespace PrineZo;

public static class WorshipSlideHtml
{
    // The last logged line per surface. An empty surface is treated as the slide.
    private static readonly object AppliedGate = new();
    /// <summary>
    /// Keyed by the trimmed surface name, compared ordinally so names that differ in case stay
    /// separate; each value is the full PaintLogLine text. Only LogApplied writes it, and entries
    /// are never removed.
    /// </summary>
    private static readonly Dictionary<string, string> AppliedOpacity = new(StringComparer.Ordinal);

    // The overlay that lets a picked family, colour and opacity reach a slide.
    public static string OverlayCss(WorshipSlideLook look, SongCreditStyle credits, bool showCredit)
    {
        // A null look falls back to the look that Resolve gives for null and false input.
        WorshipSlideLook value = look ?? WorshipSlideLook.Resolve(null, null, false, false);
        string family = CssFamily(value.FontFamily);
        string color = WorshipSlideLook.NormalizeColor(value.FontColor);
        string stroke = value.LyricCss();
        // With a credit shown, the words box ends 22% above the bottom instead of 16%, leaving
        // room for the caption and credit below it.
        string bottom = showCredit ? "22%" : "16%";
        StringBuilder css = new();
        css.Append("html,body{margin:0;height:100%;background:#111827;overflow:hidden}");
        css.Append("video{position:absolute;inset:0;width:100%;height:100%;object-fit:cover;background:#111827}");
        css.Append("#words{position:absolute;left:8%;right:8%;top:8%;bottom:").Append(bottom);
        css.Append(";color:").Append(color);
        css.Append(";font-family:'").Append(family).Append("',sans-serif;");
        css.Append(stroke);
        css.Append(";display:flex;flex-direction:column;align-items:stretch;justify-content:center;min-width:0}");
        css.Append("#words .ln{display:block;width:100%;min-width:0;text-align:").Append(value.WordAlignCss());
        css.Append(";white-space:pre-wrap;overflow-wrap:anywhere}");
        string masked = value.MaskColorCss();
        // The #shade rule is written only when the look has a mask colour; ShadeMarkup uses the
        // same test, so the rule and its element appear together.
        if (masked.Length > 0)
        {
            css.Append("#shade{position:absolute;inset:0;background:");
            css.Append(masked);
            css.Append(";pointer-events:none}");
        }
        // With a credit the caption sits at 18%, just above the credit box, which spans 1.5% to
        // 17.5%; without one it drops to 4%.
        css.Append("#cap{position:absolute;left:8%;right:8%;bottom:").Append(showCredit ? "18%" : "4%");
        css.Append(";color:").Append(color);
        css.Append(";font-family:'").Append(family).Append("',sans-serif;text-align:").Append(value.WordAlignCss()).Append(';');
        css.Append(stroke).Append('}');
        if (showCredit)
        {
            SongCreditStyle spec = SongCreditStyle.Resolve(credits);
            css.Append("#credit{position:absolute;left:4%;right:4%;bottom:1.5%;height:16%;color:");
            css.Append(WorshipSlideLook.NormalizeColor(spec.Color));
            css.Append(";font-family:'").Append(CssFamily(spec.FontFamily));
            // Bold, Outline and Shadow work as on/off flags: any value above zero turns the effect
            // on.
            css.Append("',sans-serif;font-weight:").Append(spec.Bold > 0 ? "700" : "400");
            css.Append(";text-align:center;display:flex;align-items:flex-end;justify-content:center;white-space:pre-wrap;");
            if (spec.Outline > 0)
            {
                css.Append("-webkit-text-stroke:2px #000;");
            }
            css.Append("text-shadow:").Append(spec.Shadow > 0 ? "1px 1px 0 #000" : "none").Append('}');
        }
        return css.ToString();
    }

    // One scale for both directions against a 1920 by 1080 frame, so the words
    // and credit match whichever way the picture is squeezed.
    public static double FrameScale(double width, double height)
    {
        // Zero, negative, NaN or infinite sizes fall back to the reference size on that axis.
        double w = width > 0 && !double.IsNaN(width) && !double.IsInfinity(width) ? width : 1920d;
        double h = height > 0 && !double.IsNaN(height) && !double.IsInfinity(height) ? height : 1080d;
        // For example, 1280 by 1024 gives min(0.667, 0.948) = 0.667, so the width governs.
        return Math.Min(w / 1920d, h / 1080d);
    }

    // The key holds the slide text, the credit style and the look, so a change
    // in any of them rebuilds the page.
    public static string LyricPageKey(WorshipSlideLook look, IReadOnlyList<string> slides, string caption, SongCreditStyle credits, string creditText, bool includeAlignment = false, bool includePerSlideText = false)
    {
        string joined;
        // Null slide entries become empty strings and are joined with the U+001F separator. A
        // single slide "a|b" and two slides "a" and "b" therefore give different keys.
        if (slides == null || slides.Count == 0)
        {
            joined = string.Empty;
        }
        else
        {
            var parts = new string[slides.Count];
            for (int i = 0; i < slides.Count; i++)
            {
                parts[i] = slides[i] ?? string.Empty;
            }
            joined = string.Join("\x1F", parts);
        }
        string credit;
        if (credits == null)
        {
            credit = string.Empty;
        }
        else
        {
            // Points are written with at most two decimals, so 24 gives "24" and 24.5 gives
            // "24.5".
            credit = (credits.FontFamily ?? string.Empty) + "|" + credits.Points.ToString("0.##", CultureInfo.InvariantCulture)
                + "|" + (credits.Color ?? string.Empty) + "|" + credits.Bold.ToString(CultureInfo.InvariantCulture) + "|" + credits.Outline.ToString(CultureInfo.InvariantCulture)
                + "|" + credits.Shadow.ToString(CultureInfo.InvariantCulture);
            if (includePerSlideText)
            {
                // Including the exact text keeps changed pages from being skipped.
                credit += "|" + (creditText ?? string.Empty);
            }
        }
        // The caption enters the key only with includePerSlideText; otherwise two pages that
        // differ only in their caption share a key.
        string content = includePerSlideText
            ? joined + "|" + (caption ?? string.Empty) + "|" + credit
            : joined + "|" + credit;
        // Without a look the key is the content alone, with no font or colour part in front.
        if (look == null)
        {
            return content;
        }
        // includeAlignment picks StyleKey over PageStyleKey for the layout part.
        string layout = includeAlignment ? look.StyleKey() : look.PageStyleKey();
        return (look.FontFamily ?? string.Empty) + "|" + look.FontPoints.ToString("0.##", CultureInfo.InvariantCulture)
            + "|" + (look.FontColor ?? string.Empty) + "|" + layout + "|" + content;
    }

    // The push path compares the key it last showed against the next one. Exact
    // text is the whole point of comparing, so there is no tolerance here.
    public static bool SameLyricPage(string shownKey, string nextKey)
    {
        // Null and empty keys count as equal.
        return string.Equals(shownKey ?? string.Empty, nextKey ?? string.Empty, StringComparison.Ordinal);
    }

    public static string LyricTypeMessage(string surface, WorshipSlideLook look, double points, bool lookWasNull, string oldKey, string newKey, bool rebuilding)
    {
        // A null look becomes a default-constructed one here, not the Resolve result that the page
        // builders use.
        WorshipSlideLook value = look ?? new WorshipSlideLook();
        string shown = string.IsNullOrWhiteSpace(surface) ? "slide" : surface.Trim();
        string family = CssFamily(value.FontFamily);
        string size = points.ToString("0.##", CultureInfo.InvariantCulture);
        return "Lyric page " + (rebuilding ? "rebuilding" : "building")
            + " on " + shown
            + " family " + family
            + " points " + size
            + " lookNull " + (lookWasNull ? "yes" : "no")
            + " bold " + value.Bold.ToString(CultureInfo.InvariantCulture)
            + " outline " + value.Outline.ToString(CultureInfo.InvariantCulture)
            + " outlineOn " + (value.Outline > 0 ? "yes" : "no")
            + " outlineWidth " + value.OutlineWidth.ToString("0.##", CultureInfo.InvariantCulture)
            + " outlineColor " + (value.OutlineColor ?? string.Empty)
            + " shadow " + value.Shadow.ToString(CultureInfo.InvariantCulture)
            + " shadowOn " + (value.Shadow != 0 ? "yes" : "no")
            + " mask " + value.Mask.ToString(CultureInfo.InvariantCulture)
            + " color " + (value.FontColor ?? string.Empty)
            + " oldKey " + OneLine(oldKey)
            + " newKey " + OneLine(newKey);
    }

    public static void LogLyricType(string surface, WorshipSlideLook look, double points, bool lookWasNull, string oldKey, string newKey, bool rebuilding)
    {
        // Any logging exception is swallowed, so a log failure never stops a page build.
        try
        {
            SimpleFileLogger.LogInfo(LyricTypeMessage(surface, look, points, lookWasNull, oldKey, newKey, rebuilding));
        }
        catch (Exception)
        {
        }
    }

    private static string OneLine(string value)
    {
        // CRLF is replaced first so it becomes one space rather than two; keys can carry line
        // breaks from the slide text.
        return (value ?? string.Empty).Replace("\r\n", " ", StringComparison.Ordinal).Replace('\n', ' ').Replace('\r', ' ');
    }

    // Sizes the words, caption and credit to the window, and runs again on
    // every resize.
    public static string FitScript(WorshipSlideLook look, double points, IReadOnlyList<string> slides, SongCreditStyle credits, bool showCredit)
    {
        WorshipSlideLook value = look ?? WorshipSlideLook.Resolve(null, null, false, false);
        // Non-positive spacing defaults to 1.25, then clamps to the range 0.8 to 3, so 4 becomes 3
        // and 0.5 becomes 0.8.
        double lineSpacing = value.LineSpacing > 0 ? value.LineSpacing : 1.25;
        if (lineSpacing < 0.8)
        {
            lineSpacing = 0.8;
        }
        if (lineSpacing > 3)
        {
            lineSpacing = 3;
        }
        List<string> pages = new();
        if (slides != null)
        {
            foreach (string slide in slides)
            {
                // Line endings are normalised and blank slides dropped before the list is
                // serialised to JSON for the script.
                string text = (slide ?? string.Empty).Replace("\r\n", "\n", StringComparison.Ordinal).Replace('\r', '\n');
                if (text.Trim().Length > 0)
                {
                    pages.Add(text);
                }
            }
        }
        SongCreditStyle spec = SongCreditStyle.Resolve(credits);
        // A non-positive points value falls back to AutomaticPoints(false).
        string size = (points > 0 ? points : WorshipSlideLook.AutomaticPoints(false)).ToString("0.##", CultureInfo.InvariantCulture);
        string space = lineSpacing.ToString("0.##", CultureInfo.InvariantCulture);
        string credit = spec.Points.ToString("0.##", CultureInfo.InvariantCulture);
        string array = System.Text.Json.JsonSerializer.Serialize(pages);
        string captionBottom = showCredit ? "22%" : "16%";
        // 96 pixels per 72 points converts points to CSS pixels; e.g. 48 points at 1280 by 720
        // gives 48*96/72*0.667, about 42.7 px, with a floor of 8 scaled px.
        string pxPerPoint = 96.0.ToString(CultureInfo.InvariantCulture);
        // The credit size scales the same way with an 8 px floor, and the code is emitted only
        // when a credit is shown.
        string creditScale = showCredit
            ? "var cr=document.getElementById('credit');if(cr){var cpt=" + credit + "*scale;cr.style.fontSize=Math.max(8,cpt*" + pxPerPoint + "/72)+'px';}"
            : string.Empty;
        // Outline width defaults to 2 when unset. edgePx scales it by height below 1080, never
        // under 1 px, so 2 at a height of 540 becomes 1; with outline off it gives 0.
        double edgeWidth = value.OutlineWidth > 0 ? value.OutlineWidth : 2;
        string edge = edgeWidth.ToString("0.##", CultureInfo.InvariantCulture);
        string edgeOn = value.Outline > 0 ? "1" : "0";
        string reference = 1080.ToString(CultureInfo.InvariantCulture);
        // Single quotes are stripped because the shadow CSS sits inside a single-quoted JavaScript
        // string.
        string shade = value.LyricShadowCss().Replace("'", string.Empty, StringComparison.Ordinal);
        // The caption font is 42% of the word size, with a floor of 18 scaled px (8 below a height
        // of 140) that never drops under 4 px. fit is exposed as window.fit so a host can rerun
        // it. A rejected play() promise is caught so that blocked autoplay raises no error.
        return "<script>var points=" + size + ";var slides=" + array + ";var spacing=" + space + ";var edgeOn=" + edgeOn + ";var edgeW=" + edge + ";var shade='" + shade + "';"
             + "function edgePx(h){var w=edgeW;if(!edgeOn)return 0;if(h>0&&h<" + reference + "){w=Math.max(1,w*h/" + reference + ");}return w;}"
             + "function fit(){var el=document.getElementById('words');if(!el)return;"
             + "var w=window.innerWidth||1920,h=window.innerHeight||1080,scale=Math.min(w/1920,h/1080);"
             + "var px=Math.max(8*scale,points*" + pxPerPoint + "/72*scale);var floor=Math.max(4,(h<140?8:18)*scale);"
             + "var holder=document.createElement('div');holder.style.cssText='position:absolute;visibility:hidden;left:8%;right:8%;top:8%;bottom:" + captionBottom + ";white-space:pre-wrap;text-align:center;';"
             + "var cs=getComputedStyle(el);holder.style.fontFamily=cs.fontFamily;holder.style.fontWeight=cs.fontWeight;"
             + "holder.style.letterSpacing=cs.letterSpacing;holder.style.padding=cs.padding;"
             + "if(parseFloat(cs.width)>0){holder.style.width=cs.width;}"
             + "holder.style.lineHeight=String(spacing);document.body.appendChild(holder);"
             + "var chosen=px;holder.remove();"
             + "el.style.fontSize=chosen+'px';el.style.lineHeight=String(spacing);var edgeNow=edgePx(h);el.style.webkitTextStrokeWidth=edgeNow+'px';el.style.textShadow=shade;"
             + "var cap=document.getElementById('cap');if(cap){cap.style.fontSize=Math.max(floor,chosen*0.42)+'px';cap.style.webkitTextStrokeWidth=edgeNow+'px';cap.style.textShadow=shade;}"
             + creditScale + "}window.fit=fit;"
             + "var v=document.querySelector('video');if(v){v.muted=true;v.loop=true;var p=v.play();if(p&&p.catch){p.catch(function(){});}}"
             + "fit();window.addEventListener('resize',fit);</script>";
    }

    // The words go in as rows so an empty line survives instead of collapsing.
    public static string LyricVideoPage(string videoUrl, string wordsHtml, string captionHtml, string creditHtml, WorshipSlideLook look, double points, IReadOnlyList<string> slides, SongCreditStyle credits, bool showCredit, string surface)
    {
        // Unlike LyricTypeMessage, a null look resolves through Resolve, and both the CSS and the
        // script use the result.
        WorshipSlideLook value = look ?? WorshipSlideLook.Resolve(null, null, false, false);
        // Called on every build; LogApplied itself skips the log when nothing changed.
        LogApplied(surface, value);
        double useless = points > 0 ? points : WorshipSlideLook.AutomaticPoints(false);
        StringBuilder page = new();
        page.Append("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><style>");
        page.Append(OverlayCss(value, credits, showCredit));
        page.Append("</style></head><body><video src=\"").Append(videoUrl ?? string.Empty).Append("\" autoplay muted loop playsinline></video>");
        page.Append(ShadeMarkup(value));
        // The words go through LineRows, while the caption and credit HTML are inserted as given.
        page.Append("<div id=\"words\">").Append(LineRows(wordsHtml)).Append("</div>");
        page.Append("<div id=\"cap\">").Append(captionHtml ?? string.Empty).Append("</div>");
        if (showCredit)
        {
            page.Append("<div id=\"credit\">").Append(creditHtml ?? string.Empty).Append("</div>");
        }
        page.Append(FitScript(value, useless, slides, credits, showCredit));
        page.Append("</body></html>");
        return page.ToString();
    }

    // The DOM twin of #shade.
    public static string ShadeMarkup(WorshipSlideLook look)
    {
        // A null look gives no element.
        return look == null || look.MaskColorCss().Length == 0 ? string.Empty : "<div id=\"shade\"></div>";
    }

    // The complete line for one paint, with the numbers formatted in the
    // invariant culture so the message does not depend on the machine.
    public static string PaintLogLine(string surface, WorshipSlideLook look, int opacity)
    {
        string shown = string.IsNullOrWhiteSpace(surface) ? "slide" : surface.Trim();
        WorshipSlideLook value = look ?? new WorshipSlideLook();
        double useless = value.FontPoints > 0 ? value.FontPoints : WorshipSlideLook.AutomaticPoints(false);
        // Opacity clamps to the range 0 to 100, so 140 becomes 100 and -5 becomes 0.
        int clamped = opacity < 0 ? 0 : opacity > 100 ? 100 : opacity;
        return "Lyric mask applied on " + shown
            + " at " + clamped.ToString(CultureInfo.InvariantCulture) + "%."
            + " family " + CssFamily(look == null ? null : value.FontFamily)
            + " points " + useless.ToString("0.##", CultureInfo.InvariantCulture)
            + " bold " + value.Bold.ToString(CultureInfo.InvariantCulture)
            + " weight " + value.LyricWeightCss()
            + " outline " + value.Outline.ToString(CultureInfo.InvariantCulture)
            + " outlineOn " + (value.Outline > 0 ? "yes" : "no")
            + " outlineWidth " + (value.OutlineWidth > 0 ? value.OutlineWidth : 2.0).ToString("0.##", CultureInfo.InvariantCulture)
            + " shadow " + value.Shadow.ToString(CultureInfo.InvariantCulture)
            + " shadowOn " + (value.Shadow != 0 ? "yes" : "no");
    }

    // Logged once per surface when the line changes, not every time a page is
    // built.
    public static void LogApplied(string surface, WorshipSlideLook look)
    {
        // Mask is treated as the opacity percent: a null look or a non-positive mask gives 0, and
        // anything above 100 gives 100.
        int used = 0;
        if (look != null && look.Mask > 0)
        {
            used = look.Mask > 100 ? 100 : look.Mask;
        }
        string shown = string.IsNullOrWhiteSpace(surface) ? "slide" : surface.Trim();
        string line = PaintLogLine(shown, look, used);
        // The check and the update share one lock, so two threads building the same surface log
        // the line only once.
        lock (AppliedGate)
        {
            string previous;
            if (AppliedOpacity.TryGetValue(shown, out previous) && string.Equals(previous, line, StringComparison.Ordinal))
            {
                return;
            }
            // The line is stored before logging, so a failed log call is not retried for the same
            // line.
            AppliedOpacity[shown] = line;
        }
        try
        {
            SimpleFileLogger.LogInfo(line);
        }
        catch (Exception)
        {
        }
    }

    // Splits on <br> and newlines into rows. An empty row gets a zero width
    // space so it holds its place.
    public static string LineRows(string encoded)
    {
        // For example, "A<br><br>B" gives three rows, and the middle one gets the &#8203; entity.
        string text = (encoded ?? string.Empty).Replace("\r\n", "\n", StringComparison.Ordinal).Replace('\r', '\n');
        if (text.Length == 0)
        {
            return string.Empty;
        }
        // Only the exact lower-case "<br>" splits; other break tags stay inside a row.
        string[] lines = text.Split(new[] { "<br>", "\n" }, StringSplitOptions.None);
        // Capacity allows about 24 extra characters per row for the wrapper markup.
        StringBuilder rows = new(text.Length + (lines.Length * 24));
        foreach (string line in lines)
        {
            rows.Append("<div class=\"ln\">");
            rows.Append(line.Length == 0 ? "&#8203;" : line);
            rows.Append("</div>");
        }
        return rows.ToString();
    }

    public static string CssFamily(string family)
    {
        string clean = (family ?? string.Empty).Trim();
        if (clean.Length == 0)
        {
            // A blank family falls back to this default name.
            return "Segoe UI Semibold";
        }
        // Backslashes, quotes and angle brackets are dropped so the name stays inside the
        // single-quoted CSS value and the style element.
        return clean.Replace("\\", string.Empty, StringComparison.Ordinal).Replace("'", string.Empty, StringComparison.Ordinal).Replace("\"", string.Empty, StringComparison.Ordinal).Replace("<", string.Empty, StringComparison.Ordinal).Replace(">", string.Empty, StringComparison.Ordinal);
    }
}
