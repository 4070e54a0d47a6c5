/*
 * Carries one door save from the web form in and its result back out, as init-only property bags
 * with no behavior. Strings default to empty and numbers to zero, so an omitted field reads as
 * blank or zero rather than null.
 */
namespace PrineZo;

using System.Collections.Generic;

/// <summary>Inputs for saving one Canvass door from the web form.</summary>
public sealed class CanvassDoorInput
{
    public bool Sample { get; init; }

    public string Result { get; init; } = string.Empty;

    public string Address { get; init; } = string.Empty;

    public int StopId { get; init; }

    public int TeamId { get; init; }

    public int ClassId { get; init; }

    public int GroupId { get; init; }

    public int AreaId { get; init; }

    public bool DoNotReturn { get; init; }

    public int ActorPersonId { get; init; }

    public string ActorName { get; init; } = string.Empty;

    public string FirstName { get; init; } = string.Empty;

    public string LastName { get; init; } = string.Empty;

    public string Phone { get; init; } = string.Empty;

    public string Email { get; init; } = string.Empty;

    /// <summary>
    /// Raw text; CanvassProspectRules.TryPeopleInHome accepts text like this when it is blank or a
    /// number from 1 through 30.
    /// </summary>
    public string PeopleInHomeText { get; init; } = string.Empty;

    public string Interests { get; init; } = string.Empty;

    public bool ChoiceResolved { get; init; }

    public int ChosenPersonId { get; init; }

    public bool ForceNew { get; init; }

    public bool HasChurchHome { get; init; }

    public bool ConsentToContact { get; init; }

    public string Note { get; init; } = string.Empty;

    public string Prayer { get; init; } = string.Empty;
}

/// <summary>Plain outcome for the Canvass save API.</summary>
public sealed class CanvassDoorOutcome
{
    public bool Ok { get; init; }

    public string MessageKey { get; init; } = string.Empty;

    public bool NeedsChoice { get; init; }

    /// <summary>
    /// Starts as an empty list, so it can be iterated without a null check unless a caller sets it
    /// to null.
    /// </summary>
    public List<PeopleDatabase.Person> People { get; init; } = new();
}
