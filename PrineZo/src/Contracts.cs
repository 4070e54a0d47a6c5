/*
 * Interfaces and delegates that separate the application's logic from its outside dependencies.
 * They cover a restricted document store, transcription, recap archiving and writing, recap track
 * reading, slide lookups and images, website file transfer and HTTP, and a ProPresenter HTTP
 * client. Many methods report failure through a returned bool or tuple plus an error string rather
 * than by signature alone. Callers must check those values.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace PrineZo;

/// <summary>
/// Every member except EnsureReady and Roles takes the acting RestrictedActor first, so each read
/// and write is made on behalf of a specific actor. Write methods return a bool or a new int id and
/// give the reason for a failure through out string error.
/// </summary>
public interface IRestrictedDocumentStore
{
  bool EnsureReady(out string error);
  string DisplayName(RestrictedActor actor);
  IReadOnlyList<RestrictedRoleChoice> Roles();
  IReadOnlyList<RestrictedCategoryRow> Categories(RestrictedActor actor);
  /// <summary>
  /// The audience parameter defaults to RestrictedAudienceFilter.Any when callers omit it.
  /// </summary>
  IReadOnlyList<RestrictedDocumentRow> Documents(RestrictedActor actor, int categoryId, string search, RestrictedAudienceFilter audience = RestrictedAudienceFilter.Any);
  RestrictedDocumentRow Document(RestrictedActor actor, int id);
  IReadOnlyList<RestrictedVersionRow> Versions(RestrictedActor actor, int documentId);
  IReadOnlyList<RestrictedGrant> CategoryGrants(RestrictedActor actor, int categoryId);
  IReadOnlyList<RestrictedGrant> DocumentGrants(RestrictedActor actor, int documentId);
  /// <summary>
  /// This follows the Try pattern: it returns a bool, and passes the file and the error through out
  /// parameters.
  /// </summary>
  bool TryPrepare(RestrictedActor actor, int documentId, int version, string action, out RestrictedFileResult file, out string error);
  bool Log(RestrictedActor actor, int documentId, int version, string action, string detail);
  int AddCategory(RestrictedActor actor, string name, out string error);
  bool SaveCategory(RestrictedActor actor, int id, string name, bool allowPrinting, IReadOnlyList<RestrictedGrant> grants, out string error);
  bool DeleteCategory(RestrictedActor actor, int id, out string error);
  int AddDocument(RestrictedActor actor, RestrictedDocumentDraft draft, byte[] file, string fileName, out string error);
  bool SaveDocument(RestrictedActor actor, RestrictedDocumentDraft draft, out string error);
  bool ReplaceDocument(RestrictedActor actor, int id, byte[] file, string fileName, out string error);
  bool DeleteDocument(RestrictedActor actor, int id, out string error);
  IReadOnlyList<RestrictedAuditRow> Audit(RestrictedActor actor);
}

public interface IScriptureTranscriber
{
  Task<string> TranscribeAsync(float[] samples, CancellationToken cancellationToken);
}

public interface IServiceRecapArchive
{
  /// <summary>
  /// The recap interfaces return named tuples such as (Saved, Error) or (Ok, Json, Error), so a
  /// failure comes back as a value the caller must inspect.
  /// </summary>
  Task<(bool Saved, string Error)> AttachAsync(ServiceRecapRecord record, CancellationToken cancellationToken);
}

public interface IServiceRecapBackup
{
  Task<(bool Ok, string Transcript, string Error)> TranscribeAsync(string provider, string apiKey, string playbackId, CancellationToken cancellationToken);
}

public interface IServiceRecapMux
{
  Task<ServiceRecapTrack> ReadTrackAsync(string assetId, CancellationToken cancellationToken);
  Task<bool> RequestCaptionsAsync(string assetId, string muxLanguageCode, CancellationToken cancellationToken);
  Task<string> DownloadAsync(string playbackId, string trackId, string extension, CancellationToken cancellationToken);
}

public interface IServiceRecapWriter
{
  Task<(bool Ok, string Json, string Error)> WriteAsync(string prompt, CancellationToken cancellationToken);
}

public interface ISlideGroupLookup
{
  bool Exists(string name);
  IReadOnlyList<string> Suggestions(string name);
  IReadOnlyList<string> Entries(string group, string item, DateTime on);
}

public interface ISlideImageProvider
{
  bool IsConfigured { get; }
  string Suggest(SlideImagePrompt prompt);
}

/// <summary>
/// This interface inherits IDisposable, so an instance used for a Connect session should be
/// disposed once the transfers finish. DownloadTree and UploadTree take a cancellation token, but
/// the single-file calls do not.
/// </summary>
public interface IWebsiteFiles : IDisposable
{
  WebsiteConnectResult Connect(WebsiteSftpLogin login);
  IReadOnlyList<string> List(string remoteDirectory);
  void DownloadTree(string remoteRoot, string localDirectory, CancellationToken cancellationToken);
  void UploadTree(string localDirectory, string remoteRoot, CancellationToken cancellationToken);
  void UploadBytes(string remotePath, byte[] bytes);
  byte[] DownloadBytes(string remotePath);
  void Delete(string remotePath);
}

public interface IWebsiteHttp
{
  Task<WebsiteHttpReply> PostAsync(Uri url, IReadOnlyDictionary<string, string> form, CancellationToken cancellationToken);
  Task<WebsiteHttpReply> GetAsync(Uri url, CancellationToken cancellationToken);
}

public interface IWorshipProPresenter
{
  Task<string> GetAsync(string path, CancellationToken cancellationToken);
  Task<string> PostAsync(string path, string json, CancellationToken cancellationToken);
  Task<string> PutAsync(string path, string json, CancellationToken cancellationToken);
  /// <summary>
  /// GetAsync, PostAsync and PutAsync return a string. ExchangeAsync instead takes any HttpMethod
  /// and returns a ProPresenterHttpExchange.
  /// </summary>
  Task<ProPresenterHttpExchange> ExchangeAsync(HttpMethod method, string path, string json, CancellationToken cancellationToken);
}

public delegate Task<double?> ScanOrientationReader(byte[] previewJpeg, bool checkRegion);

public delegate System.Drawing.Size StageTextMeasure(string text, float size, int width);
