/*
 * Immutable value carrying a person id, class id and class name.
 */
namespace PrineZo;

public readonly record struct ClassAgeAddRequest(int PersonId, int ClassId, string ClassName);
