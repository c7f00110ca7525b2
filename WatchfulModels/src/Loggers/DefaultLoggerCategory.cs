/*
 * Declares an empty class with no members or behaviour of its own.
 */
namespace WatchfulModels.Loggers;

public class DefaultLoggerCategory
{
}
