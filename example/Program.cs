// Does the Delphi MIDAS client's part: creates KGnPergu and calls it against a Kactus server.
// Arguments: host, port, user, password.
using System;
using System.Text;
using KGnPerguBD;

namespace Example
{
    public class Program
    {
        public static int Main(string[] args)
        {
            KGnPergu kgn = new KGnPergu();
            // Set_Appserver comes first so that the login and every later call have a server to go
            // to.
            kgn.Set_Appserver(args[0], args[1]);
            object datos;
            string error;
            // User and password go in that order; a result of 1 means the login was refused, with
            // the reason in error.
            int resultado = kgn.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error);
            if (resultado == 1)
            {
                Console.WriteLine(error);
                return 1;
            }
            Console.WriteLine("ProgramLogin: " + resultado + " " + string.Join(",", (object[])datos));

            // This needs the login above, since session calls made before it fail.
            kgn.AsignaEmpresa(new object[] { "01" });
            Console.WriteLine("AsignaEmpresa: 01");
            Console.WriteLine("BuscarFechaServidor: " + kgn.BuscarFechaServidor());

            int errores;
            object dueno = null;
            // Two records as UTF-8 text, one per line; dueno goes by ref and is reused by
            // AS_GetRecords.
            kgn.AS_ApplyUpdates("empleados", Encoding.UTF8.GetBytes("1;Ana\n2;Luis"), 0, out errores, ref dueno);
            Console.WriteLine("AS_ApplyUpdates: errores " + errores);

            int registros;
            object parametros = DBNull.Value;
            // Count -1 asks for every record and DBNull.Value passes no parameters; the returned
            // packet is read back as UTF-8 text.
            object paquete = kgn.AS_GetRecords("empleados", -1, out registros, 0, "", ref parametros, ref dueno);
            Console.WriteLine("AS_GetRecords: " + registros + " registros\n" + Encoding.UTF8.GetString((byte[])paquete));

            resultado = kgn.EjecutarSQL(new object[] { "select * from empleados" }, out datos, out error);
            Console.WriteLine("EjecutarSQL: " + resultado + " " + string.Join(",", (object[])datos));

            kgn.Dispose();
            return 0;
        }
    }
}
