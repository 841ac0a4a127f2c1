using System;
using System.Runtime.InteropServices;
using Xunit;

namespace KNmCocesBD.Tests
{
    /// <summary>
    /// A broken link: the gateway's process is ended and started again on the same port. Under
    /// Mono the first call after that gets a TimeoutException at once.
    /// </summary>
    public class EnlaceRotoTests : IClassFixture<Gateway>
    {
        const string Inactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        readonly Gateway gateway;

        public EnlaceRotoTests(Gateway gateway)
        {
            this.gateway = gateway;
        }

        private void Reiniciar()
        {
            gateway.Terminar();
            gateway.Iniciar();
        }

        [Fact]
        public void ReconectaIniciaSesionYRepiteLaLectura()
        {
            using (KNmCoces kactus = gateway.Conectar("eva"))
            {
                Reiniciar();
                object owner = null;
                int registros;
                object parametros = "";
                Assert.Null(kactus.AS_GetRecords("ROTO", -1, out registros, 0, "", ref parametros, ref owner));
                Assert.Equal("ROTO", owner);
            }
        }

        /// <summary>
        /// The server may already have run a write whose call timed out, so it is not sent again;
        /// the channel is rebuilt and the login replayed for the next call.
        /// </summary>
        [Fact]
        public void TiempoAgotadoNoRepiteLasEscrituras()
        {
            using (KNmCoces kactus = gateway.Conectar("eva"))
            {
                object datos;
                string error;
                Reiniciar();
                Assert.Equal("System.TimeoutException  " + Inactividad, Assert.Throws<COMException>(() => kactus.EjecutarSQL(new object[] { "insert" }, out datos, out error)).Message);
                Assert.Equal(0, kactus.EjecutarSQL(new object[] { "select 1" }, out datos, out error));
                Assert.Equal("eva", ((object[])datos)[0]);

                object owner = null;
                int errores;
                Reiniciar();
                Assert.Equal("System.TimeoutException" + Inactividad, Assert.Throws<COMException>(() => kactus.AS_ApplyUpdates("ROTO", new byte[] { 2 }, 0, out errores, ref owner)).Message);
                Assert.Equal("", kactus.AS_GetProviderNames());
            }
        }

        [Fact]
        public void SinReintentoLlegaElMensajeDeInactividad()
        {
            using (KNmCoces kactus = gateway.Conectar())
            {
                Reiniciar();
                Assert.Equal("System.TimeoutException  " + Inactividad, Assert.Throws<COMException>(() => kactus.BuscarFechaServidor()).Message);
            }
            using (KNmCoces kactus = gateway.Conectar())
            {
                Reiniciar();
                Assert.Equal("System.TimeoutException" + Inactividad, Assert.Throws<COMException>(() => kactus.AS_GetProviderNames()).Message);
            }
        }
    }
}
