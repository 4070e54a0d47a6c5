/*
 * Holds one child's class id, allergy, medical, grade, room and photo data; strings default to
 * empty and the photo to an empty array, not null.
 */
using System;

namespace PrineZo
{
	public sealed class ChildDetail
	{
		public int PersonId { get; set; }
		public int SundaySchoolClassId { get; set; }
		public string Allergies { get; set; } = string.Empty;
		public string Medical { get; set; } = string.Empty;
		public string GradeOrClass { get; set; } = string.Empty;
		public string Room { get; set; } = string.Empty;
		public byte[] Photo { get; set; } = Array.Empty<byte>();
	}
}
