// Cuentas de cliente: registro, edición, correo registrado, recuperación de contraseña y los catálogos de lugares.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ServidorAPI
{
    public partial class Servidor
    {
        void RegistrarRutasCuenta()
        {
            Ruta("POST /api/usuarios/registro", RegistrarCliente);
            Ruta("POST /api/usuarios/editar", EditarCliente);
            Ruta("GET /api/usuarios/correo", CorreoRegistrado);
            Ruta("GET /api/usuarios/recuperar", RecuperarContrasenia);
            Ruta("GET /api/paises", p => Catalogo("PAISES", p));
            Ruta("GET /api/estados", p => Catalogo("ESTADOS", p, ("PAIS", "pPaisClave")));
            Ruta("GET /api/ciudades", p => Catalogo("CIUDADES", p, ("PAIS", "pPaisClave"), ("ESTADO", "pEntFedNum")));
            Ruta("GET /api/colonias", p => Catalogo("COLONIAS", p, ("PAIS", "pPaisClave"), ("ESTADO", "pEntFedNum"), ("CIUDAD", "pMpoNum"), ("CP", "pCp")));
        }

        Cliente ClientePorCorreo(string email) =>
            Datos.CLIENTES.FirstOrDefault(c => string.Equals(c.EMAIL, email.Trim(), StringComparison.OrdinalIgnoreCase));

        object RegistrarCliente(Peticion p)
        {
            var c = p.Json();
            string email = Texto(c, "email"), password = Texto(c, "password");
            if (email.Length == 0 || password.Length == 0)
                throw new ErrorApi(400, "Email y/o contraseña no pueden ser nulos");
            if (ClientePorCorreo(email) != null)
                throw new ErrorApi(409, "El email ya se encuentra registrado");
            var nuevo = new Cliente
            {
                CONTACTO_ID = Datos.CLIENTES.Select(x => x.CONTACTO_ID).DefaultIfEmpty(1000).Max() + 1,
                EMAIL = email, PASSWORD = password, FECHAALTA = Almacen.Fecha(DateTime.Now),
                REGISTROFACEBOOK = (int?)c["registroFacebook"] ?? 0, ID_FACEBOOK = Texto(c, "idFacebook"),
            };
            Actualizar(nuevo, c);
            Datos.CLIENTES.Add(nuevo);
            return new JObject { ["RESULTADO"] = "OK", ["CONTACTO_ID"] = nuevo.CONTACTO_ID };
        }

        object EditarCliente(Peticion p)
        {
            var c = p.Json();
            var cliente = Datos.ClientePorId((int?)c["contacto_id"] ?? 0) ?? throw new ErrorApi(404, "El contacto enviado no existe");
            string email = Texto(c, "email");
            if (email.Length == 0) throw new ErrorApi(400, "El email no puede ser nulo");
            cliente.EMAIL = email;
            if (Texto(c, "password").Length > 0) cliente.PASSWORD = Texto(c, "password");
            Actualizar(cliente, c);
            return new JObject { ["RESULTADO"] = "OK" };
        }

        /// <summary>Los datos del perfil que mandan el registro y la edición.</summary>
        static void Actualizar(Cliente cliente, JObject c)
        {
            cliente.CELULAR = Texto(c, "celular");
            cliente.NOMBRE = Texto(c, "nombre");
            cliente.APELLIDOS = Texto(c, "apellidos");
            cliente.FECHANACIMIENTO = Texto(c, "fechaNacimiento");
            cliente.PAIS = Texto(c, "pais");
            cliente.ESTADO = (int?)c["estado"] ?? 0;
            cliente.MUNICIPIO = (int?)c["municipio"] ?? 0;
            cliente.LOCALIDAD = Texto(c, "localidad");
            cliente.CP = Texto(c, "codigoPostal");
            cliente.ACEPTAPUBLICIDADMAIL = (int?)c["aceptaPublicidadMail"] ?? 0;
            cliente.ACEPTAPUBLICIDADSMS = (int?)c["aceptaPublicidadSMS"] ?? 0;
        }

        object CorreoRegistrado(Peticion p)
        {
            var cliente = ClientePorCorreo(p.Cabecera("pEmail") ?? "") ?? throw new ErrorApi(404, "El usuario no existe");
            return new JObject { ["RESULTADO"] = "OK", ["EMAIL"] = cliente.EMAIL, ["REGISTROFACEBOOK"] = cliente.REGISTROFACEBOOK };
        }

        object RecuperarContrasenia(Peticion p)
        {
            string email = (p.Cabecera("pEmail") ?? "").Trim();
            if (email.Length == 0) throw new ErrorApi(400, "Email incorrecto");
            var cliente = ClientePorCorreo(email) ?? throw new ErrorApi(404, "El usuario no existe");
            return new JObject { ["RESULTADO"] = "OK", ["MENSAJE"] = "Se enviaron las instrucciones a " + cliente.EMAIL };
        }

        /// <summary>Un catálogo filtrado por las claves que llegan en las cabeceras (una cabecera vacía no filtra).</summary>
        object Catalogo(string catalogo, Peticion p, params (string campo, string cabecera)[] filtros)
        {
            var lista = ((JArray)Datos.CATALOGOS[catalogo]).Children<JObject>()
                .Where(l => filtros.All(f => string.IsNullOrEmpty(p.Cabecera(f.cabecera)) || (string)l[f.campo] == p.Cabecera(f.cabecera).Trim()));
            return new JObject { ["RESULTADO"] = "OK", [catalogo] = new JArray(lista) };
        }
    }
}
