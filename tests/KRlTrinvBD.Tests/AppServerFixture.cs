namespace KRlTrinvBD.Tests
{
    using System;
    using System.Net;
    using System.Net.Sockets;
    using KRlTrinvBD.AppServer;

    /// <summary>Opens the stand-in application server on a free loopback port.</summary>
    public class AppServerFixture : IDisposable
    {
        public const string Service = "KRlTrinvWCF";

        public AppServerFixture() : this(600) { }

        protected AppServerFixture(double idleSeconds)
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            this.Folder = "net.tcp://127.0.0.1:" + port + "/kactus";
            this.Host = new AppServerHost(this.Folder + "/" + Service, idleSeconds);
            this.Host.Open();
        }

        public string Folder { get; private set; }
        public AppServerHost Host { get; private set; }

        /// <summary>A KRlTrinv connected and logged in, as the Delphi client starts one.</summary>
        public KRlTrinv Connect(string user = "ana")
        {
            KRlTrinv server = new KRlTrinv();
            server.Set_Appserver(this.Folder, Service);
            object dataOut; string error;
            server.ProgramLogin(new object[] { user, "clave" }, out dataOut, out error);
            return server;
        }

        public void Dispose()
        {
            this.Host.Close();
        }
    }

    /// <summary>The stand-in with an inactivity limit short enough to wait out.</summary>
    public class IdleAppServerFixture : AppServerFixture
    {
        public const int IdleMilliseconds = 1000;

        public IdleAppServerFixture() : base(IdleMilliseconds / 1000.0) { }
    }
}
