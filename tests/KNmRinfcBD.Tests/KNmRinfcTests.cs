/*
 * Integration tests for the KNmRinfc client. Each test starts the KNmRinfcWCF host in process on a
 * free loopback port, points the client at it, and checks what the client's methods return after a
 * round trip over net.tcp. The host keeps one in-memory SQLite database for the whole process, so
 * tables outlive host restarts and are shared by all tests. That is why each test creates a table
 * under its own name. Data packets come back as DataTable XML with schema and are read with
 * ReadXml.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace KNmRinfcBD.Tests
{
    public class KNmRinfcTests : IDisposable
    {
        const string Usuario = "ana", Clave = "secreta";
        readonly int puerto = PuertoLibre();
        readonly KNmRinfc servidor = new KNmRinfc();
        ServiceHost host;

        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own host, port and
        /// client, and the host's static user and password are set again each time.
        /// </summary>
        public KNmRinfcTests()
        {
            host = KNmRinfcWCF.KNmRinfcWCF.Iniciar(puerto, Usuario, Clave);
            servidor.Set_Appserver("localhost", puerto.ToString());
        }

        public void Dispose()
        {
            // Abort tears the host down at once without waiting for open sessions to close.
            host.Abort();
        }

        /// <summary>
        /// Binding to port 0 lets the OS choose a free loopback port, and stopping the listener
        /// right away leaves that port for the host to open.
        /// </summary>
        static int PuertoLibre()
        {
            TcpListener oyente = new TcpListener(IPAddress.Loopback, 0);
            oyente.Start();
            int puerto = ((IPEndPoint)oyente.LocalEndpoint).Port;
            oyente.Stop();
            return puerto;
        }

        int Login(string clave, out object datos, out string error)
        {
            return servidor.ProgramLogin(new object[] { Usuario, clave }, out datos, out error);
        }

        void Login()
        {
            object datos;
            string error;
            Assert.Equal(0, Login(Clave, out datos, out error));
        }

        /// <summary>
        /// The test fails unless EjecutarSQL returns 0. Rows come back as an object[] that holds
        /// one object[] per row.
        /// </summary>
        object[] Sql(string sql)
        {
            object datos;
            string error;
            Assert.Equal(0, servidor.EjecutarSQL(new object[] { sql }, out datos, out error));
            return (object[])datos;
        }

        // Crea la tabla con tres filas: (1, 'a'), (2, 'b'), (3, 'c').
        void CrearTabla(string tabla)
        {
            Login();
            Sql("create table " + tabla + " (id integer primary key, nombre text)");
            Sql("insert into " + tabla + " values (1, 'a'), (2, 'b'), (3, 'c')");
        }

        /// <summary>
        /// Turns a data packet back into a DataTable; the packet is the XML string, with its
        /// schema, that the server writes.
        /// </summary>
        static DataTable Paquete(object paquete)
        {
            DataTable tabla = new DataTable();
            tabla.ReadXml(new StringReader((string)paquete));
            return tabla;
        }

        static string[] Nombres(DataTable tabla)
        {
            return tabla.Rows.Cast<DataRow>().Select(f => (string)f["nombre"]).ToArray();
        }

        /// <summary>
        /// Count -1 asks for every row, since SQLite treats a negative LIMIT as no limit. The
        /// server builds "select * from" the table only when CommandText is an empty string, so
        /// passing null here expects the client to send it as empty. Params goes in as
        /// DBNull.Value, and the test expects an empty string back.
        /// </summary>
        DataTable Registros(string tabla, int cuenta, out int enviados)
        {
            object parametros = DBNull.Value, dueno = null;
            object paquete = servidor.AS_GetRecords(tabla, cuenta, out enviados, 0, null, ref parametros, ref dueno);
            Assert.Equal("", parametros);
            return Paquete(paquete);
        }

        /// <summary>
        /// Closes the host and opens a new one on the same port with a possibly different password.
        /// The client object stays the same and must reach the new host by itself, and the static
        /// database keeps its data.
        /// </summary>
        void Reiniciar(string clave)
        {
            host.Close();
            host = KNmRinfcWCF.KNmRinfcWCF.Iniciar(puerto, Usuario, clave);
        }

        [Fact]
        public void ProgramLogin_AceptaSoloElUsuarioYLaClaveDelServidor()
        {
            object datos;
            string error;
            Assert.Equal(0, Login(Clave, out datos, out error));
            Assert.Equal(new object[] { Usuario }, (object[])datos);

            Assert.Equal(1, Login("otra", out datos, out error));
            Assert.Equal("Usuario o clave no válidos", error);

            // With the host closed, the test expects login to report failure by returning 1 rather
            // than by throwing.
            host.Close();
            Assert.Equal(1, Login(Clave, out datos, out error));
        }

        [Fact]
        public void BuscarFechaServidor_DaElRelojDelServidor()
        {
            Login();
            // Server and test share one process and one clock, so a minute each way only allows
            // for the call's own time.
            Assert.InRange(servidor.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void EjecutarSQL_DevuelveLasFilasOElErrorDeSQLite()
        {
            Login();
            Sql("create table personas (id, nombre)");
            Sql("insert into personas values (1, 'ana'), (2, 'luis')");
            object[] filas = Sql("select id, nombre from personas order by id");
            // SQLite integers come back as long, hence 1L rather than 1.
            Assert.Equal(new object[] { 1L, "ana" }, (object[])filas[0]);
            Assert.Equal(new object[] { 2L, "luis" }, (object[])filas[1]);

            object datos;
            string error;
            Assert.Equal(1, servidor.EjecutarSQL(new object[] { "selec 1" }, out datos, out error));
            Assert.Contains("syntax error", error);
        }

        [Fact]
        public void AS_GetRecords_DevuelveHastaCountFilas()
        {
            CrearTabla("registros");
            int enviados;
            // With three rows, Count -1 gives all 3 and Count 2 gives 2, and RecsOut matches the
            // row count each time.
            Assert.Equal(3, Registros("registros", -1, out enviados).Rows.Count);
            Assert.Equal(3, enviados);
            Assert.Equal(2, Registros("registros", 2, out enviados).Rows.Count);
            Assert.Equal(2, enviados);
        }

        [Fact]
        public void AS_ApplyUpdates_EscribeLasFilasCambiadasYNuevas()
        {
            CrearTabla("cambios");
            int enviados, errores;
            DataTable delta = Registros("cambios", -1, out enviados);
            // One row is changed and one is added. The server writes every row with insert or
            // replace, so id 1 becomes "x", id 4 is added, and ids 2 and 3 are rewritten
            // unchanged.
            delta.Rows[0]["nombre"] = "x";
            delta.Rows.Add(4, "d");
            StringWriter paquete = new StringWriter();
            delta.WriteXml(paquete, XmlWriteMode.WriteSchema);
            object dueno = null;

            // With no failed row the server's first error stays null, and the test expects the
            // client to hand that back as DBNull.Value.
            Assert.Equal(DBNull.Value, servidor.AS_ApplyUpdates("cambios", paquete.ToString(), -1, out errores, ref dueno));
            Assert.Equal(0, errores);
            Assert.Equal(new[] { "x", "b", "c", "d" }, Nombres(Registros("cambios", -1, out enviados)));
        }

        [Fact]
        public void AS_GetProviderNames_NombraLasTablas()
        {
            CrearTabla("proveedores");
            Assert.Contains("proveedores", ((string)servidor.AS_GetProviderNames()).Split(';'));
        }

        [Fact]
        public void AS_GetParams_DaLasColumnasSinFilas()
        {
            CrearTabla("parametros");
            object dueno = null;
            DataTable tabla = Paquete(servidor.AS_GetParams("parametros", ref dueno));
            Assert.Equal(new[] { "id", "nombre" }, tabla.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Empty(tabla.Rows);
        }

        [Fact]
        public void AS_RowRequest_DaLaFilaPedida()
        {
            CrearTabla("filas");
            object dueno = null;
            // Row 2 is matched on rowid, which for an integer primary key is the id, so it gives
            // "b".
            Assert.Equal(new[] { "b" }, Nombres(Paquete(servidor.AS_RowRequest("filas", 2, 0, ref dueno))));
        }

        [Fact]
        public void AS_DataRequest_FiltraPorLaCondicion()
        {
            CrearTabla("pedidos");
            // The condition is pasted after "where", so "id > 1" leaves b and c. DBNull.Value is
            // expected to reach the server as an empty condition, which gives all three rows.
            Assert.Equal(new[] { "b", "c" }, Nombres(Paquete(servidor.AS_DataRequest("pedidos", new object[] { "id > 1" }))));
            Assert.Equal(3, Nombres(Paquete(servidor.AS_DataRequest("pedidos", DBNull.Value))).Length);
        }

        [Fact]
        public void AS_Execute_EjecutaLaSentenciaOLanzaElErrorDeSQLite()
        {
            CrearTabla("ejecucion");
            // Non-null values let the test check that AS_Execute leaves Params and OwnerData as
            // they were.
            object parametros = "p", dueno = "d";
            servidor.AS_Execute("ejecucion", "delete from ejecucion where id = 1", ref parametros, ref dueno);
            Assert.Equal(2, Sql("select * from ejecucion").Length);
            Assert.Equal("p", parametros);
            Assert.Equal("d", dueno);

            // A SQLite error on the server is expected to reach the caller as a COMException that
            // carries SQLite's message.
            COMException ex = Assert.Throws<COMException>(() => servidor.AS_Execute("ejecucion", "delet from ejecucion", ref parametros, ref dueno));
            Assert.Contains("syntax error", ex.Message);
        }

        [Fact]
        public void Generic_DevuelveUsuarioEmpresaYLosDatos()
        {
            Login();
            servidor.AsignaEmpresa(new object[] { "EMP01" });
            object datos;
            // Generic puts user and company ahead of the input and returns the input count: two
            // items give 2.
            Assert.Equal(2, servidor.Generic(new object[] { "x", 5 }, out datos));
            Assert.Equal(new object[] { Usuario, "EMP01", "x", 5 }, (object[])datos);

            // DBNull.Value is expected to arrive as one empty string, so the count is 1 and the
            // echo ends in "".
            Assert.Equal(1, servidor.Generic(DBNull.Value, out datos));
            Assert.Equal(new object[] { Usuario, "EMP01", "" }, (object[])datos);
        }

        [Fact]
        public void ActualizarSalidas_GuardaElProgramaConElUsuario()
        {
            Login();
            servidor.ActualizarSalidas("NOMINA01");
            // The server creates SALIDAS when it opens its database, and the row records the user
            // of this session's login.
            Assert.Equal(new object[] { Usuario }, (object[])Sql("select usuario from SALIDAS where programa = 'NOMINA01'").Single());
        }

        [Fact]
        public void BuscarPathProgramaArreglo_DaUnaRutaPorPrograma()
        {
            Login();
            object datos;
            servidor.BuscarPathProgramaArreglo(new object[] { "NmLiqui", "NmRepor" }, "/e", "U", Usuario, out datos);
            Assert.Equal(new object[] { "NmLiqui.exe /e", "NmRepor.exe /e" }, (object[])datos);
        }

        [Fact]
        public void GenerarRMT_CuentaLosDatos()
        {
            Login();
            Assert.Equal(3, servidor.GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void Procesar_EjecutaLasSentenciasYProgresoMuestraHastaDonde()
        {
            Login();
            object datos;
            string error;
            // Progreso reads counters that the server keeps per session, so it only sees this
            // batch if it runs on the same session as Procesar.
            Assert.Equal(0, servidor.Procesar(new object[] { "create table proceso (n)", "insert into proceso values (1)" }, out datos, out error));
            Assert.Equal(0, servidor.Progreso(new object[0], out datos, out error));
            Assert.Equal(new object[] { 2, 2 }, (object[])datos);

            // The first insert runs, "inser mal" fails and stops the loop, and the third statement
            // never runs. That gives 1 done of 3 and a return of 1, and the table ends up with
            // rows 1 and 2.
            Assert.Equal(1, servidor.Procesar(new object[] { "insert into proceso values (2)", "inser mal", "insert into proceso values (3)" }, out datos, out error));
            Assert.Contains("syntax error", error);
            servidor.Progreso(new object[0], out datos, out error);
            Assert.Equal(new object[] { 1, 3 }, (object[])datos);
            Assert.Equal(2, Sql("select * from proceso").Length);

            host.Close();
            // With the host closed, the failure is expected as return code 1, not an exception.
            Assert.Equal(1, servidor.Procesar(new object[] { "insert into proceso values (4)" }, out datos, out error));
        }

        [Fact]
        public void ConexionPerdida_SeReconectaConElUltimoLogin()
        {
            CrearTabla("reconexion");
            object datos;
            // The restart ends the old session, yet the query works and Generic still reports the
            // user. The test name ties this to the client logging in again with its last user and
            // password.
            Reiniciar(Clave);
            Assert.Equal(3, Sql("select * from reconexion").Length);
            servidor.Generic(new object[0], out datos);
            Assert.Equal(Usuario, ((object[])datos)[0]);

            Reiniciar(Clave);
            int enviados;
            Assert.Equal(3, Registros("reconexion", -1, out enviados).Rows.Count);

            // The new host has another password, so the repeated login fails, and its error is
            // expected as a COMException.
            Reiniciar("otra");
            COMException ex = Assert.Throws<COMException>(() => Sql("select 1"));
            Assert.Equal("Usuario o clave no válidos", ex.Message);

            // Even with the right password back, the test expects the next call to fail with the
            // inactivity message rather than log in again.
            Reiniciar(Clave);
            ex = Assert.Throws<COMException>(() => servidor.Generic(new object[0], out datos));
            Assert.Contains("El tiempo de inactividad ha sido superado", ex.Message);
        }

        [Fact]
        public void Dispose_CierraLaConexion()
        {
            Login();
            // After Dispose, calls are expected to throw a COMException whose message names
            // ObjectDisposedException.
            servidor.Dispose();
            object datos;
            COMException ex = Assert.Throws<COMException>(() => servidor.Generic(new object[0], out datos));
            Assert.Contains("ObjectDisposedException", ex.Message);
        }
    }
}
