using UnityEngine;

/// <summary>
/// Ventanas emergentes (pop ups) por índice: muestra una, la oculta o la cambia por otra.
/// </summary>
public class ViewsManager : MonoBehaviour
{
    public GameObject[] PopUps;
    public bool popIsShown;
    int popUpActual = -1;

    /// <summary>Hay un pop up a la vista.</summary>
    public bool NotificacionActiva
    {
        get { return popIsShown; }
    }

    /// <summary>Muestra el pop up si no hay otro a la vista.</summary>
    public void showPopUp(int indice)
    {
        if (popIsShown)
            return;
        PopUps[indice].SetActive(true);
        popUpActual = indice;
        popIsShown = true;
    }

    /// <summary>Cierra el pop up a la vista y muestra otro.</summary>
    public void ReplacePopUp(int indice)
    {
        hidePopUp();
        showPopUp(indice);
    }

    public void hidePopUp()
    {
        if (popIsShown)
            PopUps[popUpActual].SetActive(false);
        popIsShown = false;
        popUpActual = -1;
    }
}
