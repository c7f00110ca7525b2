/*
 * Encodes AIS messages of types 1, 5 and 24 for a simulated vessel as NMEA sentences. Each method
 * copies a few values from the target into private static properties and packs the message fields
 * into a bit string of fixed widths with NmeaFunctions.DecimalToBinary and char2bin. It then turns
 * the bits into payload text with mk_ais, wraps that in a VDM or VDO sentence and appends the
 * MakeChecksum result. The statics hide the same-named members inherited from VesselSimulator, so
 * inside these static methods those names mean the shared statics, and every call overwrites them
 * for the next.
 */
using System;
using Mapsui;
using System.Net.Sockets;
using WatchfulCore.DataInput.Stream;
using WatchfulModels.Utilities;
using WatchfulModels;

namespace WatchfulCore.DataInput.Stream.Simulator.Classes
{
    public class AisSimulator : VesselSimulator
    {
        /// <summary>
        /// Builds a position report of 16 fields totalling 168 bits; type is "VDM" by default and
        /// Simulator passes "VDO" for the own vessel.
        /// </summary>
        public static string message_1(VesselSimulator target, string type="VDM")
        {
            MessageType = 1;
            Longitude = target.Longitude;
            Latitude = target.Latitude;
            TrueHeading = (int)target.TrueHeading;
            // Speed and course are sent in tenths: 10 knots becomes 100 and a course of 270
            // becomes 2700, and the cast truncates, so 10.27 knots gives 102.
            SpeedOverGround = (int)(target.SpeedOverGround * 10);
            CourseOverGround = (int)(target.CourseOverGround * 10);
            // The MMSI goes through text to int, so a value above int.MaxValue makes int.Parse
            // throw.
            MMSI = int.Parse(target.MMSI.ToString());

            var dt = DateTime.UtcNow;
            // Only the current UTC second, 0 to 59, is sent, which fits the 6-bit field; at
            // 12:34:56 it is 56.
            TimeStamp = int.Parse(string.Format("{0}", dt.ToString("ss")));


            //AIS Position Report Type 1
            string binMessage = "";
            // PadLeft only adds leading zeros and never trims, so a value wider than its field
            // lengthens the string and shifts every later field.
            binMessage += NmeaFunctions.DecimalToBinary(MessageType).PadLeft(6, '0'); //6
            binMessage += NmeaFunctions.DecimalToBinary(RepeatIndicator).PadLeft(2, '0');//2
            binMessage += NmeaFunctions.DecimalToBinary(MMSI).PadLeft(30, '0');//30
            binMessage += NmeaFunctions.DecimalToBinary(NavigationStatus).PadLeft(4, '0');//4
            binMessage += NmeaFunctions.DecimalToBinary(RateofTurn).PadLeft(8, '0');//8
            binMessage += NmeaFunctions.DecimalToBinary(SpeedOverGround).PadLeft(10, '0');//10
            binMessage += NmeaFunctions.DecimalToBinary(PositionAccuracy).PadLeft(1, '0');//1
            // Longitude and latitude pass through mk_ais_lon and mk_ais_lat before going into the
            // 28-bit and 27-bit fields.
            binMessage += NmeaFunctions.DecimalToBinary(NmeaFunctions.mk_ais_lon(Longitude)).PadLeft(28, '0');//28
            binMessage += NmeaFunctions.DecimalToBinary(NmeaFunctions.mk_ais_lat(Latitude)).PadLeft(27, '0');//27
            binMessage += NmeaFunctions.DecimalToBinary(CourseOverGround).PadLeft(12, '0');//12
            binMessage += NmeaFunctions.DecimalToBinary(TrueHeading).PadLeft(9, '0');//9
            binMessage += NmeaFunctions.DecimalToBinary(TimeStamp).PadLeft(6, '0');//6
            binMessage += NmeaFunctions.DecimalToBinary(ManeuverIndicator).PadLeft(2, '0');//2
            binMessage += NmeaFunctions.DecimalToBinary(Spare).PadLeft(3, '0');//3
            binMessage += NmeaFunctions.DecimalToBinary(RAIMflag).PadLeft(1, '0');//1
            binMessage += NmeaFunctions.DecimalToBinary(Radiostatus).PadLeft(19, '0');//19
            

            string myASCII = NmeaFunctions.mk_ais(binMessage,1,1,"","A");


            // After the talker and type come fragment count, fragment number, an empty message id,
            // channel B, payload and fill bits.
            string message = "AI"+type+",1,1,,B," + myASCII + ",2";

            string chk = NmeaFunctions.MakeChecksum(message); // "*04"
            // The checksum covers only the text between '!' and '*', which is why both are added
            // after MakeChecksum.
            string final = '!' + message + '*' + chk;
            
            return final;
        }

        // AIS Static report of Voyage Related Data
        public static string message_5(VesselSimulator target)
        {

            // Builds a type 5 static and voyage report; only MMSI, name and the four dimensions
            // come from target, and the other fields keep their defaults.
            var aisBinMessage = "";
            MessageType = 5;
            MMSI = (int)target.MMSI;
            VesselName = target.Name;
            DimensionToPort  = (int)target.DimensionToPort;
            DimensionToBow  = (int)target.DimensionToBow;
            DimensionToStarboard  = (int)target.DimensionToStarboard;
            DimensionToStern  = (int)target.DimensionToStern;

            aisBinMessage += NmeaFunctions.DecimalToBinary(MessageType).PadLeft(6, '0'); //
            aisBinMessage += NmeaFunctions.DecimalToBinary(RepeatIndicator).PadLeft(2, '0');//
            aisBinMessage += NmeaFunctions.DecimalToBinary(MMSI).PadLeft(30, '0');//
            aisBinMessage += NmeaFunctions.DecimalToBinary(AISVersion).PadLeft(2, '0');
            aisBinMessage += NmeaFunctions.DecimalToBinary(IMONumber).PadLeft(30, '0');
            aisBinMessage += NmeaFunctions.char2bin(CallSign, 7);
            // The name is uppercased before char2bin encodes it, so a null target.Name throws here
            // at ToUpper.
            aisBinMessage += NmeaFunctions.char2bin(VesselName.ToUpper(), 20);
            aisBinMessage += NmeaFunctions.DecimalToBinary(ShipType).PadLeft(8, '0');
            aisBinMessage += NmeaFunctions.DecimalToBinary(DimensionToBow).PadLeft(9, '0');
            aisBinMessage += NmeaFunctions.DecimalToBinary(DimensionToStern).PadLeft(9, '0');
            aisBinMessage += NmeaFunctions.DecimalToBinary(DimensionToPort).PadLeft(6, '0');
            aisBinMessage += NmeaFunctions.DecimalToBinary(DimensionToStarboard).PadLeft(6, '0');
            aisBinMessage += NmeaFunctions.DecimalToBinary(PositionFixType).PadLeft(4, '0');
            aisBinMessage += NmeaFunctions.DecimalToBinary(ETAmonth_UTC).PadLeft(4, '0');
            aisBinMessage += NmeaFunctions.DecimalToBinary(ETAday_UTC).PadLeft(5, '0');
            aisBinMessage += NmeaFunctions.DecimalToBinary(ETAhour_UTC).PadLeft(5, '0');
            aisBinMessage += NmeaFunctions.DecimalToBinary(ETAminute_UTC).PadLeft(6, '0');
            aisBinMessage += NmeaFunctions.DecimalToBinary(Draught).PadLeft(8, '0');
            aisBinMessage += NmeaFunctions.char2bin(Destination, 20);
            aisBinMessage += NmeaFunctions.DecimalToBinary(DTE).PadLeft(1, '0');
            aisBinMessage += NmeaFunctions.DecimalToBinary(Spare).PadLeft(1, '0');

            var x = aisBinMessage.ToString().Length;


            string message = NmeaFunctions.mk_ais(aisBinMessage,1,1,"","A");

             // The payload is split in two at half its length, with the second part taking any odd
             // character: 71 characters give 35 and 36.
             int text = message.Length;

            int half1 = message.Length / 2;
            int half2 = text - half1;
            string sentence1 = message.Substring(0, half1);
            string sentence2 = message.Substring(half1, half2);


            // Both fragments carry count 2, their own fragment number and the same message id 3 so
            // a receiver can join them, with fill bits 0.
            string message1 = "AIVDM,2,1,3,B," + sentence1+",0";
            string message2 = "AIVDM,2,2,3,B," + sentence2+",0";

         
            string chk1 = NmeaFunctions.MakeChecksum(message1); // "*04"
            string chk2 = NmeaFunctions.MakeChecksum(message2); // "*04"
             string nmea1 = '!' + message1 + '*' + chk1;
            string nmea2 = '!' + message2 + '*' + chk2;
            
            // Fragments are joined with CRLF, which Simulator.DataStreamSource splits on to queue
            // them as separate messages.
            return nmea1 + "\r\n" + nmea2;
        }

        // AIS Static report of Class B Equipment Static Report-part A/B
        public static string message_24(VesselSimulator target)
        {
            // MMSI and VesselName are taken from target, as in message_5.
            var aisBinMessage = "";
            // Builds part A of a type 24 report: type, repeat, MMSI, part number and the
            // uppercased name from target.
            MessageType = 24;
            MMSI = (int)target.MMSI;
            VesselName = target.Name;
            // Part number 0 selects part A and replaces the default of 1 before encoding.
            PartNumber = 0;
            aisBinMessage += NmeaFunctions.DecimalToBinary(MessageType).PadLeft(6, '0'); //
            aisBinMessage += NmeaFunctions.DecimalToBinary(RepeatIndicator).PadLeft(2, '0');//
            aisBinMessage += NmeaFunctions.DecimalToBinary(MMSI).PadLeft(30, '0');//
            aisBinMessage += NmeaFunctions.DecimalToBinary(PartNumber).PadLeft(2, '0');
            aisBinMessage += NmeaFunctions.char2bin(VesselName.ToUpper(), 20);




            string message = NmeaFunctions.mk_ais(aisBinMessage, 1,1,"","A");
            // Sent as a single-fragment VDM sentence on channel B.
            string message1 = "AIVDM,1,1,,B,"+message+",2";

      
            string chk = NmeaFunctions.MakeChecksum(message1); // "*04"
            string nmea = '!' + message1 + '*' + chk;

            return nmea;
            
            
        }


        
        
        /// <summary>
        /// Defaults below stay in effect until a message method overwrites them; RepeatIndicator,
        /// NavigationStatus, RateofTurn and Radiostatus are never assigned, so every message
        /// carries them unchanged.
        /// </summary>
        private static int MessageType { get; set; } = 1;
        private static int RepeatIndicator { get; set; } = 0; 
        private static int MMSI { get; set; } = 235075888;
        private static int NavigationStatus { get; set; } = 0; 
        private static int RateofTurn { get; set; } = 0; 
        private static int SpeedOverGround { get; set; } = 81; // (decimals) (81) = 8.1kts -- 81<<10
        private static int PositionAccuracy { get; set; } = 0; 
        private static double Longitude { get; set; } = -1.2569; // (1deg Rad) 
        private static double Latitude { get; set; } = -50.34; // (1deg Rad) 
        private static int CourseOverGround { get; set; } = 1800; // (decimals) (1800) = 180deg Rad --- 1800<<12
        private static int TrueHeading { get; set; } = 511; // (degrees 0-359 & 511 = None) Rad --- 511<<9
        private static int TimeStamp { get; set; } = 24; // (decimals) (511 = None) --- 24<<6 --- count
        private static int ManeuverIndicator { get; set; } = 0;
        private static int Spare { get; set; } = 0;
        private static int RAIMflag { get; set; } = 0; // 1<<1
        private static int Radiostatus { get; set; } = 149208;

        private static int PartNumber { get; set; } = 1; 
        /// <summary>
        /// Overwritten by every message_5 and message_24 call.
        /// </summary>
        private static string VesselName { get; set; } = "WATCHFUL"; //@@@@@@@@@@@@@@@@@@@@@

        /// <summary>
        /// Apart from the four dimensions, which message_5 copies from target, these voyage fields
        /// are never assigned, so each type 5 report sends the same IMO number, call sign, ship
        /// type, ETA, draught and destination.
        /// </summary>
        private static int AISVersion { get; set; } = 0; 
        private static int IMONumber { get; set; } = 987654; 
        private static string CallSign { get; set; } = "MAES4"; //@@@@@@@
        private static int ShipType { get; set; } = 10; 
        private static int DimensionToBow { get; set; } = 12; 
        private static int DimensionToStern { get; set; } = 20; 
        private static int DimensionToPort { get; set; } = 3; 
        private static int DimensionToStarboard { get; set; } = 2; 
        private static int PositionFixType { get; set; } = 1; 
        private static int ETAmonth_UTC { get; set; } = 3; 
        private static int ETAday_UTC { get; set; } = 23; 
        private static int ETAhour_UTC { get; set; } = 22; 
        private static int ETAminute_UTC { get; set; } = 30; 
        private static int Draught { get; set; } = 1;  
        private static string Destination { get; set; } = "NEW LONDON"; //@@@@@@@@@@@@@@@@@@
        private static int DTE { get; set; } = 0; 
    }
}
