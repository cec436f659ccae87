using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZXing;


public class ScannerQR : MonoBehaviour {

	WebCamTexture camTexture;
	public InputField InputFactura;
	private View _view;
	public Color colorQREncontrado;
	public Image spriteEnfoqueQR;
	public RawImage imagenCamara;
	public AspectRatioFitter fitterRawImage;

	// Use this for initialization
	void Start () {
		camTexture = new WebCamTexture();
		imagenCamara.texture = camTexture;
		_view = FindObjectOfType<View>();
		StartCoroutine(ComprobarCamara());
	}

	/// <summary>
	/// Plays the camera once to learn its mirroring and frame size, then stops it unless view 16 is
	/// already scanning.
	/// </summary>
	IEnumerator ComprobarCamara()
	{
		camTexture.Play();
		yield return new WaitForSeconds(1);
		if(!camTexture.videoVerticallyMirrored)
		{
			imagenCamara.transform.localEulerAngles = new Vector3(0,0,270);//Si no está el videoEspejo realiza la rotación
		}else{
			imagenCamara.transform.localEulerAngles = new Vector3(0,180,270);//Si está el videoEspejo de buena forma
		}
		// Until the first frame arrives, the reported width is a small placeholder, so the ratio
		// waits for real dimensions.
		while(camTexture.width < 100){//Si detecta que el width de la capture ha iniciado cálculo eja ejecutar el código
			yield return null;
		}
		/*Calculo para escalar */

		float videoRatio = (float) camTexture.width / (float)camTexture.height;
		// For example, 1280x720 gives about 1.78.
		fitterRawImage.aspectRatio = videoRatio;
		if(_view.activeView != 16){//no detiene la cámara de un escaneo que ya empezó
			camTexture.Stop();
		}
	}

	private void OnEnable() 
	{
		View.InicioRegreso += AlRetroceder;
	}
	void OnDisable()
	{
		View.InicioRegreso -= AlRetroceder;
	}

	public void AlRetroceder()
	{
		DetenerEscaneoQR();
	}

	public void EscanearQR()
	{
		camTexture.Play();
		StartCoroutine("RutinaEscanearQR");
	}

	public void DetenerEscaneoQR()
	{
		// StopAllCoroutines also ends the self-restarting RutinaEscanearQR loop.
		camTexture.Stop();
		StopAllCoroutines();
	}

	public void ComprobarQR(string Resultado)
	{
		if(_view.activeView != 16){
			return;//cuando esta en una vista diferente a 16
		}
		var res = Resultado.Split('&');//separa los parámetros.
		for (int i = 0; i < res.Length; i++)
		{
			if(res[i].Contains("id=")){
				// For "a=1&id=F-42", the field receives "F-42", the text after "id=".
				InputFactura.text = res[i].Substring(res[i].IndexOf("id=") + 3);
				DetenerEscaneoQR();
				_view.goBack();
			}
		}
	}

	/// <summary>
	/// Each pass waits one second and then starts a new copy of itself, so decoding repeats about
	/// once per second until DetenerEscaneoQR.
	/// </summary>
	IEnumerator RutinaEscanearQR()
	{
		yield return new WaitForSeconds(1);
		Debug.Log("buscando QR");
		if(camTexture.isPlaying)
		{
			try
			{
				IBarcodeReader barcodeReader = new BarcodeReader();
				var resultado = barcodeReader.Decode(camTexture.GetPixels32(),camTexture.width, camTexture.height);
			if(resultado != null)
			{
				spriteEnfoqueQR.color = colorQREncontrado;
				Debug.Log(resultado.Text);
				ComprobarQR(resultado.Text);
			}else
			{
				spriteEnfoqueQR.color = Color.white;
			}
			}catch(Exception ex){
				Debug.LogWarning(ex.Message);
			}
			StartCoroutine("RutinaEscanearQR");//vuelve a comenzar la rutina de escaneo QR infinitamente
		}else if(_view.activeView == 16 ){//caso para que cuando no esté en ese menú y el QR no esté activo ejecute el código de atrás.
			_view.goBack();//ejecuta la misma función del botón atrás para ir a la vista donde estaba.
			StartCoroutine("RutinaEscanearQR");
		}
	}
}
