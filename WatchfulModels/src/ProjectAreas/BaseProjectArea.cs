/*
 * Domain models for mapped project areas, each tying a geometry to a client and a project.
 * BaseProjectArea holds the shared identity, name, date range, activity flag and display fields.
 * ProjectArea<T> adds a typed NetTopologySuite geometry and inner and outer buffer settings.
 * BoundaryArea, GuardArea and ProjectPoint fix that geometry to a polygon, a line string and a
 * point. Every constructor chain ends in one of the two BaseProjectArea constructors that set
 * Guid, ClientId and ProjectId. BoundaryArea and GuardArea also expose their name, description and
 * geometry through IActivatableArea.
 */
using NetTopologySuite.Geometries;
using WatchfulModels.Interfaces;

namespace WatchfulModels.ProjectAreas;

public abstract class BaseProjectArea : BaseModel, IClientProject
{
    /// <summary>
    /// With no identifiers, the chain reaches the (clientId, projectId) constructor with zeros, so
    /// a fresh Guid is generated.
    /// </summary>
    protected BaseProjectArea() : this(0, 0)
    {
    }

    /// <summary>
    /// Keeps the given guid and leaves ClientId and ProjectId at zero.
    /// </summary>
    protected BaseProjectArea(Guid guid) : this(guid, 0, 0) { Guid = guid; }

    public string Name { get; set; } = string.Empty;

    public string Description { get; set; } = string.Empty;

    /// <summary>
    /// Every constructor that receives no guid ends here, so each such area gets a new random Guid.
    /// </summary>
    protected BaseProjectArea(int clientId, int projectId)
    {
        Guid = Guid.NewGuid();
        ClientId = clientId;
        ProjectId = projectId;
    }

    protected BaseProjectArea(Guid guid, int clientId, int projectId)
    {
        Guid = guid;
        ClientId = clientId;
        ProjectId = projectId;
    }

    public bool Active { get; set; }

    public DateTime StartDate { get; set; }

    public DateTime EndDate { get; set; }

    public int ClientId { get; set; }

    public int ProjectId { get; set; }

    public int Type { get; set; }
    
    public int Color { get; set; }
}

public class BoundaryArea : ProjectArea<Polygon>, IActivatableArea
{
    public BoundaryArea(Polygon geometry) : base(geometry)
    {
    }

    public BoundaryArea(Polygon geometry, Guid guid) : base(geometry, guid)
    {
    }

    public BoundaryArea(Polygon geometry, int clientId, int projectId) : base(geometry, clientId, projectId)
    {
    }

    public BoundaryArea(Polygon geometry, Guid guid, int clientId, int projectId) : base(geometry, guid, clientId,
        projectId)
    {
    }

    public bool IsActiveArea { get; set; }

    public string AreaName => Name;
    /// <summary>
    /// Description starts as an empty string but can be set to anything, so the fallback stops a
    /// null from reaching IActivatableArea consumers.
    /// </summary>
    public string AreaDescription => Description ?? "";
    public Geometry AreaGeometry => Geometry;
}

public class GuardArea : ProjectArea<LineString>, IActivatableArea

{
    public GuardArea(LineString geometry) : base(geometry)
    {
    }

    public GuardArea(LineString geometry, Guid guid) : base(geometry, guid)
    {
    }

    public GuardArea(LineString geometry, int clientId, int projectId) : base(geometry, clientId, projectId)
    {
    }

    public GuardArea(LineString geometry, Guid guid, int clientId, int projectId) : base(geometry, guid, clientId,
        projectId)
    {
    }

    public int AreaNumber { get; set; }

    public int AreaSubNumber { get; set; }

    public double StartKP { get; set; }

    public double EndKP { get; set; }

    public bool IsActiveArea { get; set; }

    public string AreaName => Name;
    public string AreaDescription => Description ?? "";
    public Geometry AreaGeometry => Geometry;
}

public abstract class ProjectArea<T> : BaseProjectArea where T : Geometry
{
    protected ProjectArea(T geometry) : base() => Geometry = geometry;
    
    protected ProjectArea(T geometry, Guid guid) : base(guid) => Geometry = geometry;

    protected ProjectArea(T geometry, int clientId, int projectId) : base(clientId, projectId) => Geometry = geometry;

    protected ProjectArea(T geometry, Guid guid, int clientId, int projectId) : base(guid, clientId, projectId)
    {
        Geometry = geometry;
    }
    
    /// <summary>
    /// The meter widths and the buffer geometries are separate properties, and nothing in this
    /// class derives one from the other, so updating one leaves the other unchanged.
    /// </summary>
    public double InnerBufferZoneMeters { get; set; }

    public double OuterBufferZoneMeters { get; set; }

    public Geometry InnerBufferZone { get; set; }

    public Geometry OuterBufferZone { get; set; }

    public T Geometry { get; set; }
}

public class ProjectPoint : ProjectArea<Point>
{
    public ProjectPoint(Point geometry) : base(geometry) { }
    public ProjectPoint(Point geometry, Guid guid) : base(geometry, guid) { }
    public ProjectPoint(Point geometry, int clientId, int projectId) : base(geometry, clientId, projectId) { }
    public ProjectPoint(Point geometry, Guid guid, int clientId, int projectId) : base(geometry, guid, clientId, projectId) { }
    
    
    public Geometry GeometryBuffer { get; set; }
}
