/*
 * First static part: only the vessel name besides inherited fields.
 */
using WatchfulModels.Utilities;

namespace WatchfulCore.NMEA.Classes.AIS.DataTypes
{
    public class AisType24Part0Data : BaseDataWithMmsi
    {
        public required string Name { get; init; }        
    }
}
