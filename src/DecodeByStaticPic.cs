using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
public class DecodeByStaticPic : MonoBehaviour {
	public Texture2D targetTex;
	public Text resultText;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void Decode()
	{
		// Decodes the assigned still image on each call and shows whatever text comes back.
		string result = QRCodeDecodeController.DecodeByStaticPic (targetTex);
        resultText.text = result;
    }
}
