// Tests of KRlMotre as a Delphi caller uses it, against the stand-in Kactus server opened in this process.
namespace KRlMotreBD.Tests
{
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.ServiceModel;
    using KRlMotreWCF;
    using Xunit;

    public class KRlMotreTests
    {
        static readonly string servidor = "127.0.0.1:" + PuertoLibre();
        static ServiceHost host = ServicioKRlMotre.Abrir(servidor, "Kactus", null);

        static int PuertoLibre()
        {
            var escucha = new TcpListener(IPAddress.Loopback, 0);
            escucha.Start();
            int puerto = ((IPEndPoint)escucha.LocalEndpoint).Port;
            escucha.Stop();
            return puerto;
        }

        static KRlMotre Conectar()
        {
            var kactus = new KRlMotre();
            kactus.Set_Appserver(servidor, "Kactus");
            object sesion;
            string error;
            Assert.Equal(0, kactus.ProgramLogin(new object[] { "ana", "clave" }, out sesion, out error));
            return kactus;
        }

        [Fact]
        public void ConectaEIniciaSesion()
        {
            using (var kactus = new KRlMotre())
            {
                object sesion;
                string error;
                kactus.Set_Appserver(servidor, "Kactus");
                Assert.Equal(1, kactus.ProgramLogin(new object[] { "ana", "" }, out sesion, out error));
                Assert.Equal("Se necesitan el usuario y la clave", error);
                Assert.Equal(0, kactus.ProgramLogin(new object[] { "ana", "clave" }, out sesion, out error));
                Assert.Equal("ana", ((object[])sesion)[0]);
            }
        }
    }
}
