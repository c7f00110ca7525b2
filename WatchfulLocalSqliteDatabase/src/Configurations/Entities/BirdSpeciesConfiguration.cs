/*
 * Seeds the bird species lookup table with fixed rows and keeps names unique.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using System.Collections.Generic;
using WatchfulModels.Wildlife.Species;

namespace WatchfulLocalSqliteDatabase.Configurations.Entities;

public class BirdSpeciesConfiguration : IEntityTypeConfiguration<BirdSpecies>
{
    private readonly List<BirdSpecies> species;
    public void Configure(EntityTypeBuilder<BirdSpecies> builder)
    {
        // HasData rows end up in migrations, so a changed Id or Name needs a new migration, and a
        // repeated name would break the unique index.
        builder.HasData(species);
        builder.HasIndex(w => w.Name).IsUnique(true);
    }

    public BirdSpeciesConfiguration()
    {
        species = new()
        {
            new BirdSpecies() { Id = 1, Name = "Unidentified Bird Species" },
            new BirdSpecies() { Id = 2, Name = "Albatross" },
            new BirdSpecies() { Id = 3, Name = "Gannet" }
        };
    }
}
