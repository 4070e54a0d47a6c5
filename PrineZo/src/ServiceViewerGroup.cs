/*
 * Immutable value record linking a service key to optional viewers, asset ids, reason and detail.
 */
namespace PrineZo;
public readonly record struct ServiceViewerGroup(string ServiceKey,int? Viewers,string AssetIds,string Reason,string Detail);
