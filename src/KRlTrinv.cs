/*
 * Exposes a remote WCF service to COM clients: each public method turns its COM-style object
 * arguments into the arrays the service contract expects, forwards the call through the channel
 * held in com, and maps service errors to COMException. Set_Appserver must run first, since it
 * builds that channel, and ProgramLogin stores its input so that InicializaServer can later
 * rebuild the channel and log in again. After a communication or timeout error, AS_ApplyUpdates,
 * AS_GetRecords and EjecutarSQL reconnect and retry once. AS_DataRequest, AS_GetProviderNames,
 * AS_GetParams and AS_RowRequest retry only after a communication error, and the remaining methods
 * report the error without retrying. Dispose closes or aborts the channel depending on its state.
 */
namespace KRlTrinvBD
{
    using System;
    using System.Runtime.InteropServices;
    using System.ServiceModel;

    /// <summary>
    /// AutoDual generates a class interface from the public members, so COM clients created through
    /// this ProgId also reach the Midas.IAppServer methods directly.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(ClassInterfaceType.AutoDual)]
    [System.Runtime.InteropServices.Guid("5A2C9985-98C5-4B7D-B51F-7DF6151A4939")]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ProgId("KRlTrinvBD.KRlTrinv")]
    public class KRlTrinv : IKRlTrinv, Midas.IAppServer, System.IDisposable
    {
        /// <summary>
        /// Service channel created by Set_Appserver and replaced on every reconnect. It is null
        /// until Set_Appserver runs, so an earlier call fails with a NullReferenceException that
        /// each method's general catch turns into a COMException.
        /// </summary>
        private ServiceReference.IKRlTrinvWCF com;
        /// <summary>
        /// Input of the last ProgramLogin call, kept so InicializaServer can repeat the same login
        /// on a new channel.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receive the output and error text of the login repeated by InicializaServer; g_Txterror
        /// becomes the COMException message when that login returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Together with g_serviceName, this keeps the arguments of the last Set_Appserver call so
        /// that a reconnect builds the channel the same way.
        /// </summary>
        private string g_folderAddress;
        private string g_serviceName;

        /// <summary>
        /// Forwards to the service and hands a null result back as DBNull.Value. The FaultException
        /// catch must stay ahead of the CommunicationException catch: FaultException derives from
        /// it and would otherwise be handled as a dropped connection and retried.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object array;
            try
            {
                array = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (array == null) return System.DBNull.Value;
                return array;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Rebuilds the channel and logs in again, then repeats the call once. An exception
                // thrown inside this handler is not caught by the sibling handlers below and
                // leaves the method unchanged.
                InicializaServer();
                object r = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (r == null) return System.DBNull.Value;
                return r;
            }
            catch (System.TimeoutException)
            {
                // A timeout gets the same single reconnect and retry as a communication error.
                InicializaServer();
                object r2 = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (r2 == null) return System.DBNull.Value;
                return r2;
            }
            catch (System.Exception ex)
            {
                // Any other error is reported with its type name joined directly to the message,
                // with no separator in between.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // Normalizes the COM arguments before the call: a null CommandText becomes an empty
            // string, and a DBNull Params becomes an empty string so that it is wrapped below like
            // any single value.
            if (CommandText == null) CommandText = "";
            if (Params is System.DBNull) Params = "";
            object[] sParam;
            // The contract takes object[] by reference, so a non-array value is wrapped in a
            // one-element array; for example, Params = 5 gives {5}, and a DBNull Params gives an
            // array holding one empty string.
            if (Params is object[]) sParam = (object[])Params;
            else
            {
                sParam = new object[1];
                sParam[0] = Params;
            }
            try
            {
                object array = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref sParam, ref OwnerData);
                // Params is reset to an empty string for the caller, and whatever the service
                // wrote back into sParam is not copied into it.
                Params = "";
                return array;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                object r = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref sParam, ref OwnerData);
                Params = "";
                return r;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                object r2 = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref sParam, ref OwnerData);
                Params = "";
                return r2;
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] par;
            // Data must be an object[] unless it is DBNull, which becomes a one-element array
            // holding an empty string. The cast runs before the try, so any other value raises
            // InvalidCastException directly instead of a COMException.
            if (!(Data is System.DBNull)) par = (object[])Data;
            else
            {
                par = new object[1];
                par[0] = "";
            }
            try
            {
                return this.com.AS_DataRequest(ProviderName, par);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Only a communication error leads to a reconnect and a single retry here.
                InicializaServer();
                return this.com.AS_DataRequest(ProviderName, par);
            }
            catch (System.TimeoutException ex)
            {
                // A timeout is not retried; the caller gets the exception type name followed
                // directly by InactivityMessage.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Same handling as AS_DataRequest: one reconnect and retry after a communication error,
        /// and the inactivity message after a timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return this.com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return this.com.AS_GetProviderNames();
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Unlike the other AS_ methods, a communication error is not retried here and becomes a
        /// COMException carrying only the exception message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                this.com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// COM activation through the ProgId needs this public parameterless constructor. The
        /// channel is not created here but later, by Set_Appserver.
        /// </summary>
        public KRlTrinv()
        {
        }

        // Inicialización del Server
        string InactivityMessage = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Rebuilds the channel from the stored address and service name, then replays the last
        /// ProgramLogin input. Only a return of 1 counts as a failed login and raises a
        /// COMException with the returned error text. A communication or timeout error during that
        /// login makes ProgramLogin return 0, so the caller's retry still goes ahead.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_folderAddress, g_serviceName);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }
    
        // Metodos de la interfase
        /// <summary>
        /// Carpeta contenedora del archivo WcfCaller, es decir: 
        /// http://SERVIDOR:PUERTO/carpetaAppServidor
        /// </summary>
        public void Set_Appserver(string folderAddress, string serviceName) 
        {
            
            this.g_folderAddress = folderAddress;
            this.g_serviceName = serviceName;
            // A new channel is created on every call. The previous one is aborted, as it may be faulted.
            if (this.com != null) ((System.ServiceModel.IClientChannel)this.com).Abort();
            // The typed channel comes from ServiceWrapper, built from the folder address and
            // service name. The casts to IClientChannel above and in Dispose rely on this channel
            // object implementing that interface.
            this.com = new KactusDiscovery.ServiceWrapper<ServiceReference.IKRlTrinvWCF>(folderAddress,serviceName).Channel;
        }


        /// <summary>
        /// Returns the service's login result code. Communication and timeout errors are not
        /// thrown: they return 0, set p_data_out to the integer 0 and put the exception message in
        /// p_txtError, so a 0 can also mean a transport failure.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored first so that InicializaServer replays this input on reconnect. A
                // non-array value fails the cast on the next line and ends in the general catch as
                // a COMException.
                this.g_data_in = p_data_in;
                object[] data = (object[])p_data_in; 
                object[] oParam;
                int a = this.com.ProgramLogin(data, out oParam, out p_txtError); 
                p_data_out = oParam;
                return a;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                p_data_out = 0; p_txtError = ex.Message;
                return 0;
            }
            catch (System.TimeoutException ex)
            {
                p_data_out = 0; p_txtError = ex.Message;
                return 0;
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] mPDataIN;
            // DBNull input becomes a one-element array holding an empty string. Any other input
            // must be object[]; because this cast sits outside the try, a wrong type throws
            // InvalidCastException directly.
            if (pDataIN is System.DBNull)
            {
                mPDataIN = new object[1];
                mPDataIN[0] = "";
            }
            else mPDataIN = (object[])pDataIN;
            try
            {
                object[] oParam; int a = this.com.Generic(mPDataIN, out oParam); pDataOUT = oParam; return a;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // No retry here: communication and timeout errors both become a COMException with
                // the exception type name followed by InactivityMessage.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Returns the server's DateTime with no retry on any error. From here on, the non-fault
        /// handlers join the type name to the message with two spaces.
        /// </summary>
        public System.DateTime BuscarFechaServidor()
        {
            try
            {
                return this.com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                this.com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The program array must be object[]; this cast is inside the try, so a wrong type reaches
        /// the general catch as a COMException. The service's output array is passed back through
        /// pDataOUT.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] arrPrograma = (object[])pArrPrograma;
                object[] oParam;
                this.com.BuscarPathProgramaArreglo(arrPrograma,
                    pStParams,
                    pStTipUsua,
                    pStCodUsua,out oParam); 
                pDataOUT = oParam;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer result unchanged. A non-array input ends in the general
        /// catch.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] mPDataIN = (object[])pDataIN;
                return this.com.GenerarRMT(mPDataIN);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Passes the array on and returns nothing; errors follow the same no-retry mapping as
        /// GenerarRMT.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] mPDataIN = (object[])pDataIN;
                this.com.AsignaEmpresa(mPDataIN);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The only non-AS_ method that reconnects: communication and timeout errors each trigger
        /// one reconnect and retry, and the retry's result and outputs replace those of the failed
        /// attempt.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] mPDataIN = (object[])pDataIN;
                object[] oParam;
                int a = this.com.EjecutarSQL(mPDataIN, out oParam, out pStError); 
                pDataOUT = oParam;
                return a;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                //:::::::::::::::::::::::::::::::: Se reintenta crear el servidor ::::::::::::::::::
                InicializaServer();
                // mPDataIN from the try block is out of scope in this handler, so the input is
                // cast again.
                object[] mPDataIN = (object[])pDataIN;
                object[] oParam;
                int a = this.com.EjecutarSQL(mPDataIN, out oParam, out pStError);
                pDataOUT = oParam;
                return a;
            }
            catch (System.TimeoutException)
            {
                //:::::::::::::::::::::::::::::::: Se reintenta crear el servidor ::::::::::::::::::
                InicializaServer();
                object[] mPDataIN = (object[])pDataIN;
                object[] oParam;
                int a = this.com.EjecutarSQL(mPDataIN, out oParam, out pStError);
                pDataOUT = oParam;
                return a;
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Closes the channel gracefully while it is usable and aborts it when faulted. Nothing
        /// happens if Set_Appserver was never called.
        /// </summary>
        public void Dispose()
        {
            if (this.com != null)
            {
                // The IClientChannel is Faulted if an unexpected exception occurred.
                if (((System.ServiceModel.IClientChannel)this.com).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    // Only abort since calling Close on a channel in the Faulted state
                    // has the potential to throw an exception.
                    ((System.ServiceModel.IClientChannel)this.com).Abort();
                } 
                else
                {
                    ((System.ServiceModel.ICommunicationObject)(this.com)).Close();
                }
            }
        }
    
    }
}
