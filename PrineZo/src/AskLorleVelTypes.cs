namespace PrineZo;

/// <summary>One earlier turn of an Ask LorleVel conversation: the user's question or the answer.</summary>
public sealed class AskLorleVelTurn
{
	public bool FromUser { get; init; }
	public string Text { get; init; } = string.Empty;
}

/// <summary>The outcome of an Ask LorleVel request: the answer text when Ok, else the message to show.</summary>
public sealed class AskLorleVelResult
{
	public bool Ok { get; private init; }
	public string Text { get; private init; } = string.Empty;
	public string Error { get; private init; } = string.Empty;

	public static AskLorleVelResult Answer(string text) => new AskLorleVelResult { Ok = true, Text = text ?? string.Empty };

	public static AskLorleVelResult Failed(string error) => new AskLorleVelResult { Error = error ?? string.Empty };
}
