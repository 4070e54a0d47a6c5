using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace PrineZo.Camera;

/// <summary>The Reolink camera API, with no network or disk: all of it pure.</summary>
public static class ReolinkProtocol
{
    public const string ApiPath = "cgi-bin/api.cgi";
    public const int Channel = 0;
    public const int DefaultSpeed = 32;
    public const int LeaseMarginSeconds = 60;

    // The request bodies. Every command goes to the same address, api.cgi, with its name in the body: a
    // JSON array with one object in it, cmd.

    public static string LoginBody(string userName, string password)
    {
        // Null user name or password goes out as an empty string, so the body is always
        // well-formed JSON.
        var user = new JsonObject { ["Version"] = "0", ["userName"] = userName ?? "", ["password"] = password ?? "" };
        return Body("Login", new JsonObject { ["User"] = user });
    }

    public static string LogoutBody() => Body("Logout", new JsonObject());

    public static string DeviceInfoBody() => Body("GetDevInfo", new JsonObject());

    public static string MoveBody(CameraMove move, int speed) =>
        Body("PtzCtrl", new JsonObject { ["channel"] = Channel, ["op"] = MoveOperation(move), ["speed"] = ClampSpeed(speed) });

    public static string StopBody() =>
        Body("PtzCtrl", new JsonObject { ["channel"] = Channel, ["op"] = "Stop" });

    public static string GoToPositionBody(int positionId, int speed) => Body("PtzCtrl", new JsonObject
    {
        ["channel"] = Channel, ["op"] = "ToPos", ["id"] = positionId, ["speed"] = ClampSpeed(speed)
    });

    /// <summary>Saves the framing under this number; the name is what the camera's own app shows.</summary>
    public static string SavePositionBody(int positionId, string name)
    {
        var cleanName = (name ?? "").Trim();
        // The name is cut to 31 characters after trimming, so a long name is saved shortened
        // rather than refused here.
        if (cleanName.Length > 31)
        {
            cleanName = cleanName[..31];
        }
        return Body("SetPtzPreset", new JsonObject { ["PtzPreset"] = new JsonObject
        {
            ["channel"] = Channel, ["enable"] = 1, ["id"] = positionId, ["name"] = cleanName
        } });
    }

    public static string ListPositionsBody() => Body("GetPtzPreset", new JsonObject { ["channel"] = Channel });

    // Zoom stays separate from focus: GetZoomFocus reports both, and PrineZo only ever moves zoom.

    public static string GetZoomBody() => Body("GetZoomFocus", new JsonObject { ["channel"] = Channel }, action: 1);

    public static string SetZoomBody(int position) => Body("StartZoomFocus",
        new JsonObject { ["ZoomFocus"] = new JsonObject { ["channel"] = Channel, ["op"] = "ZoomPos", ["pos"] = position } });

    /// <summary>GET /cgi-bin/api.cgi?cmd=X&amp;token=T.</summary>
    public static string CommandPath(string command, string token)
    {
        // The command name and token are escaped, so a token holding '&' or '=' cannot add a query
        // parameter of its own.
        var path = "cgi-bin/api.cgi?cmd=" + Uri.EscapeDataString(command);
        // With no token the path carries only the command, as a login request needs.
        if (!string.IsNullOrEmpty(token))
        {
            path += "&token=" + Uri.EscapeDataString(token);
        }

        return path;
    }

    /// <summary>The live snapshot. rs is the random part that stops a cached picture being served by mistake;
    /// width and height cap the size on the camera itself.</summary>
    public static string SnapshotPath(string token, string random, int width, int height)
    {
        var path = "cgi-bin/api.cgi?cmd=Snap&channel=" + Channel.ToString(CultureInfo.InvariantCulture) +
            "&rs=" + Uri.EscapeDataString(random ?? "") + "&token=" + Uri.EscapeDataString(token ?? "");
        // The size is sent only when both sides are positive; otherwise the camera picks its own
        // size.
        if (width > 0 && height > 0)
        {
            path += "&width=" + width.ToString(CultureInfo.InvariantCulture) + "&height=" + height.ToString(CultureInfo.InvariantCulture);
        }

        return path;
    }

    // Text that may show up on screen or in a log: a token in a query string, or a password a camera has
    // wrongly echoed back.

    private static readonly Regex SecretQuery = new("(?<name>token|password|user|username)=[^&#\\s]*", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

    public static string Redact(string? text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return "";
        }

        // Only the value is masked and the parameter name is kept: "token=abc&x=1" becomes
        // "token=***&x=1". The value ends at '&', '#' or whitespace.
        return SecretQuery.Replace(text, match => match.Groups["name"].Value + "=***");
    }

    // The reply: a JSON array with one answer in it.

    public static ReolinkReply ParseReply(string json)
    {
        JsonNode? root;
        try
        {
            // A null reply parses as empty text, which throws JsonException and so ends up as
            // BadAnswer too.
            root = JsonNode.Parse(json ?? "");
        }
        catch (JsonException ex)
        {
            // Shorten masks secrets and cuts the reply to 300 characters before it goes into the
            // message.
            throw new CameraException(CameraFailure.BadAnswer, "The camera reply is not JSON: " + Shorten(json), ex);
        }

        // A bare object is accepted as well as the one-element array. An empty array gives null
        // and is refused below.
        var answer = root is JsonArray array ? (array.Count > 0 ? array[0] : null) : root;
        if (answer is not JsonObject message)
        {
            throw new CameraException(CameraFailure.BadAnswer, "The camera reply has no answer: " + Shorten(json));
        }

        var error = message["error"];
        return new ReolinkReply
        {
            Command = ReadString(message["cmd"]),
            Code = ReadInt(message["code"]) ?? 0,
            ResponseCode = ReadInt(error?["rspCode"]) ?? 0,
            Detail = ReadString(error?["detail"]),
            Value = message["value"]?.DeepClone(),
            Range = message["range"]?.DeepClone()
        };
    }

    /// <summary>True when the camera turned the request away over the session, and so it wants a new login.</summary>
    public static bool NeedsNewLogin(ReolinkReply reply)
    {
        ArgumentNullException.ThrowIfNull(reply);
        // Only these two response codes ask for a fresh login; any other failure is left to
        // Classify.
        return !reply.Ok && (reply.ResponseCode == -6 || reply.ResponseCode == -21);
    }

    /// <summary>Sorts a camera reply into a reason CameraClient can act on. A failed Login is a wrong password
    /// whatever number it came back with.</summary>
    public static CameraFailure Classify(ReolinkReply reply)
    {
        ArgumentNullException.ThrowIfNull(reply);
        if (reply.Ok)
        {
            return CameraFailure.None;
        }

        switch (reply.ResponseCode)
        {
            case -5:
            case -31:
                return CameraFailure.Busy;
            case -8:
                return CameraFailure.Timeout;
            case -9:
            case -26:
                return CameraFailure.NotSupported;
            case -7:
            case -27:
            // -6 and -21 are also the codes NeedsNewLogin checks, so they land here as
            // WrongPassword when they are not handled by logging in again.
            case -6:
            case -21:
                return CameraFailure.WrongPassword;
        }

        // Unknown codes on Login count as a wrong password; on any other command they count as a
        // bad answer.
        if (string.Equals(reply.Command, "Login", StringComparison.OrdinalIgnoreCase))
        {
            return CameraFailure.WrongPassword;
        }

        return CameraFailure.BadAnswer;
    }

    public static void ThrowIfFailed(ReolinkReply reply)
    {
        var failure = Classify(reply);
        if (failure != CameraFailure.None)
        {
            throw new CameraException(failure,
                string.Format(CultureInfo.InvariantCulture, "Reolink {0} failed: code {1}, rspCode {2}, detail \"{3}\".",
                    reply.Command, reply.Code, reply.ResponseCode, reply.Detail));
        }
    }

    /// <summary>A lease no longer than the margin is taken as two minutes; a missing one as an hour.</summary>
    public static string ParseLoginToken(ReolinkReply reply, out int leaseSeconds)
    {
        ThrowIfFailed(reply);
        var token = reply.Value?["Token"];
        var name = ReadString(token?["name"]);
        // A missing or unreadable leaseTime counts as 3600 seconds.
        leaseSeconds = ReadInt(token?["leaseTime"]) ?? 3600;
        // A lease no longer than the 60-second margin would leave no time before it must be
        // renewed, so it is raised to 120.
        if (leaseSeconds <= LeaseMarginSeconds)
        {
            leaseSeconds = 120;
        }

        // The lease is worked out first, but an empty token still fails even when the lease is
        // valid.
        if (name.Length == 0)
        {
            throw new CameraException(CameraFailure.BadAnswer, "The Reolink Login answer has no token.");
        }

        return name;
    }

    public static string ParseDeviceInfo(ReolinkReply reply, out string firmware)
    {
        ThrowIfFailed(reply);
        var info = reply.Value?["DevInfo"];
        firmware = ReadString(info?["firmVer"]);
        var model = ReadString(info?["model"]);
        // The model name is used when present; otherwise the device name is used.
        return model.Length > 0 ? model : ReadString(info?["name"]);
    }

    /// <summary>The framing slots the camera is holding, in the order it lists them.</summary>
    public static IReadOnlyList<int> ParseSavedPositions(ReolinkReply reply)
    {
        ThrowIfFailed(reply);
        var positions = new List<int>();
        if (reply.Value?["PtzPreset"] is JsonArray presets)
        {
            foreach (var preset in presets)
            {
                var id = ReadInt(preset?["id"]);
                var enabled = ReadInt(preset?["enable"]) ?? 0;
                // Slots with no id, or with enable missing or 0, are left out.
                if (id.HasValue && enabled != 0)
                {
                    positions.Add(id.Value);
                }
            }
        }

        return positions;
    }

    /// <summary>Height of a preview requested at one width for a full-resolution frame, rounded to an even
    /// number and kept between 180 and the width.</summary>
    public static int PreviewHeightFor(int previewWidth, int fullWidth, int fullHeight)
    {
        // Any size that is not positive gives 360.
        if (previewWidth <= 0 || fullWidth <= 0 || fullHeight <= 0)
        {
            return 360;
        }

        // Rounding half the height and doubling it keeps the result even. Example: 640 wide for
        // 1920x1080 gives 640*0.5625 = 360.
        var height = (int)Math.Round(previewWidth * ((double)fullHeight / fullWidth) / 2.0) * 2;
        // The floor is the smaller of 180 and the width, so a preview narrower than 180 still
        // keeps floor <= ceiling.
        return Math.Clamp(height, Math.Min(180, previewWidth), previewWidth);
    }

    /// <summary>Reads JPEG dimensions without loading or decoding the image.</summary>
    public static bool TryReadJpegSize(byte[] jpeg, out int width, out int height)
    {
        width = 0;
        height = 0;
        if (jpeg is null || jpeg.Length < 4 || jpeg[0] != 0xff || jpeg[1] != 0xd8)
        {
            return false;
        }

        var offset = 2;
        // The loop stops while the bytes ahead still hold a start-of-frame's height and width, at
        // offset+5 to offset+8.
        while (offset + 9 < jpeg.Length)
        {
            if (jpeg[offset] != 0xff)
            {
                return false;
            }

            var marker = jpeg[offset + 1];
            // Extra 0xFF bytes are padding before the marker and are stepped over one at a time.
            if (marker == 0xff)
            {
                offset++;
                continue;
            }

            var segmentLength = (jpeg[offset + 2] << 8) | jpeg[offset + 3];
            // C4 (DHT), C8 (JPG) and CC (DAC) share the C0-CF range but are not frame headers.
            var isStartOfFrame = marker >= 0xc0 && marker <= 0xcf && marker != 0xc4 && marker != 0xc8 && marker != 0xcc;
            if (isStartOfFrame)
            {
                height = (jpeg[offset + 5] << 8) | jpeg[offset + 6];
                width = (jpeg[offset + 7] << 8) | jpeg[offset + 8];
                return width > 0 && height > 0;
            }

            // The segment length counts its own two bytes, so a length under 2 would never move
            // the offset forward.
            if (segmentLength < 2)
            {
                return false;
            }

            // The offset moves past the two marker bytes and the segment, whose length already
            // includes its length field.
            offset += 2 + segmentLength;
        }

        return false;
    }

    /// <summary>The zoom the camera reports, with the range it will take it over. Null when the answer has no
    /// zoom or no usable range.</summary>
    public static int? ParseZoom(ReolinkReply reply, out int min, out int max)
    {
        ThrowIfFailed(reply);
        min = 0;
        max = 0;
        var zoom = reply.Value?["ZoomFocus"]?["zoom"];
        // Zoom may be reported as a bare number or as an object holding pos.
        var position = ReadInt(zoom is JsonObject ? zoom["pos"] : zoom);
        if (reply.Range?["ZoomFocus"]?["zoom"] is not JsonObject zoomRange)
        {
            return null;
        }

        // The limits may sit under pos or directly on the zoom range.
        var limits = zoomRange["pos"] as JsonObject ?? zoomRange;
        var low = ReadInt(limits["min"]);
        var high = ReadInt(limits["max"]);
        // A range where max is not above min is unusable, so null is returned and min and max stay
        // 0.
        if (!position.HasValue || !low.HasValue || !high.HasValue || high.Value <= low.Value)
        {
            return null;
        }

        min = low.Value;
        max = high.Value;
        // The reported position is clamped into the range the camera says it will accept.
        return Math.Clamp(position.Value, min, max);
    }

    public static string MoveOperation(CameraMove move) => move switch
    {
        CameraMove.Left => "Left", CameraMove.Right => "Right", CameraMove.Up => "Up", CameraMove.Down => "Down",
        CameraMove.ZoomIn => "ZoomInc", CameraMove.ZoomOut => "ZoomDec", _ => throw new ArgumentOutOfRangeException(nameof(move))
    };

    /// <summary>A wall of error HTML or an empty reply is not a picture.</summary>
    public static bool LooksLikeJpeg(byte[] bytes) =>
        bytes is not null && bytes.Length > 3 && bytes[0] == 0xff && bytes[1] == 0xd8 && bytes[2] == 0xff;

    private static int ClampSpeed(int speed) => Math.Clamp(speed, 1, 64);

    /// <summary>The body shape: one command in an array, its parameters under param; action is 0 except when
    /// reading zoom.</summary>
    private static string Body(string command, JsonObject param, int action = 0)
    {
        var request = new JsonObject { ["cmd"] = command, ["action"] = action, ["param"] = param };
        JsonNode[] body = [request];
        // Serialised as a one-element array, for example [{"cmd":"Logout","action":0,"param":{}}].
        return new JsonArray(body).ToJsonString();
    }

    private static string ReadString(JsonNode? node) => node is JsonValue value
        ? (value.TryGetValue<string>(out var text) ? text ?? "" : value.ToJsonString())
        : "";

    /// <summary>The cameras return some values as numbers and some as strings; accept either.</summary>
    private static int? ReadInt(JsonNode? node)
    {
        if (node is not JsonValue value)
        {
            return null;
        }

        if (value.TryGetValue<int>(out var whole))
        {
            return whole;
        }

        if (value.TryGetValue<long>(out var wide) && wide is >= int.MinValue and <= int.MaxValue)
        {
            return (int)wide;
        }

        // Fractional values are cut toward zero: 12.9 becomes 12.
        if (value.TryGetValue<double>(out var real) && real is >= int.MinValue and <= int.MaxValue)
        {
            return (int)real;
        }

        if (value.TryGetValue<string>(out var text) && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var parsed))
        {
            return parsed;
        }

        return null;
    }

    private static string Shorten(string? text)
    {
        var safe = Redact(text);
        // Secrets are masked before cutting, so a cut can never leave part of a secret showing.
        return safe.Length > 300 ? safe[..300] + "..." : safe;
    }
}
