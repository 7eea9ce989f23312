// Stand-in for the application server that KRlTrinv forwards its calls to. It hosts
// ServiceReference.IKRlTrinvWCF over net.tcp, one service instance per session, and computes
// every answer from the call's arguments and the session's state. It runs no SQL: the data
// packets of the providers are kept in memory.
namespace KRlTrinvBD.AppServer
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.ServiceModel;
    using System.Threading;
    using KRlTrinvBD.ServiceReference;

    public class AppServerHost : ServiceHost
    {
        /// <summary>How many logins this host has accepted.</summary>
        public int Logins;
        /// <summary>One data packet per provider name, shared by all sessions.</summary>
        public readonly SortedDictionary<string, byte[]> Packets = new SortedDictionary<string, byte[]>();

        public AppServerHost(string address, double idleSeconds) : base(typeof(AppService))
        {
            this.IdleLimit = TimeSpan.FromSeconds(idleSeconds);
            this.AddServiceEndpoint(typeof(IKRlTrinvWCF), new NetTcpBinding(SecurityMode.None), address);
        }

        public TimeSpan IdleLimit { get; private set; }

        /// <summary>Usage: AppServer.exe net.tcp://127.0.0.1:PORT/folder/Service IDLE_SECONDS</summary>
        public static void Main(string[] args)
        {
            AppServerHost host = new AppServerHost(args[0], double.Parse(args[1], CultureInfo.InvariantCulture));
            host.Open();
            Console.WriteLine("Listening on " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppService : IKRlTrinvWCF
    {
        private DateTime lastCall = DateTime.Now;
        private string company = "";
        private string program = "";

        /// <summary>
        /// Every call starts here. A session idle past the host's limit is dropped instead of
        /// answered, as the real server's inactivity timeout does.
        /// </summary>
        private AppServerHost Host()
        {
            AppServerHost host = (AppServerHost)OperationContext.Current.Host;
            DateTime now = DateTime.Now;
            if (now - this.lastCall > host.IdleLimit)
            {
                OperationContext.Current.Channel.Abort();
                throw new CommunicationObjectAbortedException("Session idle for " + (now - this.lastCall));
            }
            this.lastCall = now;
            return host;
        }

        private byte[] Packet(string providerName)
        {
            AppServerHost host = this.Host();
            lock (host.Packets)
            {
                byte[] packet;
                if (!host.Packets.TryGetValue(providerName, out packet))
                    throw new FaultException("Proveedor desconocido: " + providerName);
                return packet;
            }
        }

        private static string Describe(params object[] values)
        {
            return "{" + string.Join(",", values.Select(v => "'" + v + "'")) + "}";
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            AppServerHost host = this.Host();
            lock (host.Packets) host.Packets[ProviderName] = (byte[])Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            byte[] packet = this.Packet(ProviderName);
            RecsOut = packet.Length;
            OwnerData = ProviderName + Describe(Params);
            return packet;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            this.Packet(ProviderName);
            return ProviderName + Describe(Data);
        }

        public object AS_GetProviderNames()
        {
            AppServerHost host = this.Host();
            lock (host.Packets) return string.Join(",", host.Packets.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            this.Packet(ProviderName);
            return ProviderName + Describe(OwnerData);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            this.Packet(ProviderName);
            return ProviderName + Describe(Row, RequestType, OwnerData);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            this.Packet(ProviderName);
            OwnerData = ProviderName + Describe(CommandText, Params);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            AppServerHost host = this.Host();
            string user = pDataIN.Length > 0 ? pDataIN[0] as string : null;
            if (string.IsNullOrEmpty(user))
            {
                pDataOUT = new object[0];
                pStError = "Usuario no válido";
                return 1;
            }
            pDataOUT = new object[] { user, Interlocked.Increment(ref host.Logins) };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            this.Host();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            this.Host();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            this.Host();
            if (string.IsNullOrEmpty(pStCodProg)) throw new FaultException("Código de programa vacío");
            this.program = pStCodProg;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            this.Host();
            pDataOUT = pArrPrograma.Select(code => (object)(this.company + "/" + pStTipUsua + "/" + pStCodUsua + "/" + code + "?" + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            this.Host();
            return pDataIN.Count(v => !string.IsNullOrEmpty(Convert.ToString(v)));
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            this.Host();
            this.company = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            this.Host();
            if (pDataIN.Length == 0 || string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pDataOUT = new object[0];
                pStError = "Sentencia SQL vacía";
                return 1;
            }
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }
    }
}
