/*
 * Tests the dlnet scanner and address helpers on loopback addresses. One test starts a background
 * scan, polls until it stops and checks the hosts it found; the other checks text/byte conversion
 * and the broadcast calculation.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading;
using VALVABEX.AlraBex;
using Xunit;

namespace AlraBex.Tests
{
    public class DlnetTests
    {
        [Fact]
        public void ScanFindsLoopbackHosts()
        {
            dlnet.Scan("127.0.0.1", 4);

            Stopwatch sw = Stopwatch.StartNew();
            while (dlnet.Running && sw.Elapsed < TimeSpan.FromSeconds(20)) Thread.Sleep(20);

            Assert.False(dlnet.Running);
            Assert.Equal(dlnet.SCAN_THREADS, dlnet.FinishCount);
            Assert.Equal(4, dlnet.ScanPointer);
            // Only the first ScanPointer entries are treated as results, and sorting makes the
            // check independent of entry order.
            dlnet.ScanList[] found = dlnet.ListScan.Take(dlnet.ScanPointer).OrderBy(s => s.IPAddress).ToArray();
            Assert.Equal(new[] { "127.0.0.1", "127.0.0.2", "127.0.0.3", "127.0.0.4" }, found.Select(s => s.IPAddress));
            Assert.Equal(new[] { "1", "2", "3", "4" }, found.Select(s => s.Progressive).OrderBy(p => p));
            Assert.Equal("localhost", found[0].Name);
            Assert.All(found, s => Assert.Equal("", s.MAC));
        }

        [Fact]
        public void AddressesConvertBetweenTextAndBytes()
        {
            Assert.Equal(new byte[] { 127, 0, 10, 20 }, dlnet.ConvertIPAddressToBytes("127.0.10.20"));
            // A part above 255 is no address.
            Assert.Throws<FormatException>(() => dlnet.ConvertIPAddressToBytes("127.300.1.2"));
            Assert.Equal("127.0.10.20", dlnet.ConvertIPAddress(new byte[] { 127, 0, 10, 20 }));
            Assert.Equal(IPAddress.Parse("127.0.15.255"), dlnet.GetBroadcastAddress(IPAddress.Parse("127.0.10.20"), IPAddress.Parse("255.255.240.0")));
        }
    }
}
