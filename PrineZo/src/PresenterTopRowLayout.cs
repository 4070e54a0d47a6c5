using System.Drawing;

namespace PrineZo
{
    // The presenter window has one row across the top: title at the left, the projector and
    // stage-monitor choosers with their labels, then the show, close, and bar controls.

    // Everything the row depends on: the window's client width and the rendered size of each
    // control's text.
    public readonly record struct PresenterTopRowInput(
        int ClientWidth,
        int TitleWidth,
        int ProjectorLabelWidth,
        int StageLabelWidth,
        int ShowWidth,
        int CloseWidth,
        int BarsWidth,
        int BarsHeight);

    // Page coords for the presenter top row.
    public readonly record struct PresenterTopRowLayout(
        Rectangle Title,
        Rectangle ProjectorLabel,
        Rectangle ProjectorCombo,
        Rectangle StageLabel,
        Rectangle StageCombo,
        Rectangle ShowStage,
        Rectangle CloseStage,
        Rectangle Bars,
        int NextTop);
}
