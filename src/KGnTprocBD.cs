/*
 * Exposes a set of application-server and program operations to COM clients and forwards each one
 * over a WCF channel held in a single field. Inputs arrive as COM variants and are cast or wrapped
 * into object arrays before the call. WCF faults and other errors come back to the caller as
 * COMException. Set_Appserver must run first to open the channel. ProgramLogin then records its
 * input so that InicializaServer can rebuild the channel and log in again when some operations hit
 * a communication error or timeout, before each retries once. Dispose closes the channel, or
 * aborts it if it is faulted.
 */
using System;
using System.Runtime.InteropServices;
using KGnTprocBD.ServiceReference;
using Midas;
using KactusDiscovery;
using System.ServiceModel;

namespace KGnTprocBD
{
    /// <summary>
    /// COM-visible contract for the program-level operations. The GUID fixes its interface identity
    /// for COM clients, so changing it breaks existing registrations.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("C1CF84A2-5C9D-417F-A8FE-1248750E447A")]
    public interface IKGnTproc
    {
        void Set_Appserver(string valueA, string valueB);

        int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError);

        int Generic(Object pDataIN, out Object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT);

        int GenerarRMT(Object pDataIN);

        void AsignaEmpresa(Object pDataIN);

        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError);


    }
    //--- FIN INTERFACE
    //------------------------------------------------------------------------------------
    [System.Runtime.InteropServices.ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [System.Runtime.InteropServices.Guid("310E2050-AF80-4AF1-9F2A-A42F63A838CA")]
    [System.Runtime.InteropServices.ProgId("KGnTprocBD.KGnTproc")]
    public class KGnTproc : IKGnTproc, IAppServer, IDisposable
    {
        /// <summary>
        /// Replaces the exception's own text in most timeout and communication errors; the thrown
        /// message is the exception type's full name followed by this text.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Null until Set_Appserver runs, and every operation calls through it. A call made before
        /// then throws NullReferenceException inside the try, which the general catch turns into a
        /// COMException.
        /// </summary>
        private IAppServerService com;

        /// <summary>
        /// Holds the most recent ProgramLogin input; InicializaServer sends it again on each
        /// reconnect.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Scratch output for the reconnect login. It holds a boxed int instead of an array when
        /// that login hit a communication error or timeout.
        /// </summary>
        object g_data_out;
        string g_Txterror;

        /// <summary>
        /// The last address values given to Set_Appserver; InicializaServer reuses them to build
        /// the replacement channel.
        /// </summary>
        string g_valueA;
        string g_valueB;

        /// <summary>
        /// Sends a delta of changes to the server. On a communication error or timeout it
        /// reconnects and retries once; if the retry throws, that exception leaves the catch block
        /// as is and is not wrapped in a COMException.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, 
            object Delta, int MaxErrors, out int ErrorCount, 
            ref object OwnerData)
        {
            object toReturn;
            try
            {
                toReturn = com.AS_ApplyUpdates(ProviderName,
                    Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is mapped to DBNull.Value so the COM caller gets a Null variant
                // rather than an Empty one.
                if (toReturn == null) return DBNull.Value;
                else return toReturn;

            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                toReturn = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (toReturn == null) return DBNull.Value;
                else return toReturn;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                toReturn = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (toReturn == null) return DBNull.Value;
                else return toReturn;
            }
            catch (System.Exception e)
            {
                // The type name and message are joined with no separator, e.g.
                // "System.InvalidCastException" followed directly by the cast error text.
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, 
            int Count, out int RecsOut, 
            int Options, string CommandText, 
            ref object Params, ref object OwnerData)
        {
            // Normalises COM inputs before the call: a null CommandText becomes "", and a DBNull
            // Params becomes "", which the next step wraps as {""}.
            if (CommandText == null) { CommandText = ""; }
            if (Params is System.DBNull) Params = "";

            object[] arrParams;
            // The service expects an array. A scalar such as 5 is wrapped into {5}, while an array
            // passes through unchanged.
            if (Params is object[])
            {
                arrParams = (object[])Params;
            }
            else
            {
                arrParams = new object[1];
                arrParams[0] = Params;
            }

            object toReturn;
            try
            {
                // arrParams goes by ref, but any changes the server makes to it are not copied
                // back. The caller's Params is overwritten with "" on success.
                toReturn = com.AS_GetRecords(
                    ProviderName, Count, out RecsOut, Options, 
                    CommandText, ref arrParams, ref OwnerData);

                //******************* SOLUCION ERROR  EnableDisableActions*****************
                Params = "";
                return toReturn;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Rebuilds the channel and logs in again before the single retry. InicializaServer
                // throws a COMException if that login returns 1 or fails to reach the server.
                InicializaServer();
                toReturn = com.AS_GetRecords(ProviderName,
                    Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                //******************* SOLUCION ERROR  EnableDisableActions*****************
                Params = "";
                return toReturn;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                toReturn = com.AS_GetRecords(ProviderName,
                    Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return toReturn;
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }



        /// <summary>
        /// The DBNull check and cast sit before the try, so a non-array Data escapes as an
        /// InvalidCastException rather than a COMException. DBNull becomes {""}.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] arrParams;
            if (!(Data is System.DBNull))
            {
                arrParams = (object[])Data;
            }
            else
            {
                arrParams = new object[1];
                arrParams[0] = "";
            }
            
            try
            {
                return com.AS_DataRequest(ProviderName, arrParams);

            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // Communication errors get one reconnect and retry. Timeouts are not retried here,
                // unlike AS_GetRecords, and surface as a COMException built from the type name and
                // Message.
                return com.AS_DataRequest(ProviderName, arrParams);
            }
            catch (System.TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }


        /// <summary>
        /// Follows the same pattern as AS_DataRequest: a communication error reconnects and retries
        /// once, and a timeout throws a COMException with the fixed Message.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + Message);
            }
            catch (System.Exception e)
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
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// The only AS_ operation that never reconnects. Every failure, communication errors
        /// included, becomes a COMException.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Logs in through the current channel. The input must be an object array, otherwise the
        /// cast throws and the general catch rethrows it as a COMException carrying only the
        /// message.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the call, so even an input whose login fails is what a later
                // reconnect sends again.
                g_data_in = p_data_in;
                object[] data_in = (object[])p_data_in;
                object[] data_out;
                int result = com.ProgramLogin(data_in, out data_out, out p_txtError);
                p_data_out = data_out;

                return result;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Communication errors and timeouts do not throw here. They return 0 with the
                // error text in p_txtError and a boxed int 0 in p_data_out in place of the
                // server's array.
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (System.TimeoutException t)
            {
                p_data_out = 0;
                p_txtError = t.Message;
                return 0;
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
        }


        /// <summary>
        /// A DBNull input becomes {""}. Any other non-array input fails the cast outside the try
        /// and escapes unwrapped.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] arrData;
            if (pDataIN is System.DBNull)
            {
                arrData = new object[1];
                arrData[0] = "";
            }
            else
            {
                arrData = (object[])pDataIN;
            }
            
            try
            {
                object[] outdata;
                int result = com.Generic(arrData, out outdata);
                pDataOUT = outdata;
                return result;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Communication errors are not retried for Generic; the type name and Message
                // replace the original text.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (System.TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Returns the server's date and time. This group of methods joins the type name and text
        /// with two spaces, e.g. "System.TimeoutException  " followed by Message.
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
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + "  " + Message);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Like the other calls from here on, it performs no reconnect. A communication error or
        /// timeout ends the call with a COMException.
        /// </summary>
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
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + "  " + Message);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }


        /// <summary>
        /// The program array must be an object array; a failed cast is caught by the general catch.
        /// The service's output array is passed back to the COM caller as a single object.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {

            try
            {
                
                object[] arrPrograma = (object[])pArrPrograma;
                object[] pdataout;
                com.BuscarPathProgramaArreglo(arrPrograma, pStParams, pStTipUsua, pStCodUsua, out pdataout);
                pDataOUT = pdataout;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + "  " + Message);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer result unchanged. A non-array input ends in a
        /// COMException, because the cast is inside the try.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {

            try
            {
                object[] data = (object[])pDataIN;
                return com.GenerarRMT(data);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + "  " + Message);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Passes the input array to the service with no result; a failed cast inside the try also
        /// ends in a COMException.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {

            try
            {
                object[] data = (object[])pDataIN;
                com.AsignaEmpresa(data);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + "  " + Message);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        
        /// <summary>
        /// Executes through the service and returns its result, output array and error text.
        /// Communication errors and timeouts reconnect and retry once.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] data = (object[])pDataIN;
                object[] pDataOutTemp;
                int result = com.EjecutarSQL(data, out pDataOutTemp, out pStError);
                pDataOUT = pDataOutTemp;
                return result;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // The input is cast again here because the variables declared in the try block are
                // out of scope in the catch.
                object[] data = (object[])pDataIN;
                object[] pDataOutTemp;
                int result = com.EjecutarSQL(data, out pDataOutTemp, out pStError);
                pDataOUT = pDataOutTemp;
                return result;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                object[] data = (object[])pDataIN;
                object[] pDataOutTemp;
                int result =com.EjecutarSQL(data, out pDataOutTemp, out pStError);
                pDataOUT = pDataOutTemp;
                return result;
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }


        /// <summary>
        /// Rebuilds the channel and logs in again with the stored login input. The service contract
        /// requires a session, so a new channel needs this login before any retried call.
        /// </summary>
        private void InicializaServer()
        {
            // Passes the stored address values back through Set_Appserver, which also aborts the
            // old channel before replacing it.
            Set_Appserver(g_valueA, g_valueB);
            // ProgramLogin returns 0 on a communication failure instead of throwing, with the data
            // out set to 0 rather than the server's array. A result of 1 or such a failure aborts
            // the reconnect.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1 || g_data_out is int)
            {
                // The login's error text becomes the COMException message. The caller's retry then
                // never runs.
                throw new COMException(g_Txterror);
            }

        }

        /// <summary>
        /// COM creates instances through this parameterless constructor. No channel exists until
        /// Set_Appserver is called.
        /// </summary>
        public KGnTproc()
        {
        }


        public void Set_Appserver(string valueA, string valueB)
        {
            //0. CARGO LAS PROPIEDADES (Dirección y/o BD) PARA LLAMAR AL SERVER - DEVUELVE UN IAppServerService
            //------------------------------------------------------------------------------------------
            g_valueA = valueA;
            // Stored so that InicializaServer can rebuild an identical channel later without the
            // caller.
            g_valueB = valueB;
            //LLAMO PARA TENER EL CANAL
            // A reconnect replaces a lost channel, so the old one is aborted rather than left open.
            if (com != null) ((IClientChannel)com).Abort();
            // The new channel replaces the old one for every later call. A channel built here is
            // not logged in, so ProgramLogin must follow.
            com = new KactusDiscovery.ServiceWrapper<IAppServerService>(valueA, valueB).Channel;
        }

        void OnChannelFaulted(object sender, EventArgs e)
        {
        }



        /// <summary>
        /// Releases the channel. A faulted channel is aborted because closing it would throw. A
        /// channel that is not faulted is closed normally, and with no channel nothing happens.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                    // Returns early so that Close is never attempted on a channel that has just
                    // been aborted.
                    return;
                }                
                ((IClientChannel)com).Close();
            }
        }
    }
}
