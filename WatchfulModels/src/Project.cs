/*
 * Project entity owning guard areas, boundary areas, project points and survey lines. It links to
 * clients both through a direct collection and through ClientProject rows, and every collection
 * starts empty. It also records an owner id, an active flag and UTC start and end dates.
 */
using WatchfulModels.ProjectAreas;
using WatchfulModels.Relational;

namespace WatchfulModels;

public class Project : BaseModel
{
    public string ContactNumber { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public virtual ICollection<GuardArea> GuardAreas { get; set; } = new List<GuardArea>();
    public virtual ICollection<BoundaryArea> BoundaryAreas { get; set; } = new List<BoundaryArea>();
    public virtual ICollection<ProjectPoint> ProjectPoints { get; set; } = new List<ProjectPoint>();
    public virtual ICollection<SurveyLine> SurveyLines { get; set; } = new List<SurveyLine>();
    public virtual ICollection<Client> Clients { get; set; } = new List<Client>();
    public virtual List<ClientProject> ClientProjects { get; set; } = new List<ClientProject>();
    public Project() { }
    public int ProjectOwner { get; set; }
    public bool Active { get; set; }
    public DateTime StartDateUTC { get; set; }
    public DateTime EndDateUTC { get; set; }
}
