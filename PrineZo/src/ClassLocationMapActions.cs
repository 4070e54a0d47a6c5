/*
 * Looks up a location sheet for a class and hands it either to the map window or to printing. View
 * and Print both go through Open, which prefers a stored sheet loaded by id. If none is stored, it
 * builds a sheet from the on-screen class and its teacher names. Either sheet is passed through
 * GroupPageProbe.Apply before it is returned. When neither source yields a sheet, Open shows a
 * message owned by the caller's form and returns null, and the entry points stop.
 */
using static PrineZo.SundaySchoolClassesDatabase;

namespace PrineZo
{
    /// <summary>View and print entry points for the class location sheet.</summary>
    public static class ClassLocationMapActions
    {
        public static void View(Form? owner, int classId, SundaySchoolClass? onScreen, IReadOnlyList<string> teachersOnScreen)
        {
            var sheet = Open(owner, classId, onScreen, teachersOnScreen);
            if (sheet == null)
            {
                return;
            }

            FormClassLocationMap.ShowMap(owner!, sheet);
        }

        public static void Print(Form? owner, int classId, SundaySchoolClass? onScreen = null, IReadOnlyList<string> teachersOnScreen = null)
        {
            var sheet = Open(owner, classId, onScreen, teachersOnScreen);
            if (sheet == null)
            {
                return;
            }

            ClassLocationMapPrint.Print(owner, sheet);
        }

        private static ClassLocationSheet? Open(
            Form? owner,
            int classId,
            SundaySchoolClass? onScreen,
            IReadOnlyList<string> teachersOnScreen)
        {
            // Open needs either a positive classId or an on-screen class whose ID is above zero.
            // For example, classId 0 with an on-screen ID of 5 passes, while classId 0 with no
            // on-screen class shows the need-class message.
            if (classId <= 0 && onScreen is not { ID: > 0 })
            {
                OwnedDialog.ShowMessage(
                    owner,
                    Strings.Get("ClassMap_NeedClass"),
                    Strings.Get("ClassMap_Form_Text"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.None);
                return null;
            }

            // An explicit classId wins over the on-screen ID, so classId 7 with an on-screen ID of
            // 5 loads sheet 7.
            var id = classId > 0 ? classId : onScreen!.Value.ID;
            var sheet = ClassLocationMaps.Load(id);
            if (sheet != null)
            {
                GroupPageProbe.Apply(owner, sheet);
                return sheet;
            }

            // This fallback is used only when no stored sheet exists, and a null teacher list
            // becomes an empty array.
            if (onScreen.HasValue)
            {
                var fresh = ClassLocationMaps.FromScreen(onScreen.Value, teachersOnScreen ?? Array.Empty<string>());
                GroupPageProbe.Apply(owner, fresh);
                return fresh;
            }

            // Reached when an id was given but no stored sheet exists and no class is on screen.
            OwnedDialog.ShowMessage(
                owner,
                Strings.Get("ClassMap_Missing"),
                Strings.Get("ClassMap_Form_Text"),
                MessageBoxButtons.OK,
                MessageBoxIcon.None);
            return null;
        }
    }
}
