/*
 * Seeds the dolphin species lookup table with five fixed rows, with Id 1 as the unidentified
 * entry, and keeps names unique.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using System.Collections.Generic;
using WatchfulModels.Wildlife.Species;

namespace WatchfulLocalSqliteDatabase.Configurations.Entities;

public class DolphinSpeciesConfiguration : IEntityTypeConfiguration<DolphinSpecies>
{
    private readonly List<DolphinSpecies> species;

    public void Configure(EntityTypeBuilder<DolphinSpecies> builder)
    {
        // Seed Ids must stay fixed because HasData compares them between migrations; a new species
        // takes the next Id, here 6, and a name already listed would break the unique index.
        builder.HasData(species);
        builder.HasIndex(w => w.Name).IsUnique(true);
    }

    public DolphinSpeciesConfiguration()
    {
        species = new()
        {
            new DolphinSpecies() { Id = 1, Name = "Unidentified Dolphin Species" },
            new DolphinSpecies() { Id = 2, Name = "Atlantic White-Sided Dolphin" },
            new DolphinSpecies() { Id = 3, Name = "Common Bottlenose Dolphin" },
            new DolphinSpecies() { Id = 4, Name = "Harbor Porpoise" },
            new DolphinSpecies() { Id = 5, Name = "Short-Beaked Common Dolphin" }
        };
    }
}
