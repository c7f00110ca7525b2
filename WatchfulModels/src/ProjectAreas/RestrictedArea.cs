/*
 * Defines a BoundaryArea over a NetTopologySuite Polygon; its four constructors pass the geometry,
 * an optional Guid and optional client and project ids unchanged to the base class.
 */
using NetTopologySuite.Geometries;

namespace WatchfulModels.ProjectAreas;

public class RestrictedArea: BoundaryArea
{
    public RestrictedArea(Polygon geometry):
        base(geometry)
    {
    }

    public RestrictedArea(Polygon geometry, Guid guid):
        base(geometry, guid)
    {
    }

    public RestrictedArea(Polygon geometry, int clientId, int projectId):
        base(geometry, clientId, projectId)
    {
    }

    public RestrictedArea(Polygon geometry, Guid guid, int clientId, int projectId):
        base(geometry, guid, clientId, projectId)
    {
    }
}
