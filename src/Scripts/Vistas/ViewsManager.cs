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

    public void showPopUp(int indice)
    {
        if (popIsShown)
            PopUps[popUpActual].SetActive(false);
        PopUps[indice].SetActive(true);
        popUpActual = indice;
        popIsShown = true;
    }

    public void ReplacePopUp(int indice)
    {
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
