/*
 * Pairs a stored keyboard id with its display caption; ToString returns the caption, so a list
 * shows that.
 */
namespace PrineZo.UI
{
    public sealed class KeyboardChoiceItem
    {
        public KeyboardChoiceItem(string id, string caption)
        {
            Id = id;
            Caption = caption;
        }

        public string Id { get; }

        public string Caption { get; }

        public override string ToString()
        {
            return Caption;
        }
    }
}
