using System.Globalization;

namespace PrineZo
{
    /// <summary>
    /// The one line a class sheet shows for who the class is for: its grade span when it has one
    /// (grades decide over ages, as in <see cref="ClassAgeRules"/>), else its ages; empty when the
    /// class is open to all.
    /// </summary>
    public static class ClassAgeGradeText
    {
        public static string Line(int? ageMin, int? ageMax, string? gradeMin, string? gradeMax)
        {
            if (SchoolGrade.TrySpan(gradeMin, gradeMax, out int low, out int high))
            {
                string from = ClassGradeList.Caption(SchoolGrade.At(low));
                string to = ClassGradeList.Caption(SchoolGrade.At(high));
                return string.Format(CultureInfo.CurrentCulture, Strings.Get("ClassMap_Grades"), low == high ? from : from + "–" + to);
            }
            if (ageMin == null && ageMax == null)
            {
                return string.Empty;
            }
            string ages = ageMax == null || ageMax.Value >= ClassAgeRules.Oldest
                ? (ageMin ?? 0).ToString(CultureInfo.CurrentCulture) + "+"
                : (ageMin ?? 0).ToString(CultureInfo.CurrentCulture) + "–" + ageMax.Value.ToString(CultureInfo.CurrentCulture);
            return string.Format(CultureInfo.CurrentCulture, Strings.Get("ClassMap_Ages"), ages);
        }
    }
}
