/*
 * Holds a signed-in user's account data: token, username, own vessel MMSI and name, and a list of
 * key-value settings. The SignInResponse constructor copies these from the server reply and sets
 * LastLogin to local time. IsTokenValid is computed on each read by comparing TokenExpiryDate with
 * the current UTC time, and [NotMapped] keeps it out of the database mapping.
 */
using System.ComponentModel.DataAnnotations.Schema;
using WatchfulModels.Api;
using WatchfulModels.Settings;


namespace WatchfulModels
{
    public class User : BaseModel
    {
        public virtual List<KeyValueSetting> UserSettings { get; set; } = new List<KeyValueSetting>();
        public string Username { get; set; } = "";
        public string OwnVesselName { get; set; } = "";
        public string Token { get; set; } = "";
        

        public User()
        {
        }

        public User(SignInResponse userData)
        {
            Token = userData.Token;
            Username = userData.UserDTO.Username;
            OwnVesselMmsi = (uint)userData.UserDTO.MMSI;
            TokenExpiryDate = userData.UserDTO.ExpiryDate;
            OwnVesselName = userData.UserDTO.VesselName;
            LastLogin = DateTime.Now;
        }

        public uint OwnVesselMmsi { get; set; }
        public DateTime LastLogin { get; set; }
        public DateTime TokenExpiryDate { get; set; }
        public bool LoggedOutManually { get; set; }

        [NotMapped]
        public bool IsTokenValid => TokenExpiryDate >= DateTime.UtcNow;
    }
}
