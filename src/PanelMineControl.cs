/*
 * Runs the "mine" page. Each time the page is enabled it asks the server for the user's nickname,
 * and SaveName posts an edited one. Three buttons switch sub-panels through the MSubPanelOn
 * animator bool. Logout clears shared state, cached assets and all PlayerPrefs, then returns to
 * the login panel. Both requests run as coroutines that wait on a WWW POST, parse the reply with
 * LitJson and change the UI only when "msg" equals the success string.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using LitJson;
using TheNextFlow.UnityPlugins;

public class PanelMineControl : MonoBehaviour {

	public GameObject subPanelUser;
	public GameObject subPanelworks;
	public GameObject subPanelbooks;
	public GameObject subPanelSetting;

	public GameObject subAbout;

	public GameObject PanelLogin;
	public GameObject PanelScan;
	public GameObject PanelBook;
	public GameObject PanelAppreciate;
	public GameObject PanelMine;

	public GameObject username;
	public GameObject password;

	public GameObject changeNicheng;
	private string changenicheng;
	public Text nicheng;
	private string nicheng1;

	private WWW www;
	private WWWForm form;

	void Start () {
		UnityEngine.Debug.Log("PanelMineControl----------------------");
		subPanelUser.SetActive (false);
		List<string> btnNameList = new List<string> ();
		btnNameList.Add ("BtnUser");
		btnNameList.Add ("BtnWorks");
		btnNameList.Add ("BtnBooks");
		// ---------------//
		foreach (var btnName in btnNameList) {
			// GameObject.Find returns only active objects; if a button is missing or inactive it
			// returns null, and the next line throws.
			GameObject btnObj = GameObject.Find (btnName);
			Button btn = btnObj.GetComponent<Button> ();
			// btnObj is declared inside the loop body, so each delegate captures its own button
			// rather than the last one.
			btn.onClick.AddListener (
				delegate{
					JumpToMSubPanel (btnObj);
				});
		}
	}

	/// <summary>
	/// Because this runs on every activation, the nickname is fetched again whenever the page is
	/// shown, using the UID stored in PlayerPrefs.
	/// </summary>
	void OnEnable(){
		// 找后台，查询昵称
		form = new WWWForm ();
		form.AddField ("uid", PlayerPrefs.GetString ("UID"));
		string getNichengURI = GlobalVar.UserID.serverURL + "getNickname";
		www = new WWW (getNichengURI, form);
		StartCoroutine (WaitForRequestNicheng (www));
	}
	/// <summary>
	/// On success the nickname is written both to the label and to the edit field, so editing
	/// starts from the current name. Any other "msg" value, and any request error, leaves the UI
	/// unchanged.
	/// </summary>
	IEnumerator WaitForRequestNicheng(WWW www){
		print ("调 WaitForRequestNicheng");
		yield return www;
		if (www.error != null) {
			Debug.Log ("获得昵称" + www.error);
		} else if (www.isDone) {
			Debug.Log ("获得昵称的返回内容" + www.text);
			JsonData jd = JsonMapper.ToObject (www.text);
			string msg = (string)jd ["msg"];
			if (msg == "请求成功") {
				JsonData jdcontent = jd ["content"];
				nicheng1 = (string)jdcontent ["nickname"];
				Debug.Log ("昵称----------" + nicheng1);
				nicheng.text=nicheng1;
				changeNicheng.GetComponent<InputField> ().text = nicheng1;
			}
		}
	}

	/// <summary>
	/// The chosen sub-panel's bool is set to true and the other two to false, so only one is open
	/// at a time. Names other than the three cases change nothing.
	/// </summary>
	public void JumpToMSubPanel(GameObject sender){
		switch (sender.name) {
		case "BtnUser":
			subPanelUser.GetComponent<Animator> ().SetBool ("MSubPanelOn", true);
			subPanelworks.GetComponent<Animator> ().SetBool ("MSubPanelOn", false);
			subPanelbooks.GetComponent<Animator> ().SetBool ("MSubPanelOn", false);
			break;
		case "BtnWorks":
			subPanelUser.GetComponent<Animator> ().SetBool ("MSubPanelOn", false);
			subPanelworks.GetComponent<Animator> ().SetBool ("MSubPanelOn", true);
			subPanelbooks.GetComponent<Animator> ().SetBool ("MSubPanelOn", false);
			break;
		case "BtnBooks":
			subPanelUser.GetComponent<Animator> ().SetBool ("MSubPanelOn", false);
			subPanelworks.GetComponent<Animator> ().SetBool ("MSubPanelOn", false);
			subPanelbooks.GetComponent<Animator> ().SetBool ("MSubPanelOn", true);
			break;
		}
	}

	public void SaveName()
	{
		// The typed name is kept in a field so the reply coroutine can show exactly what was sent.
		changenicheng=changeNicheng.GetComponent<InputField> ().text;
		form = new WWWForm ();
		form.AddField ("uid", PlayerPrefs.GetString ("UID"));
		form.AddField ("nickname", changenicheng);
		string changeNichengURI = GlobalVar.UserID.serverURL + "changeNickname";
		www = new WWW (changeNichengURI, form);
		StartCoroutine (WaitForRequestchangeNicheng (www));
	}
	IEnumerator WaitForRequestchangeNicheng(WWW www){
		print ("调 WaitForRequestNicheng");
		yield return www;
		if (www.error != null) {
			Debug.Log ("获得昵称" + www.error);
		} else if (www.isDone) {
			Debug.Log ("获得昵称的返回内容" + www.text);
			JsonData jd = JsonMapper.ToObject (www.text);
			string msg = (string)jd ["msg"];
			if (msg == "请求成功") {
				// The label takes the value that was submitted, not a value from the response.
				nicheng.text=changenicheng;
				AndroidNativePopups.OpenToast("修改成功", TheNextFlow.UnityPlugins.AndroidNativePopups.ToastDuration.Short);
				subPanelUser.SetActive (false);

			}

		}
	}

	public void SelWork(){
		Debug.Log ("这是我的页面->我的作品->选择按钮。");
	}

	public void SelBook(){
		Debug.Log ("这是我的页面->我的字帖->选择按钮。");
	}

	public void SaveSetting(){
		Debug.Log ("这是我的页面->设置->保存按钮。");
	}

	/// <summary>
	/// Only the confirm button leads to ConfirmExit; the cancel callback does nothing.
	/// </summary>
	public void exitAccount() {

		MobileNativePopups.OpenAlertDialog ("确认退出当前账号吗？", string.Empty, "确认", "取消", ()=>{
			ConfirmExit(); /* This callback is fired when user presses YES */
		}, ()=>{
		}); 
	}
	public void ConfirmExit(){
		// The id goes back to its initial "0".
		GlobalVar.UserID.id = "0";
		GlobalVar.UserID.idList.Clear ();
		GlobalVar.UserID.imgUrlList.Clear ();
		GlobalVar.UserID.titleList.Clear ();
		GlobalVar.UserID.wordIdList.Clear ();
		GlobalVar.UserID.wordNameList.Clear ();
		GlobalVar.UserID.wordUrlList.Clear ();
		GlobalVar.UserID.upLoadIdList.Clear ();
		GlobalVar.UserID.likesCountList.Clear ();
		GlobalVar.UserID.upLoadUrlList.Clear ();
		GlobalVar.UserID.likesStatusList.Clear ();
		// 清除资源缓存
		Caching.CleanCache ();
		// DeleteAll also removes "UID", so later requests from these pages send no stored user id
		// until it is set again.
		PlayerPrefs.DeleteAll ();
		Debug.Log ("这是我的页面->设置->退出登录。");
		// The login panel is activated before the others are hidden, and PanelMine is deactivated
		// last.
		PanelLogin.SetActive (true);
		PanelScan.SetActive (false);
		PanelBook.SetActive (false);
		PanelAppreciate.SetActive (false);
		PanelMine.SetActive (false);
	}

	public void BackToMPanel(GameObject sender){
		// Expects the sender to sit two levels below the sub-panel object that owns the Animator.
		sender.transform.parent.parent.GetComponent<Animator> ().SetBool ("MSubPanelOn", false);
	}

	public void BackToMPanelInput(){
		subPanelUser.SetActive (false);
	}

	public void JumpToMPanelInput(){
		subPanelUser.SetActive (true);
	}

	public void about(){
		InAppBrowser.DisplayOptions options = new InAppBrowser.DisplayOptions ();
		options.displayURLAsPageTitle = false;
		options.backButtonText = "返回";
		options.pageTitle = "关于我们";
		options.barBackgroundColor = "#F7F3E7";
		options.textColor = "#000000";

		// The "aboutUs" action page opens in the in-app browser, using the same toolbar styling as
		// the word pages.
		InAppBrowser.OpenURL (GlobalVar.UserID.serverURL + "aboutUs", options);
	}

	// Update is called once per frame
	void Update () {

	}
}
