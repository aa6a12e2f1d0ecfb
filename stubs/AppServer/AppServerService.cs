// Plain stand-in for the application server, which can't be had here: it keeps its data in memory
// and answers each call from its input and what earlier calls stored, so KNmCompp can run.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using KNmComppBD.ServiceReference;

namespace AppServer
{
    /// <summary>
    /// One instance per session: the login and the company belong to the session, the providers'
    /// data to every session. Mono hands a FaultException's text to the client only with
    /// IncludeExceptionDetailInFaults.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IAppServerService
    {
        static readonly Dictionary<string, object> packets = new Dictionary<string, object>();
        static readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        string usuario;
        string empresa = "";

        /// <summary>
        /// Hosts the service on net.tcp://localhost:{port}/KNmComppWCF, as ServiceWrapper reaches it.
        /// </summary>
        public static ServiceHost Start(int port)
        {
            ServiceHost host = new ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/KNmComppWCF");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            Start(int.Parse(args[0]));
            Console.WriteLine("Stand-in application server listening on port " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        void ValidarSesion()
        {
            if (usuario == null)
                throw new FaultException("La sesion no ha iniciado");
        }

        static object Paquete(string ProviderName)
        {
            lock (packets)
            {
                if (!packets.ContainsKey(ProviderName))
                    throw new FaultException("Proveedor desconocido: " + ProviderName);
                return packets[ProviderName];
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = new object[] { pDataIN[0] };
            pStError = "";
            if (string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "Usuario no valido";
                return 1;
            }
            usuario = (string)pDataIN[0];
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            ValidarSesion();
            lock (packets)
                packets[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            ValidarSesion();
            if (CommandText == null)
                throw new FaultException("CommandText nulo");
            object paquete = Paquete(ProviderName);
            RecsOut = 1;
            return paquete;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            ValidarSesion();
            return Data[0];
        }

        public object AS_GetProviderNames()
        {
            ValidarSesion();
            lock (packets)
                return string.Join(",", packets.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            ValidarSesion();
            object res;
            lock (parameters)
                parameters.TryGetValue(ProviderName, out res);
            return res;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            ValidarSesion();
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            ValidarSesion();
            lock (parameters)
                parameters[ProviderName] = Params;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            ValidarSesion();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            ValidarSesion();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            ValidarSesion();
            if (string.IsNullOrEmpty(pStCodProg))
                throw new FaultException("Codigo de programa vacio");
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            ValidarSesion();
            pDataOUT = new object[pArrPrograma.Length];
            for (int i = 0; i < pArrPrograma.Length; i++)
                pDataOUT[i] = empresa + "/" + pArrPrograma[i];
        }

        public int GenerarRMT(object[] pDataIN)
        {
            ValidarSesion();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            ValidarSesion();
            empresa = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            ValidarSesion();
            string sentencia = Convert.ToString(pDataIN[0]);
            pDataOUT = new object[] { empresa, sentencia };
            pStError = sentencia == "" ? "Sentencia vacia" : "";
            return sentencia == "" ? 1 : 0;
        }
    }
}
