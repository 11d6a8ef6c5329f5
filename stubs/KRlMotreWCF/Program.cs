// Start of the stand-in Kactus application server: KRlMotreWCF.exe <host:port> <service> [database file]
namespace KRlMotreWCF
{
    using System;
    using System.Threading;

    class Program
    {
        static void Main(string[] args)
        {
            var host = ServicioKRlMotre.Abrir(args[0], args[1], args.Length > 2 ? args[2] : null);
            Console.WriteLine("Escuchando en " + host.Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
