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
    /// Read from the manager's own state; a frame waits up to 20 ms of wall time for the connect or
    /// a reply to arrive.
    /// </summary>
    public static class NetworkLink
    {
        private const int WaitMilliseconds = 20;
        private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.FlattenHierarchy;
        private static readonly FieldInfo Instance = typeof(Manager<QualetraNetworkManager>).GetField("instance", Fields);
        private static readonly FieldInfo InitializedField = typeof(Manager<QualetraNetworkManager>).GetField("initialized", Fields);
        private static readonly FieldInfo ErrorField = typeof(Manager<QualetraNetworkManager>).GetField("isError", Fields);
        private static readonly FieldInfo Link = typeof(QualetraNetworkManager).GetField("tcpConnection", Fields);
        private static readonly FieldInfo Sent = typeof(QualetraNetworkManager).GetField("networkMessageList", Fields);
        private static readonly FieldInfo Received = typeof(QualetraNetworkManager).GetField("networkDataList", Fields);

        public static bool Awaiting()
        {
            QualetraNetworkManager manager = (QualetraNetworkManager)Instance.GetValue(null);
            if (manager == null || Link.GetValue(manager) == null || (bool)ErrorField.GetValue(manager))
                return false;
            if (!(bool)InitializedField.GetValue(manager))
            {
                // A frame waits a little for the connect in wall time, as a real one would last.
                SpinWait.SpinUntil(() => manager.isConnected || (bool)ErrorField.GetValue(manager), WaitMilliseconds);
                return true;
            }
            ICollection sent = (ICollection)Sent.GetValue(manager);
            ICollection received = (ICollection)Received.GetValue(manager);
            if (manager.isConnected && sent.Count > 0 && received.Count == 0)
                SpinWait.SpinUntil(() => received.Count > 0, WaitMilliseconds);
            return manager.isConnected && (sent.Count > 0 || received.Count > 0);
        }
    }
}
