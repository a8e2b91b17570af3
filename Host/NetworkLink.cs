using System.Collections;
using System.Reflection;
using System.Threading;
using CyroNix;
using CyroNix.Networking;

namespace JalnoVik.Host
{
    /// <summary>
    /// What the device waits for on the network manager's TCP link, as it waits for web requests:
    /// a connect under way, requests without their reply, and received messages not yet handled.
    /// The manager's state is read through its public members (Initialized, IsError, isConnected);
    /// what it has sent and received is held only in its private lists, which nothing public
    /// tells, so those two are read by reflection. A frame waits up to 20 ms of wall time for the
    /// connect or a reply to arrive.
    /// </summary>
    public static class NetworkLink
    {
        private const int WaitMilliseconds = 20;
        private static readonly FieldInfo Sent = typeof(QualetraNetworkManager).GetField("networkMessageList", BindingFlags.Instance | BindingFlags.NonPublic);
        private static readonly FieldInfo Received = typeof(QualetraNetworkManager).GetField("networkDataList", BindingFlags.Instance | BindingFlags.NonPublic);

        public static bool Awaiting()
        {
            QualetraNetworkManager manager = Made.Current;
            if (manager == null || QualetraNetworkManager.IsError)
                return false;
            if (!QualetraNetworkManager.Initialized)
            {
                // A frame waits a little for the connect in wall time, as a real one would last.
                SpinWait.SpinUntil(() => manager.isConnected || QualetraNetworkManager.IsError, WaitMilliseconds);
                return true;
            }
            ICollection sent = (ICollection)Sent.GetValue(manager);
            ICollection received = (ICollection)Received.GetValue(manager);
            if (manager.isConnected && sent.Count > 0 && received.Count == 0)
                SpinWait.SpinUntil(() => received.Count > 0, WaitMilliseconds);
            return manager.isConnected && (sent.Count > 0 || received.Count > 0);
        }

        /// <summary>
        /// The manager the framework has made, as the managers' base class keeps it for its
        /// subclasses (QualetraNetworkManager.Instance would make one).
        /// </summary>
        private abstract class Made : Manager<QualetraNetworkManager>
        {
            public static QualetraNetworkManager Current
            {
                get { return instance; }
            }
        }
    }
}
