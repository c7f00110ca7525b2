namespace WatchfulModels.Interfaces;

/// <summary>
/// A record logged by a vessel's user for a client and project. The members are declared here,
/// not only inherited, because the repositories look them up on this type by reflection.
/// </summary>
public interface IUserLoggable : IClientProject, ISynchronizable
{
    new int ClientId { get; set; }
    new int ProjectId { get; set; }
    uint LoggedByMmsi { get; set; }
    DateTime DateTime { get; set; }
    bool Deleted { get; set; }
}
