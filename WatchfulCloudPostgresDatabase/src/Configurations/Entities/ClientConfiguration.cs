/*
 * Maps clients with an integer Id key in place of the inherited Guid key, seeds a client with Id
 * 1, and links clients to projects many-to-many through ClientProject rows.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using WatchfulModels;
using WatchfulModels.Relational;

namespace WatchfulCloudPostgresDatabase.Configurations.Entities;

public class ClientConfiguration: BaseModelConfiguration<Client>
{
    public override void Configure(EntityTypeBuilder<Client> builder)
    {
        base.Configure(builder);
        builder.Ignore(c => c.Guid)
                .HasKey(c => c.Id);
        // The client that the seeded ClientProject link below points at.
        builder.HasData(new Client { Id = 1, Name = "Default" });
        
        // Each ClientProject row holds one project foreign key and one client foreign key. Its
        // composite key (ClientId, ProjectId) allows each pairing only once, and the seeded row
        // links client 1 to project 1, so a project with Id 1 must also exist.
        builder.HasMany(c => c.Projects)
            .WithMany(c => c.Clients)
            .UsingEntity<ClientProject>(each => each.HasOne(cp => cp.Project).WithMany(p => p.ClientProjects).HasForeignKey(cp => cp.ProjectId),
                each => each.HasOne(cp => cp.Client).WithMany(c => c.ClientProjects).HasForeignKey(cp => cp.ClientId),
                e =>
                {
                    e.HasData(new List<ClientProject> {new ClientProject {ClientId = 1, ProjectId = 1}});
                    e.HasKey(t => new {t.ClientId, t.ProjectId});                
                }
            );

    }

}
