/*
 * Numeric client and project ids of a record, both readable and settable.
 */
namespace WatchfulModels.Interfaces;

public interface IClientProject
{
    int ClientId { get; set; }
    int ProjectId { get; set; }
}
