/*
 * Named map colours, each stored as a hex code and an equivalent CSS rgba string with the same RGB
 * values. The setters are private, so an instance cannot be changed after construction.
 */
namespace WatchfulModels
{
    public class VesselTypeColour
    {
        public string Hexcode { get; private set; }
        public string Rgba { get; private set; }

        public VesselTypeColour(string hexcode, string rgba)
        {
            Hexcode = hexcode;
            Rgba = rgba;
        }

        /// <summary>
        /// Each static property builds a new instance on every access. Most colours use alpha 0.9,
        /// while the two own-vessel colours are fully opaque.
        /// </summary>
        public static VesselTypeColour Default => new VesselTypeColour("#A9A9A9", "rgba(169, 169, 169, 0.9)");

        public static VesselTypeColour ArpaTarget => new VesselTypeColour("#800080", "rgba(128, 0, 128, 0.9)");

        public static VesselTypeColour FishingVessel => new VesselTypeColour("#FFA500", "rgba(255, 165, 0, 0.9)");

        public static VesselTypeColour ProjectVessel => new VesselTypeColour("#008000", "rgba(0, 128, 0, 0.9)");

        public static VesselTypeColour LoggedVessel => new VesselTypeColour("#FFFFFF", "rgba(255, 255, 255, 0.9)");

        public static VesselTypeColour InvalidOwnVessel => new VesselTypeColour("#CC0000", "rgba(204, 0, 0, 1)");

        public static VesselTypeColour OwnVesselVdoChecked => new VesselTypeColour("#00008B", "rgba(0, 0, 139, 1)");
    }
}
