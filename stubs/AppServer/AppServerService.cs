// Stand-in for the application server that KGnTproc calls over WCF: it hosts IAppServerService for
// each BD given and makes every answer from what it receives, with no data of its own.
using System;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KGnTprocBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IAppServerService
    {
        string usuario;
        string empresa;

        // AppServer.exe <address> <BD> [<BD> ...]
        static void Main(string[] args)
        {
            ServiceHost host = Abrir(args[0], args.Skip(1).ToArray());
            foreach (var endpoint in host.Description.Endpoints)
            {
                Console.WriteLine("Escuchando en " + endpoint.Address.Uri);
            }
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Hosts one endpoint a BD at address/BD. Under Mono endpoints on one port share one binding
        /// and listen on the address itself.
        /// </summary>
        public static ServiceHost Abrir(string direccion, string[] bds)
        {
            ServiceHost host = new ServiceHost(typeof(AppServerService));
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            foreach (string bd in bds)
            {
                host.AddServiceEndpoint(typeof(IAppServerService), binding, direccion + "/" + bd, new Uri(direccion));
            }
            host.Open();
            return host;
        }

        static string Bd()
        {
            return OperationContext.Current.IncomingMessageHeaders.To.Segments.Last();
        }

        // Prints the call and returns its arguments joined by '|', an array's items by ','.
        static string Linea(string operacion, object[] argumentos)
        {
            string linea = string.Join("|", argumentos.Select(a => a is object[] ? string.Join(",", (object[])a) : Convert.ToString(a)));
            Console.WriteLine(operacion + ": " + linea);
            return linea;
        }

        // "user@BD[/empresa]:" and the arguments, once the session is logged in.
        string Texto(string operacion, params object[] argumentos)
        {
            string linea = Linea(operacion, argumentos);
            if (usuario == null) throw new FaultException("Sesión no iniciada");
            return usuario + "@" + Bd() + (empresa == null ? "" : "/" + empresa) + ":" + linea;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Linea("ProgramLogin", pDataIN);
            string usuarioIn = Convert.ToString(pDataIN[0]);
            if (usuarioIn == "" || Convert.ToString(pDataIN[1]) == "")
            {
                pDataOUT = new object[0];
                pStError = "Usuario o clave no válidos";
                return 1;
            }
            usuario = usuarioIn;
            pDataOUT = new object[] { usuario, Bd() };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Texto("AS_ApplyUpdates", ProviderName, Delta, MaxErrors);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            RecsOut = Count;
            return Texto("AS_GetRecords", ProviderName, Count, Options, CommandText, Params);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Texto("AS_DataRequest", ProviderName, Data);
        }

        public object AS_GetProviderNames()
        {
            Texto("AS_GetProviderNames");
            return string.Join(",", OperationContext.Current.Host.Description.Endpoints.Select(e => e.Address.Uri.Segments.Last()));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Texto("AS_GetParams", ProviderName);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Texto("AS_RowRequest", ProviderName, Row, RequestType);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Params = Texto("AS_Execute", ProviderName, CommandText, Params);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Texto("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Texto("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Texto("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = new object[] { Texto("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua) };
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Texto("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Texto("AsignaEmpresa", pDataIN);
            empresa = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = new object[] { Texto("EjecutarSQL", pDataIN) };
            pStError = "";
            return 0;
        }
    }
}
