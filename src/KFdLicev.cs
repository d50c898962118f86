/*
 * Exposes a COM object whose calls are each forwarded to the method of the same name on a WCF
 * channel held in com. Array-valued VARIANT arguments are converted into the object[] shapes the
 * sessionful service contract expects. Set_Appserver must run first to build the channel.
 * ProgramLogin must have run before a reconnect can work, because InicializaServer rebuilds the
 * channel from the stored endpoint values and replays the last login input. Each forwarding method
 * turns WCF errors into COMException: service faults keep their message, while communication or
 * timeout errors either rebuild the session and retry once or report the inactivity message,
 * depending on the method.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;
namespace KFdLicevBD
{
	/// <summary>
	/// COM-facing contract for the operations outside IAppServer. Array-valued parameters are typed
	/// object so COM callers can pass VARIANTs, and the implementation casts them to object[]
	/// before calling the service.
	/// </summary>
	[ComVisible(true)]
	[Guid("EBDC0127-7489-45AB-9E24-6EBBCF3D3289")]
    public interface IKFdLicev
    {
        void Set_Appserver(String valueA, String valueB);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua,out object pDataOUT);
		int GenerarRMT(object pDataIN);
		void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

    }

	/// <summary>
	/// AutoDual publishes a dual class interface, so every public member, including the IAppServer
	/// methods, is reachable both late-bound and early-bound.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[ComVisible(true)]
    [ProgId("KFdLicevBD.KFdLicev")]
    [Guid("F402020B-93A4-4B4B-A2E0-C3B8AA77C662")]
    public class KFdLicev : IKFdLicev, Midas.IAppServer, IDisposable
    {

        /// <summary>
        /// Current WCF channel, replaced by Set_Appserver and so by each reconnect. It is null
        /// until Set_Appserver runs, so an earlier call throws NullReferenceException inside a try
        /// and reaches the caller as a COMException.
        /// </summary>
        ServiceReference.IKFdLicevWCF com;
        /// <summary>
        /// Last input passed to ProgramLogin, replayed by InicializaServer to log the new session
        /// in. It is stored before the remote call, so it holds the input even when that login
        /// failed.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Only receives the output of the replayed login. g_Txterror becomes the COMException
        /// message when that login returns 1.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Endpoint values kept by Set_Appserver so the channel can be rebuilt after a failure.
        /// </summary>
        string g_valueA;
        string g_valueB;
        /// <summary>
        /// User-facing inactivity text, placed after the exception type name when a call fails with
        /// a timeout or, in several methods, with a communication error.
        /// </summary>
        string MensajeInactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        
        #region "Conexion con librerias de Kactus"
        /// <summary>
        /// COM activation through the ProgId needs a public parameterless constructor. No channel
        /// exists until Set_Appserver is called.
        /// </summary>
        public KFdLicev()
		{
		
		}
        /// <summary>
        /// Rebuilds the session after a communication or timeout error by creating a new channel
        /// from the saved endpoint, then logging in again with the saved input. It relies on
        /// Set_Appserver and ProgramLogin having stored their values earlier.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);

            // This goes through the public ProgramLogin, so g_data_in is stored again with the
            // same value. A communication failure here returns 1 too, with the failure's text.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1) { throw new COMException(g_Txterror); }
        }
        /// <summary>
        /// Stores the endpoint values so InicializaServer can build a fresh channel later. Each
        /// call aborts and replaces the current channel.
        /// </summary>
        public void Set_Appserver(String valueA, String valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;

            // Abort drops the old session at once without a closing exchange with the service, and
            // it also works when that channel is already faulted.
            if (com != null) { ((IClientChannel)com).Abort(); }
            com = new ServiceWrapper<ServiceReference.IKFdLicevWCF>(valueA, valueB).Channel;
        }

       
        void OnChannelFaulted(object sender, EventArgs e) {
        }

        public void Dispose()
        {

            if (com != null)
            {
                // Calling Close on a faulted channel throws, so a faulted channel is aborted
                // instead. Any other state is closed normally, ending the session.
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

		#region "Adaptar firmas de metodos para el MIDAS.DCOMConnection porque no soporta ReferenceParameters como parámetro"
		/// <summary>
		/// A null result becomes DBNull.Value so the COM caller always receives a VARIANT.
		/// Communication and timeout errors trigger one reconnect and one retry.
		/// </summary>
		public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
		{
			try
			{
				
					return com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData) ?? DBNull.Value;
			} 
			catch(FaultException e) 
			{
				// FaultException derives from CommunicationException, so this clause must stay
				// ahead of the CommunicationException clause. Otherwise service faults would be
				// treated as lost connections and retried.
				throw new COMException(e.Message);
			}
			catch(CommunicationException) 
			{ 	
				// An exception from InicializaServer or from the retried call is thrown inside a
				// catch clause, so the later clauses do not wrap it and it reaches the caller
				// unchanged.
				InicializaServer();
				return com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData) ?? DBNull.Value;
			}
            catch (TimeoutException)
            {
                InicializaServer();
                return com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData) ?? DBNull.Value;
            }
			catch(Exception e) 
			{
				// The full type name is joined to the message with no separator, so a
				// NullReferenceException yields its type name directly followed by its text.
				throw new COMException(e.GetType().FullName + e.Message);
			}
		}
		#endregion

		#region "Implementacion de IAppServer"
		/// <summary>
		/// Normalises COM input before forwarding. A null CommandText becomes an empty string, and
		/// DBNull Params becomes a one-element array holding an empty string. Any other non-array
		/// value, including null, is wrapped in a one-element array, so Params = 5 is sent as {5}.
		/// </summary>
		public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData) 
        {
            if (CommandText==null) {
                CommandText = "";
            }
            if (Params is DBNull) {
                Params = "";
            }
            
            object[] aParams;
            if (Params is object[])
            {
                aParams = (object[])Params;
            }
            else
            {
                aParams = new object[1];
                aParams[0] = Params;
            }
            try
            {

                var ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref aParams, ref OwnerData);
                // The caller's Params receives the array returned through aParams.
                Params = aParams;
                return ret;
                
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message); 
            }
            catch (CommunicationException)
            { InicializaServer();
            // The retry sends the same aParams array built for the first attempt.
            var ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref aParams, ref OwnerData);
            Params = aParams;
            return ret;
            }
            catch (TimeoutException)
            { InicializaServer();
            var ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref aParams, ref OwnerData);
            Params = aParams;
            return ret;
            }
            catch (Exception e)
            {

                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// DBNull Data is sent as a one-element array holding an empty string, and any other value
        /// is cast straight to object[]. Because this cast sits before the try, a non-null,
        /// non-array value surfaces as InvalidCastException rather than COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
           object[] aData;
            if (!(Data is DBNull))
            {
                aData = (object[])Data;
            }
            else
            {
                aData = new object[1];
                aData[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, aData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            { InicializaServer();
            return com.AS_DataRequest(ProviderName, aData);	
            }
            catch (TimeoutException e)
            {
                // Only communication errors are retried here; a timeout reports the inactivity
                // message instead.
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {

                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// Same error handling as AS_DataRequest: one reconnect and retry on a communication error,
        /// and the inactivity message on a timeout.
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
            catch (CommunicationException)
            { InicializaServer();
            return com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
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
            catch (CommunicationException)
            { InicializaServer();
            return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {

                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// OwnerData travels by ref through the channel, so whatever the service hands back
        /// replaces the COM caller's value.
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
            catch (CommunicationException)
            { InicializaServer();
            return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {

                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// Unlike the other IAppServer methods, nothing is retried here. A lost connection surfaces
        /// as a COMException carrying the WCF message, and the session is not rebuilt.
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
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {

                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        #endregion

		#region "Implementacion de OLE"
		/// <summary>
		/// Stores p_data_in for later replay, then forwards it as object[]. Communication and
		/// timeout errors are reported instead of thrown: the method returns 1, p_data_out holds a
		/// boxed 0 and p_txtError holds the exception message. InicializaServer checks for that
		/// return value of 1. A non-array input throws InvalidCastException inside the try and
		/// becomes a COMException.
		/// </summary>
		public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
		{
            try
			{ g_data_in = p_data_in;
                object[] pDataOUT;
                int itemp = com.ProgramLogin((object[])p_data_in, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;
                return itemp;
            }
			catch(FaultException e)
			{
				throw new COMException(e.Message);
			}
            catch (CommunicationException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;	
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (Exception e)
			{
				throw new COMException(e.Message);
			}
		}

        /// <summary>
        /// DBNull input is sent as a one-element array holding an empty string, and other input is
        /// cast to object[] before the try. Communication and timeout errors are not retried; both
        /// report the inactivity message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pData;
            if (pDataIN is DBNull ) {
                pData = new object[1];
                pData[0] = "";
            }else { 
                 pData = (object[])pDataIN; 
            }
            
            try
			{
                object[] pDataOUTWCF;
                int itemp = com.Generic(pData, out pDataOUTWCF);
                pDataOUT = pDataOUTWCF;
				return itemp;
			}
			catch(FaultException e)
			{
				throw new COMException(e.Message);
			}
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }

            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
			{
				throw new COMException(e.GetType().FullName +  e.Message);
			}
		}

        /// <summary>
        /// No reconnect here. Communication and timeout errors give the type name, two spaces and
        /// the inactivity message, and other errors give the type name, two spaces and their own
        /// message.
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
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }

            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }

            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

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
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }

            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }

            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// The cast of pArrPrograma runs inside the try, so a non-array value ends as a
        /// COMException. pDataOUT receives the array the service returns.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua,  out object pDataOUT)
        {
            try
            {
                object[] pPathOUT;
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out pPathOUT);
                pDataOUT = pPathOUT;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }

            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }

            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
		
		/// <summary>
		/// Returns the service's integer result unchanged and, like AsignaEmpresa below, never
		/// reconnects.
		/// </summary>
		public int GenerarRMT(object pDataIN)
		{
			try
			{
				return com.GenerarRMT((object[])pDataIN);
			}
			catch(FaultException e)
			{
				throw new COMException(e.Message);
			}
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }

            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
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
				com.AsignaEmpresa((object[])pDataIN);
				
			}
			catch(FaultException e)
			{
				throw new COMException(e.Message);
			}
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception e)
			{

                throw new COMException(e.GetType().FullName + "  " + e.Message);
			}
		}

        /// <summary>
        /// The only method in this group that reconnects. A communication or timeout error rebuilds
        /// the session and sends the same input once more. pDataOUT and pStError then come from
        /// that second attempt, and any error it raises is not wrapped.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] pDataOUTWCF;
                int itemp = com.EjecutarSQL((object[])pDataIN, out pDataOUTWCF, out pStError);
                pDataOUT = pDataOUTWCF;
                return itemp;

            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }

            catch (CommunicationException)
            { InicializaServer();
            object[] pDataOUTWCF;
            int itemp = com.EjecutarSQL((object[])pDataIN, out pDataOUTWCF, out pStError);
            pDataOUT = pDataOUTWCF;
            return itemp; 
            }
            catch (TimeoutException)
            { InicializaServer();
            object[] pDataOUTWCF;
            int itemp = com.EjecutarSQL((object[])pDataIN, out pDataOUTWCF, out pStError);
            pDataOUT = pDataOUTWCF;
            return itemp;
            }
            catch (Exception e)
            {

                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        #endregion
    }
}
