/*
 * Immutable pairing of a person id with a display name; a null name becomes empty text.
 */
namespace PrineZo
{
    public sealed class OverdueAlertPersonChoice
    {
        public OverdueAlertPersonChoice(int personId, string name)
        {
            PersonId = personId;
            Name = name ?? string.Empty;
        }

        public int PersonId { get; }
        public string Name { get; }
    }
}
