namespace PrineZo;

/// <summary>Ignores completions from database loads that someone has since moved past.</summary>
public sealed class TeamLoadGate
{
    private int _generation;

    public int Start()
    {
        // Each new load makes every earlier generation stale, so only the latest load's result is
        // applied.
        _generation++;
        return _generation;
    }

    public bool IsCurrent(int generation) => generation == _generation;
}
