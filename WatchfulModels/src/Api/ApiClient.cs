/*
 * A client as a numeric id and a name that starts empty, not null.
 */
namespace WatchfulModels.Api;

public class ApiClient
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
}
