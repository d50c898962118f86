// Stand-in for the application server, a whole host program that can't be had here. It serves
// the contract ServiceReference.IKFdLicevWCF at net.tcp://127.0.0.1:{port}/KFdLicevWCF, one
// instance per session, computes each answer from what it was sent and writes one line for each
// call. Run it with the port as its first argument; it runs until stopped.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KactusDiscovery;
using KFdLicevBD.ServiceReference;
namespace AppServer
{
    // Mono's dispatcher sends a FaultException's own text only with the exception details on.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServidorKFdLicev : IKFdLicevWCF
    {
        // The MIDAS items of each provider name, kept while the server runs.
        static Dictionary<string, List<object>> almacen = new Dictionary<string, List<object>>();
        string usuario;

        static void Main(string[] args)
        {
            Abrir(int.Parse(args[0]));
            Console.WriteLine("Servidor KFdLicevWCF en el puerto " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Abrir(int puerto)
        {
            var host = new ServiceHost(typeof(ServidorKFdLicev));
            TiposConocidos.Aplicar(host.AddServiceEndpoint(typeof(IKFdLicevWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://127.0.0.1:" + puerto + "/KFdLicevWCF"));
            host.Open();
            return host;
        }

        #region "Registro y sesion"
        static string Texto(object valor)
        {
            var arreglo = valor as object[];
            if (arreglo != null) { return "[" + string.Join(", ", arreglo.Select(Texto)) + "]"; }
            return valor == null ? "null" : valor.ToString();
        }

        void Registrar(string operacion, params object[] argumentos)
        {
            Console.WriteLine("{0}({1}) usuario={2}", operacion, string.Join(", ", argumentos.Select(Texto)), usuario ?? "(sin login)");
        }

        // A session with no login is what the server has after it lost the client's session.
        void Atender(string operacion, params object[] argumentos)
        {
            Registrar(operacion, argumentos);
            if (usuario == null) { throw new FaultException("La sesion no tiene login, ingrese nuevamente (" + operacion + ")"); }
        }

        static List<object> Items(string proveedor)
        {
            List<object> items;
            if (!almacen.TryGetValue(proveedor, out items)) { almacen[proveedor] = items = new List<object>(); }
            return items;
        }
        #endregion

        #region "MIDAS"
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Atender("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            lock (almacen) { Items(ProviderName).Add(Delta); }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Atender("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            object[] registros;
            lock (almacen) { registros = Items(ProviderName).Take(Count == -1 ? int.MaxValue : Count).ToArray(); }
            RecsOut = registros.Length;
            return registros;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Atender("AS_DataRequest", ProviderName, Data);
            return Data;
        }

        public object AS_GetProviderNames()
        {
            Atender("AS_GetProviderNames");
            lock (almacen) { return string.Join(",", almacen.Keys); }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Atender("AS_GetParams", ProviderName, OwnerData);
            return OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Atender("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Atender("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            lock (almacen) { Items(ProviderName).Add(CommandText); }
        }
        #endregion

        #region "OLE"
        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registrar("ProgramLogin", (object)pDataIN);
            string usuarioIN = (pDataIN != null && pDataIN.Length > 0) ? Convert.ToString(pDataIN[0]) : "";
            pDataOUT = null;
            pStError = "";
            if (usuarioIN == "")
            {
                pStError = "Falta el usuario";
                return 1;
            }
            usuario = usuarioIN;
            pDataOUT = new object[] { usuario };
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Atender("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Atender("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Atender("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Atender("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(programa => (object)Path.Combine(pStParams, Convert.ToString(programa))).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Atender("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Atender("AsignaEmpresa", (object)pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Atender("EjecutarSQL", (object)pDataIN);
            pDataOUT = null;
            pStError = "";
            if (string.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
            {
                pStError = "El texto SQL esta vacio";
                return 1;
            }
            pDataOUT = pDataIN;
            return 0;
        }
        #endregion
    }
}
