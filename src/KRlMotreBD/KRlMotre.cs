/*
 * Exposes a COM object that relays each call from a COM client to a sessionful WCF service through
 * the channel held in com. Set_Appserver must run first to build that channel; until then com is
 * null and the calls fail. ProgramLogin records its input so that InicializaServer can rebuild the
 * channel from the saved values and log in again. Several methods do this after a
 * CommunicationException or TimeoutException and then retry the call once. Most errors reach the
 * COM caller as COMException, and Dispose closes or aborts the channel.
 */
namespace KRlMotreBD
{
    using System;
    using System.Runtime.InteropServices;
    using System.ServiceModel;
    using KactusDiscovery;


    /// <summary>
    /// AutoDual generates a dual class interface, so COM clients can call the public members both
    /// early-bound and late-bound. The ProgId lets a late-bound client create the object by name.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual), Guid("27EA059D-2BD2-4B71-B963-AE64B7FE50B8"), ProgIdAttribute("KRlMotreBD.KRlMotre")]
    public class KRlMotre : IKRlMotre, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// The WCF proxy. It stays null until Set_Appserver runs and is replaced on every
        /// reconnect. Dispose casts it to IClientChannel, which relies on it being a channel
        /// produced by ServiceWrapper.
        /// </summary>
        private ServiceReference.IKRlMotreWCF com;
        /// <summary>
        /// Input of the last ProgramLogin call. InicializaServer replays it after a reconnect; it
        /// is still null if no login has happened yet.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// These two fields receive the outputs of the replayed login. g_Txterror becomes the
        /// COMException text when that login returns 1.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Fixed text sent to the COM caller, after the exception's type name, in place of the
        /// original message for several timeout and communication errors.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Saved by Set_Appserver so that InicializaServer can build a new channel from the same
        /// two values.
        /// </summary>
        string g_servidor;
        string g_servicio;

        /// <summary>
        /// COM creation needs a public parameterless constructor. No channel exists until
        /// Set_Appserver is called.
        /// </summary>
        public KRlMotre()
        {
            
        }

        /// <summary>
        /// The contract requires a session, so a new channel is a new session and the login must be
        /// replayed. ProgramLogin itself turns transport errors into a result of 0, so only a
        /// result of 1 throws here.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_servidor, g_servicio);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        /// <summary>
        /// Both values are stored before the channel is built, so a later reconnect reuses them.
        /// KactusDiscovery's ServiceWrapper builds the channel and exposes it through Channel.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_servidor = valueA;
            g_servicio = valueB;
            var wrapper = new ServiceWrapper<ServiceReference.IKRlMotreWCF>(valueA, valueB);
            com = wrapper.Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        #region IAppServer Members

        /// <summary>
        /// The call is passed to the service as is. A null result becomes DBNull.Value, so the COM
        /// caller receives a variant Null instead of an empty variant.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object resultado;
                resultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (resultado == null)
                {
                    return DBNull.Value;
                }
                return resultado;
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so this clause must come
                // first. Otherwise an error reported by the service would trigger a reconnect
                // instead of being passed on with its own message.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Reconnect and retry once. An exception thrown inside this catch clause is not
                // handled by the clauses below, so a second failure reaches the caller unwrapped.
                InicializaServer();
                object resultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (resultado == null)
                {
                    return DBNull.Value;
                }
                return resultado;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object resultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (resultado == null)
                {
                    return DBNull.Value;
                }
                return resultado;
            }
            catch (Exception ex)
            {
                // The type's full name is joined to the message with no separator.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// The inputs are normalized before the call because the contract needs a non-null command
        /// and an object[]. Examples: a null CommandText becomes "", a DBNull Params becomes {""},
        /// Params = 5 becomes {5}, and an array is passed through as is.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";

            if (Params is DBNull)
                Params = "";

            object[] DataIN;
            if (Params is object[])
            {
                DataIN = (object[])Params;
            }
            else
            {
                DataIN = new object[1];
                DataIN[0] = Params;
            }

            try
            {
                object resultado;
                resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref DataIN, ref OwnerData);
                // After the call, the caller's Params is set to an empty string. Whatever the
                // service writes back into DataIN is not returned to the COM caller.
                Params = "";
                return resultado;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref DataIN, ref OwnerData);
                Params = "";
                return resultado;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref DataIN, ref OwnerData);
                Params = "";
                return resultado;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// A DBNull input becomes {""}. Any other value is cast to object[] outside the try, so a
        /// value that is not an array throws InvalidCastException straight to the caller.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] DataIN;
            if (Data is DBNull)
            {
                DataIN = new object[1];
                DataIN[0] = "";
            }
            else
            {
                DataIN = (object[])Data;
            }

            try
            {
                return com.AS_DataRequest(ProviderName, DataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Only communication failures are retried here. A timeout is reported with the
                // fixed Message text and no retry.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, DataIN);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Same pattern as AS_DataRequest: a communication failure reconnects and retries once, and
        /// a timeout is reported with Message.
        /// </summary>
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
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// OwnerData is passed by ref to the service, so any value the service returns replaces the
        /// caller's value.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Row is passed through untouched. Retry and error handling match AS_GetParams.
        /// </summary>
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
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Unlike the other IAppServer members, this one never reconnects. A communication failure
        /// becomes a COMException that carries the original message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                this.com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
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
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion

        #region IKRlMotre Members

        /// <summary>
        /// A transport failure or timeout does not throw. It returns 0, sets p_data_out to 0 and
        /// puts the exception message in p_txtError. Faults and any other errors become
        /// COMException.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            int i_result;
            try
            {
                // Saved before the call so that InicializaServer can replay this login even if
                // this attempt fails.
                this.g_data_in = p_data_in;
                object[] l_data_out;
                i_result = this.com.ProgramLogin((object[])p_data_in, out l_data_out, out p_txtError);
                p_data_out = l_data_out;
                return i_result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        /// <summary>
        /// DBNull input is normalized to {""} as in AS_DataRequest. No reconnect is attempted:
        /// communication and timeout errors both report the fixed Message text.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] datain;

            if (pDataIN is DBNull)
            {
                datain = new object[1];
                datain[0] = "";
            }
            else
            {
                datain = (object[])pDataIN;
            }


            try
            {
                object[] DataOut;
                int i_result = com.Generic(datain, out DataOut);
                pDataOUT = DataOut;
                return i_result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Plain pass-through with no retry. In this method and the ones after it, the messages put
        /// two spaces between the type name and the text.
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
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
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
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// pArrPrograma must be an object array. A failed cast occurs inside the try, so it arrives
        /// as a COMException that names InvalidCastException.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] l_pDataOUT;
                this.com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out l_pDataOUT);
                pDataOUT = l_pDataOUT;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Like AsignaEmpresa below, this casts its input to object[] and forwards it with no
        /// retry.
        /// </summary>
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
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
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
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The cast runs inside the try, so a wrong input type is wrapped in a COMException. After
        /// a communication failure or timeout, the retry repeats the cast and the call once on the
        /// rebuilt channel.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] datain;
            object[] DataOut;
            int i_result;
            
            try
            {
                datain = (object[])pDataIN;
                i_result = com.EjecutarSQL(datain, out DataOut, out pStError);
                pDataOUT = DataOut;
                return i_result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                datain = (object[])pDataIN;
                i_result = com.EjecutarSQL(datain, out DataOut, out pStError);
                pDataOUT = DataOut;
                return i_result;                
            }
            catch (TimeoutException)
            {
                InicializaServer();
                datain = (object[])pDataIN;
                i_result = com.EjecutarSQL(datain, out DataOut, out pStError);
                pDataOUT = DataOut;
                return i_result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Calling Close on a faulted WCF channel throws, so a faulted channel is aborted instead.
        /// Nothing happens if Set_Appserver was never called.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                IClientChannel channel = (IClientChannel)com;
                if (channel.State == CommunicationState.Faulted)
                    channel.Abort();
                else
                    channel.Close();
            }
        }
        #endregion
    }
}
