/*
 * Exposes a COM class that forwards each IAppServer and IAppServerBridge call to a session-based
 * WCF service channel. It converts COM variants such as DBNull and loosely typed values into the
 * object[] shapes the service contract expects. Set_Appserver builds the channel and ProgramLogin
 * records the login payload, and InicializaServer reuses both to rebuild the channel and log in
 * again. On CommunicationException or TimeoutException, some methods reconnect and retry once,
 * some report failure as return code 1, and the rest rethrow. Most other failures reach the COM
 * caller as a COMException. Dispose closes the channel, or aborts it when it is faulted.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
using System.ServiceModel.Description;
using Midas;
using KNmRinfcBD.ServiceReference;
using KactusDiscovery;
namespace KNmRinfcBD
{
    /// <summary>
    /// Registered under this ProgId for late-bound COM clients. AutoDual also publishes the class's
    /// own members as a dual interface, in addition to the interfaces it implements.
    /// </summary>
    [ProgId("KNmRinfcBD.KNmRinfc")]
    [ClassInterface(ClassInterfaceType.AutoDual), ComVisible(true), Guid("BA1D1F73-4BD1-410C-AD90-297B6EC4D171")]
    public class KNmRinfc : IAppServerBridge, IAppServer, IDisposable
    {
        /// <summary>
        /// Client channel to the WCF service. It is null until Set_Appserver runs and is replaced
        /// on every reconnect. Dispose casts it to IClientChannel, so whatever
        /// ServiceWrapper.Channel yields must also implement that interface.
        /// </summary>
        private IKNmRinfcWCF com;

        /// <summary>
        /// Saves the server and port so InicializaServer can rebuild the channel later. It then
        /// points com at a channel taken from a new ServiceWrapper built from the same values.
        /// </summary>
        public void Set_Appserver(string pStServidor, string pStPuerto)
        {
            g_servidor = pStServidor;
            g_puerto = pStPuerto;


            com = new ServiceWrapper<IKNmRinfcWCF>(pStServidor, pStPuerto).Channel;
        }

        /// <summary>
        /// Session-expiry notice appended after the exception type name when a timeout or
        /// communication failure is reported instead of retried.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente"; 
        /// <summary>
        /// Payload and results of the most recent ProgramLogin call. InicializaServer replays
        /// g_data_in to log in on a fresh channel, so it must already hold a valid login request.
        /// </summary>
        object g_data_in, g_data_out;
        string g_Txterror;

        /// <summary>
        /// Endpoint kept by Set_Appserver for reconnection.
        /// </summary>
        string g_servidor;
        string g_puerto;

        #region IAppServer Members
        #region "KNmRinfc()"
        /// <summary>
        /// COM activation needs a public parameterless constructor. No channel exists yet, so
        /// Set_Appserver must run before any forwarding method. Otherwise com is null, and the call
        /// fails with a NullReferenceException wrapped as a COMException.
        /// </summary>
        public KNmRinfc()
        {

        }
        #endregion

        #region "InicializaServer()"



        /// <summary>
        /// Reconnects after a transport failure by rebuilding the channel from the saved endpoint
        /// and replaying the last login payload. ProgramLogin returns 1 when the login itself hits
        /// a communication or timeout error, and that case is raised as a COMException carrying its
        /// error text. Any other result is taken as success.
        /// </summary>
        private void InicializaServer()
        {


            Set_Appserver(g_servidor, g_puerto);

            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }

        }


        #endregion




        #region "AS_ApplyUpdates()"
        /// <summary>
        /// A null result from the service is returned as DBNull.Value, so the COM caller receives a
        /// Null variant rather than a null reference.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {

                object retorno = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (retorno == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return retorno;
                }
            }
            catch (FaultException exception)
            {
                // FaultException derives from CommunicationException, so this handler must stay
                // ahead of the next one. Otherwise service-side faults would trigger a reconnect
                // and retry instead of surfacing the service's own message.
                throw new COMException(exception.Message);
            }
            catch (CommunicationException ex)
            {
                // Transport failure: reconnect, log in again, then retry once. An exception from
                // this retry is thrown inside the catch block, so the handlers below never see it
                // and it reaches the caller unwrapped.
                InicializaServer();
                object retorno = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (retorno == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return retorno;
                }
            }
            catch (TimeoutException ex)
            {
                // TimeoutException is not a CommunicationException, so it needs its own handler.
                // Here it follows the same reconnect-and-retry path.
                InicializaServer();
                object retorno = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (retorno == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return retorno;
                }
            }
            catch (Exception exception)
            {
                // Any other exception becomes a COMException whose text is the exception's full
                // type name followed directly by its message, with no separator.
                throw new COMException(exception.GetType().FullName + exception.Message);
            }






        }
        #endregion

        #region "AS_GetRecords()"
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {

            // A null command text is sent as an empty string.
            if (CommandText == null)
            {
                CommandText = "";
            }

            // A DBNull Params is first replaced by an empty string, which the wrapping below turns
            // into a one-element array.
            if (Params is DBNull)
            {
                Params = "";
            }

            object[] pParams;
            // The service takes object[], so a COM array is passed through unchanged and any
            // single value is wrapped. For example, Params = 5 becomes { 5 }, and DBNull ends up
            // as { "" }.
            if (Params is object[] && (!(Params is DBNull)))
            {
                pParams = (object[])Params;
            }
            else
            {
                pParams = new object[1];
                pParams[0] = Params;
            }

            try
            {


                object retorno = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pParams, ref OwnerData);
                // Params is reset to an empty string on return. The caller therefore never
                // receives whatever the service wrote back into pParams.
                Params = "";
                return retorno;
            }

            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                object retorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pParams, ref OwnerData);
                Params = "";
                return retorno;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                object retorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pParams, ref OwnerData);
                Params = "";
                return retorno;
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + exception.Message);
            }

        }
        #endregion

        #region "AS_DataRequest()"
        public object AS_DataRequest(string ProviderName, object Data)
        {

            object[] pData;
            // Any non-DBNull Data is cast to object[] before the try block, so a scalar raises
            // InvalidCastException directly rather than a COMException. DBNull is sent as a
            // one-element array holding an empty string.
            if ((!(Data is DBNull)))
            {
                pData = (object[])Data;
            }
            else
            {
                pData = new object[1];
                pData[0] = "";
            }

            try
            {

                return this.com.AS_DataRequest(ProviderName, pData);
            }

            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException ex)
            {
                // Communication failures reconnect and retry once. Timeouts below are not retried
                // and are reported with the session-expiry notice.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, pData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + exception.Message);
            }

        }
        #endregion

        #region "AS_GetProviderNames()"
        public object AS_GetProviderNames()
        {

            try
            {

                return this.com.AS_GetProviderNames();
            }

            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException ex)
            {
                // Same single reconnect and retry as AS_DataRequest; a failure during the retry
                // propagates unwrapped.
                InicializaServer();
                return com.AS_GetProviderNames();

            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + exception.Message);
            }

        }
        #endregion

        #region "AS_GetParams()"
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {

            try
            {
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }

            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                // Timeouts are not retried here; the caller gets the exception type name followed
                // by the session-expiry notice.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + exception.Message);
            }
        }
        #endregion

        #region "AS_RowRequest()"
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {

            try
            {
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }

            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                // Reconnects and repeats the row request once, passing the same Row and
                // RequestType.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {

                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + exception.Message);
            }
        }
        #endregion

        #region "AS_Execute()"
        /// <summary>
        /// Unlike the other IAppServer methods, no failure is retried here. A transport failure
        /// becomes a COMException with its own message, and a timeout carries the session-expiry
        /// notice.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {

            try
            {
                this.com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }

            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + exception.Message);
            }
        }

        #endregion




        #endregion
        #region IAppServerBridge Members
        #region "ProgramLogin()"
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The payload is stored before the cast so InicializaServer can replay it. A
                // non-array payload still fails the cast and surfaces as a COMException with the
                // cast message.
                g_data_in = p_data_in;
                object[] pDataIn = (object[])p_data_in;
                object[] pDataOUT;
                int numRetorno = com.ProgramLogin(pDataIn, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;
                return numRetorno;
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException ex)
            {
                // Transport failures are returned rather than thrown, as result 1 with the
                // exception text and a boxed 0 as output. InicializaServer treats this 1 as a
                // failed login.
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
            catch (Exception exception)
            {
                throw new COMException(exception.Message);
            }

        }
        #endregion

        #region "Generic()"
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pData;
            // DBNull input is sent as a one-element array holding an empty string. Other input is
            // cast outside the try block, so a non-array value raises InvalidCastException
            // unwrapped.
            if (pDataIN is DBNull)
            {
                pData = new object[1];
                pData[0] = "";
            }
            else
            {
                pData = (object[])pDataIN;
            }

            try
            {

                object[] pDataOut;
                int numRetorno = com.Generic(pData, out pDataOut);
                pDataOUT = pDataOut;
                return numRetorno;
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException ex)
            {
                // No reconnect here. Both transport failures and timeouts are reported as the
                // exception type name followed by the session-expiry notice.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + exception.Message);
            }
        }
        #endregion

        #region "BuscarFechaServidor()"
        /// <summary>
        /// Returns the service's date and time. Transport and timeout errors are reported as the
        /// type name, two spaces and the session-expiry notice.
        /// </summary>
        public System.DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();

            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }
        #endregion

        #region "ActualizarSalidas()"
        /// <summary>
        /// Forwards the program code with no retry, using the same two-space message format as
        /// BuscarFechaServidor for failures.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {



                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }
        #endregion

        #region "BuscarPathProgramaArreglo()"
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {

            try
            {

                // The cast sits inside the try block, so a non-array argument surfaces as a
                // COMException reading System.InvalidCastException, two spaces and the cast
                // message.
                object[] pArrProgramaArreglo = (object[])pArrPrograma;
                object[] pDataOut;
                com.BuscarPathProgramaArreglo(pArrProgramaArreglo, pStParams, pStTipUsua, pStCodUsua, out pDataOut);
                pDataOUT = pDataOut;

            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }
        #endregion

        #region "GenerarRMT()"
        /// <summary>
        /// Returns the service's int result directly. The input must be an object[], or the call
        /// fails as a COMException.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] pData = (object[])pDataIN;

                return com.GenerarRMT(pData);


            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }
        #endregion

        #region "AsignaEmpresa()"
        /// <summary>
        /// Returns nothing. Any failure, including a non-array input, is thrown as a COMException
        /// without reconnecting.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] pData = (object[])pDataIN;
                com.AsignaEmpresa(pData);
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }
        #endregion

        #region "EjecutarSQL()"
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            // These locals are declared outside the try block so the catch blocks can reuse them
            // for the retry.
            int retorno;
            object[] pData;
            object[] pDataOut;
            try
            {
                pData = (object[])pDataIN;

                retorno = com.EjecutarSQL(pData, out pDataOut, out pStError);
                pDataOUT = pDataOut;
                return retorno;
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException ex)
            {

                // If the login replay fails, its COMException ends the call before the SQL is sent
                // again. Otherwise the input is cast again and the statement is retried once.
                InicializaServer();


                   pData = (object[])pDataIN;

                   retorno = com.EjecutarSQL(pData, out pDataOut, out pStError);
                   pDataOUT = pDataOut;
                   return retorno;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();


                 pData = (object[])pDataIN;

                 retorno = com.EjecutarSQL(pData, out pDataOut, out pStError);
                 pDataOUT = pDataOut;
                 return retorno;
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }

        }

        #endregion

        #region "Procesar()"
        /// <summary>
        /// Like ProgramLogin, this reports transport failures and timeouts as return value 1, with
        /// the exception message in pStError and a boxed 0 in pDataOut, and does not reconnect.
        /// </summary>
        public int Procesar(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] pData = (object[])pDataIn;
                object[] pDataOUT;
                int numRetorno = com.Procesar(pData, out pDataOUT, out pStError);
                pDataOut = pDataOUT;
                return numRetorno;
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException ex)
            {
                pDataOut = 0;
                pStError = ex.Message;
                return 1;
            }
            catch (TimeoutException ex)
            {
                pDataOut = 0;
                pStError = ex.Message;
                return 1;
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }
        #endregion

        #region "Progreso()"
        /// <summary>
        /// Follows EjecutarSQL by retrying once after reconnecting, on either a transport failure
        /// or a timeout.
        /// </summary>
        public int Progreso(object pDataIn, out object pDataOut, out string pStError)
        {

            int retorno;
            object[] pData;
            object[] pDataOUT;
            try
            {
                pData = (object[])pDataIn;

                retorno = com.Progreso(pData, out pDataOUT, out pStError);
                pDataOut = pDataOUT;
                return retorno;
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException ex)
            {

                // An exception from this retry is thrown inside the catch block and so reaches the
                // caller unwrapped.
                InicializaServer();


                pData = (object[])pDataIn;

                retorno = com.Progreso(pData, out pDataOUT, out pStError);
                pDataOut = pDataOUT;
                return retorno;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();


                pData = (object[])pDataIn;

                retorno = com.Progreso(pData, out pDataOUT, out pStError);
                pDataOut = pDataOUT;
                return retorno;
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }

        }
        #endregion

        #endregion



     

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        #region IDisposable Members

        /// <summary>
        /// A faulted channel cannot be closed gracefully, so it is aborted; otherwise Close lets
        /// the session end normally. Close can itself throw, and com stays assigned after either
        /// path.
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
        #endregion
    }
}
