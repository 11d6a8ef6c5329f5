// Example: KRlMotre against the Kactus server. Example.exe <host:port> <service> <user> <password>
namespace Example
{
    using System;
    using System.Data;
    using System.IO;
    using KRlMotreBD;

    class Program
    {
        static void Main(string[] args)
        {
            using (var kactus = new KRlMotre())
            {
                object sesion, filas, owner = null, parametros = DBNull.Value;
                string error;
                int errores, cuantas;
                // The first two arguments name the server and service; ProgramLogin then opens the
                // session with the last two as user and password, before any other call.
                kactus.Set_Appserver(args[0], args[1]);
                // A result of 1 means the login failed and error carries the reason, so the
                // example stops there.
                if (kactus.ProgramLogin(new object[] { args[2], args[3] }, out sesion, out error) == 1)
                {
                    Console.WriteLine(error);
                    return;
                }
                kactus.EjecutarSQL(new object[] { "create table if not exists CLIENTES (ID integer primary key, NOMBRE text)" }, out filas, out error);

                var delta = new DataTable("CLIENTES");
                delta.Columns.Add("ID", typeof(long));
                delta.Columns.Add("NOMBRE");
                delta.Rows.Add(1, "Ana");
                delta.Rows.Add(2, "Luis");
                var texto = new StringWriter();
                // WriteSchema embeds the column types, so the reading side rebuilds ID as a long
                // instead of as text.
                delta.WriteXml(texto, XmlWriteMode.WriteSchema);
                kactus.AS_ApplyUpdates("CLIENTES", texto.ToString(), -1, out errores, ref owner);

                var paquete = new DataTable();
                // Count -1 with an empty CommandText asks for every row of CLIENTES; the result is
                // the XML text of a DataTable, read back the same way.
                paquete.ReadXml(new StringReader((string)kactus.AS_GetRecords("CLIENTES", -1, out cuantas, 0, "", ref parametros, ref owner)));
                foreach (DataRow fila in paquete.Rows)
                    Console.WriteLine(string.Join(" ", fila.ItemArray));
                Console.WriteLine("Fecha del servidor: " + kactus.BuscarFechaServidor());
            }
        }
    }
}
