// Stand-in for the Kactus application server, which can't be had here: a plain service
// that answers IKGnPerguWCF from its input and its session, with providers kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Text;
using KGnPerguBD.ServiceReference;

namespace KactusServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)] // Mono sends a FaultException's text only with this
    public class KGnPerguWCF : IKGnPerguWCF
    {
        private static readonly Dictionary<string, List<string>> proveedores = new Dictionary<string, List<string>>();
        private static readonly Dictionary<string, object> parametros = new Dictionary<string, object>();
        private string usuario;
        private object empresa;

        public static ServiceHost Abrir(int puerto)
        {
            ServiceHost host = new ServiceHost(typeof(KGnPerguWCF));
            host.AddServiceEndpoint(typeof(IKGnPerguWCF), new NetTcpBinding(), "net.tcp://localhost:" + puerto + "/IKGnPerguWCF");
            host.Open();
            return host;
        }

        private void Sesion()
        {
            if (usuario == null) throw new FaultException("Sesión no iniciada");
        }

        private static List<string> Registros(string ProviderName)
        {
            lock (proveedores)
            {
                if (!proveedores.ContainsKey(ProviderName)) throw new FaultException("Proveedor no encontrado: " + ProviderName);
                return proveedores[ProviderName].ToList();
            }
        }

        private static string Texto(object paquete)
        {
            return Encoding.UTF8.GetString((byte[])paquete);
        }

        private static byte[] Paquete(IEnumerable<string> registros)
        {
            return Encoding.UTF8.GetBytes(string.Join("\n", registros));
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Sesion();
            lock (proveedores)
            {
                if (!proveedores.ContainsKey(ProviderName)) proveedores[ProviderName] = new List<string>();
                proveedores[ProviderName].AddRange(Texto(Delta).Split('\n'));
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Sesion();
            List<string> registros = Registros(ProviderName);
            if (Count != -1) registros = registros.Take(Count).ToList();
            RecsOut = registros.Count;
            return Paquete(registros);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Sesion();
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            Sesion();
            lock (proveedores) return string.Join(",", proveedores.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Sesion();
            object valor;
            lock (parametros) return parametros.TryGetValue(ProviderName, out valor) ? valor : null;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Sesion();
            string inicio = Texto(Row);
            return Paquete(Registros(ProviderName).Where(r => r.StartsWith(inicio)));
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Sesion();
            lock (parametros) parametros[ProviderName] = Params;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string user = pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            string clave = pDataIN.Length > 1 ? Convert.ToString(pDataIN[1]) : "";
            if (user == "" || clave == "")
            {
                pDataOUT = new object[0];
                pStError = "Usuario o clave no válidos";
                return 1;
            }
            usuario = user;
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Sesion();
            pDataOUT = new object[] { empresa }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Sesion();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Sesion();
            Console.WriteLine("Salida " + usuario + " " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Sesion();
            pDataOUT = pArrPrograma.Select(p => (object)(p + ".exe")).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Sesion();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Sesion();
            empresa = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Sesion();
            string sentencia = pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            if (sentencia == "")
            {
                pDataOUT = new object[0];
                pStError = "Sentencia SQL vacía";
                return 1;
            }
            pDataOUT = new object[] { sentencia, empresa };
            pStError = "";
            return 0;
        }
    }
}
