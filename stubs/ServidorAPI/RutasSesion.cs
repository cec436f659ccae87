// Sesiones: inicio de sesión del cliente y del instalador, y el token de la app.
using System;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace ServidorAPI
{
    public partial class Servidor
    {
        void RegistrarRutas()
        {
            Ruta("POST /api/usuarios/login", LoginCliente);
            Ruta("POST /api/instaladores/login", LoginInstalador);
            Ruta("GET /api/token", Token);
            Ruta("GET /api/instalaciones", InstalacionesCliente);
            Ruta("GET /api/instaladores/instalaciones", InstalacionesInstalador);
            RegistrarRutasCuenta();
            RegistrarRutasProductos();
            RegistrarRutasSolicitudes();
            RegistrarRutasEstados();
        }

        static string Texto(JObject cuerpo, string campo) => ((string)cuerpo[campo] ?? "").Trim();

        object LoginCliente(Peticion p)
        {
            var cuerpo = p.Json();
            string email = Texto(cuerpo, "email"), password = Texto(cuerpo, "password");
            bool facebook = (int?)cuerpo["login_facebook"] == 1;
            if (email.Length == 0 || (password.Length == 0 && !facebook))
                throw new ErrorApi(400, "Email y/o contraseña no pueden ser nulos");
            var cliente = Datos.CLIENTES.FirstOrDefault(c => string.Equals(c.EMAIL, email, StringComparison.OrdinalIgnoreCase))
                ?? throw new ErrorApi(404, "El usuario no existe");
            if (facebook ? cliente.REGISTROFACEBOOK != 1 : cliente.PASSWORD != password)
                throw new ErrorApi(401, "Email y/o contraseña incorrectos");
            cliente.DISPCLAVE = Texto(cuerpo, "idDispositivo");
            var r = JObject.FromObject(cliente);
            r.Remove("DISPCLAVE");
            r["RESULTADO"] = "OK";
            r["NOMBRECOMPLETO"] = cliente.NOMBRE + " " + cliente.APELLIDOS;
            return r;
        }

        object LoginInstalador(Peticion p)
        {
            var cuerpo = p.Json();
            string usuario = Texto(cuerpo, "usuario"), password = Texto(cuerpo, "password");
            if (usuario.Length == 0 || password.Length == 0)
                throw new ErrorApi(400, "Usuario y/o contraseña no pueden ser nulos");
            var instalador = Datos.INSTALADORES.FirstOrDefault(i =>
                    string.Equals(i.USUCLAVE, usuario, StringComparison.OrdinalIgnoreCase) || string.Equals(i.EMAIL, usuario, StringComparison.OrdinalIgnoreCase))
                ?? throw new ErrorApi(404, "El usuario no existe");
            if (Convert.ToBase64String(Encoding.UTF8.GetBytes(instalador.PASS)) != password)
                throw new ErrorApi(401, "Usuario y/o contraseña incorrectos");
            instalador.DISPCLAVE = Texto(cuerpo, "idDispositivo");
            return new JObject
            {
                ["RESULTADO"] = "OK",
                ["USUCLAVE"] = instalador.USUCLAVE,
                ["NOMBRE"] = instalador.NOMBRE,
                ["DISPCLAVE"] = instalador.DISPCLAVE,
                ["TELEFONO"] = instalador.TELEFONO,
            };
        }

        object Token(Peticion p)
        {
            if (!Datos.CLAVESAPP.Contains(p.Cabecera("pClaveApp") ?? ""))
                throw new ErrorApi(401, "Clave de aplicación no válida");
            return new JObject
            {
                ["Token"] = Convert.ToBase64String(Guid.NewGuid().ToByteArray()),
                ["Expire"] = Almacen.Fecha(DateTime.Now.AddHours(1)),
            };
        }
    }
}
