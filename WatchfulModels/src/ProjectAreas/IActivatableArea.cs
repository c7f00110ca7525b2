using NetTopologySuite.Geometries;

namespace WatchfulModels.ProjectAreas;

/// <summary>
/// A project area that can be chosen as the active one, against which distances and CPAs are
/// measured.
/// </summary>
public interface IActivatableArea
{
    bool IsActiveArea { get; set; }
    string AreaName { get; }
    string AreaDescription { get; }
    Geometry AreaGeometry { get; }
}
