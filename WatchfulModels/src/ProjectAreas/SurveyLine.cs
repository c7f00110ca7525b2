/*
 * Defines a ProjectArea over a LineString; each of the four constructors forwards the geometry
 * plus any Guid, client id and project id to the base constructor unchanged.
 */
using NetTopologySuite.Geometries;

namespace WatchfulModels.ProjectAreas;

public class SurveyLine : ProjectArea<LineString>
{
    public SurveyLine(LineString geometry) : base(geometry)
    {
    }

    public SurveyLine(LineString geometry, Guid guid) : base(geometry, guid)
    {
    }

    public SurveyLine(LineString geometry, int clientId, int projectId) : base(geometry, clientId, projectId)
    {
    }

    public SurveyLine(LineString geometry, Guid guid, int clientId, int projectId) : base(geometry, guid, clientId, projectId)
    {
    }
}
