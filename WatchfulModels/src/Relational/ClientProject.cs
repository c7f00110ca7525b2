/*
 * Join entity linking one client to one project through paired foreign-key ids and navigation
 * properties.
 */
namespace WatchfulModels.Relational
{
    public class ClientProject
    {
        public int ClientId { get; set; }
        public Client Client { get; set; }

        public int ProjectId { get; set; }
        public Project Project { get; set; }
    }
}
