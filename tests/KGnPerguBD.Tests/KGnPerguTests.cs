/*
 * Checks KGnPergu end to end against a KGnPerguWCF host in the same process: xUnit builds a new
 * instance for each test, its field initializer opens the host on port 8741, and Dispose aborts
 * it. Helpers log in, load two records into a provider, or restart the host to drop every server
 * session. The server keeps providers and parameters in static dictionaries that outlive both
 * restarts and tests, so each test uses its own provider name. Server faults are expected back as
 * COMException carrying the fault's text.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using KactusServer;
using Xunit;

namespace KGnPerguBD.Tests
{
    // Each test joins KGnPergu as the MIDAS client does, against the stand-in server hosted here.
    public class KGnPerguTests : IDisposable
    {
        private const int Puerto = 8741;
        /// <summary>
        /// Not readonly, because Reiniciar swaps in a new host on the same port.
        /// </summary>
        private ServiceHost host = KGnPerguWCF.Abrir(Puerto);
        private readonly KGnPergu kgn = new KGnPergu();
        private object dueno = null;

        public void Dispose()
        {
            // Abort ends the host without waiting for open sessions.
            host.Abort();
        }

        private int Ingresar(string usuario, out object datos, out string error)
        {
            // The password is always "clave"; the server refuses only an empty user or password.
            kgn.Set_Appserver("localhost", Puerto.ToString());
            return kgn.ProgramLogin(new object[] { usuario, "clave" }, out datos, out error);
        }

        private void Ingresar()
        {
            object datos;
            string error;
            Assert.Equal(0, Ingresar("ana", out datos, out error));
        }

        private void Reiniciar()
        {
            host.Close();
            // Reopening on the same port ends every session, which loses the server's user and
            // company but not its static providers.
            host = KGnPerguWCF.Abrir(Puerto);
        }

        private static byte[] Paquete(string texto)
        {
            return Encoding.UTF8.GetBytes(texto);
        }

        private void Cargar(string proveedor)
        {
            int errores;
            // The server returns null here; the client is expected to give DBNull.Value instead.
            Assert.Equal(DBNull.Value, kgn.AS_ApplyUpdates(proveedor, Paquete("1;Ana\n2;Luis"), 0, out errores, ref dueno));
            Assert.Equal(0, errores);
        }

        [Fact]
        public void ProgramLogin_acepta_usuario_y_rechaza_usuario_vacio()
        {
            object datos;
            string error;
            Assert.Equal(0, Ingresar("ana", out datos, out error));
            Assert.Equal(new object[] { "ana" }, (object[])datos);
            // An empty user is refused with 1, and the server's message comes back in error.
            Assert.Equal(1, Ingresar("", out datos, out error));
            Assert.Equal("Usuario o clave no válidos", error);
        }

        [Fact]
        public void AS_ApplyUpdates_y_AS_GetRecords_guardan_y_devuelven_los_registros()
        {
            Ingresar();
            Cargar("empleados");
            int recs;
            object parametros = DBNull.Value;
            // Count -1 takes all records, so both lines come back joined by a newline and recs is
            // 2.
            object paquete = kgn.AS_GetRecords("empleados", -1, out recs, 0, null, ref parametros, ref dueno);
            Assert.Equal(Paquete("1;Ana\n2;Luis"), paquete);
            Assert.Equal(2, recs);
            // DBNull.Value went in as Params; an empty string is expected back.
            Assert.Equal("", parametros);
        }

        [Fact]
        public void Llamadas_de_proveedor_llegan_al_servidor()
        {
            Ingresar();
            Cargar("clientes");
            // Providers from other tests may be listed too, so only membership is checked.
            Assert.Contains("clientes", ((string)kgn.AS_GetProviderNames()).Split(','));
            object parametros = "activos";
            kgn.AS_Execute("clientes", "update", ref parametros, ref dueno);
            Assert.Equal("activos", kgn.AS_GetParams("clientes", ref dueno));
            // Of "1;Ana" and "2;Luis", only "2;Luis" starts with the row "2;".
            Assert.Equal(Paquete("2;Luis"), kgn.AS_RowRequest("clientes", Paquete("2;"), 0, ref dueno));
            Assert.Equal("a,b", kgn.AS_DataRequest("clientes", new object[] { "a", "b" }));
        }

        [Fact]
        public void Llamadas_de_sesion_llegan_al_servidor()
        {
            Ingresar();
            kgn.AsignaEmpresa(new object[] { "01" });
            object datos;
            Assert.Equal(2, kgn.Generic(new object[] { "x", "y" }, out datos));
            // Generic returns the input count, 2, with the company "01" placed before the inputs.
            Assert.Equal(new object[] { "01", "x", "y" }, (object[])datos);
            Assert.InRange(kgn.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            kgn.ActualizarSalidas("KGN001");
            kgn.BuscarPathProgramaArreglo(new object[] { "KGN001", "KGN002" }, "", "U", "ana", out datos);
            Assert.Equal(new object[] { "KGN001.exe", "KGN002.exe" }, (object[])datos);
            Assert.Equal(3, kgn.GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void EjecutarSQL_ejecuta_la_sentencia_y_rechaza_la_vacia()
        {
            Ingresar();
            object datos;
            string error;
            Assert.Equal(0, kgn.EjecutarSQL(new object[] { "select 1" }, out datos, out error));
            // AsignaEmpresa was not called in this session, so the company comes back null.
            Assert.Equal(new object[] { "select 1", null }, (object[])datos);
            Assert.Equal(1, kgn.EjecutarSQL(new object[] { "" }, out datos, out error));
            Assert.Equal("Sentencia SQL vacía", error);
        }

        [Fact]
        public void Falla_del_servidor_es_COMException_con_su_mensaje()
        {
            // There is no login, so the server's session has no user.
            kgn.Set_Appserver("localhost", Puerto.ToString());
            object datos;
            Assert.Equal("Sesión no iniciada", Assert.Throws<COMException>(() => kgn.Generic(new object[] { "x" }, out datos)).Message);
            Ingresar();
            int recs;
            object parametros = DBNull.Value;
            Assert.Equal("Proveedor no encontrado: nohay", Assert.Throws<COMException>(() => kgn.AS_GetRecords("nohay", -1, out recs, 0, "", ref parametros, ref dueno)).Message);
        }

        [Fact]
        public void Servidor_reiniciado_vuelve_a_ingresar_con_los_datos_del_login()
        {
            Ingresar();
            Cargar("reinicio");
            Reiniciar();
            int recs;
            object parametros = DBNull.Value;
            // The new session has no user, so this call succeeds only if the client logs in again
            // with the stored user and password.
            Assert.Equal(Paquete("1;Ana\n2;Luis"), kgn.AS_GetRecords("reinicio", -1, out recs, 0, "", ref parametros, ref dueno));
            // Mono reports the lost connection as a timeout: the call may have run, so it is not sent again.
            Reiniciar();
            object datos;
            string error;
            Assert.StartsWith(typeof(TimeoutException).FullName, Assert.Throws<COMException>(() => kgn.EjecutarSQL(new object[] { "select 1" }, out datos, out error)).Message);
            // The call after the timeout is expected to succeed.
            Assert.Equal(0, kgn.EjecutarSQL(new object[] { "select 1" }, out datos, out error));
            Reiniciar();
            int errores;
            Assert.Throws<COMException>(() => kgn.AS_ApplyUpdates("reinicio", Paquete("3;Eva"), 0, out errores, ref dueno));
            // The update was not retried: only the two original records are there, without
            // "3;Eva".
            Assert.Equal(Paquete("1;Ana\n2;Luis"), kgn.AS_GetRecords("reinicio", -1, out recs, 0, "", ref parametros, ref dueno));
            // This refused login replaces the stored user, so the next automatic login uses the
            // empty one and its refusal message is expected to surface as a COMException.
            Assert.Equal(1, Ingresar("", out datos, out error));
            Reiniciar();
            Assert.Equal("Usuario o clave no válidos", Assert.Throws<COMException>(() => kgn.AS_GetRecords("reinicio", -1, out recs, 0, "", ref parametros, ref dueno)).Message);
        }

        [Fact]
        public void Servidor_caido_da_error_en_login_y_COMException_en_llamadas()
        {
            Ingresar();
            host.Close();
            object datos;
            string error;
            Assert.Equal(0, kgn.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
            // With no host, the login is expected to return 0 and put the failure text in error
            // instead of throwing.
            Assert.NotEmpty(error);
            Assert.Throws<COMException>(() => kgn.Generic(new object[] { "x" }, out datos));
        }
    }
}
