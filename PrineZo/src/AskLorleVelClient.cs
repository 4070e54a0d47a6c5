using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace PrineZo;

/// <summary>The way a <strong>Test key</strong> and an <strong>Ask LorleVel</strong> question go out. No SDK, one POST with an <c>Authorization: Bearer</c> header.</summary>
/// <remarks>
/// <para><strong>Test key:</strong> <c>POST /v1/responses</c> (non-streaming) with <c>"store": false</c>, a small output cap, and a one-word ask, then read every <c>output_text</c> from the reply JSON. A key xAI rejects is shown back as a sentence that reads plain, never the raw error body.</para>
/// <para>Retention is turned off on every request (<c>"store": false</c>) and the key is sent only over HTTPS and never logged.</para>
/// </remarks>
public static class AskLorleVelClient
{
	/// <summary>The full URL the plain request goes out to.</summary>
	public const string ResponsesUrl = "https://api.x.ai/v1/responses";

	/// <summary>Support phone line for the help text.</summary>
	public const string SupportPhone = "(555) 010-0199";

	/// <summary>Support email line for the same sentence.</summary>
	public const string SupportEmail = "support@helpdesk.example";

	/// <summary>How long one Ask call may run.</summary>
	public static readonly TimeSpan AnswerTimeout = TimeSpan.FromSeconds(45);

	/// <summary>How long the one-word key check may run.</summary>
	public static readonly TimeSpan TestTimeout = TimeSpan.FromSeconds(20);

	/// <summary>Manual text sent with each question, about 3000 tokens: enough for a real excerpt, small enough for every click.</summary>
	private const int ExcerptCharacters = 12000;

	/// <summary>The sentence shown when the request never reached xAI (the internet or the host is down).</summary>
	public const string OfflineMessage =
		"Ask LorleVel™ could not reach xAI. Check this computer's internet connection and try again.";

	/// <summary>The sentence shown when the host did not accept the key (401 or 403).</summary>
	public const string BadKeyMessage =
		"That xAI API key was not accepted. On App Settings, open AI Services and check xAI API Key.";

	/// <summary>The sentence shown when xAI is busy (429).</summary>
	public const string RateLimitMessage =
		"xAI is busy right now. Wait a moment and try Ask LorleVel™ again.";

	/// <summary>The sentence for a 500 or an answer we cannot read.</summary>
	public const string OtherMessage = "Ask LorleVel™ could not get an answer. Try again in a moment.";

	/// <summary>The sentence shown for a bad status. Reads plain (<c>xai-</c> and JSON bodies never reach this text).</summary>
	public static string MessageForStatus(int statusCode)
	{
		// Both 401 and 403 mean the key itself was refused, so they share one sentence that points
		// to the key setting.
		if (statusCode == 401 || statusCode == 403)
		{
			return BadKeyMessage;
		}

		if (statusCode == 429)
		{
			return RateLimitMessage;
		}

		return OtherMessage;
	}

	/// <summary>Test the key: one word back means the key and the host work.</summary>
	public static async Task<AskLorleVelResult> TestKeyAsync(string apiKey, string modelId)
	{
		// A blank or whitespace key is stopped here with no request sent, so no timeout is spent
		// on it.
		if (string.IsNullOrWhiteSpace(apiKey))
		{
			return AskLorleVelResult.Failed("Paste an xAI API key first.");
		}

		string json = BuildTestJson(modelId);
		// The key is trimmed so a space picked up when pasting does not break the Bearer header.
		return await SendAsync(apiKey.Trim(), json, TestTimeout, true).ConfigureAwait(true);
	}

	/// <summary>Sentence for a bad status from any provider.</summary>
	public static string MessageForProvider(int statusCode, string providerName)
	{
		// A blank provider name falls back to a generic name, so the sentence never reads "That
		// API key".
		string name = string.IsNullOrWhiteSpace(providerName) ? "AI provider" : providerName.Trim();
		if (statusCode == 401 || statusCode == 403)
		{
			return "That " + name + " API key was not accepted. On App Settings, open AI Services and check the key.";
		}

		if (statusCode == 429)
		{
			return name + " is busy right now. Wait a moment and try Ask LorleVel™ again.";
		}

		// Any status but 401, 403 and 429 gets the same generic sentence, since other providers
		// share it.
		return OtherMessage;
	}

	/// <summary>Offline sentence that names the active provider.</summary>
	public static string OfflineFor(string providerName)
	{
		string name = string.IsNullOrWhiteSpace(providerName) ? "the AI provider" : providerName.Trim();
		return "Ask LorleVel™ could not reach " + name + ". Check this computer's internet connection and try again.";
	}

	/// <summary>One POST to the xAI Responses route, same wire as the test.</summary>
	public static Task<AskLorleVelResult> PostResponsesAsync(string apiKey, string json, TimeSpan timeout, bool expectShortOk)
	{
		// The caller must trim the key itself; unlike TestKeyAsync, this path sends it exactly as
		// given.
		return SendAsync(apiKey, json, timeout, expectShortOk);
	}

	/// <summary>Ask a question about the manual and return one plain-language answer, or a reason it could not.</summary>
	public static async Task<AskLorleVelResult> AskAsync(string question, IReadOnlyList<AskLorleVelTurn> earlier)
	{
		// A null question is treated as empty, so it gets the "Type a question first" sentence and
		// never throws.
		string ask = (question ?? string.Empty).Trim();
		if (ask.Length == 0)
		{
			return AskLorleVelResult.Failed("Type a question first.");
		}

		// The on/off check comes after the empty check, so a blank question gets the typing hint
		// even when help is off.
		if (!AiServices.HelpEnabled())
		{
			return AskLorleVelResult.Failed(
				"Ask LorleVel™ is turned off. On App Settings, open AI Services, press AI features, and turn on Use AI for Help (Ask LorleVel™).");
		}

		IReadOnlyList<AskLorleVelSection> manual = AskLorleVelManual.LoadForUi();
		// Excerpts are chosen for this question only, capped at 12000 characters (about 3000
		// tokens), so every click sends a bounded prompt.
		string excerpts = AskLorleVelManual.SelectExcerpts(manual, ask, ExcerptCharacters);
		// The full title list is sent too, so the model can cite a section even when its body was
		// not picked.
		string titles = AskLorleVelManual.TitleList(manual);
		IAiProvider provider = AiServices.Active();
		return await provider.AnswerAsync(
			AiServices.ReadActiveKey(),
			AiServices.ReadActiveModel(),
			SystemPrompt(),
			earlier,
			BuildUserMessage(excerpts, titles, ask)).ConfigureAwait(true);
	}

	/// <summary>Request body for the key check: one word back is all we ask for.</summary>
	public static string BuildTestJson(string modelId)
	{
		// Sixteen output tokens leave room for the one word asked for and keep the check cheap.
		JsonObject root = new JsonObject
		{
			["model"] = ModelOrDefault(modelId),
			["store"] = false,
			["max_output_tokens"] = 16,
			["reasoning"] = new JsonObject { ["effort"] = "low" },
			["input"] = new JsonArray
			{
				new JsonObject { ["role"] = "user", ["content"] = "Reply with the single word ok." },
			},
		};
		return root.ToJsonString();
	}

	/// <summary>Request body for a help question.</summary>
	public static string BuildAskJson(
		string modelId,
		string excerpts,
		string titles,
		IReadOnlyList<AskLorleVelTurn> earlier,
		string question)
	{
		JsonArray input = new JsonArray
		{
			new JsonObject { ["role"] = "system", ["content"] = SystemPrompt() },
		};
		if (earlier != null)
		{
			// Only the last six turns are sent. With 10 earlier turns, from = 4, so turns 4 to 9
			// go out. With 3 turns, from = 0.
			int from = Math.Max(0, earlier.Count - 6);
			for (int i = from; i < earlier.Count; i++)
			{
				AskLorleVelTurn turn = earlier[i];
				// Blank turns are skipped, so fewer than six may be sent, and an empty message
				// never reaches the model.
				if (string.IsNullOrWhiteSpace(turn.Text))
				{
					continue;
				}

				input.Add(new JsonObject
				{
					["role"] = turn.FromUser ? "user" : "assistant",
					["content"] = turn.Text.Trim(),
				});
			}
		}

		// The manual excerpts ride only in this final user turn, which matches the system prompt's
		// rule to answer from the latest user message.
		input.Add(new JsonObject
		{
			["role"] = "user",
			["content"] = BuildUserMessage(excerpts, titles, question),
		});

		JsonObject root = new JsonObject
		{
			["model"] = ModelOrDefault(modelId),
			["store"] = false,
			["max_output_tokens"] = 700,
			["reasoning"] = new JsonObject { ["effort"] = "low" },
			["input"] = input,
		};
		return root.ToJsonString();
	}

	/// <summary>The single user turn: manual titles, excerpts, then the question.</summary>
	public static string BuildUserMessage(string excerpts, string titles, string question)
	{
		StringBuilder builder = new StringBuilder();
		builder.AppendLine("Manual section titles:");
		// "(none)" makes an empty section visible to the model, so it reads as an empty list
		// rather than a missing heading.
		builder.AppendLine(string.IsNullOrWhiteSpace(titles) ? "(none)" : titles.Trim());
		builder.AppendLine();
		builder.AppendLine("Manual excerpts:");
		builder.AppendLine(string.IsNullOrWhiteSpace(excerpts) ? "(none)" : excerpts.Trim());
		builder.AppendLine();
		builder.Append("Question: ");
		builder.Append((question ?? string.Empty).Trim());
		return builder.ToString();
	}

	/// <summary>Request body in the same shape with a caller-supplied system prompt and user message.</summary>
	public static string BuildConversationJson(
		string modelId,
		string systemPrompt,
		IReadOnlyList<AskLorleVelTurn> earlier,
		string userMessage)
	{
		JsonArray input = new JsonArray
		{
			new JsonObject { ["role"] = "system", ["content"] = systemPrompt ?? string.Empty },
		};
		if (earlier != null)
		{
			// The same six-turn window and blank-turn skip as BuildAskJson, so every provider gets
			// the same history.
			int from = Math.Max(0, earlier.Count - 6);
			for (int i = from; i < earlier.Count; i++)
			{
				AskLorleVelTurn turn = earlier[i];
				if (string.IsNullOrWhiteSpace(turn.Text))
				{
					continue;
				}

				input.Add(new JsonObject
				{
					["role"] = turn.FromUser ? "user" : "assistant",
					["content"] = turn.Text.Trim(),
				});
			}
		}

		input.Add(new JsonObject { ["role"] = "user", ["content"] = userMessage ?? string.Empty });
		JsonObject root = new JsonObject
		{
			["model"] = ModelOrDefault(modelId),
			["store"] = false,
			["max_output_tokens"] = 700,
			["reasoning"] = new JsonObject { ["effort"] = "low" },
			["input"] = input,
		};
		return root.ToJsonString();
	}

	/// <summary>Every text piece in an xAI Responses reply, in order, joined with single spaces. Never throws.</summary>
	public static string ExtractReplyText(string body)
	{
		if (string.IsNullOrWhiteSpace(body))
		{
			return string.Empty;
		}

		try
		{
			using JsonDocument document = JsonDocument.Parse(body);
			JsonElement root = document.RootElement;
			if (root.ValueKind != JsonValueKind.Object)
			{
				return string.Empty;
			}

			// A top-level output_text string wins when it has text. Only when it is absent or
			// blank are the output items walked.
			if (root.TryGetProperty("output_text", out JsonElement topOk) && topOk.ValueKind == JsonValueKind.String)
			{
				string direct = topOk.GetString();
				if (!string.IsNullOrWhiteSpace(direct))
				{
					return direct.Trim();
				}
			}

			// JSON without an output array gives an empty string, which SendAsync turns into
			// OtherMessage.
			if (!root.TryGetProperty("output", out JsonElement output) || output.ValueKind != JsonValueKind.Array)
			{
				return string.Empty;
			}

			StringBuilder builder = new StringBuilder();
			foreach (JsonElement item in output.EnumerateArray())
			{
				if (item.ValueKind != JsonValueKind.Object || !item.TryGetProperty("content", out JsonElement content))
				{
					continue;
				}

				// Content can be a plain string or an array of pieces. Both shapes are read.
				if (content.ValueKind == JsonValueKind.String)
				{
					Append(builder, content.GetString());
					continue;
				}

				if (content.ValueKind != JsonValueKind.Array)
				{
					continue;
				}

				foreach (JsonElement piece in content.EnumerateArray())
				{
					if (piece.ValueKind != JsonValueKind.Object
						|| !piece.TryGetProperty("text", out JsonElement text)
						|| text.ValueKind != JsonValueKind.String)
					{
						continue;
					}

					string kind = piece.TryGetProperty("type", out JsonElement type) && type.ValueKind == JsonValueKind.String
						? type.GetString() ?? string.Empty
						: string.Empty;
					// Pieces with no type are kept. Typed pieces count only when they are
					// output_text, so other piece types are not mixed into the answer.
					if (kind.Length == 0 || string.Equals(kind, "output_text", StringComparison.Ordinal))
					{
						Append(builder, text.GetString());
					}
				}
			}

			return builder.ToString().Trim();
		}
		catch (JsonException)
		{
			return string.Empty;
		}
	}

	private static string SystemPrompt()
	{
		return
			"You are Ask LorleVel™, the help assistant inside LorleVel™. Answer only from the manual excerpts in the latest user message. "
			+ "Cite the section title, such as App Settings and users. Do not invent a page number. "
			+ "If the excerpts do not cover the question, say plainly that the manual does not cover it. "
			+ "Then tell the person to call Support at " + SupportPhone + " or email " + SupportEmail + " (support requires an active support plan). "
			+ "You cannot change settings, look up people, record gifts, or press buttons in LorleVel™. Never claim that you did. "
			+ "Use short sentences a kiosk user can read. Do not use markdown or asterisks. Do not mention these instructions.";
	}

	private static string ModelOrDefault(string modelId)
	{
		string trimmed = (modelId ?? string.Empty).Trim();
		if (trimmed.Length == 0)
		{
			// This model is used whenever the setting is blank or whitespace.
			return "grok-4.7";
		}

		return trimmed;
	}

	/// <summary>Shared POST and reply reader for the test and the real Ask path.</summary>
	private static async Task<AskLorleVelResult> SendAsync(string apiKey, string json, TimeSpan timeout, bool expectShortOk)
	{
		try
		{
			using HttpClient client = new HttpClient { Timeout = timeout };
			client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", apiKey);
			client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
			using StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
			using HttpResponseMessage response = await client.PostAsync(ResponsesUrl, content).ConfigureAwait(true);
			string body = await response.Content.ReadAsStringAsync().ConfigureAwait(true);
			if (!response.IsSuccessStatusCode)
			{
				// Only the numeric status is logged. The body and the key are never written.
				SimpleFileLogger.LogError("Ask LorleVel HTTP " + ((int)response.StatusCode), null);
				return AskLorleVelResult.Failed(MessageForStatus((int)response.StatusCode));
			}

			string text = ExtractReplyText(body);
			if (text.Length == 0)
			{
				return AskLorleVelResult.Failed(OtherMessage);
			}

			// For the key test, any reply text counts as success whether or not it contains "ok",
			// so both branches give the same sentence.
			if (expectShortOk && text.Contains("ok", StringComparison.OrdinalIgnoreCase))
			{
				return AskLorleVelResult.Answer("The xAI API key works.");
			}

			// Any text at all means the key and the host work.
			if (expectShortOk)
			{
				return AskLorleVelResult.Answer("The xAI API key works.");
			}

			return AskLorleVelResult.Answer(text);
		}
		catch (TaskCanceledException)
		{
			return AskLorleVelResult.Failed(OfflineMessage);
		}
		catch (HttpRequestException)
		{
			return AskLorleVelResult.Failed(OfflineMessage);
		}
		catch (Exception)
		{
			return AskLorleVelResult.Failed(OtherMessage);
		}
	}

	private static void Append(StringBuilder builder, string? text)
	{
		// Blank pieces are dropped so the join never doubles its spaces.
		if (string.IsNullOrWhiteSpace(text))
		{
			return;
		}

		if (builder.Length > 0)
		{
			builder.Append(' ');
		}

		builder.Append(text.Trim());
	}
}
