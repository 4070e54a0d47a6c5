/*
 * Names five areas of app data: People, Media, Worship, Approval and General.
 */
namespace PrineZo;

public enum AppDataArea
{
    People,
    Media,
    Worship,
    Approval,
    General
}
