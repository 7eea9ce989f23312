namespace KactusDiscovery
{
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    /// <summary>
    /// Opens a session channel of contract T to the service named serviceName inside the folder
    /// at folderAddress (http://SERVIDOR:PUERTO/carpetaAppServidor, or a net.tcp:// address).
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string folderAddress, string serviceName)
        {
            EndpointAddress address = new EndpointAddress(folderAddress + "/" + serviceName);
            // The contract requires a session: net.tcp carries one, http needs a reliable session.
            Binding binding = address.Uri.Scheme == Uri.UriSchemeNetTcp
                ? (Binding)new NetTcpBinding(SecurityMode.None)
                : new WSHttpBinding(SecurityMode.None, true);
            this.Channel = new ChannelFactory<T>(binding, address).CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
