// Stand-in for Xam.Plugin.Connectivity: the network state, which the host turns on and off.
namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static ConnectivityImplementation Current { get; } = new ConnectivityImplementation();
    }

    public class ConnectivityImplementation
    {
        /// <summary>
        /// True until the host turns the network off.
        /// </summary>
        public bool IsConnected { get; set; } = true;
    }
}
