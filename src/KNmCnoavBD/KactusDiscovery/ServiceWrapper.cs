using System.ServiceModel;

namespace KactusDiscovery
{
    //Canal WCF (net.tcp) hacia el servidor de aplicaciones pStServidor en el puerto pStPuerto
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string pStServidor, string pStPuerto)
        {
            // SecurityMode.Transport must match the server's binding, or the channel cannot
            // connect.
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport),
                new EndpointAddress("net.tcp://" + pStServidor + ":" + pStPuerto + "/"));
            // A WCF channel connects on its first call, not here.
            Channel = factory.CreateChannel();
        }
    }
}
