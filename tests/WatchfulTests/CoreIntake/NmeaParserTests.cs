/*
 * Builds NMEA sentences field by field with correct checksums and checks the events that
 * NmeaObject.Parse returns. It covers AIS position, base station, aid-to-navigation and static
 * reports, multi-part messages, radar, compass and GPS sentences, and checksum validation. AIS
 * payloads are bit strings in field order encoded by NmeaFunctions.mk_ais, so each asserted value
 * traces back to a field passed in. A null result means the sentence gave no event.
 */
using Microsoft.Extensions.Logging.Abstractions;
using WatchfulCore.EventHubs.DataStreamEvents;
using WatchfulCore.EventHubs.DataStreamEvents.AIS.EventTypes;
using WatchfulCore.EventHubs.DataStreamEvents.GPS.EventTypes;
using WatchfulCore.NMEA;
using WatchfulModels.Utilities;

namespace WatchfulTests.CoreIntake;

/// <summary>
/// Sentences as a receiver sends them, built from the AIS field layout, through NmeaObject.Parse.
/// </summary>
public class NmeaParserTests
{
    private static DataStreamDataReceivedEvent? Parse(string sentence) => NmeaObject.Parse(sentence, "test", NullLogger.Instance);

    /// <summary>
    /// Bodies that start with A and have V as the third character, such as AIVDM, get '!'; all
    /// others, such as GPGLL or RATTM, get '$'. The checksum of the body follows '*'.
    /// </summary>
    private static string Sentence(string body) => (body[0] is 'A' && body[2] == 'V' ? "!" : "$") + body + "*" + NmeaFunctions.MakeChecksum(body);

    /// <summary>
    /// Each value is masked to its width and written in binary, padded with zeros, so negatives
    /// come out in two's complement; for example (125, 10) gives 0001111101.
    /// </summary>
    private static string Bits(params (long value, int width)[] fields) =>
        string.Concat(fields.Select(f => Convert.ToString(f.value & ((1L << f.width) - 1), 2).PadLeft(f.width, '0')));

    /// <summary>
    /// Wraps the payload as a one-part message on channel A with zero fill bits; passing VDO marks
    /// the report as the own vessel's.
    /// </summary>
    private static string Ais(string bits, string command = "VDM") => Sentence($"AI{command},1,1,,A,{NmeaFunctions.mk_ais(bits, 1, 1, "", "A")},0");

    /// <summary>
    /// Positions use 600000 units per degree: Lon(-1.5) is -900000 in 28 bits, and Lat(50.25) is
    /// 30150000 in 27 bits.
    /// </summary>
    private static (long, int) Lon(double degrees) => ((long)Math.Round(degrees * 600000), 28);
    private static (long, int) Lat(double degrees) => ((long)Math.Round(degrees * 600000), 27);

    private static string Name(string text) => NmeaFunctions.char2bin(text, 20);

    [Fact]
    public void PositionReportsOfEveryClassAreDecoded()
    {
        // Speed 125, in tenths of a knot, reads back as 12.5, and course 2700, in tenths of a
        // degree, reads back as 270.0, as the next assertion checks.
        var type1 = Assert.IsType<AisType01DataReceivedEvent>(Parse(Ais(Bits((1, 6), (0, 2), (235000001, 30), (0, 4), (0, 8), (125, 10), (0, 1), Lon(-1.5), Lat(50.25), (2700, 12), (268, 9), (30, 6), (0, 25)))));
        Assert.Equal((235000001u, -1.5, 50.25, 12.5, 270.0, 268u), (type1.AisType01Data.MMSI, type1.AisType01Data.Longitude, type1.AisType01Data.Latitude, type1.AisType01Data.SpeedOverGround, type1.AisType01Data.CourseOverGround, type1.AisType01Data.TrueHeading));
        Assert.False(type1.IsOwnVesselData);
        Assert.True(((AisType01DataReceivedEvent)Parse(Ais(Bits((3, 6), (0, 2), (235000001, 30), (0, 4), (0, 8), (1023, 10), (0, 1), Lon(-1.5), Lat(50.25), (0, 12), (511, 9), (60, 6), (0, 25)), "VDO"))!).IsOwnVesselData);

        var type4 = Assert.IsType<AisType04DataReceivedEvent>(Parse(Ais(Bits((4, 6), (0, 2), (2320001, 30), (2026, 14), (12, 4), (13, 5), (10, 5), (0, 6), (5, 6), (1, 1), Lon(2.0), Lat(51.0), (0, 34)))));
        Assert.Equal((2320001u, 2.0, 51.0), (type4.AisType04Data.MMSI, type4.AisType04Data.Longitude, type4.AisType04Data.Latitude));

        // The class B speed 52 gives 5.2 and the course 900 gives 90.0; the negative latitude
        // tests the sign of the 27-bit field.
        var type18 = Assert.IsType<AisType18DataReceivedEvent>(Parse(Ais(Bits((18, 6), (0, 2), (235000002, 30), (0, 8), (52, 10), (0, 1), Lon(-0.75), Lat(-33.5), (900, 12), (90, 9), (10, 6), (0, 29)))));
        Assert.Equal((-0.75, -33.5, 5.2, 90.0), (type18.AisType18Data.Longitude, type18.AisType18Data.Latitude, type18.AisType18Data.SpeedOverGround, type18.AisType18Data.CourseOverGround));

        var type19 = Assert.IsType<AisType19DataReceivedEvent>(Parse(Ais(Bits((19, 6), (0, 2), (235000003, 30), (0, 8), (80, 10), (0, 1), Lon(1.0), Lat(52.0), (450, 12), (45, 9), (20, 6), (0, 4)) + Name("PILOT BOAT") + Bits((50, 8), (12, 9), (3, 9), (2, 6), (2, 6), (0, 11)))));
        Assert.Equal(("PILOT BOAT", 50, 12u, 3u), (type19.AisType19Data.Name, type19.AisType19Data.ShipType, type19.AisType19Data.DimensionToBow, type19.AisType19Data.DimensionToStern));

        var type21 = Assert.IsType<AisType21DataReceivedEvent>(Parse(Ais(Bits((21, 6), (0, 2), (992351000, 30), (1, 5)) + Name("CARDINAL N") + Bits((0, 1), Lon(1.25), Lat(51.5), (1, 9), (1, 9), (1, 6), (1, 6), (0, 4), (40, 6), (0, 14)))));
        Assert.Equal(("CARDINAL N", 1.25, 51.5), (type21.AisType21Data.Name, type21.AisType21Data.Longitude, type21.AisType21Data.Latitude));

        // Unusable positions and MMSIs are dropped.
        Assert.Null(Parse(Ais(Bits((1, 6), (0, 2), (235000001, 30), (0, 4), (0, 8), (0, 10), (0, 1), (108600000, 28), (54600000, 27), (0, 12), (511, 9), (60, 6), (0, 25)))));
    }

    [Fact]
    public void StaticReportsAreJoinedAndDecoded()
    {
        var type5Bits = Bits((5, 6), (0, 2), (235000001, 30), (0, 2), (9000001, 30), (0, 42)) + Name("WATCHFUL TEST") + Bits((70, 8), (20, 9), (10, 9), (5, 6), (5, 6), (1, 4), (0, 20), (50, 8), (0, 120), (0, 2));
        var payload = NmeaFunctions.mk_ais(type5Bits, 2, 1, "", "A");
        // Sequence id 7 ties the two parts together. The payload is split after 40 characters, and
        // the last part carries 2 fill bits.
        var first = Sentence($"AIVDM,2,1,7,A,{payload[..40]},0");
        var second = Sentence($"AIVDM,2,2,7,A,{payload[40..]},2");

        // The first part alone gives no event; the joined message comes with the second part.
        Assert.Null(Parse(first));
        var type5 = Assert.IsType<AisType05DataReceivedEvent>(Parse(second));
        Assert.Equal(("WATCHFUL TEST", 70, 20u, 10u, 5u, 5u), (type5.AisType05Data.Name, type5.AisType05Data.ShipType, type5.AisType05Data.DimensionToBow, type5.AisType05Data.DimensionToStern, type5.AisType05Data.DimensionToPort, type5.AisType05Data.DimensionToStarboard));
        // A second part on its own is not a message.
        Assert.Null(Parse(second));

        // Type 24 part number 0 carries the name; part number 1 carries the ship type and
        // dimensions.
        var partA = Assert.IsType<AisType24Part0DataReceivedEvent>(Parse(Ais(Bits((24, 6), (0, 2), (235000004, 30), (0, 2)) + Name("DINGHY"))));
        Assert.Equal("DINGHY", partA.AisType24Part0Data.Name);
        var partB = Assert.IsType<AisType24Part1DataReceivedEvent>(Parse(Ais(Bits((24, 6), (0, 2), (235000004, 30), (1, 2), (37, 8), (0, 42), (0, 42), (4, 9), (2, 9), (1, 6), (1, 6), (0, 6)))));
        Assert.Equal((37, 4u, 2u), (partB.AisType24Part1Data.ShipType, partB.AisType24Part1Data.DimensionToBow, partB.AisType24Part1Data.DimensionToStern));
    }

    [Fact]
    public void RadarCompassAndGpsSentencesAreDecoded()
    {
        var ttm = Assert.IsType<TTMArpaDataReceivedEvent>(Parse(Sentence("RATTM,07,1.5,045.0,T,10.0,270.0,T,0.2,5.0,N,TGT07,T,,101010,A")));
        Assert.Equal((7u, 1.5, 45.0, 270.0), (ttm.TTMData.TargetNumber, ttm.TTMData.TargetDistance, ttm.TTMData.BearingFromOwnVessel, ttm.TTMData.CourseOverGround));
        // The same target with status L instead of T gives no event.
        Assert.Null(Parse(Sentence("RATTM,07,1.5,045.0,T,10.0,270.0,T,0.2,5.0,N,TGT07,L,,101010,A")));

        // 5033.000 N is 50 degrees 33 minutes, 50.55. 00112.000 W is 1 degree 12 minutes, negated
        // to -1.2.
        var tll = Assert.IsType<TLLArpaDataReceivedEvent>(Parse(Sentence("RATLL,03,5033.000,N,00112.000,W,TGT03,101010.00,T,")));
        Assert.Equal(50.55, tll.tllData.Latitude, 6);
        Assert.Equal(-1.2, tll.tllData.Longitude, 6);

        var hdt = Assert.IsType<CompassDataReceivedEvent>(Parse(Sentence("HEHDT,123.4,T")));
        // A heading of 123.4 is kept as the whole number 123.
        Assert.Equal(123u, hdt.CompassData.TrueHeading);

        var gga = Assert.IsType<GgaDataReceivedEvent>(Parse(Sentence("GPGGA,101010.00,5033.000,N,00112.000,W,1,08,0.9,10.0,M,47.0,M,,")));
        Assert.Equal((50.55, -1.2), (Math.Round(gga.GgaData.Latitude, 6), Math.Round(gga.GgaData.Longitude, 6)));
        // Fix quality 0 means no fix, so this GGA sentence gives no event.
        Assert.Null(Parse(Sentence("GPGGA,101010.00,5033.000,N,00112.000,W,0,00,,,M,,M,,")));

        var rmc = Assert.IsType<RmcDataReceivedEvent>(Parse(Sentence("GPRMC,101010.00,A,3330.000,S,15100.000,E,10.5,90.0,131226,,,A")));
        Assert.Equal((-33.5, 151.0, 10.5, 90.0), (Math.Round(rmc.RmcData.Latitude, 6), Math.Round(rmc.RmcData.Longitude, 6), rmc.RmcData.SpeedOverGround, rmc.RmcData.CourseOverGround));
        // Status V marks an invalid RMC fix, which is dropped like the GGA sentence without a fix.
        Assert.Null(Parse(Sentence("GPRMC,101010.00,V,,,,,,,131226,,,N")));

        var gll = Assert.IsType<GLLDataReceivedEvent>(Parse(Sentence("GPGLL,5033.000,N,00112.000,W,101010.00,A,A")));
        Assert.Equal(50.55, gll.GLLData.Latitude, 6);
        Assert.Null(Parse(Sentence("GPXTE,A,A,0.1,L,N")));
    }

    [Fact]
    public void ChecksumsAreChecked()
    {
        var sentence = Sentence("GPGLL,5033.000,N,00112.000,W,101010.00,A,A");
        Assert.True(ValidationsHelper.IsChecksumCorrect(sentence));
        Assert.False(ValidationsHelper.IsChecksumCorrect(sentence.Replace("5033", "5034")));
        // Cutting the last three characters removes the '*' and both checksum digits.
        Assert.False(ValidationsHelper.IsChecksumCorrect(sentence[..^3]));
        Assert.False(ValidationsHelper.IsChecksumCorrect("GPGLL,5033.000*00"));
    }
}
