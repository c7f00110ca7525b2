/*
 * Models one tracked vessel or ARPA target for the map. It holds AIS-style fields (position,
 * course, speed, heading, dimensions), CPA and guard-area state, a rolling position history and an
 * outline polygon. After changing position, heading or dimensions, callers run
 * CalculateVesselEdges to rebuild VesselShape from the current values. AddVesselHistory keeps
 * VesselHistory to recent, non-zero positions, and the concurrent queue lets the history be read
 * and appended from different threads. IsStation and IsStaticInformation classify the vessel by
 * MessageType, and GetVesselTypeColour picks its map colour.
 */
using System.Collections.Concurrent;
using WatchfulModels.CPA;
using WatchfulModels.Enums;
using WatchfulModels.Interfaces;
using WatchfulModels.Utilities;


namespace WatchfulModels
{
    public class Vessel : BaseModel, IMapEntity, ISynchronizable
    {
        public int Uid { get; set; }
        public uint MessageType { get; set; }
        public uint IMONumber { get; set; }
        public int Type { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double CourseOverGround { get; set; }
        public double SpeedOverGround { get; set; }
        public string Command { get; set; }
        public string Message { get; set; }
        public string CallSign { get; set; } = "";
        public uint TrueHeading { get; set; } = VesselHelper.MissingTrueHeadingValue;
        public int ShipType { get; set; }
        public uint DimensionToBow { get; set; } = VesselHelper.DefaultCenterToBowValue;
        public uint DimensionToStern { get; set; } = VesselHelper.DefaultCenterToSternValue;
        public uint DimensionToPort { get; set; } = VesselHelper.DefaultCenterToPortValue;
        public uint DimensionToStarboard { get; set; } = VesselHelper.DefaultCenterToStarboardValue;
        public int AlarmState { get; set; }
        public uint? TargetNumber { get; set; }
        public bool isValid = true;
        public bool IsOwnVessel { get; set; }
        public bool IsARPA { get; set; }
        public bool AreDimensionsUpdated { get; set; }
        public ActiveAreaDistanceBearing ActiveAreaDistanceBearing { get; set; } = new ActiveAreaDistanceBearing(99, new Mapsui.MPoint(0, 0), 0, 0);
        public VesselCPA VesselCPA { get; set; } = new VesselCPA();
        public GuardAreaCPA GuardAreaCPA { get; set; } = new GuardAreaCPA();
        /// <summary>
        /// True for the listed MessageType values, or for any ARPA target whatever its type. Type
        /// 19 counts as both a station and static information.
        /// </summary>
        public bool IsStation => MessageType == 1 || MessageType == 2 || MessageType == 3 || MessageType == 9 || MessageType == 18 || MessageType == 19 || IsARPA;
        public bool IsStaticInformation => MessageType == 5 || MessageType == 19 || MessageType == 24;

        public ConcurrentQueue<VesselHistory> VesselHistory { get; set; } = new ConcurrentQueue<VesselHistory>();
        public List<double[]> VesselShape { get; set; } = new List<double[]>();
        public string TypeString => "Vessel";
        public string Name { get; set; } = string.Empty;

        public string MapListDescription => $"{Name} - {MMSI}";
        public uint MMSI { get; set; }
        public DateTime DateTime { get; set; }
        public MapPopupMode ViewMode => MapPopupMode.ViewVessel;
        public MapPopupMode EditMode => MapPopupMode.EditLoggedVessel;

        public SyncState SyncState { get; set; }

        #region UX

        /// <summary>
        /// Returns the missing-heading marker as an int, so CalculateVesselEdges can compare it
        /// with TrueHeading.
        /// </summary>
        public int TrueHeadingMissingValue()
        {
            return (int)VesselHelper.MissingTrueHeadingValue;
        }

        public void AddVesselHistory(VesselHistory vesselPosition)
        {
            // Prunes before appending. For each entry whose CreatedDate, converted to UTC, is six
            // or more minutes old, one item is dequeued from the head of the queue. The new
            // position is then added only if both latitude and longitude are non-zero, so a fix
            // with either coordinate exactly 0 is dropped.
            foreach (var vesselPos in VesselHistory)
                if (vesselPos.CreatedDate.ToUniversalTime().Ticks <= DateTime.UtcNow.AddMinutes(-6).Ticks)
                    VesselHistory.TryDequeue(out _);

            if (vesselPosition.Latitude != 0 && vesselPosition.Longitude != 0)
                VesselHistory.Enqueue(vesselPosition);
        }

        public void CalculateVesselEdges()
        {
            // Needs non-zero length and beam; otherwise VesselShape keeps its previous value. When
            // TrueHeading holds the missing marker, course over ground is used instead, truncated
            // to a whole degree (123.9 becomes 123).
            if (DimensionToBow + DimensionToStern != 0 && DimensionToPort + DimensionToStarboard != 0)
            {
                var heading = TrueHeading == TrueHeadingMissingValue()
                    ? (uint)CourseOverGround
                    : TrueHeading;
                var centerPoint = VesselHelper.GetCenterOfVessel(Latitude, Longitude, DimensionToBow, DimensionToStern, DimensionToPort, DimensionToStarboard, heading);

                // Calculate angle offset from the center to directly starboard/port side of the bow and stern
                var halfBeam = (double)((DimensionToStarboard + DimensionToPort) / 2);
                // Both halves use uint integer division before the cast, so an odd sum loses 0.5.
                // Example: bow 60, stern 40, port 10, starboard 10 gives half-length 50 and
                // half-beam 10.
                var vesselHalfLength = (double)((DimensionToBow + DimensionToStern) / 2);
                //Calculate the angle offset from the center point to the bow/stern
                var sternHalfHeight = vesselHalfLength / 2;
                // Using a quarter of the length for the bow puts the bow shoulders closer to the
                // centre than the stern corners, which gives a pointed outline. Angles are
                // converted from radians to degrees. With half-length 50 and half-beam 10:
                // sternAngle = atan(10/50) ≈ 11.31° and sternHypotenuse ≈ 50.99; bowAngle =
                // atan(10/25) ≈ 21.80° and bowHypotenuse ≈ 26.93.
                var sternAngle = Math.Atan(halfBeam / vesselHalfLength) * (180 / Math.PI);
                var sternHypotenuse = Math.Sqrt(vesselHalfLength * vesselHalfLength + halfBeam * halfBeam);
                var bowAngle = Math.Atan(halfBeam / sternHalfHeight) * (180 / Math.PI);
                var bowHypotenuse = Math.Sqrt(sternHalfHeight * sternHalfHeight + halfBeam * halfBeam);
                VesselShape = ProcessVesselShape(heading, centerPoint, vesselHalfLength, sternAngle, sternHypotenuse, bowAngle, bowHypotenuse);
            }
        }

        /// <summary>
        /// Projects six points from the centre, each scaled by 0.001: bow tip, starboard shoulder,
        /// starboard stern corner, port stern corner, port shoulder, then the bow tip again.
        /// Because the first and last points are identical, the outline closes.
        /// </summary>
        private List<double[]> ProcessVesselShape(uint heading, VesselHelper.Position centerPoint, double vesselHalfLength, double sternAngle, double sternHypotenuse, double bowAngle, double bowHypotenuse)
        {
            return new List<double[]>
            {
                Geographic.FindPointAtDistanceFrom(centerPoint.Lat, centerPoint.Lon, heading,
                    vesselHalfLength * 0.001, "K"),

                Geographic.FindPointAtDistanceFrom(centerPoint.Lat, centerPoint.Lon, heading + bowAngle,
                    bowHypotenuse * 0.001, "K"),

                Geographic.FindPointAtDistanceFrom(centerPoint.Lat, centerPoint.Lon, heading + 180 - sternAngle,
                    sternHypotenuse * 0.001, "K"),

                Geographic.FindPointAtDistanceFrom(centerPoint.Lat, centerPoint.Lon, heading + 180 + sternAngle,
                    sternHypotenuse * 0.001, "K"),

                Geographic.FindPointAtDistanceFrom(centerPoint.Lat, centerPoint.Lon, heading - bowAngle,
                    bowHypotenuse * 0.001, "K"),

                Geographic.FindPointAtDistanceFrom(centerPoint.Lat, centerPoint.Lon, heading,
                    vesselHalfLength * 0.001, "K"),
            };
        }

        public string GetVesselTypeColour()
        {
            // The own vessel always gets the InvalidOwnVessel colour, before ShipType is checked.
            // Otherwise ShipType -1 maps to the ARPA colour, 30 to the fishing colour, and any
            // other value to Default.
            if (IsOwnVessel)
            {
                return VesselTypeColour.InvalidOwnVessel.Rgba;
            }
            
            switch (ShipType)
            {
                case -1:
                    return VesselTypeColour.ArpaTarget.Rgba;
                case 30:
                    return VesselTypeColour.FishingVessel.Rgba;
            }
            return VesselTypeColour.Default.Rgba;
        }

        #endregion
    }
}
