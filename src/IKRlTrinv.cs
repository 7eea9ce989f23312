/*
 * Declares the COM-visible contract, under a fixed interface GUID, that KRlTrinv implements so COM
 * clients can point it at a service endpoint, log in, and call the remote operations it forwards.
 */
namespace KRlTrinvBD
{
    using System;
    using System.Runtime.InteropServices;
    using System.ServiceModel;

    [System.Runtime.InteropServices.Guid("2CBC7B3E-A852-4D1D-B10F-DD4BA0229AB4")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IKRlTrinv
    {
        /// <summary>
        /// Carpeta contenedora del archivo WcfCaller, es decir: 
        /// http://SERVIDOR:PUERTO/carpetaAppServidor
        /// </summary>
        void Set_Appserver(string folderAddress, string serviceName);
        /// <summary>
        /// Set_Appserver has to be called before this and every other member, because the
        /// implementation forwards through the channel that call creates.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
