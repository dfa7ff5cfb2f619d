/*
 * Exposes a COM object whose calls are forwarded one by one to a sessionful WCF service channel
 * held in com, turning WCF failures into COMExceptions a COM client can catch. Set_Appserver must
 * run first, since it builds the channel and records the server and port; ProgramLogin then
 * records its input so a later reconnect can log in again with the same data. On a
 * CommunicationException several methods call InicializaServer, which rebuilds the channel,
 * replays that login and retries the request once; others only report the error, often with the
 * inactivity notice in Message. Dispose closes or aborts the channel.
 */
using System;
using System.Timers;
using System.Net.NetworkInformation;
using Midas;
using System.ServiceModel;
using KactusDiscovery;
using KGnPerguBD.ServiceReference;
using System.Runtime.InteropServices;

namespace KGnPerguBD
{
    /// <summary>
    /// COM clients create this class through the ProgId and fixed GUID; AutoDual gives them a dual
    /// class interface over all public members, so the IAppServer methods are reachable as well as
    /// those of IKGnPergu.
    /// </summary>
    [ComVisible(true), Guid("44F47D9E-4DCA-4D69-A137-2C1DB8988BDE"),
    ClassInterface(ClassInterfaceType.AutoDual), ProgId("KGnPerguBD.KGnPergu")]
    public class KGnPergu : IKGnPergu, IAppServer, IDisposable
    {
        /// <summary>
        /// WCF channel for the service contract; null until Set_Appserver runs, so any earlier call
        /// fails inside its try block and surfaces as a COMException from the general catch.
        /// </summary>
        private IKGnPerguWCF com;
        /// <summary>
        /// Input of the last ProgramLogin call, kept so InicializaServer can log in again with the
        /// same data after a reconnect; it stays null if ProgramLogin was never called, and the
        /// replay then sends a null array.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// These two receive the output and error text of the login replayed by InicializaServer;
        /// only the error text is read, and only when that login returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Server and port from the last Set_Appserver call, reused by InicializaServer to rebuild
        /// the channel.
        /// </summary>
        private string g_servidor;
        private string g_puerto;
        /// <summary>
        /// Inactivity notice appended to an exception type name; the AS_ methods join them with no
        /// separator, giving "System.TimeoutException" immediately followed by the notice, while
        /// the later methods put two spaces between.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// On a CommunicationException it reconnects and resends the delta once; that retry sits
        /// inside a catch block, so its own failure reaches the caller unconverted. A timeout also
        /// reconnects but still throws, so the caller must resend.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object res = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is replaced by DBNull.Value so the COM caller receives a null
                // variant rather than an empty one.
                return res == null ? DBNull.Value : res;
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so this catch must stay
                // before the next one; otherwise a fault returned by the service would trigger a
                // reconnect and resend instead of being reported.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                object res = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return res == null ? DBNull.Value : res;
            }
            catch (TimeoutException ex)
            {
                this.InicializaServer();
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Normalises the COM arguments to what the contract needs, a non-null command text and an
        /// object array of parameters, and is the only method here that retries after a timeout as
        /// well as after a communication failure.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null) CommandText = "";
            if (Params is DBNull) Params = "";
            
            // Params of DBNull becomes {""}, a single value such as 5 becomes {5}, and an object
            // array is passed through as is.
            object[] parameters;
            if (Params is object[] && !(Params is DBNull))
                parameters = (object[])Params;
            else
                parameters = new object[] { Params };

            try
            {
                object res = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parameters, ref OwnerData);
                // Params goes back to the caller as an empty string whatever the service wrote
                // into parameters; only OwnerData carries a value back by reference.
                Params = "";
                return res;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                object res = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parameters, ref OwnerData);
                Params = "";
                return res;
            }
            catch (TimeoutException)
            {
                this.InicializaServer();
                object res = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parameters, ref OwnerData);
                Params = "";
                return res;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// DBNull becomes the one-element array {""}; any other value is cast to object[] before
        /// the try block, so a non-array argument throws InvalidCastException rather than a
        /// COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] arguments;
            if (!(Data is DBNull))
                arguments = (object[])Data;
            else
                arguments = new object[] { "" };

            try
            {
                return com.AS_DataRequest(ProviderName, arguments);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return com.AS_DataRequest(ProviderName, arguments);
            }
            catch (TimeoutException ex)
            {
                // Unlike a communication failure, a timeout here only reports the inactivity
                // notice and leaves the channel as it is; AS_GetProviderNames, AS_GetParams and
                // AS_RowRequest behave the same way.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                // OwnerData is passed by reference straight through, so whatever the service
                // writes into it reaches the COM caller.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Never reconnects: communication failures and timeouts both become COMExceptions, so a
        /// broken channel stays broken until another method's recovery or Set_Appserver rebuilds
        /// it.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Communication failures and timeouts are not thrown here: the method returns 0, sets
        /// p_data_out to the boxed integer 0 and puts the exception message in p_txtError, so
        /// callers must check the text as well as the code.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the call so the input is kept even when the login fails, letting
                // InicializaServer replay it later.
                this.g_data_in = p_data_in;
                object[] dataOut;
                int result = this.com.ProgramLogin((object[])p_data_in, out dataOut, out p_txtError);
                p_data_out = dataOut;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex2)
            {
                p_data_out = 0;
                p_txtError = ex2.Message;
                return 0;
            }
            catch (TimeoutException ex3)
            {
                p_data_out = 0;
                p_txtError = ex3.Message;
                return 0;
            }
            catch (Exception ex4)
            {
                throw new COMException(ex4.Message);
            }
        }

        /// <summary>
        /// A DBNull argument becomes {""}; any other value is cast outside the try, so a non-array
        /// throws InvalidCastException unconverted. No failure here leads to a reconnect.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] dataIn;
            if (pDataIN is DBNull)
            {
                dataIn = new object[] { "" };
            }
            else
            {
                dataIn = (object[])pDataIN;
            }
            try
            {
                object[] dataOut;
                int result = this.com.Generic(dataIn, out dataOut);
                pDataOUT = dataOut;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex2)
            {
                // Communication failures are reported with the inactivity notice instead of the
                // exception's own message.
                throw new COMException(ex2.GetType().FullName + this.Message);
            }
            catch (TimeoutException ex3)
            {
                throw new COMException(ex3.GetType().FullName + this.Message);
            }
            catch (Exception ex4)
            {
                throw new COMException(ex4.GetType().FullName + ex4.Message);
            }
        }

        /// <summary>
        /// This method and those through AsignaEmpresa only translate errors, separating the type
        /// name from the text by two spaces and never reconnecting.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return this.com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex2)
            {
                throw new COMException(ex2.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException ex3)
            {
                throw new COMException(ex3.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex4)
            {
                throw new COMException(ex4.GetType().FullName + "  " + ex4.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                this.com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex2)
            {
                throw new COMException(ex2.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException ex3)
            {
                throw new COMException(ex3.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex4)
            {
                throw new COMException(ex4.GetType().FullName + "  " + ex4.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] dataOut;
                // The cast of pArrPrograma happens inside the try, so a non-array argument
                // surfaces as a COMException naming InvalidCastException.
                this.com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out dataOut);
                pDataOUT = dataOut;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex2)
            {
                throw new COMException(ex2.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException ex3)
            {
                throw new COMException(ex3.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex4)
            {
                throw new COMException(ex4.GetType().FullName + "  " + ex4.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return this.com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex2)
            {
                throw new COMException(ex2.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException ex3)
            {
                throw new COMException(ex3.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex4)
            {
                throw new COMException(ex4.GetType().FullName + "  " + ex4.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                this.com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex2)
            {
                throw new COMException(ex2.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException ex3)
            {
                throw new COMException(ex3.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex4)
            {
                throw new COMException(ex4.GetType().FullName + "  " + ex4.Message);
            }
        }

        /// <summary>
        /// Resends the statement once after a communication failure; after a timeout it reconnects
        /// but throws, so the statement is not resent automatically.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] dataOut;
                int result = this.com.EjecutarSQL((object[])pDataIN, out dataOut, out pStError);
                pDataOUT = dataOut;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                object[] dataOut;
                int result = this.com.EjecutarSQL((object[])pDataIN, out dataOut, out pStError);
                pDataOUT = dataOut;
                return result;
            }
            catch (TimeoutException ex3)
            {
                this.InicializaServer();
                throw new COMException(ex3.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex4)
            {
                throw new COMException(ex4.GetType().FullName + "  " + ex4.Message);
            }
        }

        /// <summary>
        /// Rebuilds the channel from the stored server and port and replays the stored login,
        /// throwing the login's error text when it returns 1. Because ProgramLogin swallows
        /// communication errors and returns 0, a replay that cannot connect does not throw here and
        /// the caller goes on to its retry.
        /// </summary>
        private void InicializaServer()
        {
            this.Set_Appserver(g_servidor, g_puerto);
            if (this.ProgramLogin(this.g_data_in, out this.g_data_out, out this.g_Txterror) == 1)
            {
                // Callers run this from inside a catch block, so the exception is not caught by
                // the later catch clauses of that try and reaches the COM caller directly.
                throw new COMException(this.g_Txterror);
            }
        }

        /// <summary>
        /// Replaces com with a new channel from ServiceWrapper without logging in, which is why
        /// InicializaServer follows this call with ProgramLogin.
        /// </summary>
        public void Set_Appserver(string servidor, string puerto)
        {
            g_servidor = servidor;
            g_puerto = puerto;
            com = new ServiceWrapper<IKGnPerguWCF>(servidor, puerto).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        public void Dispose()
        {
            if (this.com != null)
            {
                // A faulted WCF channel must be aborted, since Close on it throws; the casts rely
                // on the channel object implementing IClientChannel, as WCF channel proxies do.
                if (((IClientChannel)this.com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)this.com).Abort();
                    return;
                }
                ((IClientChannel)this.com).Close();
            }
        }
    }
}
