/*
 * Maps the many-to-many link between clients and projects through the explicit ClientProject join
 * entity, after the shared base mapping.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using WatchfulModels;
using WatchfulModels.Relational;

namespace WatchfulLocalSqliteDatabase.Configurations.Entities;

public class ClientConfiguration : BaseModelConfiguration<Client>
{
    public override void Configure(EntityTypeBuilder<Client> builder)
    {
        base.Configure(builder);
        builder.HasMany(c => c.Projects)
            .WithMany(c => c.Clients)
            .UsingEntity<ClientProject>(jt => jt
                .HasOne(cp => cp.Project)
                .WithMany(p => p.ClientProjects)
                .HasForeignKey(cp => cp.ProjectId),
                jt => jt
                .HasOne(cp => cp.Client)
                .WithMany(c => c.ClientProjects)
                .HasForeignKey(cp => cp.ClientId));
    }
}
