// A plain stand-in of Microsoft.Office.Core (office.dll, not served by any registry): the Office
// enumerations this program uses. Office is a host program that does not run here.
namespace Microsoft.Office.Core
{
    public enum MsoTriState
    {
        msoTriStateToggle = -3,
        msoTriStateMixed = -2,
        msoTrue = -1,
        msoFalse = 0,
        msoCTrue = 1
    }

    public enum MsoTextOrientation
    {
        msoTextOrientationHorizontal = 1,
        msoTextOrientationUpward = 2,
        msoTextOrientationDownward = 3,
        msoTextOrientationVertical = 5
    }

    public enum MsoAutoShapeType
    {
        msoShapeRectangle = 1,
        msoShapeRoundedRectangle = 5
    }

    public enum MsoShapeType
    {
        msoShapeTypeMixed = -2,
        msoAutoShape = 1,
        msoGroup = 6,
        msoLinkedPicture = 11,
        msoPicture = 13,
        msoPlaceholder = 14,
        msoTextBox = 17,
        msoMedia = 16
    }

    public enum MsoVerticalAnchor
    {
        msoAnchorTop = 1,
        msoAnchorMiddle = 3,
        msoAnchorBottom = 4
    }

    public enum MsoZOrderCmd
    {
        msoBringToFront = 0,
        msoSendToBack = 1,
        msoBringForward = 2,
        msoSendBackward = 3
    }
}
