using Mapsui;

namespace WatchfulModels;

/// <summary>
/// The signed-in user's chosen client, project and active area.
/// </summary>
public interface IClientProjectService
{
    ClientProjectUser? ClientProjectUser { get; set; }
    Task SetUser(int userId);
    MRect? GetExtentOfProject();
}
