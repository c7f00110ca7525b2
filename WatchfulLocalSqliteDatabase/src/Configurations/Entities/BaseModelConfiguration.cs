/*
 * Sets the shared mapping for BaseModel entities: Id as the key, Guid generated on insert, and
 * both dates defaulting to SQLite's current time and stored as UTC.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using WatchfulModels;

namespace WatchfulLocalSqliteDatabase.Configurations.Entities;

public class BaseModelConfiguration<T> : IEntityTypeConfiguration<T> where T : BaseModel
{
    public virtual void Configure(EntityTypeBuilder<T> builder)
    {
        builder.HasKey(b => b.Id);
        builder
            .Property(b => b.Guid)
            .ValueGeneratedOnAdd();
        builder.Property(b => b.CreatedDate)
            .HasDefaultValueSql("datetime('now')");
        builder.Property(p => p.ModifiedDate)
            .HasDefaultValueSql("datetime('now')");
        // On write, dates become UTC; on read they are tagged Utc because SQLite keeps no kind, so
        // 14:00 at UTC+2 is stored as 12:00.
        builder.Property(x => x.CreatedDate)
            .HasConversion(d => d.ToUniversalTime(), d => DateTime.SpecifyKind(d, DateTimeKind.Utc));
        builder.Property(x => x.ModifiedDate)
            .HasConversion(d => d.ToUniversalTime(), d => DateTime.SpecifyKind(d, DateTimeKind.Utc));
    }
}
