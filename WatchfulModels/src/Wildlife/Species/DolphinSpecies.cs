/*
 * Subclass of WildlifeSpecies with no members of its own; it inherits Id and Name.
 */
namespace WatchfulModels.Wildlife.Species
{
    public class DolphinSpecies : WildlifeSpecies
    {
    }
}
