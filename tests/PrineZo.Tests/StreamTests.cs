/*
 * Checks the rules behind the live stream, presentation software, cameras, face framing and
 * speech. Most tests call static helpers or small classes with plain values and compare the
 * results. Some run against scratch databases on the local MariaDB server, a local HTTP listener,
 * or a slide log engine fed by an in-memory API. The window tests open real Windows Forms windows
 * and find controls by name through Named and Below. They change program settings in memory
 * through ProgramSettings and put each old value back in finally, since the settings and several
 * windows are shared across tests.
 */
using OBSWebsocketDotNet.Types;
using PrineZo.Camera;
using Xunit;

namespace PrineZo.Tests;

// Live stream, the ProPresenter and OBS services, cameras and auto-framing: the rules each job
// rests on, through the project's own classes.
public class StreamTests
{
    // --- Booth watch: what happens when ProPresenter stops answering --------------------------------

    [Fact]
    public void Booth_down_alerts_staff_with_either_switch_and_shows_the_stage_message_only_with_fallback()
    {
        // The result pairs whether staff are alerted with whether the stage message is shown.
        // Either switch alerts staff, but only the fallback switch shows the stage message.
        Assert.Equal(new BoothFallbackAction(true, false), BoothFallbackRules.OnDown(boothWatchEnabled: true, fallbackEnabled: false));
        Assert.Equal(new BoothFallbackAction(true, true), BoothFallbackRules.OnDown(boothWatchEnabled: false, fallbackEnabled: true));
        Assert.Equal(new BoothFallbackAction(false, false), BoothFallbackRules.OnDown(boothWatchEnabled: false, fallbackEnabled: false));
    }

    // --- Live Stream: stream credentials and the start/stop button ----------------------------------

    [Fact]
    public void Stream_credentials_name_what_is_missing_and_take_the_first_saved_key()
    {
        // Whitespace and null count as blank in both fields.
        Assert.Equal(StreamCredentialMissing.None, StreamCredentialCheck.Missing("rtmp://a.example/live", "key"));
        Assert.Equal(StreamCredentialMissing.ServerUrlAndStreamKey, StreamCredentialCheck.Missing(" ", ""));
        // With one blank, only that one is named.
        Assert.Equal(StreamCredentialMissing.StreamKey, StreamCredentialCheck.Missing("rtmp://a.example/live", " "));
        Assert.Equal(StreamCredentialMissing.ServerUrl, StreamCredentialCheck.Missing(null, "key"));

        // The saved setting wins, trimmed; a key typed on the open form is the last resort.
        Assert.Equal("abc", StreamCredentialCheck.ResolveStreamKey("  abc ", "secret", "typed"));
        // Blank and whitespace sources are skipped in order, and the typed key is trimmed too.
        Assert.Equal("typed", StreamCredentialCheck.ResolveStreamKey("", "  ", " typed"));
        // With every source null the key is empty, not null.
        Assert.Equal("", StreamCredentialCheck.ResolveStreamKey(null, null, null));
    }

    [Fact]
    public void Stream_button_keeps_a_reconnecting_broadcast_stoppable()
    {
        // While the link is retried, a stream still on the air offers Stop; one not yet on offers nothing to click.
        Assert.Equal(StreamTogglePhase.Stop, StreamToggle.FromOutput(OutputState.OBS_WEBSOCKET_OUTPUT_STOPPED, "RECONNECTING", isActive: true));
        // A started output that is still reconnecting but not yet active shows Starting, which has
        // nothing to click.
        Assert.Equal(StreamTogglePhase.Starting, StreamToggle.FromOutput(OutputState.OBS_WEBSOCKET_OUTPUT_STARTED, "RECONNECTING", isActive: false));
        // A reconnected output offers Stop whatever the reconnect text, and a stopping output
        // shows Stopping.
        Assert.Equal(StreamTogglePhase.Stop, StreamToggle.FromOutput(OutputState.OBS_WEBSOCKET_OUTPUT_RECONNECTED, null, isActive: false));
        Assert.Equal(StreamTogglePhase.Stopping, StreamToggle.FromOutput(OutputState.OBS_WEBSOCKET_OUTPUT_STOPPING, "", isActive: true));
        // The same rule is applied from the status alone: an active stream offers Stop even while
        // it reconnects.
        Assert.Equal(StreamTogglePhase.Stop, StreamToggle.FromStatus(isActive: true, isReconnecting: true));
        Assert.Equal(StreamTogglePhase.Starting, StreamToggle.FromStatus(isActive: false, isReconnecting: true));
    }

    // --- ProPresenter: which versions the services were tested against -----------------------------

    [Fact]
    public void ProPresenter_version_gate_accepts_7_9_and_later_and_refuses_bad_json()
    {
        // A reply carrying api_version is accepted. Truncated JSON and an empty reply are refused
        // rather than thrown.
        Assert.True(ProPresenterVersionGate.IsTested("{\"api_version\":1}"));
        // The minor compares as a number: 7.10 is after 7.9, 7.8 is before it.
        Assert.True(ProPresenterVersionGate.IsTested("{\"application_version\":\"7.10.2\"}"));
        Assert.False(ProPresenterVersionGate.IsTested("{\"application_version\":\"7.8\"}"));
        Assert.False(ProPresenterVersionGate.IsTested("{\"api_version\":"));
        Assert.False(ProPresenterVersionGate.IsTested(""));
    }

    // --- Cameras: framing mode, duplicate faces, portrait crop, angles ------------------------------

    [Fact]
    public void Framing_is_single_at_check_in_whatever_is_chosen_and_group_for_a_household_by_faces()
    {
        // At child check-in the framing is Single, even with three faces seen and Group chosen.
        Assert.Equal(FramingMode.Single, FramingModeRules.Decide(CameraPhotoContext.Child(), 3, FramingMode.Group));
        // A household with nothing seen yet trusts the expected count.
        Assert.Equal(FramingMode.Group, FramingModeRules.Decide(CameraPhotoContext.Household(4), 0, null));
        // A single face seen overrides the household's expected count of 4.
        Assert.Equal(FramingMode.Single, FramingModeRules.Decide(CameraPhotoContext.Household(4), 1, null));
        // The operator's choice wins away from check-in.
        Assert.Equal(FramingMode.Single, FramingModeRules.Decide(CameraPhotoContext.Household(4), 3, FramingMode.Single));
        // A count mismatch is a household whose seen faces differ from the expected count. Zero
        // faces seen is not counted as one, and a child photo never mismatches.
        Assert.True(FramingModeRules.CountMismatch(CameraPhotoContext.Household(3), 2));
        Assert.False(FramingModeRules.CountMismatch(CameraPhotoContext.Household(3), 0));
        Assert.False(FramingModeRules.CountMismatch(CameraPhotoContext.Child(), 2));
    }

    [Fact]
    public void A_face_seen_twice_by_overlapping_parts_counts_once_keeping_the_surer_one()
    {
        // Each box is left, top, width, height and confidence as fractions of the picture. The
        // second box nearly covers the first, the third lies inside it, and the fourth stands
        // apart.
        var sure = new FaceBox(0.40, 0.30, 0.10, 0.12, 0.95);
        var again = new FaceBox(0.41, 0.31, 0.10, 0.12, 0.60);
        var inside = new FaceBox(0.42, 0.33, 0.05, 0.05, 0.70);
        var other = new FaceBox(0.70, 0.30, 0.10, 0.12, 0.80);

        // The input is in mixed order. The kept list follows confidence from highest to lowest:
        // the surest face (0.95) first, then the separate one (0.80).
        var kept = FaceMath.KeepBest(new[] { again, other, inside, sure });

        Assert.Equal(2, kept.Count);
        Assert.Same(sure, kept[0]);
        Assert.Same(other, kept[1]);
        // Boxes that only touch share nothing.
        Assert.Equal(0, FaceMath.Overlap(new FaceBox(0, 0, 0.1, 0.1, 1), new FaceBox(0.1, 0, 0.1, 0.1, 1)));
    }

    [Fact]
    public void Portrait_crop_keeps_its_shape_and_stays_inside_the_picture()
    {
        // A face at the very top-left corner: the cut is pushed back inside, not cut short.
        var corner = PhotoCrop.ForPortrait(new FaceBox(0.0, 0.0, 0.1, 0.1, 1), 1920, 1080);
        // The face sits at the very corner, so the crop's position is pushed to 0,0 and its width
        // to height stays 4:5.
        Assert.Equal(0, corner.X);
        Assert.Equal(0, corner.Y);
        Assert.Equal(0.8, corner.Width / (double)corner.Height, 2);

        // A face too big for the picture shrinks the cut to fit, still 4:5.
        var big = PhotoCrop.ForPortrait(new FaceBox(0.3, 0.2, 0.4, 0.7, 1), 1000, 1000);
        // A face 0.7 of the picture tall would need a crop taller than the picture. The crop is
        // shrunk to fit within 1000 × 1000 and keeps its 4:5 shape.
        Assert.True(big.Height <= 1000 && big.X + big.Width <= 1000 && big.Y + big.Height <= 1000);
        Assert.Equal(0.8, big.Width / (double)big.Height, 2);
    }

    [Fact]
    public void Angle_from_centre_is_zero_in_the_middle_and_half_the_field_at_the_edge()
    {
        // Position is a fraction across the frame and the second argument the field of view in
        // degrees: the centre gives 0 and the edges give plus or minus half of 60.
        Assert.Equal(0, AutoFramer.AngleFromCenter(0.5, 60), 6);
        Assert.Equal(30, AutoFramer.AngleFromCenter(1.0, 60), 6);
        Assert.Equal(-30, AutoFramer.AngleFromCenter(0.0, 60), 6);
    }

    // --- Reolink cameras: replies, failures and the login lease ------------------------------------

    [Fact]
    public void Reolink_reply_sorts_failures_and_asks_for_a_new_login_only_on_session_codes()
    {
        // A reply is a JSON array of command results. This Login result carries the token name and
        // a 30-second lease.
        var ok = ReolinkProtocol.ParseReply("[{\"cmd\":\"Login\",\"code\":0,\"value\":{\"Token\":{\"name\":\"abc\",\"leaseTime\":30}}}]");
        Assert.Equal(CameraFailure.None, ReolinkProtocol.Classify(ok));
        // A lease no longer than the renewal margin is raised to two minutes.
        Assert.Equal("abc", ReolinkProtocol.ParseLoginToken(ok, out var lease));
        Assert.Equal(120, lease);

        // A single object without the enclosing array is parsed too. Its rspCode -6 asks for a new
        // login, while -5 does not and is classed as Busy.
        var expired = ReolinkProtocol.ParseReply("{\"cmd\":\"PtzCtrl\",\"code\":1,\"error\":{\"rspCode\":-6,\"detail\":\"please login first\"}}");
        Assert.True(ReolinkProtocol.NeedsNewLogin(expired));
        var busy = ReolinkProtocol.ParseReply("[{\"cmd\":\"PtzCtrl\",\"code\":1,\"error\":{\"rspCode\":-5}}]");
        Assert.False(ReolinkProtocol.NeedsNewLogin(busy));
        Assert.Equal(CameraFailure.Busy, ReolinkProtocol.Classify(busy));
        // Unknown codes are a wrong password on Login and a bad answer elsewhere.
        Assert.Equal(CameraFailure.WrongPassword, ReolinkProtocol.Classify(ReolinkProtocol.ParseReply("[{\"cmd\":\"Login\",\"code\":1,\"error\":{\"rspCode\":-99}}]")));
        Assert.Equal(CameraFailure.BadAnswer, ReolinkProtocol.Classify(ReolinkProtocol.ParseReply("[{\"cmd\":\"GetDevInfo\",\"code\":1,\"error\":{\"rspCode\":-99}}]")));

        // Text that is not JSON throws a CameraException with BadAnswer. An empty array throws as
        // well, since it holds no result.
        var notJson = Assert.Throws<CameraException>(() => ReolinkProtocol.ParseReply("<html>"));
        Assert.Equal(CameraFailure.BadAnswer, notJson.Failure);
        Assert.Throws<CameraException>(() => ReolinkProtocol.ParseReply("[]"));
    }

    // --- Voice support and dictation: which engine speaks or hears, and where the words go --------

    [Fact]
    public void Announcements_speak_through_the_downloaded_voice_by_default_and_the_provider_only_with_a_key_it_can_use()
    {
        // With no engine chosen, the downloaded voice speaks and failures fall back.
        var piper = SpeechOutPlan.Choose(null, keyPresent: false, providerSpeaks: false);
        Assert.True(piper.UsePiper && piper.FallBackAfterFailure);

        // The choice is trimmed and matched without regard to case. Without a key the provider is
        // not used and the no-key notice is given; with a key but no provider speech, the gap
        // notice is given instead.
        var noKey = SpeechOutPlan.Choose(" Provider ", keyPresent: false, providerSpeaks: true);
        Assert.False(noKey.UseProvider);
        Assert.Equal(SpeechOutPlan.NoKeyNotice, noKey.Notice);
        Assert.Equal(SpeechOutPlan.ProviderGapNotice, SpeechOutPlan.Choose("provider", true, false).Notice);
        Assert.True(SpeechOutPlan.Choose("provider", true, true).UseProvider);

        // Windows chosen: Windows speaks, with nothing to explain and nothing to fall back to.
        var windows = SpeechOutPlan.Choose("windows", true, true);
        Assert.False(windows.UsePiper || windows.UseProvider || windows.FallBackAfterFailure);
        Assert.Equal("", windows.Notice);
    }

    [Fact]
    public void Dictation_hears_through_the_provider_only_with_a_key_and_puts_the_words_at_the_caret()
    {
        // Dictation follows the same key rule. Only the provider name, in any case, selects the
        // provider, and any other text does not.
        Assert.Equal(DictationPlan.NoKeyNotice, DictationPlan.Choose("provider", false, false).Notice);
        Assert.True(DictationPlan.Choose("PROVIDER", true, true).UseProvider);
        Assert.False(DictationPlan.Choose("anything else", true, true).UseProvider);

        // A bare caret after a word gets a separating space; a selection is replaced as it stands.
        Assert.Equal(("Hello amen", 10), CaretInsert.Apply("Hello", 5, 0, " amen "));
        Assert.Equal(("Hi there", 8), CaretInsert.Apply("Hi you", 3, 3, "there"));
        // A selection running past the end is cut back; an empty hearing changes nothing.
        Assert.Equal(("abcXY", 5), CaretInsert.Apply("abcde", 3, 10, "XY"));
        Assert.Equal(("abc", 3), CaretInsert.Apply("abc", 9, 0, "  "));
    }

    [Fact]
    public void Windows_voice_is_picked_by_language_preferring_the_exact_culture_and_skipping_disabled_voices()
    {
        // Each voice is a name, a culture and an enabled flag. The disabled voice comes first in
        // the list and is never picked.
        var voices = new[]
        {
            new SpeechVoiceMatch.Voice("Disabled US", "en-US", false),
            new SpeechVoiceMatch.Voice("Hazel", "en-GB", true),
            new SpeechVoiceMatch.Voice("Zira", "en-US", true),
            new SpeechVoiceMatch.Voice("Helena", "es-ES", true),
        };
        Assert.Equal("Zira", SpeechVoiceMatch.Choose(voices, ""));
        // A bare language matches a voice of that language in any region, and an unmatched
        // language or a null list gives null.
        Assert.Equal("Helena", SpeechVoiceMatch.Choose(voices, "es"));
        Assert.Null(SpeechVoiceMatch.Choose(voices, "ko"));
        Assert.Null(SpeechVoiceMatch.Choose(null, "en"));
    }

    [Fact]
    public void Spoken_text_plays_as_one_stream_silence_while_more_is_coming_then_ends_when_drained()
    {
        // The queue holds raw 16 kHz, 16-bit mono samples and is read like a wave stream.
        var queue = new SpeechPcmQueue(new NAudio.Wave.WaveFormat(16000, 16, 1));
        queue.Enqueue(new byte[] { 1, 2, 3, 4 });
        var buffer = new byte[8];

        // The first chunk, then silence to keep the player running while the next is made.
        Assert.Equal(8, queue.Read(buffer, 0, 8));
        // Only 4 bytes are queued but 8 were asked for. The rest is filled with zeros and all 8
        // are reported, so the player does not see the stream end.
        Assert.Equal(new byte[] { 1, 2, 3, 4, 0, 0, 0, 0 }, buffer);
        Assert.False(queue.Drained.IsCompleted);

        queue.Enqueue(new byte[] { 5, 6 });
        queue.Complete();
        // After Complete, a read returns only the 2 bytes left, Drained completes, and the next
        // read returns 0, which ends the stream.
        Assert.Equal(2, queue.Read(buffer, 0, 8));
        Assert.True(queue.Drained.IsCompleted);
        Assert.Equal(0, queue.Read(buffer, 0, 8));

        // Cancel ends a stream at once and frees a speaker waiting on Drained.
        var cancelled = new SpeechPcmQueue(new NAudio.Wave.WaveFormat(16000, 16, 1));
        cancelled.Enqueue(new byte[] { 9, 9 });
        // Cancel drops the queued bytes as well, so the next read is 0.
        cancelled.Cancel();
        Assert.True(cancelled.Drained.IsCompleted);
        Assert.Equal(0, cancelled.Read(buffer, 0, 8));
    }

    // --- ProPresenter set-up and the stage alert, against a stand-in of ProPresenter's HTTP API --

    [Fact]
    public async System.Threading.Tasks.Task ProPresenter_test_reads_the_host_name_the_stage_alert_arrives_and_a_closed_port_throws()
    {
        // Binding to port 0 makes the system pick a free port. It is noted and released for the
        // HTTP listener to take.
        var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        probe.Start();
        int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        var heard = new System.Collections.Concurrent.ConcurrentQueue<string>();
        var listener = new System.Net.HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        // Serves requests until the listener stops, and GetContextAsync throwing ends the loop.
        // Each request's method, path and body are recorded as one line for the assertions.
        var serving = System.Threading.Tasks.Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                System.Net.HttpListenerContext context;
                try { context = await listener.GetContextAsync(); } catch { return; }
                using (var reader = new System.IO.StreamReader(context.Request.InputStream))
                    heard.Enqueue(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + " " + reader.ReadToEnd());
                // Only the version path gets a body, a host description padded with spaces, so the
                // test can see the client trims it.
                byte[] body = System.Text.Encoding.UTF8.GetBytes(context.Request.Url.AbsolutePath == ProPresenterClient.VersionPath
                    ? "{\"name\":\"ProPresenter\",\"host_description\":\" Booth Mac \"}" : "");
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        });

        using (var client = new ProPresenterClient("127.0.0.1", port))
        {
            Assert.Equal("Booth Mac", await client.TestConnectionAsync());
            // The stage message goes as a PUT whose body is the message as a JSON string.
            await client.ShowStageMessageAsync("Parents of Sam to the nursery");
        }
        Assert.Contains("PUT " + ProPresenterClient.StageMessagePath + " \"Parents of Sam to the nursery\"", heard);

        // With the listener stopped, nothing answers on the port, so the connection test must
        // throw.
        listener.Stop();
        listener.Close();
        using (var closed = new ProPresenterClient("127.0.0.1", port))
            await Assert.ThrowsAnyAsync<System.Exception>(() => closed.TestConnectionAsync());
    }

    [Fact]
    public void ProPresenter_host_typed_with_its_port_still_gives_an_address()
    {
        // Scheme, port and trailing slash are taken off the typed host. Endpoint then puts back
        // the configured port and the version path.
        Assert.True(ProPresenterClient.TryNormalizeHost("http://192.168.1.20:1025/", out string host));
        Assert.Equal(new Uri("http://192.168.1.20:1025/version"), ProPresenterClient.Endpoint(host, 1025, ProPresenterClient.VersionPath));
    }

    // --- Slide log: what the slide log service writes and the slide log window lists -------------

    [Fact]
    public void Slide_log_lists_one_service_day_oldest_first_keeping_a_missing_slide_number()
    {
        // The scratch database is made on the server, with no database selected, and dropped again
        // in finally.
        var local = LocalDatabaseSecrets.Read(LocalDatabaseSettings.SecretPath)!;
        string root = string.IsNullOrEmpty(local.RootPassword) ? local.ToConnectionString() : local.ToRootConnectionString();
        var builder = new MySqlConnector.MySqlConnectionStringBuilder(root) { Database = string.Empty };
        using (var server = new MySqlConnector.MySqlConnection(builder.ConnectionString))
        {
            server.Open();
            new MySqlConnector.MySqlCommand("DROP DATABASE IF EXISTS stream_slide_log; CREATE DATABASE stream_slide_log", server).ExecuteNonQuery();
        }
        builder.Database = "stream_slide_log";
        try
        {
            using (PrineZoDatabase.UseConnection(builder.ConnectionString))
            {
                var sunday = new System.DateTime(2026, 12, 13);
                var db = PrineZoDatabase.Instance;
                // Three rows are added: the chorus at 10:05, verse 1 at 10:00 with no slide
                // number, and a row from a week earlier.
                Assert.True(db.AddProPresenterSlideLog(new ProPresenterSlideLogDraft(sunday.AddHours(10).AddMinutes(5), sunday, "Amazing Grace", 1, "Chorus", "b")));
                Assert.True(db.AddProPresenterSlideLog(new ProPresenterSlideLogDraft(sunday.AddHours(10), sunday.AddHours(10), "Amazing Grace", null, "Verse 1", "a")));
                Assert.True(db.AddProPresenterSlideLog(new ProPresenterSlideLogDraft(sunday.AddDays(-7).AddHours(10), sunday.AddDays(-7), "Old", 0, "Old", "c")));

                // Listing from mid-afternoon of the service day gives only that day's rows,
                // ordered by time: verse 1 before the chorus despite being added second. The
                // missing slide number stays null rather than becoming 0.
                var rows = db.ListProPresenterSlideLog(sunday.AddHours(15));
                Assert.Equal(new[] { "Verse 1", "Chorus" }, rows.Select(r => r.SlideLabel).ToArray());
                Assert.Null(rows[0].SlideIndex);
                Assert.Equal(1, rows[1].SlideIndex);
            }
        }
        finally
        {
            using var server = new MySqlConnector.MySqlConnection(new MySqlConnector.MySqlConnectionStringBuilder(builder.ConnectionString) { Database = string.Empty }.ConnectionString);
            server.Open();
            new MySqlConnector.MySqlCommand("DROP DATABASE IF EXISTS stream_slide_log", server).ExecuteNonQuery();
        }
    }

    [Fact]
    public async Task Slide_log_records_a_slide_change_after_logging_was_switched_off_a_while()
    {
        // Read with Volatile in the runtime factory, since the engine's loop reads the flag from
        // another thread while the test changes it.
        bool on = false;
        string slide = "Verse 1";
        var stored = new System.Collections.Concurrent.ConcurrentQueue<string>();
        // The engine takes a runtime factory, an API factory, a store callback that records the
        // slide label, and a 50 ms pass interval.
        var engine = new ProPresenterSlideLogEngine(
            () => new ProPresenterSlideLogRuntime { ProPresenterSelected = true, Enabled = Volatile.Read(ref on) },
            _ => new SlideLogApi(() => slide),
            draft => { stored.Enqueue(draft.SlideLabel); return true; }, null, TimeSpan.FromMilliseconds(50));
        using var stop = new CancellationTokenSource();
        var run = engine.RunAsync(stop.Token);
        // Idle passes while logging is off, then on: the slide on screen is logged at once.
        await Task.Delay(500);
        Volatile.Write(ref on, true);
        // Waits up to 60 × 50 ms, 3 seconds, for the slide on screen to be stored once logging is
        // on.
        for (int i = 0; i < 60 && !stored.Contains("Verse 1"); i++) await Task.Delay(50);
        // A change reported by the update stream is logged well before the two-second re-check.
        slide = "Chorus";
        // Poke wakes the engine so the new slide is read now. The wait allows 30 × 50 ms, 1.5
        // seconds.
        engine.Poke();
        for (int i = 0; i < 30 && !stored.Contains("Chorus"); i++) await Task.Delay(50);
        stop.Cancel();
        await run;
        // Exactly two rows are expected: no entry while logging was off, and no repeat of an
        // unchanged slide.
        Assert.Equal(new[] { "Verse 1", "Chorus" }, stored.ToArray());
    }

    /// <summary>
    /// An API whose slide label is read from the test's variable on every call. ListenAsync only
    /// waits until it is cancelled, so changes reach the engine only through Poke or its own
    /// re-reads. Get and Post throw, so the engine may not use them here.
    /// </summary>
    private sealed class SlideLogApi(Func<string> slide) : IProPresenterApi
    {
        public Task<string> GetVersionNameAsync(CancellationToken cancellationToken) => Task.FromResult("7.9");
        public Task<ProPresenterSlideSnapshot> ReadSlideAsync(CancellationToken cancellationToken) =>
            Task.FromResult(new ProPresenterSlideSnapshot { PresentationName = "Amazing Grace", Label = slide() });
        public Task ListenAsync(Func<CancellationToken, Task> onWake, CancellationToken cancellationToken) =>
            Task.Delay(Timeout.Infinite, cancellationToken);
        public Task<string> GetAsync(string relativePath, CancellationToken cancellationToken) => throw new NotSupportedException();
        public Task<int> PostJsonAsync(string relativePath, string json, CancellationToken cancellationToken) => throw new NotSupportedException();
        public ValueTask DisposeAsync() => default;
    }

    // --- ProPresenter Setup, Live Stream and App Settings: the windows a user opens ------------------

    [Fact]
    public void Service_tab_shows_headcount_urgent_alert_and_service_order_rows_for_propresenter()
    {
        // The setting is switched in memory and the old value restored in finally, so later tests
        // see the program's own value.
        object before = ProgramSettings["PresentationSoftware"];
        ProgramSettings["PresentationSoftware"] = "ProPresenter";
        try
        {
            using var setup = new FormProPresenterSetup();
            setup.Show();
            var tabs = (System.Windows.Forms.TabControl)Named(setup, "Tabs");
            tabs.SelectedTab = tabs.TabPages["TabPageService"];
            // DoEvents lets the tab change and the layout it causes run before visibility is
            // checked.
            System.Windows.Forms.Application.DoEvents();
            // The rows were laid out while the tab was hidden; they still show once it is chosen.
            foreach (string name in new[] { "ToggleHeadcount", "ToggleUrgentAlerts", "ButtonOpenUrgentAlert", "ToggleServiceOrder" })
                Assert.True(Named(setup, name).Visible, name);
            setup.Close();
        }
        finally { ProgramSettings["PresentationSoftware"] = before; }
    }

    [Fact]
    public void Live_stream_setup_button_is_usable_and_named_for_freeshow_before_the_window_shows()
    {
        object before = ProgramSettings["PresentationSoftware"];
        ProgramSettings["PresentationSoftware"] = "FreeShow";
        try
        {
            // The form is built but never shown. The setup button must already be enabled and
            // named for the chosen software.
            using var live = new FormLiveStream(true);
            var setup = Named(live, "ButtonProPresenterSetup");
            Assert.True(setup.Enabled);
            Assert.Equal(Strings.LiveStream_ButtonFreeShowSetup_Text, setup.Text);
        }
        finally { ProgramSettings["PresentationSoftware"] = before; }
    }

    [Fact]
    public void App_settings_voice_button_shows_voice_support_and_its_close_only_hides_it()
    {
        using var settings = new FormApplicationSettings();
        // Shown, so it owns the voice window; the click is raised as the button raises it.
        var button = Named(settings, "ButtonVoice");
        settings.Show();
        RaiseClick(button);
        // One shared voice window, reached through Instance.
        var voice = FormVoiceSupport.Instance;
        Assert.True(voice.Visible);
        Assert.True(voice.Enabled);
        ((System.Windows.Forms.Button)Named(voice, "ButtonClose")).PerformClick();
        Assert.False(voice.Visible);
        Assert.False(voice.IsDisposed);
        // Closing the settings window takes its hidden voice window with it, as Windows does, so a
        // new settings window shows a voice window again.
        settings.Dispose();
        Assert.True(voice.IsDisposed);
        using var again = new FormApplicationSettings();
        button = Named(again, "ButtonVoice");
        again.Show();
        RaiseClick(button);
        Assert.True(FormVoiceSupport.Instance.Visible);
    }

    [Fact]
    public void App_settings_label_printer_button_shows_the_label_printer_and_its_close_only_hides_it()
    {
        // The settings window is not shown here, and the printer window still appears.
        using var settings = new FormApplicationSettings();
        RaiseClick(Named(settings, "ButtonPrinter"));
        var printer = FormLabelPrinter.Instance;
        Assert.True(printer.Visible);
        ((System.Windows.Forms.Button)Named(printer, "ButtonClose")).PerformClick();
        Assert.False(printer.Visible);
        Assert.False(printer.IsDisposed);
    }

    [Fact]
    public void App_settings_kiosk_card_refuses_letters_in_a_role_time_and_keeps_good_times_and_the_newsletter_defaults()
    {
        using var settings = new FormApplicationSettings();
        // A private method, reached by reflection. It returns false when it refuses the input.
        var read = typeof(FormApplicationSettings).GetMethod("ReadKioskIdleSettings", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!;
        foreach (var (name, text) in new[] { ("TextBoxKioskMember", "45"), ("TextBoxKioskVisitor", "60"), ("TextBoxKioskStaff", "abc"), ("TextBoxKioskPastor", "180"),
                     ("TextBoxKioskAdmin", "600"), ("TextBoxKioskWarning", "30"), ("TextBoxNewsletterAuthor", " Pastor Ann "), ("TextBoxNewsletterCategory", "News"), ("TextBoxNewsletterPageUrl", "https://church.example/news") })
            Named(settings, name).Text = text;
        // The saved timeouts before the call, to show a refusal saves nothing.
        string before = settings.UserSettings.KioskRoleTimeouts;
        string refusal = null;
        // The refusal is answered as a user would, by closing it.
        using var answer = new System.Windows.Forms.Timer { Interval = 200 };
        // The refusal message blocks inside the call, so a timer closes every other open window
        // and keeps its title.
        answer.Tick += (_, _) =>
        {
            foreach (var open in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().ToArray())
                if (open != settings) { refusal = open.Text; open.Close(); }
        };
        answer.Start();
        Assert.False((bool)read.Invoke(settings, null)!);
        answer.Stop();
        Assert.Equal(Strings.Get("ApplicationSettings_TabPageKiosk_Text"), refusal);
        Assert.Equal(before, settings.UserSettings.KioskRoleTimeouts);

        Named(settings, "TextBoxKioskStaff").Text = "200";
        Assert.True((bool)read.Invoke(settings, null)!);
        // Role times are saved as Name=seconds pairs joined by semicolons, in the order of the
        // boxes.
        Assert.Equal("Member=45;Visitor=60;Staff=200;Pastor=180;Admin=600", settings.UserSettings.KioskRoleTimeouts);
        // Reading the saved text back gives the staff role its 200 seconds.
        Assert.Equal(new[] { 200 }, Security.IdleSignOutPolicy.SecondsFor(Security.IdleSignOutPolicy.ParseRoles(settings.UserSettings.KioskRoleTimeouts), new[] { "Staff" }, false));
        // The newsletter author is saved trimmed.
        Assert.Equal("Pastor Ann", settings.UserSettings.NewsletterPostAuthor);
        Assert.Equal("News", settings.UserSettings.NewsletterPostCategory);
        Assert.Equal("https://church.example/news", settings.UserSettings.NewsletterDefaultPageUrl);
    }

    [Fact]
    public void App_settings_speech_lists_hold_the_engines_in_order_and_a_choice_goes_into_the_ai_draft()
    {
        using var settings = new FormApplicationSettings();
        // The dictation list offers Windows and the provider. The announcement list adds the
        // downloaded voice third.
        var dictation = (System.Windows.Forms.ComboBox)Named(settings, "ComboBoxDictationEngine");
        var annunciation = (System.Windows.Forms.ComboBox)Named(settings, "ComboBoxAnnouncementEngine");
        Assert.Equal(new[] { DictationEngines.WindowsLabel, DictationEngines.ProviderLabel }, dictation.Items.Cast<object>().Select(item => item.ToString()));
        Assert.Equal(new[] { DictationEngines.WindowsLabel, DictationEngines.ProviderLabel, AnnouncementEngines.PiperLabel }, annunciation.Items.Cast<object>().Select(item => item.ToString()));
        var draft = (AiSetupDraft)typeof(FormApplicationSettings).GetProperty("AiDraft", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.GetValue(settings)!;
        // Choosing an entry writes the engine into the draft at once, without saving.
        dictation.SelectedIndex = 1;
        annunciation.SelectedIndex = 2;
        Assert.Equal(DictationEngines.Provider, draft.DictationEngine);
        Assert.Equal(AnnouncementEngines.Piper, draft.AnnouncementEngine);
        annunciation.SelectedIndex = 0;
        // The first announcement entry stores the same value as Windows dictation.
        Assert.Equal(DictationEngines.Windows, draft.AnnouncementEngine);
        // Saved, a Windows choice is read back as Windows, not as the old Windows default (Piper).
        AiSetupDraft before = AiSetupDraft.Load();
        try
        {
            draft.Save();
            Assert.Equal(DictationEngines.Windows, XaiApiKeyStore.ReadAnnouncementChoice());
        }
        finally { before.Save(); }
    }

    // --- Recurring Slides, Save Stream, stream start, headcount and windows that fit the screen -------

    [Fact]
    public void A_name_saved_on_the_deacon_slide_replaces_the_roster_name_and_a_blank_one_brings_it_back()
    {
        // Makes a new scratch database and returns its connection string; it is dropped in
        // finally.
        string connection = LocalScratchDatabase.FreshDatabase("prinezo_test_stream_recurring");
        try
        {
            using (PrineZoDatabase.UseConnection(connection))
            {
                var rotation = new[] { new DeaconSlideSource { PersonId = 7, Name = "Zed Helper", SortOrder = 1, AnchorYear = 2026, AnchorMonth = 12 } };
                var notes = AnnouncementSlideNotesDatabase.Instance;
                // The name is saved trimmed under the deacon key for person 7, and it replaces the
                // name from the rotation.
                Assert.True(notes.Save(AnnouncementSlideNotesDatabase.Deacon, RecurringSlideRegistry.DeaconKey(7), "  Zed Q. Helper "));
                Assert.Equal("Zed Q. Helper", RecurringSlideRegistry.DeaconRoster(rotation, notes.Read("deacon")).Single().Name);
                // A blank name clears the override, and the rotation's name comes back.
                Assert.True(notes.Save(AnnouncementSlideNotesDatabase.Deacon, RecurringSlideRegistry.DeaconKey(7), " "));
                Assert.Equal("Zed Helper", RecurringSlideRegistry.DeaconRoster(rotation, notes.Read("deacon")).Single().Name);
            }
        }
        finally { LocalScratchDatabase.DropDatabase(connection); }
    }

    [Fact]
    public void Save_stream_takes_the_public_recording_of_the_sermon_day_and_opens_the_mailbox_only_for_a_missing_pdf()
    {
        // Builds an asset with one playback id of the given policy, its creation time written as
        // text.
        static MuxHelper.AssetResponse Asset(string id, long created, string policy) => new MuxHelper.AssetResponse
        { Id = id, CreatedAt = created.ToString(), PlaybackIds = new List<MuxHelper.PlaybackId> { new MuxHelper.PlaybackId { Id = "p" + id, Policy = policy } } };
        // 1700000000 is 2023-11-14 22:13 UTC; the later one that day wins, a signed one never does.
        var assets = new[] { Asset("a", 1700000000, "public"), Asset("b", 1700003000, "public"), Asset("c", 1700004000, "signed"), Asset("d", 1700100000, "public") };
        // Of the day's public assets, the later one is taken. The signed one is never picked, and
        // no asset that day gives null.
        Assert.Equal("b", MuxHelper.MuxAssetEmbed.MatchPublicAssetForDate(assets, new DateTime(2023, 11, 14))!.Id);
        Assert.Null(MuxHelper.MuxAssetEmbed.MatchPublicAssetForDate(assets, new DateTime(2023, 11, 13)));
        // The mailbox is needed only when the second flag is false. A blank second argument gives
        // no thumbnail on open.
        Assert.False(SaveStreamPdfFetch.NeedsMailbox(true, true));
        Assert.True(SaveStreamPdfFetch.NeedsMailbox(true, false));
        Assert.False(SaveStreamThumbnail.ShouldGenerateOnOpen(true, " "));
    }

    [Fact]
    public void Stream_start_names_the_missing_server_for_the_service_and_a_start_obs_left_stopped_was_rejected()
    {
        // A blank server with a key names only the missing server. The message starts with the
        // provider name and points to where it is set.
        string blocker = StreamCredentialCheck.EmptyMessage(StreamCredentialCheck.Missing(" ", "key"), "MUX.com", "App Settings", "Stream", "MUX.com tab",
            Strings.Get("LiveStream_StreamKeyEmpty"), Strings.Get("LiveStream_StreamServerEmpty"), Strings.Get("LiveStream_StreamServerAndKeyEmpty"));
        Assert.StartsWith("MUX.com has no stream server address", blocker);
        Assert.Contains("App Settings", blocker);
        // With nothing missing the message is empty, whatever the templates.
        Assert.Equal("", StreamCredentialCheck.EmptyMessage(StreamCredentialMissing.None, "MUX.com", "", "", "", "{0}", "{0}", "{0}"));
        // A start was asked for and the status is still not active, so it counts as rejected. An
        // active stream after the request does not.
        Assert.True(StreamToggle.StartWasRejected(true, StreamToggle.FromStatus(isActive: false, isReconnecting: false)));
        Assert.False(StreamToggle.StartWasRejected(true, StreamToggle.FromStatus(isActive: true, isReconnecting: false)));
    }

    [Fact]
    public void Headcount_starts_from_the_children_checked_in_that_day_and_stays_blank_with_none()
    {
        // Holds only a children table with the two columns the count reads.
        string connection = LocalScratchDatabase.FreshDatabase("prinezo_test_stream_headcount");
        try
        {
            using (PrineZoDatabase.UseConnection(connection))
            {
                using (var db = new MySqlConnector.MySqlConnection(connection))
                {
                    db.Open();
                    // Two children are checked in on the service day. One that day is not checked
                    // in and one was checked in the day before, so the count is 2.
                    new MySqlConnector.MySqlCommand("CREATE TABLE children (checked_in BOOLEAN, date_checked_in DATETIME); INSERT INTO children VALUES "
                        + "(1, '2026-12-13 09:30'), (1, '2026-12-13 10:45'), (0, '2026-12-13 09:00'), (1, '2026-12-12 18:00')", db).ExecuteNonQuery();
                }
                var sunday = new DateTime(2026, 12, 13);
                Assert.Equal("2", WorshipServiceHeadcountRules.PromptDefault(WorshipHeadcountDatabase.Instance.CountChildrenCheckedIn(sunday)));
                // A week later no one is checked in, and the prompt stays blank rather than
                // showing 0.
                Assert.Equal("", WorshipServiceHeadcountRules.PromptDefault(WorshipHeadcountDatabase.Instance.CountChildrenCheckedIn(sunday.AddDays(7))));
            }
        }
        finally { LocalScratchDatabase.DropDatabase(connection); }
    }

    [Fact]
    public void Tall_song_editor_and_pdf_viewer_open_inside_the_working_area()
    {
        // A 1920 × 1050 working area. The song editor asks for 1136 × 1692, taller than the area,
        // and must still be placed inside it.
        var area = new System.Drawing.Rectangle(0, 0, 1920, 1050);
        var editor = WorshipSongDialogPlace.ClearOf(new System.Drawing.Rectangle(0, 100, 700, 900), System.Drawing.Rectangle.Empty, area, new System.Drawing.Size(1136, 1692));
        Assert.True(area.Contains(editor), editor.ToString());
        var viewer = PrineZo.HelpForms.PdfViewerWindowLayout.Open(area, true, 900, 1400, true, false, 96).Bounds;
        Assert.True(area.Contains(viewer), viewer.ToString());
    }

    // Save Stream fills its notes box with the sermon notes PDF found in the notes folder, not the
    // sermon deck's PDF (there is none here).
    [Fact]
    public void Save_stream_notes_box_gets_the_located_sermon_notes_pdf()
    {
        // A one-day-old notes PDF in a temporary folder, named with the invariant month format the
        // window looks for.
        string notes = Path.Combine(Path.GetTempPath(), "prinezo-notes-" + Guid.NewGuid().ToString("N"));
        DateTime day = DateTime.Today.AddDays(-1);
        string pdf = Path.Combine(notes, "Sermon Notes for " + day.ToString("MMM dd, yyyy", System.Globalization.CultureInfo.InvariantCulture) + ".pdf");
        Directory.CreateDirectory(notes);
        File.WriteAllText(pdf, "%PDF-1.4");
        // The notes folder and stream provider settings are kept here and restored in finally.
        var settings = FormApplicationSettings.Instance.UserSettings;
        string before = settings.PathToSermonNotes;
        object[] providers = { ProgramSettings["EnabledStreamProviders"], ProgramSettings["ActiveStreamProvider"] };
        settings.PathToSermonNotes = notes;
        // YouTube, so no Mux recording is looked up (without a Mux token that shows a message).
        ProgramSettings["EnabledStreamProviders"] = ProgramSettings["ActiveStreamProvider"] = StreamProviderIds.YouTube;
        var form = FormSaveStreamToJetEngine.Instance();
        try
        {
            // A new date (the window opens on today) reads that day's files.
            ((System.Windows.Forms.DateTimePicker)Named(form, "DateTimePickerSermonDate")).Value = day;
            // The notes box must hold the full path of the PDF found for that day.
            Assert.Equal(pdf, Named(form, "TextBoxSermonNotesFile").Text);
        }
        finally
        {
            settings.PathToSermonNotes = before;
            ProgramSettings["EnabledStreamProviders"] = providers[0];
            ProgramSettings["ActiveStreamProvider"] = providers[1];
            form.Dispose();
            Directory.Delete(notes, true);
        }
    }

    // The program's saved settings, changed in memory only so the runner's settings file is left alone.
    private static System.Configuration.ApplicationSettingsBase ProgramSettings =>
        (System.Configuration.ApplicationSettingsBase)typeof(PresentationSoftware).Assembly.GetType("PrineZo.Properties.Settings")!.GetProperty("Default")!.GetValue(null)!;

    /// <summary>
    /// Calls the protected OnClick, so the control's Click handlers run the way a real click raises
    /// them.
    /// </summary>
    private static void RaiseClick(System.Windows.Forms.Control control) =>
        typeof(System.Windows.Forms.Control).GetMethod("OnClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!
            .Invoke(control, new object[] { EventArgs.Empty });

    /// <summary>
    /// The first control with the name, searched depth first. A missing name throws with the name,
    /// so a failed test shows which one.
    /// </summary>
    private static System.Windows.Forms.Control Named(System.Windows.Forms.Control root, string name) =>
        Below(root).FirstOrDefault(c => c.Name == name) ?? throw new InvalidOperationException("No control named " + name);

    // Tab pages are walked through TabPages, since Mono keeps only the chosen page among Controls.
    private static IEnumerable<System.Windows.Forms.Control> Below(System.Windows.Forms.Control root)
    {
        var children = root is System.Windows.Forms.TabControl tabs
            ? tabs.TabPages.Cast<System.Windows.Forms.Control>()
            : root.Controls.Cast<System.Windows.Forms.Control>();
        // A copy of the children is walked, so controls added or removed while the walk runs do
        // not disturb it.
        foreach (var child in children.ToArray())
        {
            yield return child;
            foreach (var grand in Below(child)) yield return grand;
        }
    }

    [Fact]
    public void Live_stream_closed_with_its_close_button_is_only_hidden_and_shows_again()
    {
        // The schema is applied first for the shared live stream window.
        ChurchDatabaseBootstrap.ApplyStartupSchema();
        FormLiveStream live = FormLiveStream.Instance;
        // The close button hides the shared window. It stays undisposed and can be shown again.
        live.Show();
        ((System.Windows.Forms.Button)Named(live, "ButtonCloseLiveStream")).PerformClick();
        Assert.False(live.IsDisposed);
        Assert.False(live.Visible);
        live.Show();
        Assert.True(live.Visible);
        // Left hidden, as the next user of the shared instance expects.
        live.Hide();
    }
}
