/*
 * Checks the parsers that turn "address:port" and "port:baud" strings into endpoints, and the
 * description lists built from enum values.
 */
using System.Net;
using WatchfulModels.Enums;
using WatchfulModels.Utilities;

namespace WatchfulTests.Models;

public class ModelRulesTests
{
    [Fact]
    public void NetworkAddressesAcceptOnlyWellFormedEndPoints()
    {
        Assert.Equal(new IPEndPoint(IPAddress.Loopback, 10110), NetworkAddresses.CreateIPEndPoint("127.0.0.1:10110"));
        // A missing port, an octet over 255 and a signed port each throw FormatException.
        Assert.Throws<FormatException>(() => NetworkAddresses.CreateIPEndPoint("127.0.0.1"));
        Assert.Throws<FormatException>(() => NetworkAddresses.CreateIPEndPoint("300.1.1.1:80"));
        Assert.Throws<FormatException>(() => NetworkAddresses.CreateIPEndPoint("127.0.0.1:+80"));

        var serial = NetworkAddresses.CreateSerialPortConnection("/dev/ttyS0:4800");
        Assert.Equal("/dev/ttyS0", serial!.PortName);
        Assert.Equal(4800, serial.BaudRate);
        // A baud rate written with a leading zero is refused, and so is 1234 even though it is
        // well formed.
        Assert.Throws<FormatException>(() => NetworkAddresses.CreateSerialPortConnection("COM1:04800"));
        Assert.Throws<FormatException>(() => NetworkAddresses.CreateSerialPortConnection("COM1:1234"));
    }

    [Fact]
    public void DescriptionListsFollowTheEnumOrder()
    {
        var list = SeaStateExtensions.GetDescriptionList();
        // The list is indexed by the enum's integer value.
        Assert.Equal("Calm (glassy)", list[(int)SeaState.CalmGlassy]);
        Assert.Equal("Phenomenal", list[(int)SeaState.Phenomenal]);

        var directions = CardinalDirectionExtensions.GetDescriptionList(new[] { CardinalDirection.None });
        Assert.Equal(9, directions.Count);
        Assert.Equal("Unknown Direction", directions.Last());
    }
}
