using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace KNmCocesBD.Tests
{
    /// <summary>
    /// Runs the stand-in gateway (stubs/GatewayService) as a child process on a free port of
    /// localhost, and joins KNmCoces to it as a COM client would.
    /// </summary>
    public sealed class Gateway : IDisposable
    {
        public readonly string Puerto;
        Process proceso;

        public Gateway()
        {
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            Puerto = ((IPEndPoint)libre.LocalEndpoint).Port.ToString();
            libre.Stop();
            Iniciar();
        }

        public void Iniciar()
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GatewayService.exe");
            proceso = Process.Start(new ProcessStartInfo("mono", exe + " " + Puerto) { UseShellExecute = false, RedirectStandardOutput = true });
            LeerLinea();
        }

        /// <summary>
        /// The next line the gateway prints; the first one says it listens.
        /// </summary>
        public string LeerLinea()
        {
            return proceso.StandardOutput.ReadLine();
        }

        public void Terminar()
        {
            proceso.Kill();
            proceso.WaitForExit();
        }

        public KNmCoces Conectar(string usuario = "ana")
        {
            KNmCoces kactus = new KNmCoces();
            kactus.Set_Appserver("localhost", Puerto);
            object datos;
            string error;
            kactus.ProgramLogin(new object[] { usuario, "clave" }, out datos, out error);
            return kactus;
        }

        public void Dispose()
        {
            Terminar();
        }
    }
}
