/*
 * Fetches the characters of one copybook and shows them three per row in infinityScroll1.
 * updateZiTie1 takes the copybook id from PlayerPrefs, falling back to "1" when none is stored,
 * and updateZiTie posts it to the getWords endpoint. The coroutine then refills three parallel
 * GlobalVar.UserID lists for word id, name and image. OnClickItem uses those lists to open a
 * character's page titled with its name.
 */
using UnityEngine;
using System.Collections;

public class ControlItemZiTie : RenbeVik.Samples.SingletonMono<ControlItemZiTie>
{


	public RenbeVik.InfinityScrollView.InfinityScrollView infinityScroll1;
	public int totalItem = 0;
	
	WWW www;
	WWWForm form;
	
	string videoWebViewURL,videoWebViewtitle;
	string[] videoURL,videoTitle;

	string getWordsURL;
	string uid;
	int listCount;
	string msg;

	public int GetTotalItem()
	{
		return totalItem;
	}
	
	/// <summary>
	/// OnEnable fires each time the object is enabled, so returning to this screen refreshes the
	/// list; on first activation Unity calls OnEnable before Start, so both issue a request.
	/// </summary>
	void OnEnable () {
		updateZiTie1 ();
	}

void Start () {
		updateZiTie1 ();
		Debug.Log ("ControlItemZiTie--------------start---------------------------");
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			return;	
		}
		// OnClickItem reads the UID from PlayerPrefs itself rather than from this field.
		uid = PlayerPrefs.GetString ("UID");
	}

	public void updateZiTie1()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			return;	
		}
		//获取字帖ID
		string tempZiTieID = PlayerPrefs.GetString("ziTieID");
		print("ControlItmeZiTie里的zitieID是-----" + PlayerPrefs.GetString("ziTieID"));

		// An empty stored id, which is also what a missing key returns, falls back to copybook id
		// "1".
		if (tempZiTieID == "") {
			updateZiTie("1");
		}
		else{
			updateZiTie (tempZiTieID);
		}
	}

	public void updateZiTie(string ziTieID)
	{
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			return;	
		}
		form = new WWWForm ();
		
		print ("909090909090------------------" + ziTieID);
		form.AddField ("zt_id", ziTieID);
		
		getWordsURL = GlobalVar.UserID.serverURL +  "getWords";
		www = new WWW (getWordsURL, form);
		StartCoroutine(WaitForRequestWord(www));	
	}

	IEnumerator WaitForRequestWord(WWW www)
	{
		yield return www;
		// check for errors
		print(www.text);
				
		if (www.error != null)
		{
			Debug.Log("fail to request..." + www.error);
		}
		else
		{
			print(www.text);

			var jd = LitJson.JsonMapper.ToObject(www.text);

			msg = (string)jd["msg"];

			if(msg == "请求成功")
			{
				LitJson.JsonData jdlist  = jd["content"]["list"];
				// Cleared only after a success message, so a failed request leaves the shown rows' lists.
				GlobalVar.UserID.wordIdList.Clear ();
				GlobalVar.UserID.wordNameList.Clear ();
				GlobalVar.UserID.wordUrlList.Clear ();
				listCount = jdlist.Count;
				{
					for(int i = 0;i < listCount;i++)
					{
						GlobalVar.UserID.wordIdList.Add((string)jdlist [i] ["word_id"]);
						GlobalVar.UserID.wordNameList.Add((string)jdlist [i] ["wname"]);
						GlobalVar.UserID.wordUrlList.Add((string)jdlist [i] ["image_url"]);
						
					}
				}
				
				int valueData = GlobalVar.UserID.wordIdList.Count;
				
				print("valueData-----------------------------" + valueData);
				
				// Three characters per row, rounded up: 7 characters give 7 / 3 = 2 rows plus 1
				// for the remainder, so 3 rows.
				int total = valueData / 3;
				if (valueData % 3 > 0) {
					total++;
				}


				infinityScroll1.Setup (total);
				// The view is reloaded only once there are three or more characters.
				if (valueData / 3 > 0)
					infinityScroll1.InternalReload ();
			}
		}
	}


	// Update is called once per frame
	private void Update () {
	}

	public void OnClickItem(int index)
	{
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			return;	
		}

		// Both arrays are rebuilt on each click from wordIdList and wordNameList, which share
		// indexes.
		videoURL = new string[GlobalVar.UserID.wordIdList.Count];
		videoTitle = new string[GlobalVar.UserID.wordIdList.Count];
		for (int i = 0; i < GlobalVar.UserID.wordIdList.Count; i++) {
			videoURL [i] = GlobalVar.UserID.serverURL + "wordPage&word_id=" + GlobalVar.UserID.wordIdList [i] + 
				"&uid=" + PlayerPrefs.GetString("UID");
			videoTitle [i] = GlobalVar.UserID.wordNameList [i];
		}
		
		// index is 1-based, and the page title is the character's name with 字 appended.
		videoWebViewURL = videoURL [index - 1];
		videoWebViewtitle = videoTitle [index - 1] + "字";

		InAppBrowser.DisplayOptions options;
		options = new InAppBrowser.DisplayOptions ();
		options.displayURLAsPageTitle = false;
		options.backButtonText = "返回";
		options.pageTitle = videoWebViewtitle;
		options.barBackgroundColor = "#F7F3E7";
		options.textColor = "#000000";
		
		InAppBrowser.OpenURL (videoWebViewURL, options);
	}
}
