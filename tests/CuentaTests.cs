/*
 * Drives the client app through scripted steps and checks the text that Abrir and Hacer return for
 * lines such as "Pantalla: n", "PopUp: n" or "Nombre: valor". Each step string taps a control,
 * writes a value into one, waits some seconds or calls a method. Abrir opens the named scene with
 * its steps, while Hacer continues in the same run, so later checks depend on the state earlier
 * steps left. Results are also checked against Servidor.Datos (the records of the local API server
 * the app talks to), against usr.json in the client's data folder and against PlayerPrefs.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>C2, C3, C5–C8: las cuentas de cliente en la escena cliente contra el reemplazo de la API.</summary>
public class CuentaTests : PruebaDeApp
{
    /// <summary>
    /// A registration form that passes every check. A later "escribir" on a field replaces the
    /// earlier value, so appending one line after these turns exactly one field into the case under
    /// test.
    /// </summary>
    static readonly string[] FormularioValido =
    {
        "escribir InputRegistroNombreUsuario Marta", "escribir InputRegistroApellidoUsuario Ríos", "escribir InputRegistroCorreoUsuario marta.rios@correo.mx",
        "escribir InputRegistroContrasenia Marta2025!", "escribir InputRegistroConfirmaContrasenia Marta2025!", "escribir InputRegistroTelefono 3312345678",
        "escribir Anio 30", "escribir TogTerminos true", "escribir TogPrivacidad true",
    };

    /// <summary>
    /// Logs in with the account that the server data hold as client 1001.
    /// </summary>
    string Entrar(string correo = "ana.lopez@correo.mx", string clave = "Clave2024!") =>
        Abrir("cliente", "escribir inputUserLogin " + correo, "escribir inputPassLogin " + clave, "tocar BotonIniciarSesion");

    /// <summary>
    /// Reads the usr.json the app writes for the logged-in user. File.ReadAllText throws if the
    /// file is absent.
    /// </summary>
    string UsuarioLocal => File.ReadAllText(Path.Combine(Datos("cliente"), "usr.json"));

    [Fact]
    public void C2_RegistroCreaLaCuentaYRechazaElCorreoRepetido()
    {
        Abrir("cliente", "tocar BotonRegistrarse", "escribir DropEstados 1", "escribir CodigoPostalRegistro 44100");
        // Registering with an address that already exists shows the server's message and leaves a
        // single client with that address.
        var ver = Hacer(FormularioValido.Append("escribir InputRegistroCorreoUsuario ana.lopez@correo.mx").Append("tocar BotonRegistrar").ToArray());
        Assert.Contains("LabelErrores: El email ya se encuentra registrado.", ver);
        Assert.Single(Servidor.Datos.CLIENTES, c => c.EMAIL == "ana.lopez@correo.mx");

        // The error popup is closed first. The form then keeps its own address, the registration
        // goes through, and popup 16 is shown.
        ver = Hacer(FormularioValido.Prepend("tocar BotonCerrarPopUp").Append("tocar BotonRegistrar").ToArray());
        Assert.Contains("PopUp: 16", ver);
        var nuevo = Servidor.Datos.CLIENTES.Single(c => c.EMAIL == "marta.rios@correo.mx");
        // State 1 and postal code 44100, chosen before the form was filled, are stored as ESTADO
        // 14 and MUNICIPIO 39.
        Assert.Equal((14, 39, "Marta2025!"), (nuevo.ESTADO, nuevo.MUNICIPIO, nuevo.PASSWORD));
        Assert.Contains("\"CONTACTO_ID\": " + nuevo.CONTACTO_ID, UsuarioLocal);
        // usr.json holds the new client's id but never its password.
        Assert.DoesNotContain("Marta2025!", UsuarioLocal);
        // FECHAALTA is written as dd/MM/yyyy. A one-day tolerance keeps a run that crosses
        // midnight from failing.
        var alta = DateTime.ParseExact(Regex.Match(UsuarioLocal, "\"FECHAALTA\": \"(.*)\"").Groups[1].Value, "dd/MM/yyyy", null);
        Assert.Equal(DateTime.Today, alta, TimeSpan.FromDays(1));

        Assert.StartsWith("Pantalla: 0", Hacer("tocar BotonTerminarRegistro"));
        // Finishing the registration returns to screen 0 and clears the form.
        Assert.Equal("", Ejemplo.Anfitrion.Buscar("InputRegistroCorreoUsuario").GetComponent<UnityEngine.UI.InputField>().text);

        // Recién registrada, su perfil se edita con los lugares y la fecha con que se registró
        string nacimiento = nuevo.FECHANACIMIENTO;
        Assert.StartsWith("Pantalla: 13", Hacer("tocar BotonCerrarPopUp", "tocar BotonPerfil"));
        Hacer("tocar TogEditarCuenta", "tocar BotonGuardarEdicion");
        Assert.Equal((14, 39, nacimiento, "6", "44100"), (nuevo.ESTADO, nuevo.MUNICIPIO, nuevo.FECHANACIMIENTO, nuevo.LOCALIDAD, nuevo.CP));
    }

    [Fact]
    public void C2_CadaCampoMaloDaSuMensajeYNoRegistra()
    {
        var casos = new (string linea, string mensaje)[]
        {
            ("escribir InputRegistroNombreUsuario", "El nombre no puede estar vacío"),
            ("escribir InputRegistroApellidoUsuario", "El apellido no puede estar vacío"),
            ("escribir InputRegistroCorreoUsuario", "Ingresa un correo válido"),
            ("escribir InputRegistroContrasenia", "La contraseña no puede estar vacía"),
            ("escribir InputRegistroContrasenia Corta1", "La contraseña debe tener al menos 8 caracteres"),
            ("escribir InputRegistroConfirmaContrasenia Otra2025!", "Confirma correctamente tu contraseña"),
            ("escribir InputRegistroTelefono 12345", "Ingresa un teléfono válido"),
            ("escribir InputRegistroCorreoUsuario marta@correo", "Ingresa un correo válido"),
            ("escribir TogTerminos false", "Debes aceptar el aviso de privacidad"),
            ("escribir TogPrivacidad false", "Debes aceptar los términos y condiciones"),
        };
        Abrir("cliente", "tocar BotonRegistrarse");
        // Each case starts again from the full valid form, so a bad value from the previous case
        // does not carry over.
        foreach (var (linea, mensaje) in casos)
        {
            var ver = Hacer(FormularioValido.Append(linea).Append("tocar BotonRegistrar").ToArray());
            // The appended "\n" makes the message match a whole line. Carriage returns are removed
            // so the kind of line ending does not matter.
            Assert.Contains("LabelErrores: " + mensaje + "\n", ver.Replace("\r", ""));
        }
        // No case created any client.
        Assert.DoesNotContain(Servidor.Datos.CLIENTES, c => c.EMAIL.StartsWith("marta"));
    }

    [Fact]
    public void C3_CadaNivelDeLugaresSePideConLasClavesDeArriba()
    {
        var ver = Abrir("cliente", "tocar BotonRegistrarse");
        // Each dropdown shows as "<chosen> (position de count)".
        Assert.Contains("DropPaises: <México> (0 de 2)", ver);
        Assert.Contains("DropEstados: <Ciudad de México> (0 de 3)", ver);
        Assert.Contains("DropCiudades: <Cuauhtémoc> (0 de 2)", ver);

        ver = Hacer("escribir DropEstados 1", "escribir DropCiudades 1", "escribir CodigoPostalRegistro 45010");
        Assert.Contains("DropCiudades: <Zapopan> (1 de 2)", ver);
        // After choosing a state and a city and typing 45010, the city list shows Zapopan as the
        // second of two, and the colonias list has a single entry.
        Assert.Contains("DropColonias: <Ciudad Granja> (0 de 1)", ver);
    }

    [Fact]
    public void C5_FacebookTerminaSinSesionYElCorreoNuevoPasaAlRegistroConFacebook()
    {
        Assert.Contains("PopUp: 44", Abrir("cliente", "tocar BotonCerrarPopUp", "tocar BotonFacebook"));

        // Calling ScriptRegistro.ComprobarCorreo with an address not yet registered leads to
        // screen 1, where the registration form is then filled.
        var ver = Hacer("tocar ScriptRegistro.ComprobarCorreo marta.rios@correo.mx");
        Assert.StartsWith("Pantalla: 1", ver);
        Hacer(FormularioValido.Append("tocar BotonRegistrar").ToArray());
        // The account made this way is stored with REGISTROFACEBOOK 1.
        Assert.Equal(1, Servidor.Datos.CLIENTES.Single(c => c.EMAIL == "marta.rios@correo.mx").REGISTROFACEBOOK);

        Hacer("tocar BotonTerminarRegistro");
        Assert.Contains("Archivo guardado exitosamente", Registro.ToString());
        Assert.Contains("\"EMAIL\": \"marta.rios@correo.mx\"", UsuarioLocal);
    }

    [Fact]
    public void C6_EditarGuardaElPerfilEnElServidorYEnUsrJson()
    {
        ((Newtonsoft.Json.Linq.JArray)Servidor.Datos.CATALOGOS["COLONIAS"]).Add(new Newtonsoft.Json.Linq.JObject
            { ["PAIS"] = "1", ["ESTADO"] = "9", ["CIUDAD"] = "15", ["COLONIA"] = "9", ["NOMBRE"] = "Hipódromo", ["CP"] = "06700" });
        // The colonia added above gives CP 06700 a second entry besides Roma Norte, so the checks
        // below show whether the saved one stays chosen.
        Entrar();
        // Logging in does not write the password into usr.json.
        Assert.DoesNotContain("Clave2024!", UsuarioLocal);
        var ver = Hacer("tocar BotonPerfil", "tocar TogEditarCuenta");
        Assert.StartsWith("Pantalla: 14", ver);
        Assert.Contains("EditorEstado: <Ciudad de México>", ver);

        Hacer("escribir InputTelefono 5599887766", "tocar BotonGuardarEdicion");
        var ana = Servidor.Datos.ClientePorId(1001);
        // Saving after changing only the phone keeps the stored password, the colonia (LOCALIDAD
        // 2) and the postal code.
        Assert.Equal(("5599887766", "2", "06700", "Clave2024!"), (ana.CELULAR, ana.LOCALIDAD, ana.CP, ana.PASSWORD));
        // Al volver a llegar las colonias queda elegida la guardada, por su posición en la lista
        Assert.Contains("EditorColonia: <Roma Norte>", Hacer("escribir InputCP 06700"));
        Hacer("escribir EditorEstado 1", "tocar BotonGuardarEdicion");
        // Picking the second state in the editor stores the same ESTADO 14 and MUNICIPIO 39 as the
        // registration made with state 1.
        Assert.Equal((14, 39), (ana.ESTADO, ana.MUNICIPIO));
        // The edit rewrites usr.json with no space after each colon, unlike the file written after
        // registration.
        Assert.Contains("\"CELULAR\":\"5599887766\"", UsuarioLocal);
        Assert.Contains("\"CP\":\"06700\"", UsuarioLocal);
        // Otro código postal pide sus colonias
        Hacer("escribir EditorCiudad 1", "escribir InputCP 45010", "tocar BotonGuardarEdicion");
        // A new city and postal code 45010 store MUNICIPIO 120 and LOCALIDAD 7.
        Assert.Equal((120, "7", "45010"), (ana.MUNICIPIO, ana.LOCALIDAD, ana.CP));

        ver = Hacer("escribir InputMail", "tocar BotonGuardarEdicion");
        Assert.Contains("LabelErrores: El email no puede ser nulo.", ver);
        // An empty address is refused with the server's message, and the stored address stays.
        Assert.Equal("ana.lopez@correo.mx", ana.EMAIL);

        // Dejar la edición por atrás apaga y habilita su toggle, también con el perfil oculto (lo oculta ListenerTransicion un
        // segundo después de dejarlo, aquí tras volver a él enseguida): el perfil vuelve a abrirla
        Assert.StartsWith("Pantalla: 14", Hacer("tocar BotonCerrarPopUp", "tocar BotonPerfil", "tocar BotonCentral", "tocar BotonPerfil", "tocar TogEditarCuenta",
            "esperar 1.5", "tocar BotonAtras", "tocar BotonPerfil", "tocar TogEditarCuenta"));
    }

    [Fact]
    public void C7_RecuperarContraseniaDeUnCorreoDesconocidoYDeUnoConocido()
    {
        var ver = Abrir("cliente", "escribir InputCorreoOlvidado nadie@correo.mx", "tocar BotonRecuperarContrasenia");
        // An unknown address gets the not-found notice. A known one gets the sent notice, which
        // the close button then hides.
        Assert.Contains("TextoNotificacionOlvidado: El usuario no existe verifique correo", ver);

        ver = Hacer("escribir InputCorreoOlvidado jorge.diaz@correo.mx", "tocar BotonRecuperarContrasenia");
        Assert.Contains("TextoNotificacionOlvidado: Te enviamos un correo", ver);
        Assert.DoesNotContain("TextoNotificacionOlvidado", Hacer("tocar BotonCerrarNotificacion"));
    }

    [Fact]
    public void C8_CerrarSesionBorraElUsuarioYElSiguienteArranquePideSesion()
    {
        Entrar();
        // An id is stored here so the logout can be seen removing it.
        UnityEngine.PlayerPrefs.SetInt("Id_userr", 1001);
        Hacer("esperar 6", "tocar BotonPerfil", "tocar BotonCerrarSesion");
        // Logging out hides TextoInstalacionesSolicitadas and deletes usr.json and the stored id.
        // The next start then shows popup 39.
        Assert.False(Ejemplo.Anfitrion.Buscar("TextoInstalacionesSolicitadas").activeInHierarchy);
        Assert.False(File.Exists(Path.Combine(Datos("cliente"), "usr.json")));
        Assert.False(UnityEngine.PlayerPrefs.HasKey("Id_userr"));
        Assert.Contains("PopUp: 39", Abrir("cliente"));
    }

    [Fact]
    public void C30_AyudasDePantallaDelPerfilYErrorDeCuentaSinConfirmar()
    {
        Entrar();
        var ver = Hacer("tocar BotonPerfil");
        Assert.StartsWith("Pantalla: 13", ver);
        // The profile button is disabled while the profile is shown.
        Assert.Contains("BotonPerfil: inactivo", ver);

        Hacer("tocar TogEditarCuenta", "esperar 1.5");
        // After opening the editor and waiting, screen 13 is no longer in the back stack.
        Assert.DoesNotContain(13, App.Escena.Vista.PantallasAtras);
        ver = Hacer("tocar TogMenu");
        Assert.StartsWith("Pantalla: 0", ver);
        Assert.StartsWith("Pantalla: 14", Hacer("tocar BotonPerfil", "tocar TogEditarCuenta"));

        // Dejar una pantalla por la barra o cerrar sesión vuelve a habilitar el perfil y la agenda (a paso de usuario: el perfil
        // que se deja se oculta un segundo después, ScriptRegistro.ListenerTransicion)
        Assert.StartsWith("Pantalla: 13", Hacer("tocar BotonPerfil", "tocar BotonCentral", "esperar 1.5", "tocar BotonPerfil"));
        Assert.DoesNotContain("TogAgenda: (x) inactivo", Hacer("tocar BotonCentral", "esperar 1.5", "tocar BotonCalendario", "tocar BotonCentral", "esperar 1.5"));
        // The agenda toggle is disabled only while the calendar is shown, and going back enables
        // it again.
        Assert.Contains("TogAgenda: (x) inactivo", Hacer("tocar BotonCalendario"));
        Assert.DoesNotContain("TogAgenda: (x) inactivo", Hacer("tocar BotonAtras"));
        Assert.DoesNotContain("BotonPerfil: inactivo", Hacer("tocar BotonPerfil", "tocar BotonCalendario"));
        Hacer("tocar BotonPerfil", "tocar BotonCerrarSesion", "escribir inputUserLogin ana.lopez@correo.mx", "escribir inputPassLogin Clave2024!", "tocar BotonIniciarSesion");
        Assert.Null(App.Ejecutar("tocar BotonPerfil"));

        // With client 1001 removed from the server while the app still holds its login, the next
        // start shows popup 29 with the unconfirmed-account message.
        Servidor.Datos.CLIENTES.RemoveAll(c => c.CONTACTO_ID == 1001);
        ver = Abrir("cliente");
        Assert.Contains("PopUp: 29", ver);
        Assert.Contains("labelError: Confirma tu cuenta de Syrorel desde tu correo", ver);
    }
}
