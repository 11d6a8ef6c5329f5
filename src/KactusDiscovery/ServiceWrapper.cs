// KactusDiscovery: opens the WCF channel of a contract to the Kactus application server at net.tcp://server/service, with transport security (Windows credentials).
namespace KactusDiscovery
{
    using System.ServiceModel;

    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string server, string service)
        {
            // server is host:port. The binding's security mode must match the host's, or the
            // channel cannot connect.
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport), new EndpointAddress("net.tcp://" + server + "/" + service));
            Channel = factory.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
