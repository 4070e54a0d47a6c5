/*
 * Bit flags naming AI features that can be combined, so TextChat with Vision gives 3 and None is
 * 0.
 */
namespace PrineZo;

[Flags]
public enum AiCapability
{
    None = 0,
    TextChat = 1,
    Vision = 2,
    ImageGeneration = 4,
    SpeechToText = 8,
    TextToSpeech = 16
}
