using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using Midas;
using Xunit;

namespace KGnTprocBD.Tests
{
    /// <summary>
    /// Drives KGnTproc as the desktop client does, against the stand-in server hosted in this
    /// process on a localhost port of its own.
    /// </summary>
    public class KGnTprocTests : IDisposable
    {
        const string Direccion = "net.tcp://localhost:8524/KGnTprocWCF";
        static readonly string[] Bds = { "NOMINA", "OTRA" };
        /// <summary>
        /// The port is fixed, so only one host may hold it at a time; the previous test's Dispose
        /// must have aborted its host before the next instance is built.
        /// </summary>
        ServiceHost host = AppServerService.Abrir(Direccion, Bds);

        // Arguments of the calls; xunit makes a new instance for each test.
        int recsOut;
        /// <summary>
        /// Same starting value as the desktop client passes for Params.
        /// </summary>
        object parametros = DBNull.Value;
        object ownerData;
        object dataOut;
        string error;

        public void Dispose()
        {
            // Abort ends the host at once without waiting for open sessions, so it works even
            // while a client still holds a channel.
            host.Abort();
        }

        // The server is stopped and started again at the same address.
        void Reiniciar()
        {
            host.Abort();
            host = AppServerService.Abrir(Direccion, Bds);
        }

        KGnTproc Conectado()
        {
            KGnTproc proc = new KGnTproc();
            proc.Set_Appserver(Direccion, "NOMINA");
            // Every test that uses this starts from a session logged in as "ana" on NOMINA.
            Assert.Equal(0, proc.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
            return proc;
        }

        [Fact]
        public void ProgramLogin_DevuelveUsuarioYBdOElError()
        {
            IKGnTproc proc = new KGnTproc();
            proc.Set_Appserver(Direccion, "OTRA");
            Assert.Equal(0, proc.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana", "OTRA" }, dataOut);
            Assert.Equal(1, proc.ProgramLogin(new object[] { "ana", "" }, out dataOut, out error));
            Assert.Equal("Usuario o clave no válidos", error);
        }

        [Fact]
        public void ProgramLogin_BdNoServida_DevuelveCeroConElMensaje()
        {
            IKGnTproc proc = new KGnTproc();
            proc.Set_Appserver(Direccion, "NINGUNA");
            Assert.Equal(0, proc.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
            // An address with no endpoint for the BD still gives 0, with dataOut 0 and the failure
            // only in the error text.
            Assert.Equal(0, dataOut);
            Assert.NotEmpty(error);
        }

        [Fact]
        public void IAppServer_CadaLlamadaLlegaYVuelve()
        {
            IAppServer app = Conectado();
            Assert.Equal("ana@NOMINA:EMPLEADOS|10|0||", app.AS_GetRecords("EMPLEADOS", 10, out recsOut, 0, null, ref parametros, ref ownerData));
            Assert.Equal(10, recsOut);
            Assert.Equal("", parametros);
            parametros = 5;
            Assert.Equal("ana@NOMINA:EMPLEADOS|10|0|SELECT|5", app.AS_GetRecords("EMPLEADOS", 10, out recsOut, 0, "SELECT", ref parametros, ref ownerData));
            Assert.Equal("", parametros);
            int errores;
            Assert.Equal(DBNull.Value, app.AS_ApplyUpdates("EMPLEADOS", "delta", 0, out errores, ref ownerData));
            Assert.Equal("ana@NOMINA:EMPLEADOS|", app.AS_DataRequest("EMPLEADOS", DBNull.Value));
            Assert.Equal("NOMINA,OTRA", app.AS_GetProviderNames());
            Assert.Equal("ana@NOMINA:EMPLEADOS", app.AS_GetParams("EMPLEADOS", ref ownerData));
            Assert.Equal("ana@NOMINA:EMPLEADOS|fila|2", app.AS_RowRequest("EMPLEADOS", "fila", 2, ref ownerData));
            parametros = "x";
            app.AS_Execute("EMPLEADOS", "UPDATE", ref parametros, ref ownerData);
            Assert.Equal("ana@NOMINA:EMPLEADOS|UPDATE|x", parametros);
        }

        [Fact]
        public void IKGnTproc_CadaLlamadaLlegaYVuelve()
        {
            IKGnTproc proc = Conectado();
            Assert.Equal(2, proc.Generic(new object[] { "a", 1 }, out dataOut));
            Assert.Equal(new object[] { "a", 1 }, dataOut);
            // Server and test share one clock, so a minute's window is enough.
            Assert.InRange(proc.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now);
            proc.ActualizarSalidas("P01");
            proc.BuscarPathProgramaArreglo(new object[] { "P01", "P02" }, "par", "A", "U1", out dataOut);
            // Array items are joined with ',' and arguments with '|': { "P01", "P02" } becomes
            // "P01,P02".
            Assert.Equal(new object[] { "ana@NOMINA:P01,P02|par|A|U1" }, dataOut);
            Assert.Equal(3, proc.GenerarRMT(new object[] { 1, 2, 3 }));
            proc.AsignaEmpresa(new object[] { "E1" });
            Assert.Equal(0, proc.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            // AsignaEmpresa sets the session's empresa, which then shows as "/E1" after the BD.
            Assert.Equal(new object[] { "ana@NOMINA/E1:SELECT 1" }, dataOut);
        }

        [Fact]
        public void FalloDelServidor_LlegaComoCOMExceptionConSuMensaje()
        {
            IKGnTproc proc = new KGnTproc();
            proc.Set_Appserver(Direccion, "NOMINA");
            Assert.Equal("Sesión no iniciada", Assert.Throws<COMException>(() => proc.BuscarFechaServidor()).Message);
        }

        [Fact]
        public void CanalPerdido_ReintentaTrasReconectarSoloDondeCorresponde()
        {
            KGnTproc proc = Conectado();
            Reiniciar();
            // The new host's session has no user, so "ana@" in the answer shows that KGnTproc
            // logged in again before retrying.
            Assert.Equal("ana@NOMINA:EMPLEADOS|1|0||", proc.AS_GetRecords("EMPLEADOS", 1, out recsOut, 0, null, ref parametros, ref ownerData));
            Reiniciar();
            Assert.Equal(0, proc.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            // No "/E1" here, because AsignaEmpresa was never called in this session.
            Assert.Equal(new object[] { "ana@NOMINA:SELECT 1" }, dataOut);
            Reiniciar();
            // AS_Execute is expected to fail rather than be retried after the restart.
            Assert.Throws<COMException>(() => proc.AS_Execute("EMPLEADOS", "UPDATE", ref parametros, ref ownerData));
        }

        [Fact]
        public void CanalPerdido_LoginRepetidoFallido_LanzaSuError()
        {
            KGnTproc proc = Conectado();
            proc.ProgramLogin(new object[] { "ana", "" }, out dataOut, out error);
            Reiniciar();
            // The login repeated on reconnection uses the last login's data, here the empty
            // password, so its error message comes through.
            Assert.Equal("Usuario o clave no válidos", Assert.Throws<COMException>(() => proc.AS_GetRecords("EMPLEADOS", 1, out recsOut, 0, null, ref parametros, ref ownerData)).Message);
        }

        [Fact]
        public void Dispose_NoLanzaConCanalAbiertoNiPerdido()
        {
            Conectado().Dispose();
            KGnTproc proc = Conectado();
            Reiniciar();
            // BuscarFechaServidor is not retried, so the lost channel shows as COMException, and
            // Dispose after that must still not throw.
            Assert.Throws<COMException>(() => proc.BuscarFechaServidor());
            proc.Dispose();
        }
    }
}
