// Plays a COM client's part: creates KNmCoces (as CreateObject would), connects, logs in, asks the
// server's date and runs one SQL statement. Arguments: host port user password sql.
using System;
using KNmCocesBD;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            KNmCoces kactus = new KNmCoces();
            try
            {
                kactus.Set_Appserver(args[0], args[1]);
                object datos;
                string error;
                if (kactus.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error) == 1)
                {
                    Console.WriteLine(error);
                    return 1;
                }
                Console.WriteLine("Fecha del servidor: " + kactus.BuscarFechaServidor());
                int resultado = kactus.EjecutarSQL(new object[] { args[4] }, out datos, out error);
                Console.WriteLine("EjecutarSQL: " + resultado + " " + string.Join(" | ", (object[])datos) + " " + error);
                return 0;
            }
            finally
            {
                kactus.Dispose();
            }
        }
    }
}
