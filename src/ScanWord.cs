/*
 * Captures a character from the live camera, recognizes it and opens its server word page.
 * startScanCam slides the panel in and starts scanLaunch, which plays a WebCamTexture. Once a
 * frame arrives, Update shows the texture in wordImg every frame. picReconizing runs SaveImage:
 * the screen area under the scan frame is read into a texture, converted to an OpenCV Mat and
 * passed to charRecoFunc.findMatch, and the top label is kept. goToVideo posts that label to the
 * searchWord action. OnDestroy and Wait reset the panel and disable the component.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Collections.Generic;
using OpenCVForUnity;
using charRecoFunc_NS;
using LitJson;
using TheNextFlow.UnityPlugins;

public class ScanWord : MonoBehaviour
{
	private WebCamTexture camTexture;

	private bool ScanCamReady;

	
	private const string charRecoFunc = "ChineseReco_DLL";


	public GameObject wordText;

	private Texture wordTex;
	public GameObject wordImg;

	public GameObject ScanWordPanel;

	public GameObject charFunc;

	private List<string> dstLable = new List<string> ();
	private List<float> dstScore = new List<float> ();


	public GameObject scanArea;

	public GameObject startRecBtn;
	public GameObject rePhotoBtn;
	public GameObject vedioBtn;

	public float ImgWidth;
	public float ImgHeight;

	private string currLabel = System.String.Empty;
	private string imgPath;

	private string recoLabel;

	private int count;

	private string preLabel;
	private float startTime;
	private float endTime = 0.5f;

	private Animator ani;

	private WWW www;
	private WWWForm form;

	private string uid;
	private string word_id;
	private string wname;
	private string result;


	void Start ()
	{
		wordTex = wordImg.GetComponent<RawImage> ().texture;
		ani = ScanWordPanel.GetComponent<Animator> ();
	}

	public void startScanCam ()
	{

		// Turns the component back on after Wait has disabled it.
		if (! gameObject.GetComponent<ScanWord> ().enabled) {
			gameObject.GetComponent<ScanWord> ().enabled = true;
		} 
		ani.SetBool ("MSubPanelOn", true);
		StartCoroutine (scanLaunch ());
		// SendMessage calls a method named getData on the recognizer object; it pairs with the
		// clearData message sent in Wait.
		getTxt ();

		startTime = 0f;
	}

	void OnDisable ()
	{
		// Pausing rather than stopping lets Play resume the same texture later.
		if (camTexture != null) {
			camTexture.Pause ();
		}

	}

	public void OnDestroy ()
	{
		ScanCamReady = false;
		if (camTexture != null) {
			camTexture.Stop ();
		}

		ani.SetBool ("MSubPanelOn", false);
		StartCoroutine (Wait ());

		startRecBtn.SetActive (true);
		rePhotoBtn.SetActive (false);
		vedioBtn.SetActive (false);

		wordText.GetComponent<Text> ().text = null;
	}

	public void getTxt ()
	{
		charFunc.SendMessage ("getData");
	}

	//打开摄像头
	IEnumerator scanLaunch ()
	{
		// The requested 512x512 size is a hint; the device may pick the closest resolution it
		// supports.
		camTexture = new WebCamTexture (512, 512);
		camTexture.Play ();

		while (true) {
			// didUpdateThisFrame becomes true only when the camera has delivered a frame, so
			// ScanCamReady marks a working camera. Each pass of the loop waits one frame.
			if (camTexture.didUpdateThisFrame && !ScanCamReady) {
				ScanCamReady = true;
				break;
			}

			yield return null;
		}
	}

	//识别图片开始
	public void picReconizing ()
	{
		if (camTexture != null) {
			camTexture.Play ();
		}

		StartCoroutine (SaveImage ());
	}

	public void reStartPhoto ()
	{
		camTexture.Play ();
		startRecBtn.SetActive (true);
		rePhotoBtn.SetActive (false);
		vedioBtn.SetActive (false);

		wordText.GetComponent<Text> ().text = null;
	}

	//步骤1：截取Image里的图
	IEnumerator SaveImage ()
	{
		//使用Texture2D类读取屏幕像素
		yield return new WaitForEndOfFrame ();
		// The scan frame's size is taken in a 1080x1920 layout and scaled to the screen, then
		// reduced by fixed margins. On a 720-wide screen, an 800-wide frame gives 800/1080*720 -
		// 11 ≈ 522.3.
		ImgWidth = scanArea.GetComponent<RectTransform> ().rect.width / 1080 * Screen.width - 11;
		ImgHeight = scanArea.GetComponent<RectTransform> ().rect.height / 1920 * Screen.height - 20;
		Texture2D TexD = new Texture2D ((int)ImgWidth, (int)ImgHeight);

		// The read rectangle is centred on the screen. With the example above, x = (720 - 522.3) /
		// 2 ≈ 98.8. The texture itself uses the sizes truncated to int.
		TexD.ReadPixels (new Rect ((Screen.width - ImgWidth) / 2, (Screen.height - ImgHeight) / 2, ImgWidth, ImgHeight), 0, 0, false);
		TexD.Apply ();

		// The Mat has rows = height and cols = width, with three 8-bit channels.
		Mat img1Mat = new Mat (TexD.height, TexD.width, CvType.CV_8UC3);
		Utils.texture2DToMat (TexD, img1Mat);

		charFunc.GetComponent<charRecoFunc> ().findMatch (img1Mat, ref dstLable, ref dstScore);
		// The temporary texture and Mat are freed right after matching, because one is created on
		// every scan.
		Destroy (TexD);
		img1Mat.Dispose ();

	
			

		// Only the first entry is read. If the label list is empty, indexing throws
		// ArgumentOutOfRangeException.
		recoLabel = dstLable [0];

		// The label's last character is dropped, so "abc" becomes "ab". An empty label would make
		// Substring throw. goToVideo sends this value.
		result = recoLabel.Substring (0, recoLabel.Length - 1);



		Debug.Log ("recoLabel------" + recoLabel);

		if (camTexture != null) {
			camTexture.Stop ();
		}

		// After capture, the recognize button is swapped for retake and video buttons;
		// reStartPhoto reverses the swap.
		startRecBtn.SetActive (false);
		rePhotoBtn.SetActive (true);
		vedioBtn.SetActive (true);
	}

	public void goToVideo(){
		// uid is stored in a field so the reply coroutine can add it to the word page URL.
		uid = PlayerPrefs.GetString ("UID");
		form = new WWWForm ();
		form.AddField ("uid", uid);
		form.AddField ("wname", result);

		string searchURL = GlobalVar.UserID.serverURL + "searchWord";
		Debug.Log ("searchURL---"+searchURL);
		www = new WWW (searchURL, form);
		StartCoroutine (WaitForRequestSearchWord (www));
	}

	/// <summary>
	/// On success the word page URL is built by adding word_id and uid as extra query parameters
	/// after the action. The two known failure messages show alerts; any other message is ignored.
	/// </summary>
	IEnumerator WaitForRequestSearchWord(WWW www){
		Debug.Log ("recoLabel======" + recoLabel);
		print ("调 用了WaitForRequestSearchWord");
		yield return www;
		if (www.error != null) {
			Debug.Log ("搜索失败" + www.error);
		} else if (www.isDone) {
			Debug.Log ("搜索的返回内容" + www.text);

			JsonData jd = JsonMapper.ToObject (www.text);
			string msg = (string)jd ["msg"];
			if (msg == "请求成功") {
				JsonData jdcontent = jd ["content"];
				word_id = (string)jdcontent ["id"];
				wname = (string)jdcontent ["wname"];
				Debug.Log ("uid----------" + word_id);
				// 调出文字页面
				string videoURL = GlobalVar.UserID.serverURL + "wordPage&word_id=" + word_id + "&uid=" + uid;
				string videoTitle = wname + "字";
				Debug.Log ("videoURL----------"+videoURL);
				InAppBrowser.DisplayOptions options = new InAppBrowser.DisplayOptions ();
				options.displayURLAsPageTitle = false;
				options.backButtonText = "返回";
				options.pageTitle = videoTitle;
				options.barBackgroundColor = "#F7F3E7";
				options.textColor = "#000000";

				InAppBrowser.OpenURL (videoURL, options);
			}else if (msg == "汉字不存在") {
				MobileNativePopups.OpenAlertDialog ("汉字不存在", "请扫描您拥有的字帖里的字", "OK", () => {
				} ); 
			}else if (msg == "还没有购买包含该汉字的字帖") {
				MobileNativePopups.OpenAlertDialog ("还没有购买包含该汉字的字帖", "请购买后再扫描", "OK", () => {
				} ); 
			}
		}
	}

	/// <summary>
	/// After 0.3 s the recognizer data is cleared and the component is disabled, which also
	/// triggers OnDisable and pauses the camera.
	/// </summary>
	IEnumerator Wait ()
	{
		//后关掉，要么没反应、
		yield return new WaitForSeconds(0.3f);

		charFunc.SendMessage ("clearData");

		gameObject.GetComponent<ScanWord> ().enabled = false;
	}

	void Update ()
	{
		// The texture is reassigned every frame while the camera is ready.
		if (ScanCamReady) {
			print ("ready");
			wordImg.GetComponent<RawImage> ().texture = camTexture;
		}
	}

	public IntPtr ConvertStringToByteToIntPtr (string myString)
	{
		// A zero byte is appended so native code sees a NUL-terminated UTF-8 string; "ab" becomes
		// 3 bytes. The caller owns the CoTaskMem block and must free it with
		// Marshal.FreeCoTaskMem.
		byte[] bytes = Encoding.UTF8.GetBytes (myString + "\0");
		//Allocate Memory
		IntPtr unmanagedPointer = Marshal.AllocCoTaskMem (bytes.Length * Marshal.SizeOf (typeof(byte)));
		Marshal.Copy (bytes, 0, unmanagedPointer, bytes.Length);
		//Return unmanagePointer
		return unmanagedPointer;
	}

	public void ConvertIntPtrToByteToString (IntPtr myPtr)
	{
		//create byte
		byte[] bytes = new byte [128];
		// Exactly 128 bytes are copied, and text is decoded up to the first zero byte. If none of
		// the 128 bytes is zero, IndexOf returns -1 and GetString throws.
		Marshal.Copy (myPtr, bytes, 0, 128);
		//Convert Me
		string wbcdStr = Encoding.UTF8.GetString (bytes, 0, Array.IndexOf (bytes, (byte)0));
		print ("这是 ：" + wbcdStr);
		recoLabel = wbcdStr;
	}
}
