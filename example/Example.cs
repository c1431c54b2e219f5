// Does the COM host's part, which these machines have no COM for: creates KGnTproc and calls it
// through IKGnTproc and IAppServer as the desktop client does.
using System;
using KGnTprocBD;
using Midas;

namespace Example
{
    class Example
    {
        // Example.exe <address> <BD> <user> <password> <provider>
        static void Main(string[] args)
        {
            using (KGnTproc kgntproc = new KGnTproc())
            {
                IKGnTproc proc = kgntproc;
                proc.Set_Appserver(args[0], args[1]);
                object dataOut;
                string txtError;
                int resultado = proc.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out txtError);
                object[] arrDataOut = dataOut as object[];
                Console.WriteLine("ProgramLogin: " + resultado + ", pDataOUT: { " + (arrDataOut == null ? dataOut : string.Join(", ", arrDataOut)) + " }, error: " + txtError);
                if (resultado == 0)
                {
                    Console.WriteLine("BuscarFechaServidor: " + proc.BuscarFechaServidor());
                    IAppServer appServer = kgntproc;
                    int recsOut;
                    object parametros = DBNull.Value;
                    object ownerData = null;
                    object respuesta = appServer.AS_GetRecords(args[4], -1, out recsOut, 0, null, ref parametros, ref ownerData);
                    Console.WriteLine("AS_GetRecords: " + respuesta + ", RecsOut: " + recsOut);
                }
            }
        }
    }
}
