using System;
using System.Collections.Generic;
using System.Linq;

namespace PrineZo;

/// <summary>
/// A slide descriptor plus what went wrong reading it.
/// </summary>
public sealed class SlideDocument
{
    public SlideDescriptor Descriptor { get; init; } = new();

    public IReadOnlyList<SlideDiagnostic> Issues { get; init; } = Array.Empty<SlideDiagnostic>();

    /// <summary>
    /// Only errors make a document unusable; warnings do not. A document with no issues is usable.
    /// </summary>
    public bool IsUsable => !Issues.Any(issue => issue.IsError);
}
