using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a WCF channel of contract T over net.tcp, without security, to net.tcp://host:port/.
    /// The contract requires a session, which net.tcp gives; the channel is also an IClientChannel.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string host, string port)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + host + ":" + port + "/"));
            Channel = factory.CreateChannel();
        }
    }
}
