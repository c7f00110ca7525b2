/*
 * Formats NMEA heading sentences from a heading value: HDT reports it as the true heading, while
 * HDG turns it into a compass reading using a fixed deviation of 1.8 W and variation of 4.2 E and
 * sends those values alongside. Both end with '*' and the MakeChecksum result.
 */
using System.Globalization;
using System.Net.Sockets;
using WatchfulCore.DataInput.Stream.Simulator.Classes;
using WatchfulModels.Utilities;
using WatchfulModels;


namespace WatchfulCore.DataInput.Stream.Simulator.Classes
{
    public class CompassSimulator
    {
        // NMEA sentences
        public double HeadingTrue;
    
        // compass sentence public: $GPHDT,003.9,T*42        
        public static string HDT(double _heading)
        {
            string talker = "GP";
            double trueHeading = _heading;
            
            // InvariantCulture keeps a decimal point in the number whatever the machine locale.
            string msg =    $"{talker}HDT" + 
                            $",{trueHeading.ToString(CultureInfo.InvariantCulture)}" + 
                            ",T";
                            
            string chk = NmeaFunctions.MakeChecksum(msg);
            
            return $"${msg}*{chk}";
        }

        // compass sentence private: $GPHDG,256,4.2,E,1.8,W*78
        public static string HDG(double _heading){
            string talker = "GP";
                        
            double variation = 4.2;
            string variationDirection = "E";
            double deviation = 1.8;
            string deviationDirection = "W";
            // Deviation is applied first, then variation: a heading of 100 gives 101.8, then 97.6;
            // no wrap into 0 to 360 is done, so 2 gives -0.4.
            double _compass = TruetoCompass(deviationDirection, _heading, deviation);
            double compass = TruetoCompass(variationDirection, _compass, variation);
            

            string msg =    $"{talker}HDG" + 
                            $",{compass.ToString(CultureInfo.InvariantCulture)}" + 
                            $",{variation.ToString(CultureInfo.InvariantCulture)}" + 
                            $",{variationDirection}" + 
                            $",{deviation.ToString(CultureInfo.InvariantCulture)}" + 
                            $",{deviationDirection}";
                            
            string chk = NmeaFunctions.MakeChecksum(msg);
            
            return $"${msg}*{chk}";
        }

        /// <summary>
        /// "E" subtracts the adjustment, and any other direction, including "W", adds it.
        /// </summary>
        private static double TruetoCompass(string _direction, double _compass, double _adjustment){
            double adjusted = 0;
            if (_direction == "E")
            {
                adjusted = _compass - _adjustment;
            }
            else
            {
                adjusted = _compass + _adjustment;
            }
            return adjusted;
        } 

    }
}
