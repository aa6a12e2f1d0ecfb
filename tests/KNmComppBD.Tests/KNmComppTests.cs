using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using Midas;
using Xunit;

namespace KNmComppBD.Tests
{
    /// <summary>
    /// Drives KNmCompp as the COM client does, against the stand-in server hosted in this process
    /// on a free loopback port.
    /// </summary>
    public class KNmComppTests : IDisposable
    {
        int port;
        ServiceHost host;

        public KNmComppTests()
        {
            // Binding to port 0 makes the OS pick an unused port, and the listener is stopped at
            // once so that the host can bind that port itself.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = AppServerService.Start(port);
        }

        public void Dispose()
        {
            host.Close();
        }

        KNmCompp Conectar()
        {
            KNmCompp knm = new KNmCompp();
            knm.Set_Appserver("localhost", port.ToString());
            object datos;
            string error;
            Assert.Equal(0, knm.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
            return knm;
        }

        /// <summary>
        /// Drops every open connection: the next call on an old channel fails.
        /// </summary>
        void Reiniciar()
        {
            host.Close();
            host = AppServerService.Start(port);
        }

        #region Jobs
        [Fact]
        public void Connect_SetAppserverReachesTheServer()
        {
            KNmCompp knm = new KNmCompp();
            // With no server set yet, the call still surfaces as a COMException rather than
            // another exception type.
            Assert.Throws<COMException>(() => knm.BuscarFechaServidor());
            knm.Set_Appserver("localhost", port.ToString());
            Assert.Equal("La sesion no ha iniciado", Assert.Throws<COMException>(() => knm.BuscarFechaServidor()).Message);
            // Connecting again releases the previous channel.
            ICommunicationObject anterior = (ICommunicationObject)typeof(KNmCompp).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(knm);
            knm.Set_Appserver("localhost", port.ToString());
            Assert.Equal(CommunicationState.Closed, anterior.State);
        }

        [Fact]
        public void Login_ReturnsTheServersResultDataAndError()
        {
            KNmCompp knm = new KNmCompp();
            knm.Set_Appserver("localhost", port.ToString());
            object datos;
            string error;
            Assert.Equal(1, knm.ProgramLogin(new object[] { "", "clave" }, out datos, out error));
            Assert.Equal("Usuario no valido", error);
            Assert.Equal(0, knm.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
            Assert.Equal(new object[] { "ana" }, datos);
            // A login that can't reach the server is not taken as success.
            Reiniciar();
            // After the restart the old channel fails, and the test expects a result of 1 instead
            // of a thrown exception.
            Assert.Equal(1, knm.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
        }

        [Fact]
        public void ProviderData_TheMidasCalls()
        {
            IAppServer knm = Conectar();
            int errores, registros;
            object owner = null;
            Assert.Equal(DBNull.Value, knm.AS_ApplyUpdates("Clientes", new byte[] { 1, 2 }, 0, out errores, ref owner));
            Assert.Equal(0, errores);
            object parametros = new object[] { "p" };
            Assert.Equal(new byte[] { 1, 2 }, knm.AS_GetRecords("Clientes", -1, out registros, 0, "", ref parametros, ref owner));
            Assert.Equal(1, registros);
            Assert.Equal("", parametros);
            // Contains rather than Equal, because the provider store is shared and other tests may
            // have added names to the comma-joined list.
            Assert.Contains("Clientes", (string)knm.AS_GetProviderNames());
            parametros = "x=1";
            knm.AS_Execute("Clientes", "", ref parametros, ref owner);
            // AS_Execute stores Params per provider and AS_GetParams returns that stored value.
            Assert.Equal("x=1", knm.AS_GetParams("Clientes", ref owner));
            Assert.Equal("d", knm.AS_DataRequest("Clientes", new object[] { "d" }));
            Assert.Equal("fila", knm.AS_RowRequest("Clientes", "fila", 0, ref owner));
        }

        [Fact]
        public void ServerDate()
        {
            Assert.InRange(Conectar().BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void CompanyAndPrograms()
        {
            KNmCompp knm = Conectar();
            knm.AsignaEmpresa(new object[] { "E1" });
            knm.ActualizarSalidas("P1");
            object rutas;
            knm.BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "", "U", "ana", out rutas);
            Assert.Equal(new object[] { "E1/P1", "E1/P2" }, rutas);
        }

        [Fact]
        public void Generic_SendsItsInput()
        {
            object salida;
            Assert.Equal(2, Conectar().Generic(new object[] { "a", 5 }, out salida));
            Assert.Equal(new object[] { "a", 5 }, salida);
        }

        [Fact]
        public void GenerarRMT_OfTheContractsGiven()
        {
            Assert.Equal(3, Conectar().GenerarRMT(new object[] { "c1", "c2", "c3" }));
        }

        [Fact]
        public void EjecutarSQL_ResultDataAndError()
        {
            KNmCompp knm = Conectar();
            knm.AsignaEmpresa(new object[] { "E2" });
            object datos;
            string error;
            Assert.Equal(0, knm.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error));
            Assert.Equal(new object[] { "E2", "SELECT 1" }, datos);
            Assert.Equal(1, knm.EjecutarSQL(new object[] { "" }, out datos, out error));
            Assert.Equal("Sentencia vacia", error);
        }

        [Fact]
        public void Reconnect_RebuildsLogsInAgainAndRepeats()
        {
            IAppServer knm = Conectar();
            int errores, registros;
            object owner = null;
            // A provider name no other test uses, so the packet read back after the restart can
            // only be this one.
            knm.AS_ApplyUpdates("Reconexion", new byte[] { 7 }, 0, out errores, ref owner);
            Reiniciar();
            object parametros = "";
            // This works only if KNmCompp rebuilds the channel, logs in again and repeats the
            // call, since the restarted session has no login.
            Assert.Equal(new byte[] { 7 }, knm.AS_GetRecords("Reconexion", -1, out registros, 0, "", ref parametros, ref owner));
        }

        [Fact]
        public void Errors_AServerFaultCarriesItsMessage()
        {
            KNmCompp knm = Conectar();
            // A FaultException's text arrives as the COMException message with no type prefix.
            Assert.Equal("Codigo de programa vacio", Assert.Throws<COMException>(() => knm.ActualizarSalidas("")).Message);
        }

        [Fact]
        public void Dispose_ClosesTheChannel()
        {
            KNmCompp knm = Conectar();
            knm.Dispose();
            Assert.Contains("Disposed", Assert.Throws<COMException>(() => knm.BuscarFechaServidor()).Message);
        }
        #endregion

        #region Rules
        [Fact]
        public void GetRecords_NullCommandTextAndSingleOrDBNullParamsAreSent()
        {
            IAppServer knm = Conectar();
            int errores, registros;
            object owner = null;
            knm.AS_ApplyUpdates("Parametros", new byte[] { 3 }, 0, out errores, ref owner);
            foreach (object valor in new object[] { 5, DBNull.Value })
            {
                object parametros = valor;
                Assert.Equal(new byte[] { 3 }, knm.AS_GetRecords("Parametros", -1, out registros, 0, null, ref parametros, ref owner));
                Assert.Equal("", parametros);
            }
        }

        [Fact]
        public void GenericAndDataRequest_DBNullInputIsSentAsEmptyString()
        {
            KNmCompp knm = Conectar();
            object salida;
            Assert.Equal(1, knm.Generic(DBNull.Value, out salida));
            Assert.Equal(new object[] { "" }, salida);
            Assert.Equal("", knm.AS_DataRequest("x", DBNull.Value));
        }

        [Fact]
        public void Errors_OtherFailuresNameTheirType()
        {
            KNmCompp knm = Conectar();
            object rutas;
            // A string where an array is expected fails on the client side, and the message then
            // starts with the exception type's full name.
            Assert.StartsWith("System.InvalidCastException", Assert.Throws<COMException>(() => knm.BuscarPathProgramaArreglo("P1", "", "U", "ana", out rutas)).Message);
            Reiniciar();
            // The expected text is the type's full name, two spaces, and then the message.
            Assert.Equal("System.TimeoutException  El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", Assert.Throws<COMException>(() => knm.BuscarFechaServidor()).Message);
        }

        [Fact]
        public void Reconnect_RefusedLoginReplayRaisesItsText()
        {
            KNmCompp knm = Conectar();
            object datos;
            string error;
            knm.ProgramLogin(new object[] { "", "clave" }, out datos, out error);
            Reiniciar();
            // After the restart the replayed login is refused, and its error text becomes the
            // COMException message instead of an SQL result.
            Assert.Equal("Usuario no valido", Assert.Throws<COMException>(() => knm.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error)).Message);
        }
        #endregion
    }
}
