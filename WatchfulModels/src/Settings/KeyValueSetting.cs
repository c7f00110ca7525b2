/*
 * Persisted per-user setting that holds one key and its string value.
 */
using System.ComponentModel.DataAnnotations;

namespace WatchfulModels.Settings;

public class KeyValueSetting : BaseModel
{
    public string Key { get; set; } = "";

    public string Value { get; set; } = "";

    public KeyValueSetting() { }
    
    public KeyValueSetting(string key, string value, User user)
    {
        Key = key;
        Value = value;
        User = user;
        // Copies the user's id so the foreign key is set together with the navigation property; a
        // null user throws NullReferenceException here.
        UserId = user.Id;
    }

    public int UserId { get; set; }
    public User? User { get; set; }
}
