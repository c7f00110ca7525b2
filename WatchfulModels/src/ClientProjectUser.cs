/*
 * Tracks which client and project a user has selected, along with an active area that is not
 * persisted. The constructor stamps both dates with the same UTC instant.
 */
using System.ComponentModel.DataAnnotations.Schema;
using WatchfulModels.ProjectAreas;

namespace WatchfulModels;

public class ClientProjectUser
{
    public ClientProjectUser(int userId)
    {
        this.UserId = userId;
        this.CreatedDate = DateTime.UtcNow;
        this.ModifiedDate = CreatedDate;
    }

    public int? ClientId { get; set; }
    public virtual Client Client { get; set; }

    public int? ProjectId { get; set; }
    public virtual Project Project { get; set; }

    [NotMapped] public IActivatableArea ActiveArea { get; set; }

    public int UserId { get; set; }
    public DateTime CreatedDate { get; set; }
    public DateTime ModifiedDate { get; set; }

    /// <summary>
    /// Clears the selection to a sentinel state rather than to nulls throughout: the user id
    /// becomes -1 and both dates become the Unix epoch.
    /// </summary>
    public void Reset()
    {
        this.ClientId = null;
        this.Client = null;
        this.ProjectId = null;
        this.Project = null;
        this.UserId = -1;
        this.CreatedDate = DateTime.UnixEpoch;
        this.ModifiedDate = DateTime.UnixEpoch;
    }
}
