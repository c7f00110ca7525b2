/*
 * Seeds the whale species table with six rows whose Ids are fixed, and makes species names unique.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using WatchfulModels.Wildlife.Species;

namespace WatchfulLocalSqliteDatabase.Configurations.Entities;

public class WhaleSpeciesConfiguration : IEntityTypeConfiguration<WhaleSpecies>
{
	/// <summary>
	/// Seed rows have fixed Ids; Id 1 is the unidentified entry.
	/// </summary>
	readonly List<WhaleSpecies> species = new List<WhaleSpecies>
	{
		new WhaleSpecies() { Id = 1, Name = "Unidentified Whale Species" },
		new WhaleSpecies() { Id = 2, Name = "Fin Whale" },
		new WhaleSpecies() { Id = 3, Name = "Humpback Whale" },
		new WhaleSpecies() { Id = 4, Name = "Minke Whale" },
		new WhaleSpecies() { Id = 5, Name = "North Atlantic Right Whale" },
		new WhaleSpecies() { Id = 6, Name = "Sperm Whale" }
	};

	public void Configure(EntityTypeBuilder<WhaleSpecies> builder)
	{
		// HasData places these rows through migrations matched by their fixed Id, so every seed
		// row needs its Id set here; a later insert without an Id gets 7.
		builder.HasData(species);

		// A second row with a name already in use is refused; in SQLite the comparison is
		// case-sensitive.
		builder.HasIndex(w => w.Name).IsUnique();
	}
}
