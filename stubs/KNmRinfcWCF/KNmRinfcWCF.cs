// Stand-in del servidor de aplicaciones Kactus (un programa anfitrión con su base de datos, que no se
// reconstruye aquí): publica el contrato IKNmRinfcWCF del proyecto en net.tcp://localhost:PUERTO/KNmRinfcWCF
// y guarda sus datos en una base SQLite en memoria, común a todas las sesiones.
// Uso: mono KNmRinfcWCF.exe PUERTO USUARIO CLAVE
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using Mono.Data.Sqlite;
using KNmRinfcBD.ServiceReference;

namespace KNmRinfcWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KNmRinfcWCF : IKNmRinfcWCF
    {
        static readonly SqliteConnection db = AbrirBase();
        static string g_usuario, g_clave;

        string usuario, empresa;
        int hechos, total;

        #region Anfitrión
        public static ServiceHost Iniciar(int puerto, string usuario, string clave)
        {
            g_usuario = usuario;
            g_clave = clave;
            ServiceHost host = new ServiceHost(typeof(KNmRinfcWCF));
            host.AddServiceEndpoint(typeof(IKNmRinfcWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + puerto + "/KNmRinfcWCF");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            Iniciar(int.Parse(args[0]), args[1], args[2]);
            Console.WriteLine("KNmRinfcWCF escuchando en el puerto " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }
        #endregion

        #region Base de datos
        static SqliteConnection AbrirBase()
        {
            SqliteConnection conexion = new SqliteConnection("Data Source=:memory:");
            conexion.Open();
            new SqliteCommand("create table SALIDAS(programa, usuario)", conexion).ExecuteNonQuery();
            return conexion;
        }

        static SqliteCommand Comando(string sql, object[] valores)
        {
            SqliteCommand comando = new SqliteCommand(sql, db);
            for (int i = 0; i < valores.Length; i++)
            {
                comando.Parameters.AddWithValue("@p" + i, valores[i]);
            }
            return comando;
        }

        static int Ejecutar(string sql, params object[] valores)
        {
            lock (db)
            {
                return Comando(sql, valores).ExecuteNonQuery();
            }
        }

        static DataTable Consultar(string sql, params object[] valores)
        {
            DataTable tabla = new DataTable("Datos");
            lock (db)
            {
                using (SqliteDataReader lector = Comando(sql, valores).ExecuteReader())
                {
                    tabla.Load(lector);
                }
            }
            return tabla;
        }

        // Paquete de datos: el XML de la tabla con su esquema.
        static string Paquete(DataTable tabla)
        {
            StringWriter escritor = new StringWriter();
            tabla.WriteXml(escritor, XmlWriteMode.WriteSchema);
            return escritor.ToString();
        }

        static object Valor(object valor)
        {
            return valor is DBNull ? null : valor;
        }
        #endregion

        #region IAppServer
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            DataTable delta = new DataTable();
            delta.ReadXml(new StringReader((string)Delta));
            string columnas = string.Join(", ", delta.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            string valores = string.Join(", ", delta.Columns.Cast<DataColumn>().Select(c => "@p" + c.Ordinal));
            string sql = "insert or replace into " + ProviderName + " (" + columnas + ") values (" + valores + ")";
            string primerError = null;
            ErrorCount = 0;
            foreach (DataRow fila in delta.Rows)
            {
                try
                {
                    Ejecutar(sql, fila.ItemArray);
                }
                catch (SqliteException ex)
                {
                    ErrorCount++;
                    primerError = primerError ?? ex.Message;
                }
            }
            return primerError;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            string sql = CommandText == "" ? "select * from " + ProviderName : CommandText;
            DataTable tabla = Consultar("select * from (" + sql + ") limit @p0", Count);
            RecsOut = tabla.Rows.Count;
            return Paquete(tabla);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            string condicion = (string)Data[0];
            return Paquete(Consultar("select * from " + ProviderName + (condicion == "" ? "" : " where " + condicion)));
        }

        public object AS_GetProviderNames()
        {
            DataTable tablas = Consultar("select name from sqlite_master where type = 'table'");
            return string.Join(";", tablas.Rows.Cast<DataRow>().Select(f => f[0]));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Paquete(Consultar("select * from " + ProviderName + " limit 0"));
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Paquete(Consultar("select * from " + ProviderName + " where rowid = @p0", Row));
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Ejecutar(CommandText);
        }
        #endregion

        #region IAppServerBridge
        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pStError = "";
            if ((string)pDataIN[0] == g_usuario && (string)pDataIN[1] == g_clave)
            {
                usuario = g_usuario;
                pDataOUT = new object[] { usuario };
                return 0;
            }
            pDataOUT = new object[0];
            pStError = "Usuario o clave no válidos";
            return 1;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            empresa = (string)pDataIN[0];
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = new object[] { usuario, empresa }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pStError = "";
            try
            {
                DataTable tabla = Consultar((string)pDataIN[0]);
                pDataOUT = tabla.Rows.Cast<DataRow>().Select(f => (object)f.ItemArray.Select(Valor).ToArray()).ToArray();
                return 0;
            }
            catch (SqliteException ex)
            {
                pDataOUT = new object[0];
                pStError = ex.Message;
                return 1;
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Ejecutar("insert into SALIDAS(programa, usuario) values (@p0, @p1)", pStCodProg, usuario);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = pArrPrograma.Select(p => (object)(p + ".exe " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            return pDataIN.Length;
        }

        public int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            pStError = "";
            hechos = 0;
            total = pDataIn.Length;
            try
            {
                foreach (object sentencia in pDataIn)
                {
                    Ejecutar((string)sentencia);
                    hechos++;
                }
            }
            catch (SqliteException ex)
            {
                pStError = ex.Message;
            }
            pDataOut = new object[] { hechos };
            return hechos == total ? 0 : 1;
        }

        public int Progreso(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            pStError = "";
            pDataOut = new object[] { hechos, total };
            return 0;
        }
        #endregion
    }
}
