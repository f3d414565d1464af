// Ejemplo: hace la parte del cliente MIDAS que carga KNmCnoavBD por COM.
// Uso: Cliente.exe SERVIDOR PUERTO USUARIO CLAVE [RENGLON...]
using System;
using System.Linq;
using System.Text;
using KNmCnoavBD;

namespace Cliente
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            using (AppServerProxy proxy = new AppServerProxy())
            {
                // args[0] and args[1] are the server and port, args[2] and args[3] go to
                // ProgramLogin, and any further arguments become rows.
                proxy.Set_Appserver(args[0], args[1]);

                object salida;
                string error;
                // A result of 1 is treated as a failed login, with the reason in error, and
                // nothing else is sent.
                if (proxy.ProgramLogin(new object[] { args[2], args[3] }, out salida, out error) == 1)
                {
                    Console.WriteLine(error);
                    return 1;
                }

                int errores, renglones;
                object owner = null, parametros = DBNull.Value;
                // Each extra argument becomes one newline-terminated row, so arguments a and b
                // give the bytes of "a\nb\n"; with none the delta is empty.
                byte[] delta = Encoding.UTF8.GetBytes(string.Concat(args.Skip(4).Select(r => r + "\n")));
                proxy.AS_ApplyUpdates("Cliente", delta, 0, out errores, ref owner);
                object datos = proxy.AS_GetRecords("Cliente", -1, out renglones, 0, null, ref parametros, ref owner);
                Console.WriteLine("Renglones: " + renglones);
                Console.Write(Encoding.UTF8.GetString((byte[])datos));
                Console.WriteLine("Fecha del servidor: " + proxy.BuscarFechaServidor());
            }
            return 0;
        }
    }
}
