/*
 * Seeds the turtle species table with five rows whose Ids are fixed, and makes species names
 * unique.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using WatchfulModels.Wildlife.Species;

namespace WatchfulLocalSqliteDatabase.Configurations.Entities;

public class TurtleSpeciesConfiguration : IEntityTypeConfiguration<TurtleSpecies>
{
	/// <summary>
	/// Seed rows have fixed Ids; Id 1 is the unidentified entry.
	/// </summary>
	readonly List<TurtleSpecies> species = new List<TurtleSpecies>
	{
		new TurtleSpecies() { Id = 1, Name = "Unidentified Turtle Species" },
		new TurtleSpecies() { Id = 2, Name = "Leatherback Sea Turtle" },
		new TurtleSpecies() { Id = 3, Name = "Loggerhead Sea Turtle" },
		new TurtleSpecies() { Id = 4, Name = "Kemp's Ridley Sea Turtle" },
		new TurtleSpecies() { Id = 5, Name = "Green Sea Turtle" }
	};

	public void Configure(EntityTypeBuilder<TurtleSpecies> builder)
	{
		// HasData places these rows through migrations matched by their fixed Id, so every seed
		// row needs its Id set here.
		builder.HasData(species);

		// A second row with a name already in use is refused; in SQLite the comparison is
		// case-sensitive.
		builder.HasIndex(w => w.Name).IsUnique();
	}
}
