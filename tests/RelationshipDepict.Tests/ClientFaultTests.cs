using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Miverio.IA.Client.Common;
using Xunit;

namespace RelationshipDepict.Tests
{
    /// <summary>
    /// Client-side helpers (001, 009, 010, 003, 018, 002, 006, 021, 014) whose paths run without WPF.
    /// </summary>
    public class ClientFaultTests
    {
        [Fact]
        public void InternalIpIsTheFirstIpv4AddressInAdapterOrder()
        {
            var first = NetworkInterface.GetAllNetworkInterfaces()
                .SelectMany(a => a.GetIPProperties().UnicastAddresses)
                .Select(u => u.Address)
                .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);

            Assert.Equal(first, new ComputerInfo().GetInternalIP());
        }
    }
}
