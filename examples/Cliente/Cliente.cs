// Hace la parte del cliente Delphi: crea KNmRinfc como lo haría por su ProgId y llama a sus métodos.
// Uso: mono Cliente.exe HOST PUERTO USUARIO CLAVE SQL
using System;
using KNmRinfcBD;

namespace Cliente
{
    class Cliente
    {
        static void Main(string[] args)
        {
            KNmRinfc servidor = new KNmRinfc();
            servidor.Set_Appserver(args[0], args[1]);

            object datos;
            string error;
            // A result of 1 means the login was refused and error holds the message; the tests
            // show 1 also comes back when the server is down.
            if (servidor.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error) == 1)
            {
                Console.WriteLine(error);
                return;
            }
            Console.WriteLine("Fecha del servidor: " + servidor.BuscarFechaServidor());

            if (servidor.EjecutarSQL(new object[] { args[4] }, out datos, out error) == 1)
            {
                Console.WriteLine(error);
            }
            else
            {
                // On success datos is an array of rows, each row an array of column values.
                foreach (object[] fila in (object[])datos)
                {
                    Console.WriteLine(string.Join(" | ", fila));
                }
            }
            servidor.Dispose();
        }
    }
}
