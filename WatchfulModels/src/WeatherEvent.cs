/*
 * A logged weather observation: wind strength and direction, sea state, swell and visibility, at a
 * position and time. It is tagged with the logging vessel, client, project and a sync state, and
 * Deleted flags removal. As an IMapEntity it supplies a type label, a list description and the
 * popup modes used to view or edit it.
 */
using WatchfulModels.Enums;
using WatchfulModels.Extensions;
using WatchfulModels.Interfaces;


namespace WatchfulModels
{
    public class WeatherEvent : BaseModel, IUserLoggable, IClientProject, ISynchronizable, IMapEntity
    {

        public WeatherEvent()
        {

        }

        public WindStrength WindStrength { get; set; }
        public CardinalDirection WindDirection { get; set; }
        public SeaState SeaState { get; set; }
        public SeaSwell SeaSwell { get; set; }
        public SeaVisibility SeaVisibility { get; set; }
        public DateTime DateTime { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public uint LoggedByMmsi { get; set; }
        public int ClientId { get; set; }
        public int ProjectId { get; set; }
        public SyncState SyncState { get; set; }
        public string TypeString => "Weather Event";

        /// <summary>
        /// Combines the logging MMSI with CreatedDate, formatted by the underscore-delimited
        /// extension; the DateTime property is not used.
        /// </summary>
        public string MapListDescription => $"Weather Event - {LoggedByMmsi}_{CreatedDate.ToUnderscoreDelimitedDateTimeString()}";
        public bool Deleted { get; set; }
        public MapPopupMode ViewMode => MapPopupMode.ViewWeatherEvent;
        public MapPopupMode EditMode => MapPopupMode.EditWeatherEvent;
    }
}
