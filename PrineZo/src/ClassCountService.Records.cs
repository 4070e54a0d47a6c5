/*
 * Declares immutable value records for attendance counts per class and date, edits to those
 * counts, and totals by class, by group with an optional age range, and by day.
 */
using System;

namespace PrineZo;

public readonly record struct ClassCountEntry(
    int    ClassId,
    string ClassName,
    int?   AgeMin,
    int?   AgeMax,
    DateTime Date,
    int    Count,
    int    Visitors);

/// <summary>
/// Old count and visitors are nullable while the new ones are required, so an edit can have no
/// prior value.
/// </summary>
public readonly record struct ClassCountEdit(
    DateTime When,
    string   ClassName,
    DateTime Date,
    int?     OldCount,
    int      NewCount,
    int?     OldVisitors,
    int      NewVisitors,
    string   Editor);

public readonly record struct ClassCountClassTotal(
    string Name,
    int    Sundays,
    int    Total,
    int    Visitors,
    double Average);

public readonly record struct ClassCountGroupTotal(
    string Key,
    int?   AgeMin,
    int?   AgeMax,
    int    Sundays,
    int    Total,
    int    Visitors,
    double Average);

public readonly record struct ClassCountDayTotal(
    DateTime Date,
    int      Total,
    int      Visitors,
    int      Classes);
