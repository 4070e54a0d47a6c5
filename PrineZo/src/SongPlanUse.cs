using System;

namespace PrineZo;

/// <summary>Indexed plan use for one song.</summary>
public readonly record struct SongPlanUse(DateTime ServiceDate, string ServiceName);
