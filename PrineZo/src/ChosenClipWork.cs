/*
 * Small immutable value records for a chosen clip's file, the decision about it, and its progress.
 */
namespace PrineZo;

public readonly record struct ChosenClipFile(string Path, string Title);

public readonly record struct ChosenClipDecision(bool InsertInPlan, string StatusKey);

public readonly record struct ChosenClipProgress(bool HasTotal, int Percent, string Amount);
