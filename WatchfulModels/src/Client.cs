/*
 * Client entity holding a name, a direct project collection and a ClientProject link list, each
 * starting empty.
 */
using WatchfulModels.Relational;

namespace WatchfulModels;

public class Client : BaseModel
{
    public string Name { get; set; } = string.Empty;
    public virtual ICollection<Project> Projects { get; set; } = new List<Project>();
    public virtual List<ClientProject> ClientProjects { get; set; } = new List<ClientProject>();
}
