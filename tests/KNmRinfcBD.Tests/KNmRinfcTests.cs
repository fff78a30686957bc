using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using KNmRinfcBD;
using Xunit;

namespace KNmRinfcBD.Tests
{
    public class KNmRinfcTests : IDisposable
    {
        const string Usuario = "ana", Clave = "secreta";
        readonly int puerto = PuertoLibre();
        readonly KNmRinfc servidor = new KNmRinfc();
        ServiceHost host;

        public KNmRinfcTests()
        {
            host = KNmRinfcWCF.KNmRinfcWCF.Iniciar(puerto, Usuario, Clave);
            servidor.Set_Appserver("localhost", puerto.ToString());
        }

        public void Dispose()
        {
            host.Abort();
        }

        static int PuertoLibre()
        {
            TcpListener oyente = new TcpListener(IPAddress.Loopback, 0);
            oyente.Start();
            int puerto = ((IPEndPoint)oyente.LocalEndpoint).Port;
            oyente.Stop();
            return puerto;
        }

        int Login(string clave, out object datos, out string error)
        {
            return servidor.ProgramLogin(new object[] { Usuario, clave }, out datos, out error);
        }

        [Fact]
        public void ProgramLogin_AceptaSoloElUsuarioYLaClaveDelServidor()
        {
            object datos;
            string error;
            Assert.Equal(0, Login(Clave, out datos, out error));
            Assert.Equal(new object[] { Usuario }, (object[])datos);

            Assert.Equal(1, Login("otra", out datos, out error));
            Assert.Equal("Usuario o clave no válidos", error);
        }
    }
}
