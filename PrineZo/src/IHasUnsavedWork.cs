/*
 * Lets a screen report whether it holds work not yet saved.
 */
namespace PrineZo;

public interface IHasUnsavedWork
{
    bool HasUnsavedWork { get; }
}
