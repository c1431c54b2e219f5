using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Makes the channel to the application server, whose endpoint is direccion + "/" + bd.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string direccion, string bd)
        {
            // The contract requires a session, which NetTcpBinding gives.
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            Channel = new ChannelFactory<T>(binding, new EndpointAddress(direccion + "/" + bd)).CreateChannel();
        }
    }
}
