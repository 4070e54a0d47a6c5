/*
 * Turns the recorded steps of a screen walk into a pass or fail verdict and writes it out as JSON
 * and Markdown. The walk fails when any step's Result is exactly "crash", and a walk with no steps
 * also fails. Classify labels a single step as crash, slow or pass. Write creates the output
 * folder and writes report.json from the steps and report.md from Markdown, which builds a table
 * with one row per step plus notes for errors and opener use.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace PrineZo;

public static class TestWalkReport
{
    // Milliseconds at which a screen is reported as slow. A screen that is slow
    // does not fail the walk; only a crash does.
    public const int SlowMilliseconds = 8000;

    public static string Classify(TestWalkStep step)
    {
        // The comparison is ordinal and case-sensitive, so "Crash" is not counted as a crash.
        if (string.Equals(step.Result, "crash", StringComparison.Ordinal))
        {
            return "crash";
        }
        // Crash is checked first, so a slow crash stays "crash". A step of 8000 ms is slow; 7999
        // ms passes.
        if (step.Milliseconds >= SlowMilliseconds)
        {
            return "slow";
        }
        return "pass";
    }

    public static bool Passed(IReadOnlyList<TestWalkStep> steps)
    {
        // An empty list fails, so a walk that recorded nothing is never reported as a pass.
        if (steps.Count == 0)
        {
            return false;
        }
        foreach (var step in steps)
        {
            if (string.Equals(step.Result, "crash", StringComparison.Ordinal))
            {
                return false;
            }
        }
        return true;
    }

    public static void Write(string outputDirectory, IReadOnlyList<TestWalkStep> steps)
    {
        Directory.CreateDirectory(outputDirectory);
        var json = new JsonSerializerOptions { WriteIndented = true };
        // WriteAllText replaces any earlier report with the same name in that folder.
        File.WriteAllText(Path.Combine(outputDirectory, "report.json"), JsonSerializer.Serialize(steps, json));
        File.WriteAllText(Path.Combine(outputDirectory, "report.md"), Markdown(steps));
    }

    public static string Markdown(IReadOnlyList<TestWalkStep> steps)
    {
        var report = new System.Text.StringBuilder();
        report.AppendLine("<!-- lorlevel-test-walk -->");
        report.AppendLine("## Test walk");
        report.AppendLine();
        report.AppendLine(Passed(steps) ? "**Result:** pass" : "**Result:** fail");
        report.AppendLine();
        report.AppendLine("The walk used the sample database `" + TestRun.DatabaseName + "` on this PC. The church database was not opened. Email, text, web upload, OBS, and print stayed off.");
        report.AppendLine();
        // Integer division: 8000 / 1000 gives 8.
        report.AppendLine("A screen is **slow** at " + (SlowMilliseconds / 1000).ToString(CultureInfo.InvariantCulture) + " seconds or more. A slow screen does not fail the walk. A crash does.");
        report.AppendLine();
        report.AppendLine("| Screen | Result | Seconds | Filled | Clicked | Picture |");
        report.AppendLine("| --- | --- | --- | --- | --- | --- |");
        foreach (var step in steps)
        {
            var clicked = step.Clicked.Count == 0 ? "" : string.Join(", ", step.Clicked);
            var picture = step.Png.Length == 0 ? "" : step.Png;
            report.Append("| ");
            // The step's Id stands in when it has no Title.
            report.Append(Cell(step.Title.Length == 0 ? step.Id : step.Title));
            report.Append(" | ");
            report.Append(Cell(step.Result));
            report.Append(" | ");
            // Milliseconds are shown as seconds to one decimal, so 12300 ms becomes "12.3".
            report.Append((step.Milliseconds / 1000d).ToString("0.0", CultureInfo.InvariantCulture));
            report.Append(" | ");
            report.Append(step.Filled.ToString(CultureInfo.InvariantCulture));
            report.Append(" | ");
            report.Append(Cell(clicked));
            report.Append(" | ");
            report.Append(Cell(picture));
            report.AppendLine(" |");
            if (step.Error.Length > 0)
            {
                report.AppendLine();
                // Line breaks become spaces so each error note stays on one Markdown line.
                report.AppendLine("`" + step.Id + "`: " + step.Error.Replace('\r', ' ').Replace('\n', ' '));
                report.AppendLine();
            }
            if (step.SampleOpener)
            {
                report.AppendLine();
                report.AppendLine("`" + step.Id + "` used the screen-check opener because that window has no public constructor.");
                report.AppendLine();
            }
        }
        return report.ToString();
    }

    private static string Cell(string value)
    {
        // Pipes become slashes so cell text cannot add table columns, and line breaks become
        // spaces so each row stays on one line.
        return value.Replace("|", "/", StringComparison.Ordinal).Replace("\r", " ", StringComparison.Ordinal).Replace("\n", " ", StringComparison.Ordinal);
    }
}

/// <summary>
/// One screen's outcome in a walk. Its public properties are what JsonSerializer writes into
/// report.json.
/// </summary>
public sealed class TestWalkStep
{
    public string Id { get; set; } = string.Empty;
    public string Title { get; set; } = string.Empty;
    /// <summary>
    /// Result starts as "crash", so a step whose result is never set counts as a failure in Passed
    /// and Classify.
    /// </summary>
    public string Result { get; set; } = "crash";
    public int Milliseconds { get; set; }
    public int Filled { get; set; }
    public bool SampleOpener { get; set; }
    public List<string> Clicked { get; set; } = new();
    public string Png { get; set; } = string.Empty;
    public string Error { get; set; } = string.Empty;
}
