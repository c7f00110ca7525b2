/*
 * Common base for persisted models, with an integer Id, a Guid generated fresh for each instance,
 * and created and modified timestamps.
 */
namespace WatchfulModels;

public abstract class BaseModel
{
    public int Id { get; set; }
    public Guid Guid { get; set; } = Guid.NewGuid();
    public DateTime CreatedDate { get; set; }
    public DateTime ModifiedDate { get; set; }
}
