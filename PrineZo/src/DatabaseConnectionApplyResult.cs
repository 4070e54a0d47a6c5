/*
 * Result of applying database connection settings, from Applied to CouldNotStore.
 */
namespace PrineZo;

public enum DatabaseConnectionApplyResult
{
    Applied,
    Incomplete,
    PasswordRequired,
    CouldNotStore
}
