using UnityEngine;
using ZXing;
using ZXing.QrCode;
using UnityEngine.UI;
#if UNITY_IOS
#endif
// Clase parecida a la de GestorPreguntarInstalacion usando un nuevo array solo de instaladores.
public class InstanciasInstalaciones : MonoBehaviour
{
    private GestorInstalaciones _gestorInstalaciones;
    public ArregloInstalaciones arregloInstalacion;
    public ArregloInstalacionesInstalador arregloInstalacionInstalador;//El nuevo arreglo

    public AdminInstalador _adminInstalador;//Cambiar el espacio en el cual guarda las instalaciones.

    private void Start()
    {
        _gestorInstalaciones = FindObjectOfType<GestorInstalaciones>();
        _adminInstalador = FindObjectOfType<AdminInstalador>();
    }

    public void LlamarFuncionPrincipal()
    {
        if (_adminInstalador != null)//Si hay otro espacio donde no se instancia el gestor de instalacion entonces guarda en el otro espacio.
        {
            _adminInstalador.LlenarCampos(arregloInstalacionInstalador);
        }
        else if(_gestorInstalaciones != null)
        {
            _gestorInstalaciones.LlenarCampos(arregloInstalacion);
        }
    }
}
