/*
 * Drives KFdLicev over net.tcp against a ServidorKFdLicev host opened in this process, checking
 * each call's results and, through captured console output, what the server logged. xUnit builds a
 * new instance for every test, so the constructor opens a new host on a free port and points the
 * client at it, and Dispose aborts the host. Most tests call Login first because the server's
 * Atender faults any session that has no user. Caida drops every session while keeping the port,
 * so the last tests can check which calls reconnect and log in again and which end in a
 * COMException.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using Xunit;
namespace KFdLicevBD.Tests
{
    /// <summary>
    /// Drives KFdLicev as the legacy client does, against the stand-in server hosted in this
    /// process on a free loopback port.
    /// </summary>
    public class KFdLicevTests : IDisposable
    {
        /// <summary>
        /// Caida reopens the host on this same port, so the address given to Set_Appserver stays
        /// valid across drops.
        /// </summary>
        int puerto;
        ServiceHost host;
        KFdLicev licev = new KFdLicev();

        public KFdLicevTests()
        {
            // Port 0 lets the system pick a free loopback port; stopping the listener right away
            // leaves that port for the ServiceHost to bind.
            var libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = ServidorKFdLicev.Abrir(puerto);
            licev.Set_Appserver("127.0.0.1:" + puerto, "KFdLicevWCF");
        }

        public void Dispose()
        {
            // Abort shuts the host at once and drops any open sessions; it acts on the host that
            // Caida opened last.
            host.Abort();
        }

        void Login()
        {
            object pDataOUT;
            string pStError;
            // The server keeps "ana" on this session and answers 0, so the server logs every later
            // call on the session with usuario=ana.
            Assert.Equal(0, licev.ProgramLogin(new object[] { "ana" }, out pDataOUT, out pStError));
        }

        // The server loses every session, then serves again on the same port. Mono's listener waits
        // for the first message of a connection before it accepts the next one, so a test opens
        // no second channel while one that sent nothing is still connected.
        void Caida()
        {
            host.Abort();
            // The new host has no sessions, but almacen is static, so items stored before the drop
            // are still there.
            host = ServidorKFdLicev.Abrir(puerto);
        }

        static string Salida(Action llamada)
        {
            // The in-process server's Registrar writes to Console.Out, so swapping the writer
            // captures what it logged during the call; the finally restores it even when the call
            // or an assert throws.
            var anterior = Console.Out;
            var salida = new StringWriter();
            Console.SetOut(salida);
            try { llamada(); }
            finally { Console.SetOut(anterior); }
            return salida.ToString();
        }

        #region "Un test por llamada"
        [Fact]
        public void ProgramLoginConectaYDevuelveElUsuario()
        {
            object pDataOUT;
            string pStError;
            Assert.Equal(0, licev.ProgramLogin(new object[] { "ana" }, out pDataOUT, out pStError));
            // The server sets pDataOUT to a one-element array that holds the stored user.
            Assert.Equal(new object[] { "ana" }, pDataOUT);
        }

        [Fact]
        public void BuscarFechaServidor()
        {
            Login();
            // The server answers DateTime.Now from the same machine, so a minute either side
            // covers the round trip.
            Assert.InRange(licev.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void Generic()
        {
            Login();
            object pDataOUT;
            // The server echoes the array and returns its length, so two elements give 2.
            Assert.Equal(2, licev.Generic(new object[] { "a", 1 }, out pDataOUT));
            Assert.Equal(new object[] { "a", 1 }, pDataOUT);
        }

        [Fact]
        public void ActualizarSalidasLlegaAlServidor()
        {
            Login();
            // Registrar formats the arguments and the session's user into exactly this line.
            Assert.Contains("ActualizarSalidas(PRG01) usuario=ana", Salida(() => licev.ActualizarSalidas("PRG01")));
        }

        [Fact]
        public void BuscarPathProgramaArreglo()
        {
            Login();
            object pDataOUT;
            licev.BuscarPathProgramaArreglo(new object[] { "p1", "p2" }, "raiz", "A", "ana", out pDataOUT);
            // The expected paths also use Path.Combine, so the separator matches the one the
            // server used in this process.
            Assert.Equal(new object[] { Path.Combine("raiz", "p1"), Path.Combine("raiz", "p2") }, pDataOUT);
        }

        [Fact]
        public void GenerarRMT()
        {
            Login();
            // The server returns the array's length, so three elements give 3.
            Assert.Equal(3, licev.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void AsignaEmpresaLlegaAlServidor()
        {
            Login();
            // Texto writes an object[] argument in brackets, so { "E01" } is logged as [E01].
            Assert.Contains("AsignaEmpresa([E01]) usuario=ana", Salida(() => licev.AsignaEmpresa(new object[] { "E01" })));
        }

        [Fact]
        public void EjecutarSQL()
        {
            Login();
            object pDataOUT;
            string pStError;
            Assert.Equal(0, licev.EjecutarSQL(new object[] { "select 1" }, out pDataOUT, out pStError));
            // A nonempty first element passes the server's empty-text check, so the answer is 0
            // and pDataOUT echoes the input.
            Assert.Equal(new object[] { "select 1" }, pDataOUT);
        }

        [Fact]
        public void AS_ApplyUpdatesLuegoAS_GetRecordsYAS_GetProviderNames()
        {
            Login();
            int errores, registros;
            object owner = null, parametros = DBNull.Value;
            // The server returns null here, yet the client is expected to give DBNull.Value; the
            // delta is stored under the provider name "ApplyUpdates".
            Assert.Equal(DBNull.Value, licev.AS_ApplyUpdates("ApplyUpdates", new object[] { "id", 7 }, -1, out errores, ref owner));
            Assert.Equal(0, errores);
            // A Count of -1 takes every stored item, so the single delta comes back as the single
            // record and RecsOut is 1.
            var datos = licev.AS_GetRecords("ApplyUpdates", -1, out registros, 0, null, ref parametros, ref owner);
            Assert.Equal(new object[] { new object[] { "id", 7 } }, datos);
            Assert.Equal(1, registros);
            // AS_GetProviderNames joins every key in the static almacen, so other tests' providers
            // can be listed too; hence Contains.
            Assert.Contains("ApplyUpdates", (string)licev.AS_GetProviderNames());
        }

        [Fact]
        public void AS_Execute()
        {
            Login();
            int registros;
            object parametros = null, owner = null;
            licev.AS_Execute("Execute", "delete from t", ref parametros, ref owner);
            // AS_Execute stores CommandText under the provider, so reading it back with
            // AS_GetRecords shows it reached the server.
            Assert.Equal(new object[] { "delete from t" }, licev.AS_GetRecords("Execute", -1, out registros, 0, "", ref parametros, ref owner));
        }

        [Fact]
        public void AS_GetParams()
        {
            Login();
            object owner = "dueno";
            // The server returns OwnerData unchanged.
            Assert.Equal("dueno", licev.AS_GetParams("Params", ref owner));
        }

        [Fact]
        public void AS_RowRequestConFilaObjectArray()
        {
            Login();
            object owner = null;
            // The row is an object[] inside an object parameter, which only serializes because
            // TiposConocidos hands the operation's known types to the serializer.
            Assert.Equal(new object[] { 1, "uno" }, licev.AS_RowRequest("Row", new object[] { 1, "uno" }, 0, ref owner));
        }

        [Fact]
        public void AS_DataRequest()
        {
            Login();
            Assert.Equal(new object[] { "x" }, licev.AS_DataRequest("Data", new object[] { "x" }));
        }

        [Fact]
        public void DisposeCierraElCanal()
        {
            Login();
            licev.Dispose();
            // After Dispose the call is expected to fail as a COMException whose message names
            // ObjectDisposedException.
            Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => licev.BuscarFechaServidor()).Message);
        }
        #endregion

        #region "Reglas y errores"
        [Fact]
        public void UnFaultDelServicioLlegaComoCOMExceptionConSuTexto()
        {
            object pDataOUT, owner = null, parametros = null;
            string pStError;
            int cuenta;
            // Without a login, Atender throws a FaultException for each of these calls, and
            // IncludeExceptionDetailInFaults lets its text reach the client, which is expected to
            // wrap it in a COMException.
            Action[] llamadas = {
                () => licev.BuscarFechaServidor(),
                () => licev.Generic(new object[] { "a" }, out pDataOUT),
                () => licev.EjecutarSQL(new object[] { "select 1" }, out pDataOUT, out pStError),
                () => licev.AS_ApplyUpdates("Fault", "d", -1, out cuenta, ref owner),
                () => licev.AS_GetRecords("Fault", -1, out cuenta, 0, "", ref parametros, ref owner),
                () => licev.AS_DataRequest("Fault", new object[] { "x" }),
                () => licev.AS_GetProviderNames(),
                () => licev.AS_GetParams("Fault", ref owner),
                () => licev.AS_RowRequest("Fault", new object[] { 1 }, 0, ref owner),
                () => licev.AS_Execute("Fault", "x", ref parametros, ref owner),
            };
            foreach (var llamada in llamadas)
            {
                Assert.Contains("no tiene login", Assert.Throws<COMException>(llamada).Message);
            }
        }

        // Under Mono a dropped session reaches the client as a TimeoutException, so the calls that
        // retry on a timeout reconnect, and those that retry only on a CommunicationException fail
        // like the calls that never retry.
        [Fact]
        public void TrasUnaCaidaEjecutarSQLAS_ApplyUpdatesYAS_GetRecordsReconectanYRepitenElLogin()
        {
            Login();
            object pDataOUT, owner = null, parametros = null;
            string pStError;
            int cuenta;
            // A drop before each of the three calls makes each one start on a session that the
            // server no longer has.
            Caida();
            // The captured output must show the server receiving ProgramLogin([ana]) again before
            // EjecutarSQL answers 0.
            Assert.Contains("ProgramLogin([ana])", Salida(() => Assert.Equal(0, licev.EjecutarSQL(new object[] { "select 1" }, out pDataOUT, out pStError))));
            Caida();
            Assert.Contains("ProgramLogin([ana])", Salida(() => Assert.Equal(DBNull.Value, licev.AS_ApplyUpdates("Caida", "d", -1, out cuenta, ref owner))));
            Caida();
            // The "d" stored by AS_ApplyUpdates before the last drop is still in the static
            // almacen, so it comes back as the one record.
            Assert.Contains("ProgramLogin([ana])", Salida(() => Assert.Equal(new object[] { "d" }, licev.AS_GetRecords("Caida", -1, out cuenta, 0, "", ref parametros, ref owner))));
        }

        [Fact]
        public void TrasUnaCaidaLasDemasLlamadasLanzanCOMExceptionConElTextoDeInactividad()
        {
            object pDataOUT, owner = null, parametros = null;
            Action[] llamadas = {
                () => licev.AS_DataRequest("Caida", new object[] { "x" }),
                () => licev.AS_GetProviderNames(),
                () => licev.AS_GetParams("Caida", ref owner),
                () => licev.AS_RowRequest("Caida", new object[] { 1 }, 0, ref owner),
                () => licev.AS_Execute("Caida", "x", ref parametros, ref owner),
                () => licev.Generic(new object[] { "a" }, out pDataOUT),
                () => licev.BuscarFechaServidor(),
                () => licev.ActualizarSalidas("PRG01"),
                () => licev.BuscarPathProgramaArreglo(new object[] { "p" }, "raiz", "A", "ana", out pDataOUT),
                () => licev.GenerarRMT(new object[] { 1 }),
                () => licev.AsignaEmpresa(new object[] { "E01" }),
            };
            foreach (var llamada in llamadas)
            {
                // Each call gets its own drop: reopen the host, set the address again, log in,
                // then drop again, so the call meets a lost session.
                Caida();
                licev.Set_Appserver("127.0.0.1:" + puerto, "KFdLicevWCF");
                Login();
                Caida();
                // These calls are expected to fail with the client's inactivity text and not
                // reconnect.
                Assert.Contains("El tiempo de inactividad ha sido superado", Assert.Throws<COMException>(llamada).Message);
            }
            licev.Dispose();
        }

        [Fact]
        public void ProgramLoginRechazadoCaidoOConEntradaInvalida()
        {
            object pDataOUT;
            string pStError;
            // The server refuses an empty user with code 1 and its own error text, without
            // throwing.
            Assert.Equal(1, licev.ProgramLogin(new object[] { "" }, out pDataOUT, out pStError));
            Assert.Equal("Falta el usuario", pStError);
            // A bare string where the server expects an object[] is expected to raise a
            // COMException.
            Assert.Throws<COMException>(() => licev.ProgramLogin("ana", out pDataOUT, out pStError));
            host.Abort();
            // With the host aborted nothing listens, so login is expected to return 1, set
            // pDataOUT to 0 and fill pStError instead of throwing.
            Assert.Equal(1, licev.ProgramLogin(new object[] { "ana" }, out pDataOUT, out pStError));
            Assert.Equal(0, pDataOUT);
            Assert.False(string.IsNullOrEmpty(pStError));
        }

        [Fact]
        public void DBNullSeEnviaComoCadenaVacia()
        {
            Login();
            object pDataOUT, owner = null, parametros = DBNull.Value;
            int registros;
            // DBNull.Value is expected to travel as a one-element array that holds "", so Generic
            // returns its length 1 and echoes { "" }.
            Assert.Equal(1, licev.Generic(DBNull.Value, out pDataOUT));
            Assert.Equal(new object[] { "" }, pDataOUT);
            Assert.Equal(new object[] { "" }, licev.AS_DataRequest("DBNull", DBNull.Value));
            licev.AS_GetRecords("DBNull", -1, out registros, 0, null, ref parametros, ref owner);
            // Params is a ref argument that the server leaves as received, so it shows the
            // client's conversion of DBNull.Value to { "" }.
            Assert.Equal(new object[] { "" }, parametros);
        }
        #endregion
    }
}
