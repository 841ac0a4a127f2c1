// Stand-in for the gateway server, which can't be had here: a plain WCF service on
// net.tcp://localhost:PORT/ that implements the contract of src/ServiceReference/IGatewayService.cs.
// Every answer comes from the call's input and the session's state. Object slots carry only
// scalars, strings or byte[] (see Mono's limits in the README).
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KNmCocesBD.ServiceReference;

namespace GatewayService
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class GatewayService : IGatewayService
    {
        /// <summary>
        /// Data packets (MIDAS deltas) kept per provider, shared by all sessions of the process.
        /// </summary>
        static readonly ConcurrentDictionary<string, byte[]> paquetes = new ConcurrentDictionary<string, byte[]>();

        string usuario;
        string empresa;

        public static void Main(string[] args)
        {
            ServiceHost host = new ServiceHost(typeof(GatewayService));
            host.AddServiceEndpoint(typeof(IGatewayService), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + args[0] + "/");
            host.Open();
            Console.WriteLine("Gateway escuchando en el puerto " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        private void ValidarSesion()
        {
            if (usuario == null)
            {
                throw new FaultException("La sesión no ha iniciado: ejecute ProgramLogin primero");
            }
        }

        private static string Eco(params object[] partes)
        {
            return string.Join(":", partes);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string user = pDataIN.Length > 0 ? pDataIN[0] as string : null;
            string password = pDataIN.Length > 1 ? pDataIN[1] as string : null;
            pDataOUT = new object[0];
            if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(password))
            {
                pStError = "Usuario o clave vacíos";
                return 1;
            }
            usuario = user;
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            ValidarSesion();
            empresa = Convert.ToString(pDataIN[0]);
        }

        public DateTime BuscarFechaServidor()
        {
            ValidarSesion();
            return DateTime.Now;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            ValidarSesion();
            pDataOUT = new object[] { usuario, empresa, Eco(pDataIN) };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            ValidarSesion();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            ValidarSesion();
            pDataOUT = pArrPrograma.Select(programa => (object)(empresa + "/" + pStTipUsua + "/" + pStCodUsua + "/" + programa + " " + pStParams)).ToArray();
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            ValidarSesion();
            Console.WriteLine("Salida del programa " + pStCodProg + " del usuario " + usuario);
        }

        public int GenerarRMT(object[] pDataIN)
        {
            ValidarSesion();
            return pDataIN.Length;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            ValidarSesion();
            paquetes[ProviderName] = (byte[])Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            ValidarSesion();
            byte[] paquete;
            paquetes.TryGetValue(ProviderName, out paquete);
            RecsOut = Params.Length;
            OwnerData = CommandText.Length > 0 ? CommandText : ProviderName;
            return paquete;
        }

        public object AS_GetProviderNames()
        {
            ValidarSesion();
            return string.Join(",", paquetes.Keys.OrderBy(nombre => nombre));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            ValidarSesion();
            return Eco(ProviderName, OwnerData);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            ValidarSesion();
            return Eco(ProviderName, Row, RequestType);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            ValidarSesion();
            return Eco(ProviderName, Eco(Data));
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            ValidarSesion();
            OwnerData = Eco(ProviderName, CommandText, Params);
        }
    }
}
