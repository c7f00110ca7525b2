namespace WatchfulModels.Interfaces;

/// <summary>
/// A logged record that the server can change too; the higher version wins a merge.
/// </summary>
public interface IUserLoggableTwoWayRelation : IUserLoggable
{
    int ServerVersionNumber { get; set; }
}
