namespace PrineZo;

/// <summary>
/// Where the rest of the program asks for a provider. The stored provider id
/// is mapped back through this list rather than handled as a string at each place.
/// </summary>
public static class AiProviderCatalog
{
    public static IReadOnlyList<IAiProvider> All { get; } = new IAiProvider[]
    {
        new XaiAiProvider(),
        new AnthropicAiProvider(),
        new OpenAiProvider(),
        new GeminiAiProvider()
    };

    /// <summary>Falls back to the first provider for anything else, including the empty string.</summary>
    public static IAiProvider Get(string id)
    {
        // The id is trimmed and matched ignoring case.
        string wanted = (id ?? string.Empty).Trim();
        foreach (var provider in All)
            if (String.Equals(provider.Id, wanted, StringComparison.OrdinalIgnoreCase))
                return provider;
        // Whatever provider is listed first is what an unknown or unset id gets.
        return All[0];
    }

    public static IAiProvider Active() => Get(XaiApiKeyStore.ReadProvider());
}
