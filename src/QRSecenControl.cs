/*
 * Switches between two camera/canvas pairs. Start hides the second pair. The button shows it and,
 * if the device camera texture is not already playing, starts the controller's CamCon coroutine.
 * The back button restores the first pair and stops the controller.
 */
using UnityEngine;
using LitJson;

public class QRSecenControl : MonoBehaviour
{
	public GameObject camera1;
	public GameObject camera2;

	public GameObject Canvas1;
	public GameObject Canvas2;


	public DeviceCameraController e_DeviceController;

	// Use this for initialization
	void Start ()
	{
		camera2.SetActive (false);
		Canvas2.SetActive (false);


	}

	public void onBtnClick(){
		camera1.SetActive (false);
		camera2.SetActive (true);
		Canvas1.SetActive (false);
		Canvas2.SetActive (true);
		// The isPlaying check keeps a second tap from starting CamCon again while the camera is
		// running.
		if (!e_DeviceController.cameraTexture.isPlaying) {
			StartCoroutine (e_DeviceController.CamCon ());
		}

	}

	public void onBackBtnClick(){
		camera1.SetActive (true);
		camera2.SetActive (false);
		Canvas1.SetActive (true);
		Canvas2.SetActive (false);
		if (e_DeviceController != null) {
			e_DeviceController.StopWork ();
		}

	}

	// Update is called once per frame
	void Update ()
	{
	}
}
