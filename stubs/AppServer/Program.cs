// Stand-in: the Kactus application server, which can't be had here. It hosts
// KNmCnoavBD.ServiceReference.IAppServerService over net.tcp with plain in-memory
// behaviour (no database): a provider is a named list of text rows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Text;
using KNmCnoavBD.ServiceReference;

namespace AppServer
{
    public static class Programa
    {
        public static void Main(string[] args)
        {
            ServiceHost host = Iniciar(int.Parse(args[0]));
            Console.WriteLine("Servidor de aplicaciones escuchando en net.tcp://localhost:" + args[0] + "/ (Enter para terminar)");
            Console.ReadLine();
            host.Close();
        }

        //Inicia el servidor en el puerto indicado
        public static ServiceHost Iniciar(int puerto)
        {
            ServiceHost host = new ServiceHost(typeof(ServidorAplicaciones));
            host.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(SecurityMode.Transport), "net.tcp://localhost:" + puerto + "/");
            host.Open();
            return host;
        }
    }

    //Mono solo lleva al cliente el texto de un FaultException con IncludeExceptionDetailInFaults
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServidorAplicaciones : IAppServerService
    {
        //Proveedores: nombre y renglones, mientras viva el proceso
        private static readonly Dictionary<string, List<string>> proveedores = new Dictionary<string, List<string>>();
        private string empresa;

        private static void Anotar(string llamada, params object[] datos)
        {
            Console.WriteLine(llamada + "(" + string.Join(", ", datos) + ")");
        }

        private static List<string> Proveedor(string nombre)
        {
            List<string> renglones;
            if (!proveedores.TryGetValue(nombre, out renglones))
                throw new FaultException("Proveedor desconocido: " + nombre);
            return renglones;
        }

        //Devuelve el primer dato; si viene vacio, 1 y el error
        private static int PrimerDato(string llamada, object[] pDataIN, string error, out object[] pDataOUT, out string pStError)
        {
            string dato = Convert.ToString(pDataIN[0]);
            Anotar(llamada, dato);
            pDataOUT = new object[] { dato };
            pStError = dato == "" ? error : "";
            return dato == "" ? 1 : 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Anotar("AS_ApplyUpdates", ProviderName);
            lock (proveedores)
            {
                if (!proveedores.ContainsKey(ProviderName))
                    proveedores[ProviderName] = new List<string>();
                proveedores[ProviderName].AddRange(Encoding.UTF8.GetString((byte[])Delta).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Anotar("AS_GetRecords", ProviderName, Count, CommandText);
            lock (proveedores)
            {
                IEnumerable<string> renglones = Proveedor(ProviderName).Where(r => r.Contains(CommandText));
                if (Count >= 0)
                    renglones = renglones.Take(Count);
                List<string> lista = renglones.ToList();
                RecsOut = lista.Count;
                return Encoding.UTF8.GetBytes(string.Concat(lista.Select(r => r + "\n")));
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Anotar("AS_DataRequest", ProviderName);
            return Data.Length;
        }

        public object AS_GetProviderNames()
        {
            Anotar("AS_GetProviderNames");
            lock (proveedores)
                return string.Join(",", proveedores.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Anotar("AS_GetParams", ProviderName);
            lock (proveedores)
                return Proveedor(ProviderName).Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Anotar("AS_RowRequest", ProviderName, Row);
            lock (proveedores)
                return Proveedor(ProviderName)[Convert.ToInt32(Row)];
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Anotar("AS_Execute", ProviderName, CommandText);
            lock (proveedores)
                Params = Proveedor(ProviderName).RemoveAll(r => r.Contains(CommandText));
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            return PrimerDato("ProgramLogin", pDataIN, "Falta el usuario", out pDataOUT, out pStError);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Anotar("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Anotar("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Anotar("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Anotar("BuscarPathProgramaArreglo", pArrPrograma);
            pDataOUT = pArrPrograma;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Anotar("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            empresa = Convert.ToString(pDataIN[0]);
            Anotar("AsignaEmpresa", empresa);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            return PrimerDato("EjecutarSQL", pDataIN, "Falta la sentencia SQL", out pDataOUT, out pStError);
        }
    }
}
