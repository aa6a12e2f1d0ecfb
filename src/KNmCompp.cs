/*
 * Exposes a COM object that passes each IAppServer and IKNmCompp call on to a WCF channel and
 * turns service errors into COMExceptions for the COM caller. Set_Appserver builds the channel and
 * must run first. ProgramLogin then logs in on that channel and keeps its input so the login can
 * be replayed. When a connection drops, AS_ApplyUpdates, AS_GetRecords, EjecutarSQL and a few
 * other AS_ calls rebuild the channel through InicializaServer, replay the login and repeat the
 * call once. The remaining calls report the inactivity text in Message instead. Dispose closes the
 * channel, or aborts it if it has faulted.
 */
using Midas;
using System;
using System.ServiceModel;

namespace KNmComppBD
{
    #region KNmComppBD
    /// <summary>
    /// AutoDual gives the class a dual class interface. COM clients can then bind early or late to
    /// every public member, including the IAppServer calls that IKNmCompp does not declare.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ProgId("KNmComppBD.KNmCompp")]
    [System.Runtime.InteropServices.Guid("A817D268-F488-4966-8EAA-1B5EC6136040")]
    public class KNmCompp : IKNmCompp, IAppServer, IDisposable
    {
        /// <summary>
        /// Channel to the remote service. It stays null until Set_Appserver runs, so any call made
        /// before that hits a NullReferenceException, which the generic handler reports as a
        /// COMException.
        /// </summary>
        KNmComppBD.ServiceReference.IAppServerService com;

        /// <summary>
        /// Last input given to ProgramLogin, kept so InicializaServer can replay the same login on
        /// a new channel. It is null until the first login.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Only receives the output of a replayed login and is not read anywhere in this class.
        /// </summary>
        object g_data_out;
        /// <summary>
        /// Error text from the replayed login; InicializaServer uses it as the COMException message
        /// when that login returns 1.
        /// </summary>
        string g_Txterror; 
        /// <summary>
        /// Connection values from the last Set_Appserver call, reused unchanged on every reconnect.
        /// </summary>
        string g_valueA;
        string g_valueB; 
        /// <summary>
        /// Fixed text telling the user the inactivity time was exceeded. It is appended after the
        /// exception type name when a call gives up on a timeout or lost connection instead of
        /// reconnecting.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// COM activation through the ProgId uses this parameterless constructor, so it creates no
        /// channel; all setup is left to Set_Appserver.
        /// </summary>
        public KNmCompp()
        {
        }

        #region  INICIALIZAR SERVER
        /// <summary>
        /// Rebuilds the channel and then replays the stored login. The order matters because a
        /// session-required contract gives the new channel a session without the earlier login. A
        /// result of 1 is raised as a COMException. Connection and timeout errors during this login
        /// also come back as 1 from ProgramLogin, so they are raised here too.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);
            // The replay sends g_data_in exactly as ProgramLogin stored it, so the new session
            // gets the same login as the old one.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Both values are stored before the channel is built, so a reconnect can reuse them. The
        /// previous channel is aborted first, so connections don't pile up.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;
            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }
            // The wrapper is built from the two stored values, and only its Channel is kept. Every
            // later call in this class goes through that channel.
            KactusDiscovery.ServiceWrapper<KNmComppBD.ServiceReference.IAppServerService> ser = new KactusDiscovery.ServiceWrapper<KNmComppBD.ServiceReference.IAppServerService>(valueA, valueB);
            com = ser.Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        #endregion

        /// <summary>
        /// Sends the delta to the service. On a lost connection or a timeout it reconnects and
        /// repeats the call once.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object res = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which COM interop hands back as a
                // null variant rather than an empty one. Both retry paths below do the same.
                if (res == null)
                    return DBNull.Value;
                else
                    return res;
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so this handler must stay
                // above the next one. A fault raised by the service is reported, not retried.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Rebuilds the channel and replays the login, then repeats the call once. Anything
                // thrown here is not caught by the sibling handlers and leaves the method as it
                // is.
                InicializaServer();
                object res = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (res == null)
                    return DBNull.Value;
                else
                    return res;
            }
            catch (TimeoutException)
            {
                // A timeout takes the same reconnect-and-repeat path as a lost connection.
                InicializaServer();
                object res = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (res == null)
                    return DBNull.Value;
                else
                    return res;
            }
            catch (Exception ex)
            {
                // Any other error is reported as its full type name followed directly by its
                // message, with no separator.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null command text is sent as an empty string.
            if (CommandText == null) { CommandText = ""; }
            // DBNull is replaced by an empty string, so the wrapping below sends it as {""}.
            if (Params == DBNull.Value)
                Params = "";
            object[] MyParams;
            // The service takes object[]. An array is passed through as it is, and any other
            // value, such as 5, becomes {5}.
            if (Params is object[])
                MyParams = (object[])Params;
            else
            {
                MyParams = new object[] { Params };
            }
            try
            {
                object res = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref MyParams, ref  OwnerData);
                // After a successful call the caller's Params is set to an empty string; the array
                // the service hands back through MyParams is not returned.
                Params = "";
                return res;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects and repeats the call with the same MyParams and CommandText prepared
                // above.
                InicializaServer();
                object res = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref MyParams, ref OwnerData);
                Params = "";
                return res;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object res = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref MyParams, ref  OwnerData);
                Params = "";
                return res;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] MyParams;
            // This conversion runs before the try, so a Data value that is not an array raises
            // InvalidCastException directly, not through the handlers. DBNull is sent as {""}.
            if (Data != DBNull.Value)
                MyParams = (object[])Data;
            else
            {
                MyParams = new object[] { "" };
            }
            try
            {
                return com.AS_DataRequest(ProviderName, MyParams);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Only a lost connection is retried here; a timeout is reported with the
                // inactivity text instead.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, MyParams);
            }
            catch (TimeoutException ex)
            {
                // The message is the exception type name followed directly by Message, with no
                // space between them.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Same error handling as AS_DataRequest: it reconnects only on a lost connection and
        /// reports timeouts.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// OwnerData travels by ref to the service, so the caller receives the value the completed
        /// call set.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref  OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Row is passed on as given, with none of the DBNull or array conversion that
        /// AS_DataRequest applies.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Nothing here is retried. Params and OwnerData come back by ref as the service set them.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Unlike the other AS_ calls, a lost connection is reported with only its message
                // and is not followed by a reconnect.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public Int32 ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast, so even an input that fails the cast becomes the value a
                // later reconnect replays.
                g_data_in = p_data_in;
                object[] p_data_inWCF = (object[])p_data_in;

                object[] p_data_outWCF;
                // The service's result is returned unchanged; InicializaServer treats 1 as a
                // failed login.
                int Resultado = com.ProgramLogin(p_data_inWCF, out p_data_outWCF, out p_txtError);
                p_data_out = p_data_outWCF;
                return Resultado;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // A lost connection or timeout is not thrown. The method returns 1 with the
                // exception message and a boxed 0 as output, the same failure code
                // InicializaServer checks for.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (Exception ex)
            {
                // Other errors, including a failed cast of p_data_in, are raised with the message
                // only, without the type name the other methods add.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pDataINWCF;
            // DBNull is sent as {""}. Any other value must already be object[], and that cast runs
            // outside the try.
            if (pDataIN is DBNull)
            {
                pDataINWCF = new object[] { "" };
            }
            else { 
                pDataINWCF = (object[])pDataIN;
            }             
            try
            {
                object[] pDataOUTWCF;
                int res = com.Generic(pDataINWCF, out pDataOUTWCF);
                pDataOUT = pDataOUTWCF;
                return res;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Generic never reconnects: a lost connection and a timeout both give the type
                // name followed by Message.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // From here on, the type name and the text are joined by two spaces, for example
                // the TimeoutException full name, two spaces, then Message. None of these calls
                // reconnects.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Sends the program code unchanged and returns nothing, so success shows only as the
        /// absence of an exception.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Servicio que buscar la ruta del programa de un arreglo de programas
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so a pArrPrograma that is not an array is reported
                // as a COMException by the last handler. pDataOUT is set only when the call
                // succeeds.
                object[] pArrProgramaWCF = (object[])pArrPrograma;
                object[] pDataOUTWCF;
                com.BuscarPathProgramaArreglo(pArrProgramaWCF, pStParams, pStTipUsua, pStCodUsua, out pDataOUTWCF);
                pDataOUT = pDataOUTWCF;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Genera el RMT de los contratos vencidos
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // Returns the service's integer unchanged; a pDataIN that is not an array ends in
                // the generic handler.
                object[] pDataINWCF = (object[])pDataIN;
                return com.GenerarRMT(pDataINWCF);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // Same conversion as GenerarRMT, but there is no result, so success shows only as
                // the absence of an exception.
                object[] paramWCF = (object[])pDataIN;
                com.AsignaEmpresa(paramWCF);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            // Declared outside the try so the reconnect handlers below can reuse them.
            object[] pDataINWCF; object[] pDataOUTWCF; int res;
            try
            {
                pDataINWCF = (object[])pDataIN;
                // The service fills pStError. On the retry paths it comes from the repeated call
                // instead.
                res = com.EjecutarSQL(pDataINWCF, out pDataOUTWCF, out pStError);
                pDataOUT = pDataOUTWCF;
                return res;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // The input is cast again because pDataINWCF is not definitely assigned inside a
                // handler. As in AS_ApplyUpdates, both a lost connection and a timeout lead to one
                // reconnect and one repeated call.
                pDataINWCF = (object[])pDataIN;
                res = com.EjecutarSQL(pDataINWCF, out pDataOUTWCF, out pStError);
                pDataOUT = pDataOUTWCF;
                return res;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                pDataINWCF = (object[])pDataIN;
                res = com.EjecutarSQL(pDataINWCF, out pDataOUTWCF, out pStError);
                pDataOUT = pDataOUTWCF;
                return res;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// A faulted channel is aborted because Close on a faulted WCF channel throws. Any other
        /// channel is closed normally. With no channel, Dispose does nothing.
        /// </summary>
        public void Dispose() {
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((ICommunicationObject)com).Close();
                }
            }
        }
    }
    #endregion
}
