/*
 * Carries an optional image object and an optional image URL; the edit variant adds no members.
 */
using System.Text.Json.Serialization;

namespace PrineZo;

public class ImagineResult
{
	public Image? Image { get; set; }
	public string? ImageUrl { get; set; }
}

public class ImagineEditResult : ImagineResult
{
}
