/*
 * Slide surface exposing index, count and readiness; it steps, shows items or slides, and toggles
 * black and cleared states.
 */
namespace PrineZo;

public interface IPresenterSurface
{
    int SlideIndex { get; }

    int SlideCount { get; }

    bool SlidesReady { get; }

    bool TryStep(int delta);
    void ShowItem(PresenterLine line, bool startAtEnd);
    void ShowSlide(int index);
    void SetBlack(bool on);
    void SetCleared(bool cleared);
}
