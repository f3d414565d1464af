/*
 * Exercises AppServerProxy against the in-process application server of AppServer.Programa. xUnit
 * builds a new AppServerProxyTests for each test, so each test gets its own Servidor on a fresh
 * port and a proxy set to it, and Dispose closes both. Provider rows sit in a static dictionary
 * that every test shares and that outlives restarts, and each test writes to a provider name no
 * other test uses. Servidor.Reiniciar drops live connections to test how the proxy reports or
 * recovers a lost session.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using KNmCnoavBD;
using Xunit;

namespace KNmCnoavBD.Tests
{
    //El servidor de aplicaciones sustituto, en este proceso y en un puerto libre, uno por prueba:
    //Mono descarta una conexion que llega desde el puerto de una sesion anterior aun no cerrada
    public class Servidor : IDisposable
    {
        public readonly int Puerto;
        private ServiceHost host;

        public Servidor()
        {
            // Listening on port 0 makes the system pick a free port, which is read back and
            // released so the ServiceHost can bind it.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            Puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = AppServer.Programa.Iniciar(Puerto);
        }

        //Corta la conexion de los clientes
        public void Reiniciar()
        {
            // Abort drops open sessions at once, unlike Close, and the new host on the same port
            // still sees the static provider rows.
            host.Abort();
            host = AppServer.Programa.Iniciar(Puerto);
        }

        public void Dispose()
        {
            host.Close();
        }
    }

    public class AppServerProxyTests : IDisposable
    {
        private readonly Servidor servidor = new Servidor();
        private readonly AppServerProxy proxy = new AppServerProxy();
        /// <summary>
        /// OwnerData for every AS_ call; it starts null and is shared by the calls of one test.
        /// </summary>
        private object owner;

        public AppServerProxyTests()
        {
            proxy.Set_Appserver("localhost", servidor.Puerto.ToString());
        }

        public void Dispose()
        {
            proxy.Dispose();
            servidor.Dispose();
        }

        private int Login(string usuario, out object salida, out string error)
        {
            return proxy.ProgramLogin(new object[] { usuario, "clave" }, out salida, out error);
        }

        private object Escribir(string proveedor, string renglones)
        {
            int errores;
            // Rows are split on newlines with empty pieces dropped, so "a\nb" and "a\nb\n" each
            // add two rows.
            return proxy.AS_ApplyUpdates(proveedor, Encoding.UTF8.GetBytes(renglones), 0, out errores, ref owner);
        }

        private string Leer(string proveedor)
        {
            int recs;
            object parametros = DBNull.Value;
            // Count -1 returns every row, each ending in a newline.
            return Encoding.UTF8.GetString((byte[])proxy.AS_GetRecords(proveedor, -1, out recs, 0, null, ref parametros, ref owner));
        }

        [Fact]
        public void Conecta_e_inicia_sesion()
        {
            object salida;
            string error;
            Assert.Equal(0, Login("ana", out salida, out error));
            // A non-empty user is echoed back in pDataOUT, while an empty one gives 1 and the
            // server's error text.
            Assert.Equal(new object[] { "ana" }, (object[])salida);
            Assert.Equal(1, Login("", out salida, out error));
            Assert.Equal("Falta el usuario", error);
        }

        [Fact]
        public void Escribe_y_lee_renglones()
        {
            // The server returns null here, and the test expects it to arrive as DBNull.Value.
            Assert.Equal(DBNull.Value, Escribir("clientes", "uno\ndos\ntres\n"));
            int recs;
            object parametros = DBNull.Value;
            // Count 2 takes the first two of three rows, giving "uno\ndos\n" and RecsOut 2.
            object datos = proxy.AS_GetRecords("clientes", 2, out recs, 0, null, ref parametros, ref owner);
            Assert.Equal("uno\ndos\n", Encoding.UTF8.GetString((byte[])datos));
            Assert.Equal(2, recs);
            Assert.Equal("", parametros);
        }

        [Fact]
        public void Nombres_de_proveedores()
        {
            Escribir("nombres", "a");
            // Providers written by other tests may be listed too, so only membership is checked.
            Assert.Contains("nombres", ((string)proxy.AS_GetProviderNames()).Split(','));
        }

        [Fact]
        public void Parametros_de_proveedor()
        {
            Escribir("parametros", "a\nb");
            // AS_GetParams returns the row count, which is 2 for "a\nb".
            Assert.Equal(2, proxy.AS_GetParams("parametros", ref owner));
        }

        [Fact]
        public void Pide_un_renglon()
        {
            Escribir("renglones", "a\nb");
            Assert.Equal("b", proxy.AS_RowRequest("renglones", 1, 0, ref owner));
        }

        [Fact]
        public void Ejecuta_sobre_el_proveedor()
        {
            Escribir("ejecutar", "a1\nb\na2");
            object parametros = null;
            // Rows containing a, here a1 and a2, are removed, and their count, 2, comes back in
            // Params.
            proxy.AS_Execute("ejecutar", "a", ref parametros, ref owner);
            Assert.Equal(2, parametros);
            Assert.Equal("b\n", Leer("ejecutar"));
        }

        [Fact]
        public void Pide_datos()
        {
            Assert.Equal(2, proxy.AS_DataRequest("datos", new object[] { "a", "b" }));
            // The server returns the array length, so 1 means DBNull.Value arrived as a
            // one-element array.
            Assert.Equal(1, proxy.AS_DataRequest("datos", DBNull.Value));
        }

        [Fact]
        public void Generico()
        {
            object salida;
            Assert.Equal(2, proxy.Generic(new object[] { "a", 5 }, out salida));
            Assert.Equal(new object[] { "a", 5 }, (object[])salida);
            Assert.Equal(1, proxy.Generic(DBNull.Value, out salida));
        }

        [Fact]
        public void Fecha_del_servidor()
        {
            // Server and test share one process clock, so a minute either way is ample.
            Assert.InRange(proxy.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void Salida_de_un_programa()
        {
            // Only checks that the call completes, since the server merely logs it.
            proxy.ActualizarSalidas("NMPROG");
        }

        [Fact]
        public void Rutas_de_programas()
        {
            object salida;
            proxy.BuscarPathProgramaArreglo(new object[] { "NM1", "NM2" }, "", "A", "ana", out salida);
            Assert.Equal(new object[] { "NM1", "NM2" }, (object[])salida);
        }

        [Fact]
        public void Genera_RMT()
        {
            Assert.Equal(3, proxy.GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void Asigna_empresa()
        {
            proxy.AsignaEmpresa(new object[] { "EMP01" });
        }

        [Fact]
        public void Ejecuta_SQL()
        {
            object salida;
            string error;
            Assert.Equal(0, proxy.EjecutarSQL(new object[] { "select 1" }, out salida, out error));
            Assert.Equal(new object[] { "select 1" }, (object[])salida);
            // An empty statement gives 1 and the server's error text, as an empty user does in
            // ProgramLogin.
            Assert.Equal(1, proxy.EjecutarSQL(new object[] { "" }, out salida, out error));
            Assert.Equal("Falta la sentencia SQL", error);
        }

        [Fact]
        public void Cierra_la_conexion()
        {
            proxy.BuscarFechaServidor();
            proxy.Dispose();
            // After Dispose, a call is expected to fail with a COMException.
            Assert.Throws<COMException>(() => proxy.BuscarFechaServidor());
        }

        [Fact]
        public void Sin_reintento_una_conexion_perdida_avisa_la_inactividad()
        {
            proxy.BuscarFechaServidor();
            // No ProgramLogin precedes this restart, unlike in the reconnection test, and the call
            // is expected to fail with the inactivity message instead of being retried.
            servidor.Reiniciar();
            COMException e = Assert.Throws<COMException>(() => proxy.BuscarFechaServidor());
            Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", e.Message);
        }

        [Fact]
        public void Un_fallo_del_servidor_llega_como_COMException()
        {
            // The FaultException text reaches the caller unchanged as the COMException message.
            COMException e = Assert.Throws<COMException>(() => proxy.AS_GetParams("no_existe", ref owner));
            Assert.Equal("Proveedor desconocido: no_existe", e.Message);
        }

        [Fact]
        public void Tras_perder_la_conexion_vuelve_a_entrar_y_reintenta()
        {
            object salida;
            string error;
            Login("ana", out salida, out error);
            Escribir("reconexion", "r1\n");
            // Each restart breaks the connection, yet the next read, write and EjecutarSQL are
            // each expected to succeed.
            servidor.Reiniciar();
            Assert.Equal("r1\n", Leer("reconexion"));
            servidor.Reiniciar();
            Assert.Equal(DBNull.Value, Escribir("reconexion", "r2\n"));
            servidor.Reiniciar();
            Assert.Equal(0, proxy.EjecutarSQL(new object[] { "select 1" }, out salida, out error));
            // Both rows remain because the static provider dictionary survives all three restarts.
            Assert.Equal("r1\nr2\n", Leer("reconexion"));
        }

        [Fact]
        public void Si_el_nuevo_ingreso_falla_lleva_el_error_del_servidor()
        {
            object salida;
            string error;
            Login("", out salida, out error);
            proxy.BuscarFechaServidor();
            servidor.Reiniciar();
            // The statement is valid, so this message can only be the ProgramLogin error for the
            // empty user, meaning the proxy signed in again with it after the restart.
            COMException e = Assert.Throws<COMException>(() => proxy.EjecutarSQL(new object[] { "select 1" }, out salida, out error));
            Assert.Equal("Falta el usuario", e.Message);
        }
    }
}
