/*
 * Listening timing in milliseconds: a one-second interval and a 2.5-second window.
 */
namespace PrineZo;

public static class FollowListenPace
{
    public const int IntervalMilliseconds = 1000;

    public const int WindowMilliseconds = 2500;
}
