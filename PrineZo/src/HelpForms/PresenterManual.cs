using System.Collections.Generic;

namespace PrineZo.HelpForms;

/// <summary>
/// One section of a translated manual: its English title, the shown title and body text,
/// whether it was translated, whether it is always kept, and its pictures.
/// </summary>
public readonly record struct ManualSectionText(string EnglishTitle, string Title, string Body, bool Translated, bool AlwaysInclude, IReadOnlyList<string> Images);

/// <summary>
/// A presenter-manual page's picture and whether it fell back to the English one because the
/// chosen language has no artwork of its own.
/// </summary>
public readonly record struct ManualPicture(string Path, bool FellBackToEnglish);

/// <summary>An opened manual: its path, the outline title to jump to and whether it fell back to English.</summary>
public readonly record struct ManualOpen(string Path, string OutlineTitle, bool FellBackToEnglish);
