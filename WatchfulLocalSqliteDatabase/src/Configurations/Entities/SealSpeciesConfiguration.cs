/*
 * Seeds the seal species table with three fixed rows and keeps names unique.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using WatchfulModels.Wildlife.Species;

namespace WatchfulLocalSqliteDatabase.Configurations.Entities;

public class SealSpeciesConfiguration : IEntityTypeConfiguration<SealSpecies>
{
	/// <summary>
	/// The seed rows set Id explicitly, because HasData needs key values.
	/// </summary>
	readonly List<SealSpecies> species = new List<SealSpecies>
	{
		new SealSpecies() { Id = 1, Name = "Unidentified Seal Species"},
		new SealSpecies() { Id = 2, Name = "Gray Seal" },
		new SealSpecies() { Id = 3, Name = "Harbor Seal" }
	};

    public void Configure(EntityTypeBuilder<SealSpecies> builder)
	{
		builder.HasData(species);

		// The unique index rejects a second species with the same Name.
		builder.HasIndex(w => w.Name).IsUnique();
	}
}
