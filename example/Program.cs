/*
 * Drives KNmCompp from the command line: it connects to the given host and port, logs in with the
 * user and password, and returns exit code 1 when the login result is not 0. It then prints the
 * server date, stores the fifth argument as UTF-8 bytes under provider "Ejemplo", reads that
 * packet back as text, lists the providers and runs a fixed SQL statement. One KNmCompp object
 * serves both interfaces and is disposed in finally, also on the early return.
 */
using System;
using System.Text;
using KNmComppBD;
using Midas;

namespace Example
{
    /// <summary>
    /// Does the COM client's part: Example host port user password text
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            KNmCompp knm = new KNmCompp();
            IKNmCompp cliente = knm;
            IAppServer servidor = knm;
            try
            {
                cliente.Set_Appserver(args[0], args[1]);
                object datos;
                string error;
                int login = cliente.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error);
                Console.WriteLine("ProgramLogin: " + login + " " + error);
                if (login != 0)
                    return 1;
                Console.WriteLine("BuscarFechaServidor: " + cliente.BuscarFechaServidor());

                int errores;
                object owner = null;
                servidor.AS_ApplyUpdates("Ejemplo", Encoding.UTF8.GetBytes(args[4]), 0, out errores, ref owner);
                int registros;
                object parametros = DBNull.Value;
                byte[] paquete = (byte[])servidor.AS_GetRecords("Ejemplo", -1, out registros, 0, null, ref parametros, ref owner);
                Console.WriteLine("AS_GetRecords: " + Encoding.UTF8.GetString(paquete));
                Console.WriteLine("AS_GetProviderNames: " + servidor.AS_GetProviderNames());

                object resultado;
                int sql = cliente.EjecutarSQL(new object[] { "SELECT 1" }, out resultado, out error);
                // The cast needs resultado to be an object[]; the error text follows the joined
                // values with no separator.
                Console.WriteLine("EjecutarSQL: " + sql + " " + string.Join(" ", (object[])resultado) + error);
                return 0;
            }
            finally
            {
                knm.Dispose();
            }
        }
    }
}
