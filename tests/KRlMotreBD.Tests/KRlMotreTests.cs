// Tests of KRlMotre as a Delphi caller uses it, against the stand-in Kactus server opened in this process.
namespace KRlMotreBD.Tests
{
    using System;
    using System.Data;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Runtime.InteropServices;
    using System.ServiceModel;
    using KRlMotreWCF;
    using Xunit;

    public class KRlMotreTests
    {
        /// <summary>
        /// The port is picked once for the class, and host below runs after this field because
        /// static initializers run in text order.
        /// </summary>
        static readonly string servidor = "127.0.0.1:" + PuertoLibre();
        /// <summary>
        /// A null file keeps the data in memory, and the server's connection is static and opened
        /// once a process, so all tests share one database and each uses table or user names of its
        /// own.
        /// </summary>
        static ServiceHost host = ServicioKRlMotre.Abrir(servidor, "Kactus", null);

        /// <summary>
        /// Binding to port 0 lets the system choose a free port, which is read from the listener
        /// and released before the server binds it.
        /// </summary>
        static int PuertoLibre()
        {
            var escucha = new TcpListener(IPAddress.Loopback, 0);
            escucha.Start();
            int puerto = ((IPEndPoint)escucha.LocalEndpoint).Port;
            escucha.Stop();
            return puerto;
        }

        static KRlMotre Conectar(string usuario = "ana")
        {
            var kactus = new KRlMotre();
            kactus.Set_Appserver(servidor, "Kactus");
            object sesion;
            string error;
            Assert.Equal(0, kactus.ProgramLogin(new object[] { usuario, "clave" }, out sesion, out error));
            return kactus;
        }

        // Runs sql through EjecutarSQL and reads back the packet of its rows.
        static DataTable Sql(KRlMotre kactus, params object[] sql)
        {
            // A result of 0 means success, with a one-element array holding the packet; arguments
            // after the SQL bind to @p1, @p2 and so on, and a create or insert still yields a
            // packet with no rows.
            object filas;
            string error;
            Assert.Equal(0, kactus.EjecutarSQL(sql, out filas, out error));
            return Leer(((object[])filas)[0]);
        }

        static DataTable Leer(object paquete)
        {
            var tabla = new DataTable();
            tabla.ReadXml(new StringReader((string)paquete));
            return tabla;
        }

        // Creates table nombre (ID, NOMBRE) with rows (1, Ana) and (2, Luis).
        static void Crear(KRlMotre kactus, string nombre)
        {
            // A plain create table fails if the name exists, so each name may be passed only once
            // a process.
            Sql(kactus, "create table " + nombre + " (ID integer primary key, NOMBRE text)");
            Sql(kactus, "insert into " + nombre + " values (1, 'Ana'), (2, 'Luis')");
        }

        [Fact]
        public void ConectaEIniciaSesion()
        {
            using (var kactus = new KRlMotre())
            {
                object sesion;
                string error;
                kactus.Set_Appserver(servidor, "Kactus");
                // An empty password fails with result 1 and the server's message, and the same
                // object can log in again afterwards.
                Assert.Equal(1, kactus.ProgramLogin(new object[] { "ana", "" }, out sesion, out error));
                Assert.Equal("Se necesitan el usuario y la clave", error);
                Assert.Equal(0, kactus.ProgramLogin(new object[] { "ana", "clave" }, out sesion, out error));
                Assert.Equal("ana", ((object[])sesion)[0]);
            }
        }

        [Fact]
        public void EjecutaSql()
        {
            using (var kactus = Conectar())
            {
                Sql(kactus, "create table NOTAS (ID integer, TEXTO text)");
                Sql(kactus, "insert into NOTAS values (@p1, @p2)", 1L, "uno");
                Sql(kactus, "insert into NOTAS values (@p1, @p2)", 2L, "dos");
                var notas = Sql(kactus, "select TEXTO from NOTAS order by ID");
                Assert.Equal(new object[] { "uno", "dos" }, new[] { notas.Rows[0][0], notas.Rows[1][0] });

                object filas;
                string error;
                // A SQL error is not thrown: it comes back as result 1 with SQLite's message in
                // error.
                Assert.Equal(1, kactus.EjecutarSQL(new object[] { "select * from NADA" }, out filas, out error));
                Assert.Contains("no such table: NADA", error);
            }
        }

        [Fact]
        public void AplicaCambios()
        {
            using (var kactus = Conectar())
            {
                Sql(kactus, "create table CAMBIOS (ID integer primary key, NOMBRE text)");
                var delta = new DataTable("CAMBIOS");
                delta.Columns.Add("ID", typeof(long));
                delta.Columns.Add("NOMBRE");
                delta.Rows.Add(1, "Ana");
                delta.Rows.Add(2, "Luis");
                var texto = new StringWriter();
                delta.WriteXml(texto, XmlWriteMode.WriteSchema);
                object owner = null;
                int errores;
                Assert.Equal(DBNull.Value, kactus.AS_ApplyUpdates("CAMBIOS", texto.ToString(), -1, out errores, ref owner));
                Assert.Equal(0, errores);
                Assert.Equal(2, Sql(kactus, "select * from CAMBIOS").Rows.Count);

                // Only (1, Ana) is left, whose ID already exists, so one row fails and the first
                // SQLite message is returned.
                delta.Rows.RemoveAt(1);
                texto = new StringWriter();
                delta.WriteXml(texto, XmlWriteMode.WriteSchema);
                Assert.Contains("UNIQUE constraint failed", (string)kactus.AS_ApplyUpdates("CAMBIOS", texto.ToString(), -1, out errores, ref owner));
                Assert.Equal(1, errores);
            }
        }

        [Fact]
        public void LeeRegistros()
        {
            using (var kactus = Conectar())
            {
                Crear(kactus, "LECTURA");
                object owner = null, parametros = DBNull.Value;
                int cuantas;
                // A null CommandText reads the whole table as an empty one does, and Params sent
                // as DBNull comes back as an empty string.
                Assert.Equal(2, Leer(kactus.AS_GetRecords("LECTURA", -1, out cuantas, 0, null, ref parametros, ref owner)).Rows.Count);
                Assert.Equal(2, cuantas);
                Assert.Equal("", parametros);

                parametros = new object[] { "Luis" };
                // @p1 takes the first element of Params, and the ID arrives as a long after the
                // XML round trip.
                var filas = Leer(kactus.AS_GetRecords("LECTURA", -1, out cuantas, 0, "select ID from LECTURA where NOMBRE = @p1", ref parametros, ref owner));
                Assert.Equal(1, cuantas);
                Assert.Equal(2L, filas.Rows[0][0]);

                // Count 1 trims the packet to its first row.
                Assert.Single(Leer(kactus.AS_GetRecords("LECTURA", 1, out cuantas, 0, "", ref parametros, ref owner)).Rows);
                Assert.Equal(1, cuantas);
            }
        }

        [Fact]
        public void ConsultaProveedor()
        {
            using (var kactus = Conectar())
            {
                Crear(kactus, "PROVEEDOR");
                object owner = null;
                // Names arrive comma-joined and include the tables of other tests, hence Contains.
                Assert.Contains("PROVEEDOR", ((string)kactus.AS_GetProviderNames()).Split(','));
                // Column names come from a select with limit 0, so they are listed even when the
                // table has no rows.
                Assert.Equal("ID,NOMBRE", kactus.AS_GetParams("PROVEEDOR", ref owner));
                // The row is picked by rowid, which equals ID here because ID is an integer
                // primary key.
                Assert.Equal("Luis", Leer(kactus.AS_RowRequest("PROVEEDOR", 2L, 0, ref owner)).Rows[0]["NOMBRE"]);
                // DBNull data asks for the row count, returned as a long.
                Assert.Equal(2L, kactus.AS_DataRequest("PROVEEDOR", DBNull.Value));
                // Otherwise the first element of the array is the SQL, and its first value is
                // returned.
                Assert.Equal("Ana", kactus.AS_DataRequest("PROVEEDOR", new object[] { "select NOMBRE from PROVEEDOR where ID = 1" }));
            }
        }

        [Fact]
        public void EjecutaComando()
        {
            using (var kactus = Conectar())
            {
                Crear(kactus, "COMANDO");
                // Params goes in as the single value for @p1 and comes back holding the number of
                // rows changed.
                object owner = null, parametros = "Ana";
                kactus.AS_Execute("COMANDO", "update COMANDO set NOMBRE = 'Eva' where NOMBRE = @p1", ref parametros, ref owner);
                Assert.Equal(1, parametros);
                Assert.Equal("Eva", Sql(kactus, "select NOMBRE from COMANDO where ID = 1").Rows[0][0]);
            }
        }

        [Fact]
        public void LlamadaGenericaConEmpresa()
        {
            using (var kactus = Conectar())
            {
                object salida;
                kactus.AsignaEmpresa(new object[] { "ACME" });
                // The result is the count of input elements, and the output puts the session's
                // user and company in front of them.
                Assert.Equal(2, kactus.Generic(new object[] { "a", 7 }, out salida));
                Assert.Equal(new object[] { "ana", "ACME", "a", 7 }, salida);
                // DBNull input behaves as one empty string.
                Assert.Equal(1, kactus.Generic(DBNull.Value, out salida));
                Assert.Equal(new object[] { "ana", "ACME", "" }, salida);
            }
        }

        [Fact]
        public void FechaDelServidor()
        {
            // A minute either way allows for the gap between the two clock reads.
            using (var kactus = Conectar())
                Assert.InRange(kactus.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void RegistraSalida()
        {
            // A user of its own lets the SALIDAS query find only this test's row.
            using (var kactus = Conectar("eva"))
            {
                kactus.ActualizarSalidas("NOMINA");
                Assert.Equal("NOMINA", Sql(kactus, "select CODIGO from SALIDAS where USUARIO = 'eva'").Rows[0][0]);
                // The server's FaultException reaches the caller as a COMException with the same
                // message.
                Assert.Equal("Se necesita el codigo del programa", Assert.Throws<COMException>(() => kactus.ActualizarSalidas("")).Message);
            }
        }

        [Fact]
        public void BuscaRutasDeProgramas()
        {
            using (var kactus = Conectar())
            {
                Sql(kactus, "insert into PROGRAMAS values ('P1', '/kactus/p1'), ('P2', '/kactus/p2')");
                object rutas;
                // Paths come back in the order of the codes given, each followed by a space and
                // the parameters.
                kactus.BuscarPathProgramaArreglo(new object[] { "P2", "P1" }, "-x", "A", "ana", out rutas);
                Assert.Equal(new object[] { "/kactus/p2 -x", "/kactus/p1 -x" }, rutas);
            }
        }

        [Fact]
        public void GeneraRmt()
        {
            using (var kactus = Conectar("rmt"))
            {
                Assert.Equal(2, kactus.GenerarRMT(new object[] { "r1", "r2" }));
                Assert.Equal(2, Sql(kactus, "select ITEM from RMT where USUARIO = 'rmt'").Rows.Count);
            }
        }

        [Fact]
        public void ReconectaTrasPerderLaSesion()
        {
            using (var kactus = Conectar("luis"))
            {
                Crear(kactus, "SESION");
                object owner = null, parametros = DBNull.Value, salida;
                int cuantas;
                // Restarting the host drops the session, while the static database and its SESION
                // table survive; the next calls succeed only if the client reconnects.
                host.Close();
                // The static host is replaced for later tests; xUnit runs the tests of one class
                // one at a time.
                host = ServicioKRlMotre.Abrir(servidor, "Kactus", null);
                Assert.Equal(2, Leer(kactus.AS_GetRecords("SESION", -1, out cuantas, 0, "", ref parametros, ref owner)).Rows.Count);
                host.Close();
                host = ServicioKRlMotre.Abrir(servidor, "Kactus", null);
                Assert.Equal(2, Sql(kactus, "select * from SESION").Rows.Count);
                kactus.Generic(DBNull.Value, out salida);
                // The user field lives in each session instance, so seeing luis shows the
                // reconnect logged in again as that user.
                Assert.Equal("luis", ((object[])salida)[0]);
            }
        }

        [Fact]
        public void DisposeCierraElCanal()
        {
            var kactus = Conectar();
            kactus.Dispose();
            Assert.Throws<COMException>(() => kactus.BuscarFechaServidor());
        }
    }
}
