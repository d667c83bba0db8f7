/*
 * Searches for a character by typed text. onSearchBtnClick posts the uid and the input text to the
 * searchWord action. On success the coroutine stores the returned id and name, shows the name and
 * swaps the result button's sprite. onSearchResultBtnClick then opens the word page using the
 * values from the last successful search, so it must come after one has finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using TheNextFlow.UnityPlugins;

public class SearchWord : MonoBehaviour {

	public GameObject searchInput;
	public Text searchResult;

	public Button SearchImg;

	private string search;

	private WWW www;
	private WWWForm form;

	private string msg;
	private string uid;
	private string videoURL ;
	private string videoTitle;

	private string word_id;

	private string wname;

	// Use this for initialization
	void Start () {
		
	}

	

	// Update is called once per frame
	void Update () {
		
	}

	public void onSearchBtnClick(){
		// Clearing the label hides the old name while the new request runs, but word_id and wname
		// still hold the previous result until a new success.
		searchResult.text = string.Empty;
		uid = PlayerPrefs.GetString ("UID");
		search = searchInput.GetComponent<InputField> ().text;
		Debug.Log ("搜索内容----------"+search);
		Debug.Log ("搜索uid----------"+uid);
		form = new WWWForm ();
		form.AddField ("uid", uid);
		form.AddField ("wname", search);

		string searchURL = GlobalVar.UserID.serverURL + "searchWord";
		www = new WWW (searchURL, form);
		StartCoroutine (WaitForRequestSearchWord (www));
	}
	IEnumerator WaitForRequestSearchWord(WWW www){
		print ("调 用了WaitForRequestSearchWord");
		yield return www;
		if (www.error != null) {
			Debug.Log ("搜索失败" + www.error);
		} else if (www.isDone) {
			Debug.Log ("搜索的返回内容" + www.text);

			JsonData jd = JsonMapper.ToObject (www.text);
			msg = (string)jd ["msg"];
			if (msg == "请求成功") {
				JsonData jdcontent = jd ["content"];
				word_id = (string)jdcontent ["id"];
				wname = (string)jdcontent ["wname"];
				Debug.Log ("wordid----------" + word_id);
				searchResult.text = wname;
				// Resources.Load looks for a sprite named "word" in a Resources folder and returns
				// null if there is none.
				SearchImg.image.sprite = Resources.Load<Sprite> ("word");
			} else if (msg == "汉字不存在") {
				// Failure messages only show an alert; the stored id and name from an earlier
				// search remain.
				MobileNativePopups.OpenAlertDialog ("汉字不存在", "请搜索您拥有的字帖里的字", "OK", () => {
				} ); 
			}else if (msg == "还没有购买包含该汉字的字帖") {
				MobileNativePopups.OpenAlertDialog ("还没有购买包含该汉字的字帖", "请购买后再扫描", "OK", () => {
				} ); 
			}
		}
	}

	/// <summary>
	/// Uses word_id and wname from the last successful search and uid from the last search click;
	/// before any success these fields are unset.
	/// </summary>
	public void onSearchResultBtnClick(){//点击字，跳转文字页面
		// 调出文字页面
		videoURL = GlobalVar.UserID.serverURL + "wordPage&word_id=" + word_id + "&uid=" + uid;
		videoTitle = wname + "字";
		InAppBrowser.DisplayOptions options = new InAppBrowser.DisplayOptions ();
		options.displayURLAsPageTitle = false;
		options.backButtonText = "返回";
		options.pageTitle = videoTitle;
		options.barBackgroundColor = "#F7F3E7";
		options.textColor = "#000000";

		InAppBrowser.OpenURL (videoURL, options);
	}
}
