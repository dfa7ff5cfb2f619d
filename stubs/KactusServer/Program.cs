// Stand-in for the Kactus application server: serves KGnPerguWCF on the port given as
// the first argument until it is stopped.
using System;
using System.ServiceModel;
using System.Threading;

namespace KactusServer
{
    public class Program
    {
        public static void Main(string[] args)
        {
            ServiceHost host = KGnPerguWCF.Abrir(int.Parse(args[0]));
            Console.WriteLine("Servidor Kactus de prueba en " + host.Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
