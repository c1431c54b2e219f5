using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Makes the channel to the application server. valueA is the server's address and valueB the
    /// database (BD); the endpoint is valueA + "/" + valueB.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            // The contract requires a session, which NetTcpBinding gives.
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            Channel = new ChannelFactory<T>(binding, new EndpointAddress(valueA + "/" + valueB)).CreateChannel();
        }
    }
}
