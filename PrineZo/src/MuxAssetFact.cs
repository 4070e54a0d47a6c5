/*
 * Immutable value record of one asset: id, creation time, title, optional viewer count, reason and
 * detail.
 */
using System.Text.Json;
namespace PrineZo;
public readonly record struct MuxAssetFact(string AssetId,DateTime CreatedUtc,string Title,int? Viewers,string Reason,string Detail);
