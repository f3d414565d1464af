/*
 * Lets COM clients reach a WCF application service through a single object: each method passes its
 * arguments to the channel held in com and turns service exceptions into COMException so the
 * caller sees a COM error. Set_Appserver must run before any other call, since it creates that
 * channel, and ProgramLogin records the login data that InicializaServer replays. On a
 * CommunicationException, and for some methods a TimeoutException, the proxy rebuilds the channel,
 * logs in again with the stored data and retries the call once; the other methods report the
 * inactivity message instead. Dispose closes or aborts the channel.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Midas;

using KactusDiscovery;

namespace KNmCnoavBD
{
    /// <summary>
    /// The fixed Guid and ProgId identify this class to COM clients, and AutoDual exposes its
    /// public methods through a dual class interface usable with both early and late binding.
    /// </summary>
    [Guid("222743EE-60BF-43E3-A6D8-D27A822893F0")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KNmCnoavBD.KNmCnoav")]
    public class AppServerProxy : IAppServerProxy, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Channel to the remote service; null until Set_Appserver runs and replaced on each
        /// reconnect, so a call made before Set_Appserver fails with a NullReferenceException that
        /// the catch blocks wrap as a COMException.
        /// </summary>
        private ServiceReference.IAppServerService com;

        //Constructor
        public AppServerProxy()
        {
            
        }

        /// <summary>
        /// Sends the delta to the service and returns its result, with ErrorCount and OwnerData
        /// coming back through out and ref. On a lost or timed-out channel it reconnects and calls
        /// once more; that retry sits inside a catch block, so a second failure reaches the caller
        /// as the raw exception rather than a COMException.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName,object Delta,int MaxErrors, out int ErrorCount,ref object OwnerData)	
        {
            //Actualizar los cambios en los datos
            try 
            {
                object vResultado = com.AS_ApplyUpdates(ProviderName,Delta,MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is replaced by DBNull.Value so a COM client receives a null
                // variant rather than an empty object reference.
                if (vResultado == null)
                { vResultado = DBNull.Value; }

                return vResultado;
            }
            catch (System.ServiceModel.FaultException e)
            {
                // Fault text from the service is passed on unchanged as the COM error message.
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // InicializaServer rebuilds the channel and replays the stored login, throwing a
                // COMException only if that login returns 1.
                InicializaServer();
                object vResultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (vResultado == null)
                { vResultado = DBNull.Value; }

                return vResultado;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object vResultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (vResultado == null)
                { vResultado = DBNull.Value; }

                return vResultado;
            }
            catch (Exception e)
            {
                // The message is the exception type name joined directly to its text with no
                // separator, e.g. "System.InvalidCastException" immediately followed by the
                // message.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Turns the COM arguments into the array form the service contract needs, then fetches
        /// records, reconnecting and retrying once on a communication failure or timeout.
        /// </summary>
        public object AS_GetRecords(string ProviderName,int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";

            // A null variant for Params becomes an empty string, which the next step wraps as the
            // one-element array [""].
            if (Params is System.DBNull)
                Params = "";

            object[] pNuevo_Params;
            // An object[] is sent as is; any other single value is wrapped, so Params = 5 is sent
            // as [5].
            if(Params is object[] && !(Params is System.DBNull))
                pNuevo_Params = (object[])Params;
            else
            {
                pNuevo_Params = new Object[1];
                pNuevo_Params[0] = Params;
            }

            try
            {
                object vResultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pNuevo_Params, ref OwnerData);

                // Params is reset to an empty string after the call, so anything the service
                // writes back into pNuevo_Params does not reach the caller.
                Params = "";

                return vResultado;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object vResultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pNuevo_Params, ref OwnerData);
                Params = "";
                return vResultado;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object vResultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pNuevo_Params, ref OwnerData);
                Params = "";
                return vResultado;
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Data must be an object[] or DBNull, and DBNull is sent as [""]. The cast runs before the
        /// try block, so any other type raises an InvalidCastException that is not turned into a
        /// COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] pNuevo_Data;
            if (!(Data is System.DBNull))
                pNuevo_Data = (object[])Data;
            else
            {
                pNuevo_Data = new Object[1];
                pNuevo_Data[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, pNuevo_Data);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, pNuevo_Data);
            }
            catch (TimeoutException e)
            {
                // Unlike AS_ApplyUpdates and AS_GetRecords, a timeout here is not retried; the
                // caller gets the type name followed by the inactivity message.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Returns the provider names listed by the service, with a single reconnect and retry on a
        /// communication failure.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// OwnerData travels both ways; a communication failure triggers one reconnect and retry,
        /// while a timeout is reported without one.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row,int RequestType, ref object OwnerData)
        {
            //Regresa un solo renglon de datos
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// No reconnect happens here: communication failures and timeouts both become
        /// COMExceptions, so the channel stays as it is until Set_Appserver or a retrying method
        /// rebuilds it.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText,ref object Params,ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Text appended to COMException messages for timeouts and, in the methods without a retry,
        /// for communication errors.
        /// </summary>
        private string MensajeInactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Last login input, saved by ProgramLogin so InicializaServer can replay it; g_data_out
        /// and g_Txterror receive the replayed login's results.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Server and port from the last Set_Appserver call, reused by InicializaServer to rebuild
        /// the channel.
        /// </summary>
        private string g_Servidor;
        private string g_Puerto;

        /// <summary>
        /// Called only from catch blocks. It recreates the channel with the saved server and port,
        /// then logs in again with the saved data. ProgramLogin returns 0 instead of throwing on a
        /// communication failure or timeout, so in that case nothing is raised here and the
        /// caller's retry runs on the new channel.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_Servidor, g_Puerto);
            // A return of 1 counts as a failed login, and its error text becomes the COM error
            // message.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
        }

        public void Set_Appserver(string pStServidor, string pStPuerto)
        {
            g_Servidor = pStServidor;
            g_Puerto = pStPuerto;

            // The values are stored before the channel is built so that a later reconnect can
            // reuse them.
            com = new ServiceWrapper<ServiceReference.IAppServerService>(pStServidor, pStPuerto).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Saves p_data_in for later reconnects before anything else, then casts it to object[], so
        /// a non-array ends in the COMException branch. Communication errors and timeouts do not
        /// throw: the method returns 0, with the exception message in p_txtError and p_data_out set
        /// to 0.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;

                object[] pData = (object[])p_data_in;
                object[] pDatOUT;
                int pInE = com.ProgramLogin(pData, out pDatOUT, out p_txtError);
                p_data_out = pDatOUT;
                return pInE;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
        }

        /// <summary>
        /// DBNull input is sent as [""], and any other input must be an object[]; that cast runs
        /// outside the try block. There is no retry, and both communication errors and timeouts are
        /// reported with the inactivity message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pData;
            if (pDataIN is System.DBNull)
            {
                pData = new object[1];
                pData[0] = "";
            }
            else
                pData = (object[])pDataIN;
            
            try
            {
                object[] pDatOUT;
                int pInE = com.Generic(pData, out pDatOUT);
                pDataOUT = pDatOUT;

                return pInE;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Reads the server's date. This method and the next four separate the type name from the
        /// message with two spaces and never retry.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try block, so a value that is not an object[] surfaces as
                // a COMException naming System.InvalidCastException.
                object[] pArrProg = (object[])pArrPrograma;

                object[] pDatOUT;
                com.BuscarPathProgramaArreglo(pArrProg, pStParams, pStTipUsua, pStCodUsua, out pDatOUT);
                pDataOUT = pDatOUT;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] pData = (object[])pDataIN;
                return com.GenerarRMT(pData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] pData = (object[])pDataIN;
                com.AsignaEmpresa(pData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Runs an SQL request on the service and returns its status with the output array and
        /// error text. Communication failures and timeouts both trigger one reconnect and retry,
        /// which casts pDataIN again because the try block's variables are out of scope in the
        /// catch.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] pData = (object[])pDataIN;
                object[] pDatOUT;
                int pInE = com.EjecutarSQL(pData, out pDatOUT, out pStError);
                pDataOUT = pDatOUT;
                return pInE;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object[] pData = (object[])pDataIN;
                object[] pDatOUT;
                int pInE = com.EjecutarSQL(pData, out pDatOUT, out pStError);
                pDataOUT = pDatOUT;
                return pInE;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] pData = (object[])pDataIN;
                object[] pDatOUT;
                int pInE = com.EjecutarSQL(pData, out pDatOUT, out pStError);
                pDataOUT = pDatOUT;
                return pInE;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        //IDisposable 
        public void Dispose()
        {
            // A faulted WCF channel has to be aborted, because Close on a faulted channel throws;
            // a healthy one is closed so the session ends in order. The cast requires the channel
            // from ServiceWrapper to implement IClientChannel.
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }
        }
    }
}
