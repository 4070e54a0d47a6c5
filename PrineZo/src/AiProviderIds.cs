/*
 * Lowercase string ids for the four AI providers.
 */
namespace PrineZo;

public static class AiProviderIds
{
    public const string Xai = "xai";
    public const string Anthropic = "anthropic";
    public const string OpenAi = "openai";
    public const string Gemini = "gemini";
}
