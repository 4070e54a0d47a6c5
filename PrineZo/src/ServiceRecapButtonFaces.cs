using System.Drawing;

namespace PrineZo
{
    /// <summary>
    /// The faces of the share hub's buttons, one colour per job.
    /// </summary>
    public static class ServiceRecapButtonFaces
    {
        /// <summary>Approving a draft.</summary>
        public static readonly Color Approve = Color.FromArgb(0x15, 0x80, 0x3D);

        /// <summary>Making a recap.</summary>
        public static readonly Color Make = Color.FromArgb(0x1D, 0x4E, 0xD8);

        /// <summary>Marking the sermon, the one place a light face is used.</summary>
        public static readonly Color Mark = Color.FromArgb(0xFA, 0xCC, 0x15);

        /// <summary>Discarding.</summary>
        public static readonly Color Discard = Color.FromArgb(0xB9, 0x1C, 0x1C);

        /// <summary>
        /// The caption colour for a face: white on every dark face, black on the light marking
        /// face.
        /// </summary>
        public static Color Caption(Color face) =>
            face.ToArgb() == Mark.ToArgb() ? Color.Black : Color.White;
    }
}
