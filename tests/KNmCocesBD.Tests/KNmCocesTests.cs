using System;
using System.Runtime.InteropServices;
using System.Text;
using Xunit;

namespace KNmCocesBD.Tests
{
    /// <summary>
    /// One test for each operation of KNmCoces, through Set_Appserver's channel to the stand-in gateway.
    /// </summary>
    public class KNmCocesTests : IClassFixture<Gateway>
    {
        readonly Gateway gateway;

        public KNmCocesTests(Gateway gateway)
        {
            this.gateway = gateway;
        }

        [Fact]
        public void ConectaEIniciaSesion()
        {
            using (KNmCoces kactus = new KNmCoces())
            {
                kactus.Set_Appserver("localhost", gateway.Puerto);
                object datos;
                string error;
                Assert.Equal(1, kactus.ProgramLogin(new object[] { "ana", "" }, out datos, out error));
                Assert.NotEmpty(error);
                Assert.Equal(0, kactus.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
                Assert.Equal(new object[] { "ana" }, datos);
            }
        }

        [Fact]
        public void BuscaFechaServidor()
        {
            using (KNmCoces kactus = gateway.Conectar())
            {
                // The one-minute window on each side covers the time between the server reading
                // its clock and the test reading its own.
                Assert.InRange(kactus.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            }
        }

        [Fact]
        public void AsignaEmpresaDeLaSesion()
        {
            using (KNmCoces kactus = gateway.Conectar())
            {
                // The company lives in this channel's server session (PerSession), and EjecutarSQL
                // returns it in slot 1 of its output.
                kactus.AsignaEmpresa(new object[] { "EMP01" });
                object datos;
                string error;
                kactus.EjecutarSQL(new object[] { "select 1" }, out datos, out error);
                Assert.Equal("EMP01", ((object[])datos)[1]);
            }
        }

        [Fact]
        public void EjecutaSQL()
        {
            using (KNmCoces kactus = gateway.Conectar("luis"))
            {
                object datos;
                string error;
                Assert.Equal(0, kactus.EjecutarSQL(new object[] { "select * from nm_emple" }, out datos, out error));
                // The output order is user, company, then the input joined with colons. The
                // company is null because this session never called AsignaEmpresa, and a
                // one-element input echoes as the statement itself.
                Assert.Equal(new object[] { "luis", null, "select * from nm_emple" }, datos);
                Assert.Equal("", error);
            }
        }

        [Fact]
        public void GenericEnviaDBNullComoCadenaVacia()
        {
            using (KNmCoces kactus = gateway.Conectar())
            {
                object datos;
                Assert.Equal(1, kactus.Generic(DBNull.Value, out datos));
                Assert.Equal(new object[] { "" }, datos);
                Assert.Equal(2, kactus.Generic(new object[] { 7, "x" }, out datos));
                Assert.Equal(new object[] { 7, "x" }, datos);
            }
        }

        [Fact]
        public void BuscaPathProgramas()
        {
            using (KNmCoces kactus = gateway.Conectar())
            {
                kactus.AsignaEmpresa(new object[] { "EMP02" });
                object datos;
                kactus.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "-v", "A", "U1", out datos);
                Assert.Equal(new object[] { "EMP02/A/U1/NM001 -v", "EMP02/A/U1/NM002 -v" }, datos);
            }
        }

        [Fact]
        public void ActualizaSalidas()
        {
            using (KNmCoces kactus = gateway.Conectar("rosa"))
            {
                kactus.ActualizarSalidas("NM777");
                // LeerLinea takes the next line the child process prints, so any other output in
                // between would make this comparison fail.
                Assert.Equal("Salida del programa NM777 del usuario rosa", gateway.LeerLinea());
            }
        }

        [Fact]
        public void GeneraRMT()
        {
            using (KNmCoces kactus = gateway.Conectar())
            {
                Assert.Equal(3, kactus.GenerarRMT(new object[] { 1, 2, 3 }));
            }
        }

        [Fact]
        public void LecturasMidas()
        {
            using (KNmCoces kactus = gateway.Conectar())
            {
                object owner = "o";
                int errores;
                kactus.AS_ApplyUpdates("LECTURA", new byte[] { 1 }, 0, out errores, ref owner);
                // The test uses Contains rather than Equal because the list covers the providers
                // stored by every session, including other tests.
                Assert.Contains("LECTURA", ((string)kactus.AS_GetProviderNames()).Split(','));
                Assert.Equal("LECTURA:o", kactus.AS_GetParams("LECTURA", ref owner));
                Assert.Equal("LECTURA:9:2", kactus.AS_RowRequest("LECTURA", 9, 2, ref owner));
                // DBNull arrives as an empty array, whose echo is "", which gives "LECTURA:".
                Assert.Equal("LECTURA:", kactus.AS_DataRequest("LECTURA", DBNull.Value));
                Assert.Equal("LECTURA:a:1", kactus.AS_DataRequest("LECTURA", new object[] { "a", 1 }));

                int registros;
                object parametros = DBNull.Value;
                Assert.Equal(new byte[] { 1 }, kactus.AS_GetRecords("LECTURA", -1, out registros, 0, null, ref parametros, ref owner));
                Assert.Equal(1, registros);
                Assert.Equal("LECTURA", owner);
                Assert.Equal("", parametros);
                parametros = 5;
                // A scalar 5 also travels as a one-element array, so the count is 1. Because the
                // text is not empty, it becomes the owner data.
                kactus.AS_GetRecords("LECTURA", -1, out registros, 0, "select 5", ref parametros, ref owner);
                Assert.Equal(1, registros);
                Assert.Equal("select 5", owner);
                Assert.Equal("", parametros);
                parametros = new object[] { 5, 6 };
                kactus.AS_GetRecords("LECTURA", -1, out registros, 0, "", ref parametros, ref owner);
                // An array is sent as it is, so two parameters give a count of 2.
                Assert.Equal(2, registros);
            }
        }

        [Fact]
        public void EscriturasMidas()
        {
            using (KNmCoces kactus = gateway.Conectar())
            {
                object owner = null;
                int errores;
                byte[] delta = Encoding.UTF8.GetBytes("delta");
                Assert.Equal(DBNull.Value, kactus.AS_ApplyUpdates("ESCRITURA", delta, 0, out errores, ref owner));
                Assert.Equal(0, errores);
                int registros;
                object parametros = "";
                // The delta stored by AS_ApplyUpdates comes back byte for byte under the same
                // provider name.
                Assert.Equal(delta, kactus.AS_GetRecords("ESCRITURA", -1, out registros, 0, "", ref parametros, ref owner));

                object valores = 4;
                kactus.AS_Execute("ESCRITURA", "delete", ref valores, ref owner);
                // AS_Execute writes provider, command and params, joined with colons, into
                // OwnerData. The scalar 4 is printed as "4".
                Assert.Equal("ESCRITURA:delete:4", owner);
            }
        }

        [Fact]
        public void FallaDelGatewayLlegaComoCOMException()
        {
            using (KNmCoces kactus = new KNmCoces())
            {
                kactus.Set_Appserver("localhost", gateway.Puerto);
                COMException error = Assert.Throws<COMException>(() => kactus.BuscarFechaServidor());
                Assert.Equal("La sesión no ha iniciado: ejecute ProgramLogin primero", error.Message);
            }
        }

        [Fact]
        public void DisposeCierraElCanal()
        {
            KNmCoces kactus = gateway.Conectar();
            kactus.Dispose();
            // After Dispose, a call fails with a COMException whose message begins with the inner
            // exception's type name.
            Assert.StartsWith("System.ObjectDisposedException", Assert.Throws<COMException>(() => kactus.BuscarFechaServidor()).Message);
        }

        [Fact]
        public void ConversionesFueraDelTryLanzanInvalidCast()
        {
            using (KNmCoces kactus = gateway.Conectar())
            {
                object datos;
                // For Generic and AS_DataRequest, a bad argument type throws a bare
                // InvalidCastException. BuscarPathProgramaArreglo instead reports it as a
                // COMException whose message starts with the type name and two spaces.
                Assert.Throws<InvalidCastException>(() => kactus.Generic("x", out datos));
                Assert.Throws<InvalidCastException>(() => kactus.AS_DataRequest("P", "x"));
                Assert.StartsWith("System.InvalidCastException  ", Assert.Throws<COMException>(() => kactus.BuscarPathProgramaArreglo("x", "", "", "", out datos)).Message);
            }
        }
    }
}
