/*
 * Covers startup and login for the client and installer apps. Each app is opened with no saved
 * session, logged in, and reopened to check that the session file written under Datos is read
 * back. The client keeps usr.json and the installer keeps instalador.json. Each failing login must
 * leave that file absent and show its own pop-up.
 */
using System.IO;
using Xunit;

/// <summary>C1, C4, I1, I2: el arranque y el inicio de sesión de las dos apps.</summary>
public class SesionTests : PruebaDeApp
{
    [Fact]
    public void C1_ClienteSinUsuarioPideSesionYConUsuarioAbreElMenu()
    {
        // With no saved user the client opens pop-up 39 with an empty login field.
        var ver = Abrir("cliente");
        Assert.Contains("PopUp: 39", ver);
        Assert.Contains("inputUserLogin: []", ver);

        ver = Hacer("escribir inputUserLogin ana.lopez@correo.mx", "escribir inputPassLogin Clave2024!", "tocar BotonIniciarSesion");
        Assert.True(File.Exists(Path.Combine(Datos("cliente"), "usr.json")));
        Assert.Contains("LabelNombreUsuario: Ana López Ruiz", ver);

        // Reopening reads the saved file, so the app starts on screen 0 with no login field.
        // Carriage returns are removed so the check holds for either line ending.
        ver = Abrir("cliente");
        Assert.StartsWith("Pantalla: 0\n", ver.Replace("\r", ""));
        Assert.DoesNotContain("inputUserLogin", ver);
        Assert.Contains("LabelNombreUsuario: Ana López Ruiz", ver);
        // The installation query object receives the logged user's contact id 1001 among its
        // values.
        Assert.Contains("1001", Ejemplo.Anfitrion.Buscar("ConsultaCadaInstalacion").GetComponent<ConsultasAPI>().Valores);
    }

    /// <summary>
    /// Empty fields, a wrong password for a known email, and an unknown email each map to their own
    /// message.
    /// </summary>
    [Theory]
    [InlineData("", "", "Ingresa correo de usuario y contraseña")]
    [InlineData("ana.lopez@correo.mx", "otra", "Email y/o contraseña incorrectos.")]
    [InlineData("nadie@correo.mx", "otra", "El usuario no existe.")]
    public void C4_LoginDelClienteConDatosMalosDaSuMensaje(string correo, string clave, string mensaje)
    {
        // The first pop-up is closed before typing, and every bad case gives pop-up 15 with its
        // message in LabelErrores.
        Abrir("cliente", "tocar BotonCerrarPopUp");
        var ver = Hacer("escribir inputUserLogin " + correo, "escribir inputPassLogin " + clave, "tocar BotonIniciarSesion");
        Assert.Contains("PopUp: 15", ver);
        Assert.Contains("LabelErrores: " + mensaje, ver);
        Assert.False(File.Exists(Path.Combine(Datos("cliente"), "usr.json")));
    }

    [Fact]
    public void I1_InstaladorSinArchivoPideSesionYConArchivoMuestraSusInstalaciones()
    {
        var ver = Abrir("instalador");
        Assert.Contains("PopUp: 24", ver);
        Assert.Contains("inputUser: []", ver);

        Hacer("escribir inputUser 501", "escribir inputPassword pedro123", "tocar BotonIniciarSesion");
        Assert.True(File.Exists(Path.Combine(Datos("instalador"), "instalador.json")));
        // The password must not appear in either saved file, which is checked against both texts
        // joined together.
        Assert.DoesNotContain("pedro123", File.ReadAllText(Path.Combine(Datos("instalador"), "instalador.json")) + File.ReadAllText(Path.Combine(Datos("instalador"), "playerprefs.json")));

        ver = Abrir("instalador");
        Assert.DoesNotContain("inputUser", ver);
        Assert.Contains("textoNombreInstalador: Pedro Sánchez", ver);
        Assert.Contains("TextoInstalacionesSolicitadas: 2", ver);
        // Every ConsultasAPI object found after reopening must carry an Authorization header.
        Assert.All(UnityEngine.Object.FindObjectsOfType<ConsultasAPI>(), c => Assert.Contains("Authorization", c.Cabeceras));
    }

    /// <summary>
    /// An empty user gives pop-up 2 and a wrong password gives pop-up 1.
    /// </summary>
    [Theory]
    [InlineData("", "pedro123", 2)]
    [InlineData("501", "otra", 1)]
    public void I2_LoginDelInstaladorConDatosMalosDaSuPopUp(string usuario, string clave, int popup)
    {
        Abrir("instalador", "tocar BotonCerrarPopUp");
        var ver = Hacer("escribir inputUser " + usuario, "escribir inputPassword " + clave, "tocar BotonIniciarSesion");
        Assert.Contains("PopUp: " + popup, ver);
        Assert.False(File.Exists(Path.Combine(Datos("instalador"), "instalador.json")));
    }
}
