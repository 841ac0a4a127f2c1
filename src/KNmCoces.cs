/*
 * Exposes a remote WCF gateway to COM clients. KNmCoces forwards each call from its own interface
 * and from Midas.IAppServer through one session channel held in com. On the way in it turns COM
 * values such as DBNull into the arrays the contract expects, and on the way out it turns failures
 * into COMException. Set_Appserver must run first, because it builds the channel and saves the
 * host and port. ProgramLogin then saves its input, so that InicializaServer can rebuild the
 * channel and log in again with the same data; several methods use that path to repeat a call once
 * after a broken link. Dispose closes or aborts the channel.
 */
using System;
using System.Runtime.InteropServices;
using KactusDiscovery;
using System.ServiceModel;
#region "servicios"
using KNmCocesBD.ServiceReference;
#endregion



namespace KNmCocesBD
{
    /// <summary>
    /// COM contract for the gateway's own operations. Its fixed Guid identifies it to COM clients,
    /// so changing the Guid or reordering members breaks clients that bind to the interface early.
    /// </summary>
    [ComVisible(true)]
    [Guid("E06D3173-6E15-43AB-8FC4-55A3BB017F8E")]
    public interface IKNmCoces
    {
		void Set_Appserver(string servidor, string puerto);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
		int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
    /// <summary>
    /// AutoDual exposes the class members to COM through both IDispatch and a vtable, and the
    /// ProgId lets late-bound clients create it by name. A call made before Set_Appserver meets a
    /// null channel, and the NullReferenceException ends as a COMException from the last catch
    /// clause.
    /// </summary>
    [ComVisible(true)]
    [ClassInterfaceAttribute(ClassInterfaceType.AutoDual)]
    [GuidAttribute("ECA71CFB-A6CC-47FD-B221-841F0C0D2195")]
    [ProgId("KNmCocesBD.KNmCoces")]
    public class KNmCoces : IKNmCoces, Midas.IAppServer, IDisposable
    {
        #region "conexión del WCF"        
        /// <summary>
        /// Session channel to the gateway, replaced by each Set_Appserver call. WCF channel proxies
        /// implement IClientChannel, which is why the casts to it for Abort, Close and State work.
        /// </summary>
        IGatewayService com;

        /// <summary>
        /// Inactivity message telling the user to sign in again, appended after the exception type
        /// name for link and timeout errors.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Login input plus the last login output and error. They are kept so InicializaServer can
        /// replay the same login after a reconnect, and each replay overwrites g_data_out and
        /// g_Txterror.
        /// </summary>
        object g_data_in;
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Host and port from the last Set_Appserver call, reused when InicializaServer rebuilds
        /// the channel.
        /// </summary>
        string g_servidor;
        string g_puerto;

        #endregion
        #region "MIDAS"

        /// <summary>
        /// Rebuilds the channel from the saved host and port, then replays the saved login. Only a
        /// result of 1 raises, with the error text the service returned. Callers run it inside
        /// their catch clauses, so anything it throws leaves them without passing through their
        /// later clauses.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_servidor, g_puerto);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// The catch clause for a broken link reconnects, logs in again and repeats the call once.
        /// The repeated call sits inside a catch clause, so its exceptions are not converted by the
        /// clauses that follow. A timeout reconnects and logs in again but does not repeat the
        /// call, as the server may already have applied the delta.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // Clause order matters here. FaultException derives from CommunicationException, so it
            // must be caught first; otherwise a fault raised by the service would be taken as a
            // broken link and the update repeated.
            try
            {
                object data = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, so the COM caller receives a null variant
                // instead of an empty one.
                if (data == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return data;
                }
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                object data = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (data == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return data;
                }
            }
            catch (TimeoutException e)
            {
                InicializaServer();
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// Aborting drops the old session at once, even if it is faulted. The new channel opens a
        /// separate session, which is why InicializaServer follows this with a fresh login.
        /// </summary>
        public void Set_Appserver(string servidor, string puerto)
        {
            g_servidor = servidor;
            g_puerto = puerto;
            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }
            com = new ServiceWrapper<IGatewayService>(servidor, puerto).Channel;
        }

        /// <summary>
        /// Normalises the COM arguments to the array form the contract expects. Unlike the other
        /// forwarders, it also reconnects and repeats the call after a timeout.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null command text is sent as an empty string.
            if (CommandText == null)
            {
                CommandText = "";
            }
            // Worked cases: DBNull becomes "", which is not an array, so it is wrapped below as
            // {""}. An object[] such as {1, 2} is sent as it is, and a single value such as 5 is
            // sent as {5}.
            if (Params is DBNull)
            {
                Params = "";
            }
            object[] pArrParams;
            if (Params is object[] && !(Params is DBNull))
            {
                pArrParams = (object[])Params;
            }
            else
            {
                pArrParams = new object[1];
                pArrParams[0] = Params;
            }
            try
            {
                object data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pArrParams, ref OwnerData);
                // On success the caller's Params is reset to an empty string; the array the
                // service may pass back in pArrParams is not handed to COM.
                Params = "";
                return data;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                object data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pArrParams, ref OwnerData);
                Params = "";
                return data;
            }
            catch (TimeoutException e)
            {
                InicializaServer();
                // A timeout leads to a reconnect and a second request for the same records. An
                // error from this repeat is not converted by the clause below.
                object data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pArrParams, ref OwnerData);
                Params = "";
                return data;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] pArrData;
            // DBNull becomes {""}, and any other value is cast to object[]. The cast sits before
            // the try, so a non-array argument raises InvalidCastException without the
            // COMException wrapping below.
            if (!(Data is DBNull))
            {
                pArrData = (object[])Data;
            }
            else
            { pArrData = new object[1]; pArrData[0] = ""; }
            try
            {

                return com.AS_DataRequest(ProviderName, pArrData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, pArrData);
            }
            catch (TimeoutException e)
            {
                // A timeout is reported without reconnecting, so the next call still uses the
                // current channel.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// One reconnect and repeat after a broken link, no repeat after a timeout, and any other
        /// error becomes a COMException; AS_GetParams and AS_RowRequest follow the same pattern.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Row and RequestType go to the service unchanged, with no DBNull or array conversion as
        /// in AS_DataRequest.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// A broken link is reported and not retried, and no reconnect happens here. The channel
        /// stays as it is until Set_Appserver or another method's reconnect replaces it.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// Close on a faulted channel throws, so a faulted channel is aborted instead. com keeps
        /// its reference afterwards; a later Set_Appserver aborts it and builds a new one.
        /// </summary>
        public void Dispose()
        {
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
        private void OnChannelFaulted(object sender, EventArgs e)
        {

        }

        #endregion    
        /// <summary>
        /// g_data_in is saved before the call, so even the input of a failed login becomes the data
        /// InicializaServer replays.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;

                // A null input casts to a null array. A non-array input raises
                // InvalidCastException, which the last clause turns into a COMException.
                object[] pArrDataIN = (object[])p_data_in;
                object[] pArrDataOUT;
                int resultado = com.ProgramLogin(pArrDataIN, out pArrDataOUT, out p_txtError);
                p_data_out = pArrDataOUT;
                return resultado;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Link and timeout errors return 0, with 0 in p_data_out and the message in
                // p_txtError, instead of throwing. InicializaServer treats only 1 as failure, so
                // after such a result it goes on to the caller's repeated call.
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
                throw new COMException(e.Message);
            }
        }
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pArrDataIN;
            // DBNull becomes {""}. Other values are cast before the try, as in AS_DataRequest, so
            // a non-array argument is not wrapped into a COMException.
            if (pDataIN is DBNull)
            {
                pArrDataIN = new object[1];
                pArrDataIN[0] = "";
            }
            else
            { pArrDataIN = (object[])pDataIN; }

            object[] pArrDataOUT;
            try
            {
                // No reconnect is tried here; link and timeout errors both end as a COMException
                // carrying the inactivity text.
                int resultado;
                resultado = com.Generic(pArrDataIN, out pArrDataOUT);
                pDataOUT = pArrDataOUT;
                return resultado;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// Returns the service's date and time as given. Failures are only converted, with no
        /// reconnect, and from here on the type name is separated from the text by two spaces.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        /// <summary>
        /// Forwards the code unchanged; like the forwarders after it, it converts errors without
        /// reconnecting.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                  com.ActualizarSalidas(pStCodProg);

            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // This cast is inside the try, so a non-array argument ends as a COMException from
                // the last clause, unlike the cast in Generic.
                object[] pArrProgramaIN = (object[])pArrPrograma;
                object[] pArrDataOUT;
                com.BuscarPathProgramaArreglo(pArrProgramaIN, pStParams, pStTipUsua, pStCodUsua, out pArrDataOUT);
                pDataOUT = pArrDataOUT;
                
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // The service's integer is returned as it is; no meaning is given to it here.
                object[] pArrDataIN = (object[])pDataIN;
                return com.GenerarRMT(pArrDataIN);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // Nothing is returned, so only an exception tells the caller that the call did not
                // complete.
                object[] pArrDataIN = (object[])pDataIN;
                com.AsignaEmpresa(pArrDataIN);                
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// A broken link triggers one reconnect, a fresh login and a repeated call with the same
        /// input. That repeat runs outside the clauses below. A timeout reconnects and logs in
        /// again without repeating the call, as the server may already have run it.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] pArrDataIN = (object[])pDataIN;
                object[] pArrDataOUT;
                int resultado;
                resultado = com.EjecutarSQL(pArrDataIN, out pArrDataOUT, out pStError);
                pDataOUT = pArrDataOUT;
                return resultado;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // The try block's locals are out of scope in this clause, so the input is cast
                // again for the repeated call.
                object[] pArrDataIN = (object[])pDataIN;
                object[] pArrDataOUT;
                int resultado;
                resultado = com.EjecutarSQL(pArrDataIN, out pArrDataOUT, out pStError);
                pDataOUT = pArrDataOUT;
                return resultado;
             
            }
            catch (TimeoutException e)
            {
                InicializaServer();
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
    }
}
