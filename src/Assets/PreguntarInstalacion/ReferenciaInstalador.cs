using UnityEngine.UI;
using UnityEngine;

public class ReferenciaInstalador : MonoBehaviour
{
    public PosibleInstalador InstaladorSeleccionado;
    private ScriptInstalador _scriptInstalador;
    public Galeria[] GaleriaInstalador;//galeria de fotos instalador.

    public Text NombreInstalador, CalificacionInstalador;//nombre y calificación de un instalador
    public Toggle TogInstalador;//Toogle del prefab del instalador.
    void Start()
    {
        _scriptInstalador = FindObjectOfType<ScriptInstalador>();
    }

    public void VerGaleria()
    {
        // _scriptInstalador is only set in Start, so calling VerGaleria before Start throws; this
        // entry is passed itself.
        _scriptInstalador.VerGaleriaInstalador(this);
    }
    }
