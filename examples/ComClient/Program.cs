// Does what the Delphi client does through COM. Mono has no COM activation, so KRlTrinv is made
// with new where the client uses the ProgId KRlTrinvBD.KRlTrinv.
// Usage: ComClient.exe FOLDER_ADDRESS SERVICE_NAME USER PASSWORD
namespace ComClient
{
    using System;
    using System.Runtime.InteropServices;
    using KRlTrinvBD;

    public static class Program
    {
        /// <summary>
        /// Runs one call and prints its result through Show. A COMException is caught and printed
        /// as "failed", so the later calls in Main still run; any other exception type escapes and
        /// ends the program.
        /// </summary>
        private static void Run(string name, Func<object> call)
        {
            try
            {
                Console.WriteLine(name + ": " + Show(call()));
            }
            catch (COMException ex)
            {
                Console.WriteLine(name + " failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Formats results recursively: an object array becomes braces around its formatted items,
        /// a byte array becomes hyphenated hex pairs (bytes 1, 2, 3 give "01-02-03"), DBNull
        /// becomes "Null", and anything else goes through Convert.ToString.
        /// </summary>
        private static string Show(object value)
        {
            object[] array = value as object[];
            if (array != null) return "{" + string.Join(", ", Array.ConvertAll(array, Show)) + "}";
            byte[] bytes = value as byte[];
            if (bytes != null) return BitConverter.ToString(bytes);
            return value is DBNull ? "Null" : Convert.ToString(value);
        }

        public static void Main(string[] args)
        {
            // The four command-line arguments are read unchecked, so fewer than four end the
            // program with an IndexOutOfRangeException, which Run does not catch.
            KRlTrinv server = new KRlTrinv();
            server.Set_Appserver(args[0], args[1]);
            Run("ProgramLogin", () =>
            {
                object dataOut; string error;
                int result = server.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
                // The out values are packed into one array with the return code so that Show
                // prints all three together.
                return new object[] { result, dataOut, error };
            });
            // AsignaEmpresa returns nothing, so the lambda returns "done" to give Run something to
            // print.
            Run("AsignaEmpresa", () => { server.AsignaEmpresa(new object[] { "01" }); return "done"; });
            Run("BuscarFechaServidor", () => server.BuscarFechaServidor());
            Run("AS_ApplyUpdates", () =>
            {
                int errorCount; object ownerData = "";
                object result = server.AS_ApplyUpdates("clientes", new byte[] { 1, 2, 3 }, -1, out errorCount, ref ownerData);
                return new object[] { result, errorCount };
            });
            Run("AS_GetRecords", () =>
            {
                int recsOut; object parameters = DBNull.Value; object ownerData = "";
                return server.AS_GetRecords("clientes", -1, out recsOut, 0, "", ref parameters, ref ownerData);
            });
            Run("EjecutarSQL", () =>
            {
                object dataOut; string error;
                int result = server.EjecutarSQL(new object[] { "SELECT * FROM clientes WHERE id = :id", 7 }, out dataOut, out error);
                return new object[] { result, dataOut, error };
            });
            // Reached only if no exception other than a COMException escaped the calls above.
            server.Dispose();
            Console.WriteLine("Dispose: done");
        }
    }
}
