// Stand-in for the Kactus application server: serves IKRlMotreWCF on net.tcp, one instance a session, its data in one SQLite database.
namespace KRlMotreWCF
{
    using System;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.ServiceModel;
    using KRlMotreBD.ServiceReference;
    using Mono.Data.Sqlite;

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServicioKRlMotre : IKRlMotreWCF
    {
        static SqliteConnection db;
        string usuario;
        string empresa;

        // Opens the database (the file given, else in memory) once a process, and the host at net.tcp://servidor/servicio.
        public static ServiceHost Abrir(string servidor, string servicio, string archivo)
        {
            if (db == null)
            {
                db = new SqliteConnection("Data Source=" + (archivo ?? ":memory:"));
                db.Open();
                Ejecutar("create table if not exists SALIDAS (CODIGO text, USUARIO text, FECHA datetime); create table if not exists PROGRAMAS (CODIGO text primary key, RUTA text); create table if not exists RMT (ITEM text, USUARIO text, FECHA datetime)");
            }
            var host = new ServiceHost(typeof(ServicioKRlMotre));
            host.AddServiceEndpoint(typeof(IKRlMotreWCF), new NetTcpBinding(SecurityMode.Transport), "net.tcp://" + servidor + "/" + servicio);
            host.Open();
            return host;
        }

        static SqliteCommand Comando(string sql, object[] args)
        {
            var comando = new SqliteCommand(sql, db);
            for (int i = 0; i < args.Length; i++)
                comando.Parameters.AddWithValue("@p" + (i + 1), args[i]);
            return comando;
        }

        static int Ejecutar(string sql, params object[] args)
        {
            lock (db)
                return Comando(sql, args).ExecuteNonQuery();
        }

        static object Valor(string sql, params object[] args)
        {
            lock (db)
                return Comando(sql, args).ExecuteScalar();
        }

        static DataTable Tabla(string sql, params object[] args)
        {
            lock (db)
                using (var lector = Comando(sql, args).ExecuteReader())
                {
                    var tabla = new DataTable("paquete");
                    tabla.Load(lector);
                    return tabla;
                }
        }

        static string Paquete(DataTable tabla)
        {
            var texto = new StringWriter();
            tabla.WriteXml(texto, XmlWriteMode.WriteSchema);
            return texto.ToString();
        }

        #region IAppServer

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            var delta = new DataTable();
            delta.ReadXml(new StringReader((string)Delta));
            var columnas = delta.Columns.Cast<DataColumn>();
            string sql = "insert into " + ProviderName + " (" + string.Join(", ", columnas.Select(c => c.ColumnName)) + ") values (" + string.Join(", ", columnas.Select(c => "@p" + (c.Ordinal + 1))) + ")";
            string error = null;
            ErrorCount = 0;
            foreach (DataRow fila in delta.Rows)
            {
                try
                {
                    Ejecutar(sql, fila.ItemArray);
                }
                catch (SqliteException e)
                {
                    ErrorCount++;
                    error = error ?? e.Message;
                }
            }
            return error;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            var tabla = Tabla(CommandText == "" ? "select * from " + ProviderName : CommandText, Params);
            while (Count >= 0 && tabla.Rows.Count > Count)
                tabla.Rows.RemoveAt(Count);
            RecsOut = tabla.Rows.Count;
            return Paquete(tabla);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Valor((string)Data[0] == "" ? "select count(*) from " + ProviderName : (string)Data[0]);
        }

        public object AS_GetProviderNames()
        {
            return string.Join(",", Tabla("select name from sqlite_master where type = 'table'").Rows.Cast<DataRow>().Select(f => f[0]));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return string.Join(",", Tabla("select * from " + ProviderName + " limit 0").Columns.Cast<DataColumn>().Select(c => c.ColumnName));
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Paquete(Tabla("select * from " + ProviderName + " where rowid = @p1", Row));
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Params = Ejecutar(CommandText, Params);
        }

        #endregion

        #region Kactus

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = null;
            pStError = null;
            if (string.IsNullOrEmpty(pDataIN[0] as string) || string.IsNullOrEmpty(pDataIN[1] as string))
            {
                pStError = "Se necesitan el usuario y la clave";
                return 1;
            }
            usuario = (string)pDataIN[0];
            pDataOUT = new object[] { usuario, OperationContext.Current.SessionId };
            return 0;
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

        public void ActualizarSalidas(string pStCodProg)
        {
            if (string.IsNullOrEmpty(pStCodProg))
                throw new FaultException("Se necesita el codigo del programa");
            Ejecutar("insert into SALIDAS values (@p1, @p2, @p3)", pStCodProg, usuario, DateTime.Now);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            string sufijo = string.IsNullOrEmpty(pStParams) ? "" : " " + pStParams;
            pDataOUT = pArrPrograma.Select(p => (object)(Valor("select RUTA from PROGRAMAS where CODIGO = @p1", p) + sufijo)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            return pDataIN.Sum(item => Ejecutar("insert into RMT values (@p1, @p2, @p3)", item, usuario, DateTime.Now));
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            empresa = (string)pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = null;
            pStError = null;
            try
            {
                pDataOUT = new object[] { Paquete(Tabla((string)pDataIN[0], pDataIN.Skip(1).ToArray())) };
                return 0;
            }
            catch (SqliteException e)
            {
                pStError = e.Message;
                return 1;
            }
        }

        #endregion
    }
}
