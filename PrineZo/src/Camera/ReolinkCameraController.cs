/*
 * Drives a Reolink camera by posting JSON commands and reading snapshots over HTTP(S). Command
 * calls go through SendAsync, which first makes sure there is a login token (logging in under a
 * one-at-a-time gate), then posts the command and, when the camera turns the session away, logs in
 * once more and repeats it. The first login opens the client: HTTPS whose certificate is checked
 * by its SHA-256 pin, falling back to plain HTTP only when HTTPS is unreachable and the address is
 * on the local network. Call maps HTTP statuses, timeouts and request errors to CameraException
 * failures, and reads the pin-refused flag set during the handshake to report a changed
 * certificate. Full snapshots and zoom reads leave the picture size and zoom range on the instance
 * for later previews and zoom targets.
 */
using System.Globalization;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace PrineZo.Camera;

/// <summary>
/// A Reolink camera over its HTTP API (<see cref="ReolinkProtocol"/>). HTTPS is used, with the
/// camera's own certificate pinned on first use: a different certificate later fails with
/// <see cref="CameraFailure.CertificateChanged"/> unless the caller chose to trust the new one.
/// A camera that answers only plain HTTP is used that way only on this computer's own network.
/// </summary>
public sealed class ReolinkCameraController : ICameraController
{
    /// <summary>
    /// Preview snapshots ask for this width; the height comes from PreviewHeightFor using the last
    /// full snapshot's size.
    /// </summary>
    private const int PreviewWidth = 640;

    private readonly CameraConnection _connection;
    private readonly bool _trustNewCertificate;
    private readonly CameraAddress _address;
    /// <summary>
    /// Only EnsureLoginAsync takes this gate, so two calls arriving together cannot both log in;
    /// the commands themselves are not serialized by it.
    /// </summary>
    private readonly SemaphoreSlim _gate = new(1, 1);
    private HttpClient? _http;
    private Uri? _base;
    /// <summary>
    /// An empty token means no session; _tokenUntilUtc is when the token is treated as expired,
    /// ahead of the camera's lease.
    /// </summary>
    private string _token = "";
    private DateTime _tokenUntilUtc;
    /// <summary>
    /// Hex SHA-256 of the certificate seen in the latest handshake, set by CheckCertificate.
    /// </summary>
    private string _seenPin = "";
    /// <summary>
    /// Once set it stays set for this instance: OpenAsync then skips the HTTP fallback, and Call
    /// reports request errors as CertificateChanged.
    /// </summary>
    private bool _pinRefused;
    /// <summary>
    /// Zero until a full snapshot's JPEG size has been read.
    /// </summary>
    private int _fullWidth;
    private int _fullHeight;
    /// <summary>
    /// Zero until GetZoomFractionAsync reads the camera's range; a max not above min means the
    /// range is unknown.
    /// </summary>
    private int _zoomMin;
    private int _zoomMax;

    public ReolinkCameraController(CameraConnection connection, bool trustNewCertificate = false)
    {
        _connection = connection ?? throw new ArgumentNullException(nameof(connection));
        _trustNewCertificate = trustNewCertificate;
        // Only the address is checked here; nothing touches the network until the first call.
        if (!CameraAddress.TryParse(connection.Address, out var address) || address == null)
        {
            throw new CameraException(CameraFailure.NotSetUp, "The camera address in App Settings cannot be read.");
        }

        _address = address;
    }

    public string Kind => CameraKinds.Reolink;

    public bool IsEncrypted { get; private set; }

    public CameraLens Lens => CameraLens.ReolinkE1Zoom;

    /// <summary>
    /// Set on first use when no pin is stored, or when the seen pin differs from the stored one, so
    /// the caller can save it.
    /// </summary>
    public string NewCertificatePin { get; private set; } = "";

    public async Task<CameraTestResult> TestConnectionAsync(CancellationToken cancellationToken)
    {
        var info = await SendAsync("GetDevInfo", ReolinkProtocol.DeviceInfoBody(), cancellationToken).ConfigureAwait(false);
        var model = ReolinkProtocol.ParseDeviceInfo(info, out var firmware);
        bool canMove;
        try
        {
            // The preset list decides CanMove; NotSupported or BadAnswer mean a camera without
            // movement, while any other failure still fails the test.
            var presets = await SendAsync("GetPtzPreset", ReolinkProtocol.ListPositionsBody(), cancellationToken).ConfigureAwait(false);
            canMove = ReolinkProtocol.Classify(presets) == CameraFailure.None;
        }
        catch (CameraException ex) when (ex.Failure is CameraFailure.NotSupported or CameraFailure.BadAnswer)
        {
            canMove = false;
        }

        return new CameraTestResult
        {
            Model = model,
            Firmware = firmware,
            Encrypted = IsEncrypted,
            CanMove = canMove,
            CertificatePin = IsEncrypted ? _seenPin : ""
        };
    }

    public async Task<byte[]> GetSnapshotAsync(CameraSnapshotSize size, CancellationToken cancellationToken)
    {
        await EnsureLoginAsync(cancellationToken).ConfigureAwait(false);
        // A full snapshot passes zero for both sizes to SnapshotPath.
        int width = 0, height = 0;
        if (size == CameraSnapshotSize.Preview)
        {
            width = PreviewWidth;
            height = ReolinkProtocol.PreviewHeightFor(PreviewWidth, _fullWidth, _fullHeight);
        }

        // A fresh 12-character value from a new GUID goes into each snapshot path.
        var random = Guid.NewGuid().ToString("N").Substring(0, 12);
        var bytes = await GetBytesAsync(ReolinkProtocol.SnapshotPath(_token, random, width, height), cancellationToken).ConfigureAwait(false);
        // The bytes must look like a JPEG before they are returned, so an error page is not shown
        // as a picture.
        if (!ReolinkProtocol.LooksLikeJpeg(bytes))
        {
            throw new CameraException(CameraFailure.BadAnswer, "The camera did not send a picture.");
        }

        // The full size is remembered so previews keep the camera's shape.
        if (size == CameraSnapshotSize.Full && ReolinkProtocol.TryReadJpegSize(bytes, out var w, out var h))
        {
            _fullWidth = w;
            _fullHeight = h;
        }

        return bytes;
    }

    public async Task StartMoveAsync(CameraMove move, int speed, CancellationToken cancellationToken) =>
        ReolinkProtocol.ThrowIfFailed(await SendAsync("PtzCtrl", ReolinkProtocol.MoveBody(move, speed), cancellationToken).ConfigureAwait(false));

    public async Task StopAsync(CancellationToken cancellationToken) =>
        ReolinkProtocol.ThrowIfFailed(await SendAsync("PtzCtrl", ReolinkProtocol.StopBody(), cancellationToken).ConfigureAwait(false));

    public async Task GoToPositionAsync(int positionId, CancellationToken cancellationToken) =>
        ReolinkProtocol.ThrowIfFailed(await SendAsync("PtzCtrl", ReolinkProtocol.GoToPositionBody(positionId, ReolinkProtocol.DefaultSpeed), cancellationToken).ConfigureAwait(false));

    public async Task SavePositionAsync(int positionId, string name, CancellationToken cancellationToken) =>
        ReolinkProtocol.ThrowIfFailed(await SendAsync("SetPtzPreset", ReolinkProtocol.SavePositionBody(positionId, name), cancellationToken).ConfigureAwait(false));

    public async Task<IReadOnlyList<int>> GetSavedPositionsAsync(CancellationToken cancellationToken) =>
        ReolinkProtocol.ParseSavedPositions(await SendAsync("GetPtzPreset", ReolinkProtocol.ListPositionsBody(), cancellationToken).ConfigureAwait(false));

    public async Task<double?> GetZoomFractionAsync(CancellationToken cancellationToken)
    {
        var reply = await SendAsync("GetZoomFocus", ReolinkProtocol.GetZoomBody(), cancellationToken).ConfigureAwait(false);
        var position = ReolinkProtocol.ParseZoom(reply, out var min, out var max);
        if (position == null)
        {
            return null;
        }

        _zoomMin = min;
        _zoomMax = max;
        // The raw position becomes a fraction of the range: min 0, max 33, position 11 gives
        // 0.333.
        return (position.Value - min) / (double)(max - min);
    }

    public async Task<bool> SetZoomFractionAsync(double fraction, CancellationToken cancellationToken)
    {
        // The range comes from the camera; without it there is nothing to aim at.
        if (_zoomMax <= _zoomMin && await GetZoomFractionAsync(cancellationToken).ConfigureAwait(false) == null)
        {
            return false;
        }

        // For example fraction 0.5 with range 0 to 33 gives 0 + Math.Round(16.5) = 16, since
        // Math.Round rounds halves to even; a fraction above 1 is clamped to 33.
        var position = _zoomMin + (int)Math.Round(Math.Clamp(fraction, 0, 1) * (_zoomMax - _zoomMin));
        var reply = await SendAsync("StartZoomFocus", ReolinkProtocol.SetZoomBody(position), cancellationToken).ConfigureAwait(false);
        return ReolinkProtocol.Classify(reply) == CameraFailure.None;
    }

    public void Dispose()
    {
        try
        {
            // Logout runs only with a live session and waits at most two seconds, blocking the
            // caller.
            if (_http != null && _token.Length > 0)
            {
                // Logging out frees one of the camera's few sessions; a failure here changes nothing.
                using var content = new StringContent(ReolinkProtocol.LogoutBody(), Encoding.UTF8, "application/json");
                _http.PostAsync(new Uri(_base!, ReolinkProtocol.CommandPath("Logout", _token)), content).Wait(TimeSpan.FromSeconds(2));
            }
        }
        catch (Exception)
        {
        }

        _http?.Dispose();
        _http = null;
        _gate.Dispose();
    }

    /// <summary>One command; a camera that turned the session away gets one new login and the command again.</summary>
    private async Task<ReolinkReply> SendAsync(string command, string body, CancellationToken cancellationToken)
    {
        await EnsureLoginAsync(cancellationToken).ConfigureAwait(false);
        var reply = await PostAsync(command, _token, body, cancellationToken).ConfigureAwait(false);
        // Clearing the token forces a real login even if the lease time has not passed; only one
        // retry is made and its reply is returned as it is.
        if (ReolinkProtocol.NeedsNewLogin(reply))
        {
            _token = "";
            await EnsureLoginAsync(cancellationToken).ConfigureAwait(false);
            reply = await PostAsync(command, _token, body, cancellationToken).ConfigureAwait(false);
        }

        return reply;
    }

    private async Task EnsureLoginAsync(CancellationToken cancellationToken)
    {
        await _gate.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            // A token is reused until its shortened lease ends.
            if (_token.Length > 0 && DateTime.UtcNow < _tokenUntilUtc)
            {
                return;
            }

            // The client is opened once and kept for later logins.
            if (_http == null)
            {
                await OpenAsync(cancellationToken).ConfigureAwait(false);
            }

            // Login itself is posted with an empty token.
            var reply = await PostAsync("Login", "", ReolinkProtocol.LoginBody(_connection.UserName, _connection.Password), cancellationToken).ConfigureAwait(false);
            _token = ReolinkProtocol.ParseLoginToken(reply, out var lease);
            // Renewal is due LeaseMarginSeconds before the lease the camera granted runs out.
            _tokenUntilUtc = DateTime.UtcNow.AddSeconds(lease - ReolinkProtocol.LeaseMarginSeconds);
        }
        finally
        {
            _gate.Release();
        }
    }

    /// <summary>HTTPS first; plain HTTP only when HTTPS cannot be reached and the camera is on this network.</summary>
    private async Task OpenAsync(CancellationToken cancellationToken)
    {
        var secure = NewClient(secure: true);
        try
        {
            _http = secure;
            _base = _address.BaseUri(secure: true);
            IsEncrypted = true;
            var probe = await PostAsync("GetDevInfo", "", ReolinkProtocol.DeviceInfoBody(), cancellationToken).ConfigureAwait(false);
            // Only that the HTTPS probe succeeded matters; its reply is not read.
            GC.KeepAlive(probe);
            return;
        }
        catch (CameraException ex) when (ex.Failure == CameraFailure.Offline && !_pinRefused)
        {
            secure.Dispose();
            _http = null;
        }

        // An Offline failure over HTTPS without a refused pin is the only way to reach this check;
        // other failures propagate from the probe.
        if (!await _address.IsOnLocalNetworkAsync(cancellationToken).ConfigureAwait(false))
        {
            throw new CameraException(CameraFailure.NotEncrypted, "The camera does not answer over HTTPS, and it is not on this network.");
        }

        _http = NewClient(secure: false);
        _base = _address.BaseUri(secure: false);
        IsEncrypted = false;
    }

    private HttpClient NewClient(bool secure)
    {
        var handler = new HttpClientHandler();
        if (secure)
        {
            // This callback alone decides trust, replacing the usual chain validation.
            handler.ServerCertificateCustomValidationCallback = CheckCertificate;
        }

        // Going past the ten-second timeout surfaces as TaskCanceledException, which Call maps to
        // Timeout.
        return new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(10) };
    }

    /// <summary>The camera's self-made certificate is trusted by its pin, not by a certificate authority.</summary>
    private bool CheckCertificate(HttpRequestMessage request, X509Certificate2? certificate, X509Chain? chain, SslPolicyErrors errors)
    {
        if (certificate == null)
        {
            return false;
        }

        using var sha = SHA256.Create();
        // The pin is uppercase hex without dashes; comparison with the stored pin ignores case.
        _seenPin = BitConverter.ToString(sha.ComputeHash(certificate.RawData)).Replace("-", "");
        var stored = (_connection.CertificatePin ?? "").Trim();
        // With no stored pin any certificate is accepted and its pin offered as new.
        if (stored.Length == 0 || string.Equals(stored, _seenPin, StringComparison.OrdinalIgnoreCase))
        {
            if (stored.Length == 0) NewCertificatePin = _seenPin;
            return true;
        }

        NewCertificatePin = _seenPin;
        // The caller chose to trust a changed certificate; NewCertificatePin carries it back for
        // saving.
        if (_trustNewCertificate)
        {
            return true;
        }

        // Refusing makes the request fail with HttpRequestException, which Call turns into
        // CertificateChanged through this flag.
        _pinRefused = true;
        return false;
    }

    private async Task<ReolinkReply> PostAsync(string command, string token, string body, CancellationToken cancellationToken)
    {
        using var content = new StringContent(body, Encoding.UTF8, "application/json");
        // Sending and reading are passed as delegates so JSON commands and snapshot bytes share
        // the same status and error mapping.
        var text = await Call(() => _http!.PostAsync(new Uri(_base!, ReolinkProtocol.CommandPath(command, token)), content, cancellationToken),
            response => response.Content.ReadAsStringAsync(), cancellationToken).ConfigureAwait(false);
        return ReolinkProtocol.ParseReply(text);
    }

    private Task<byte[]> GetBytesAsync(string path, CancellationToken cancellationToken) =>
        Call(() => _http!.GetAsync(new Uri(_base!, path), cancellationToken), response => response.Content.ReadAsByteArrayAsync(), cancellationToken);

    private async Task<T> Call<T>(Func<Task<HttpResponseMessage>> send, Func<HttpResponseMessage, Task<T>> read, CancellationToken cancellationToken)
    {
        try
        {
            using var response = await send().ConfigureAwait(false);
            // 401 and 403 are checked before the general success test so they report a bad user
            // name or password.
            if ((int)response.StatusCode == 401 || (int)response.StatusCode == 403)
            {
                throw new CameraException(CameraFailure.WrongPassword, "The camera refused the user name or password.");
            }

            if (!response.IsSuccessStatusCode)
            {
                throw new CameraException(CameraFailure.BadAnswer,
                    "The camera answered HTTP " + ((int)response.StatusCode).ToString(CultureInfo.InvariantCulture) + ".");
            }

            return await read(response).ConfigureAwait(false);
        }
        catch (TaskCanceledException ex) when (!cancellationToken.IsCancellationRequested)
        {
            throw new CameraException(CameraFailure.Timeout, "The camera did not answer in time.", ex);
        }
        catch (HttpRequestException ex)
        {
            if (_pinRefused)
            {
                throw new CameraException(CameraFailure.CertificateChanged,
                    "The camera's certificate is not the one saved in App Settings.", ex);
            }

            // The request error's message passes through Redact before it joins the failure text.
            throw new CameraException(CameraFailure.Offline, "The camera at " + _address + " cannot be reached. " + ReolinkProtocol.Redact(ex.Message), ex);
        }
    }
}
