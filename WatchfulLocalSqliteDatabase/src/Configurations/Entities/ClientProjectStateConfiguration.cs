/*
 * Maps ClientProjectUser without the base class and repeats its date handling: defaults of
 * SQLite's current time and conversion to UTC.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using WatchfulModels;

namespace WatchfulLocalSqliteDatabase.Configurations.Entities;

public class ClientProjectStateConfiguration : IEntityTypeConfiguration<ClientProjectUser>
{
    public void Configure(EntityTypeBuilder<ClientProjectUser> builder)
    {
        builder.Property(cps => cps.CreatedDate)
            .HasDefaultValueSql("datetime('now')");
        builder.Property(cps => cps.ModifiedDate)
            .HasDefaultValueSql("datetime('now')");
        builder.Property(f => f.CreatedDate)
            .HasConversion(d => d.ToUniversalTime(), d => DateTime.SpecifyKind(d, DateTimeKind.Utc));
        builder.Property(f => f.ModifiedDate)
            .HasConversion(d => d.ToUniversalTime(), d => DateTime.SpecifyKind(d, DateTimeKind.Utc));
        // UserId alone is the primary key, so the table holds at most one row per user, and a
        // second row with the same UserId fails on save.
        builder.HasKey(cps => cps.UserId);
    }
}
