using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the WCF channel to the application server: NetTcp without security, which gives the
    /// session that the contract requires, to net.tcp://{valueA}:{valueB}/KNmComppWCF.
    /// </summary>
    public class ServiceWrapper<T>
    {
        /// <summary>
        /// The channel created by the constructor.
        /// </summary>
        public T Channel { get; private set; }

        /// <summary>
        /// valueA is the application server's host and valueB its port.
        /// </summary>
        public ServiceWrapper(string valueA, string valueB)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/KNmComppWCF"));
            Channel = factory.CreateChannel();
            // The factory goes with its channel, so closing or aborting the channel releases both.
            ((ICommunicationObject)Channel).Closed += (sender, e) => factory.Abort();
        }
    }
}
