/*
 * Abstract base that gives each species type an Id and a Name, which defaults to empty.
 */
namespace WatchfulModels
{
    public abstract class WildlifeSpecies
    {
        public int Id { get; set; }
        public string Name { get; set; } = "";
    }
}
