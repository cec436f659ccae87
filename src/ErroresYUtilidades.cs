using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Esta clase tiene las funciones que sirven para mostrar diferentes PopUps que alrtan de errores en el proceso.
/// </summary>
public class ErroresYUtilidades : MonoBehaviour
{

	public ViewsManager _viewsManager;
	public View _view;

	// Texto de información para el diseñador
	public Text labelError;

	/// <summary>
	/// Función que popar/despopar un panel en la escena
	/// </summary>
	/// <param name="objetoPanel">Objeto panel al que se le va a poner o quitar el comportamiento del panel</param>
	public void ActivarDesactivarPanel(GameObject objetoPanel)
	{
		objetoPanel.SetActive(!objetoPanel.activeSelf);
	}

	/// <summary>
	/// Este método se puede llamar en cualquier momento para ir a la pantalla principal
	/// </summary>
	/// <param name="tog">Objeto tipo Toggle que sea el origen de la llamada</param>
	public void IrAMenu(Toggle tog)
	{
		// The toggle fires both when it turns on and off. Only turning on acts.
		if (tog.isOn)
		{
			// Views 13 and 14 are dropped from the back history, so goBack skips past them.
			if (_view.activeView == 14 | _view.activeView == 13 | _view.activeView == 12)
			{
				_view.PantallasAtras.Remove(14);
				_view.PantallasAtras.Remove(13);
				_view.goBack();
			}
		}
	}

	/// <summary>
	/// Evitar que el error por usuario no confirmado llegue al usuario syrorel
	/// </summary>
	/// <param name="consulta">La respuesta que llega del servidor como error</param>
	public void InterpretarError(ConsultasAPI consulta)
	{

		// Si no hay un usuario creado es que estamos en la pantalla de creación o recuperación de contraseña. En ese caso desactivamos esta función
		if (!System.IO.File.Exists(Application.persistentDataPath + "/usr.json"))
		{
			return;
		}

		// The server error is matched by its message text.
		if (consulta.Resultado.Contains("El contacto enviado no existe"))
		{
			labelError.text = "Confirma tu cuenta de Syrorel desde tu correo";
			// If a notification is already showing it is replaced, so two popups never stack.
			if (_viewsManager.NotificacionActiva)
			{
				_viewsManager.ReplacePopUp(29);
			}
			else
			{
				_viewsManager.showPopUp(29);
			}
		}
	}

	/// <summary>
	/// Al hacer click en un campo de texto colocar el cursor al final del texto.
	/// </summary>
	/// <param name="input">Campo de texto o input field</param>
	public void SeleccionarTextoCompletoInput(InputField input)
	{
		// With empty text the caret goes to 0.
		input.caretPosition = input.text.Length;
	}

}
