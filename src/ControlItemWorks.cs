/*
 * Loads the current user's uploaded works and lays them out two per row in WorksView. Two request
 * paths reach the same getWritings endpoint with GlobalVar.UserID.id in the query: updateZiTie,
 * run from Start, uses a WWW coroutine, while Reload uses a BestHTTP callback. Both parse the same
 * JSON and refill four parallel lists in GlobalVar.UserID, so index i in each list describes the
 * same work. OnClickItem reads those lists to open a work's page in the in-app browser.
 */
using UnityEngine;
using System.Collections;

public class ControlItemWorks : RenbeVik.Samples.SingletonMono<ControlItemWorks>
{

	public RenbeVik.InfinityScrollView.InfinityScrollView WorksView;
	public int totalItem = 0;
	
	WWW getWritings;
	string videoWebViewURL;
	string[] likeURL;

	string getWritingsURL;
	string uid;
	int listCount;
	string msg;

	public int GetTotalItem()
	{
		return totalItem;
	}

	void Start () {
		Debug.Log ("ControlItemWorks--------------------------start-----------------------------------------");

		if (Application.internetReachability == NetworkReachability.NotReachable) {
			return;	
		}
	
		updateZiTie ();
	}

	public void updateZiTie()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			return;	
		}
		// serverURL is joined directly to the action name, so the uid travels as a query parameter
		// rather than as form data.
		getWritingsURL = GlobalVar.UserID.serverURL + "getWritings&uid=" + GlobalVar.UserID.id;
		Debug.Log(getWritingsURL);
		getWritings = new WWW(getWritingsURL);
		StartCoroutine(WaitForRequestWritings(getWritings));	

		print ("uid-----------" + GlobalVar.UserID.id);
	}


	public void Reload()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			return;	
		}
		getWritingsURL = GlobalVar.UserID.serverURL + "getWritings&uid=" + GlobalVar.UserID.id;
		// The callback runs when BestHTTP finishes; the view is only resized there, not here.
		BestHTTP.HTTPRequest request = new BestHTTP.HTTPRequest(new System.Uri (getWritingsURL), onWorksRequestFinished);
		request.Send();
	}

	private void onWorksRequestFinished(BestHTTP.HTTPRequest worksRequest,BestHTTP.HTTPResponse worksResponse )
	{
		// A null response leaves the shared lists and the view as they were.
		if (worksResponse == null)
		{
			return;
		}
		Debug.Log("请求我的赏析返回的消息---" + worksResponse.DataAsText);
		//创建一个Json对象并将其初始化为把响应对象携带的Json格式的数据转换成Json对象的结果
		var jdWorks = LitJson.JsonMapper.ToObject(worksResponse.DataAsText);
		
		
		//获取jsonWorks数据中的msg对应的值
		msg = (string)jdWorks["msg"];
		
		//对获取的消息msg进行判断
		if (msg == "请求成功")
		{       
			//获取jsonWorks数据中的content里的list对象，这是作品的相关信息
			LitJson.JsonData jdworkslist  = jdWorks["content"]["list"];
			//获取list中的元素个数，它决定了滚动列表中子项的个数
			listCount = jdworkslist.Count;
			
			// Cleared only once the success message is seen, so an error reply keeps the previous
			// works.
			GlobalVar.UserID.upLoadIdList.Clear();
			GlobalVar.UserID.likesCountList.Clear();
			GlobalVar.UserID.upLoadUrlList.Clear();
			GlobalVar.UserID.likesStatusList.Clear();
			
			//循环提取赏析对应的字帖id和图片链接
			for(int i = 0;i < listCount;i++)
			{
				//获取赏析对应的字帖id
				GlobalVar.UserID.upLoadIdList.Add((string)jdworkslist [i] ["writing_id"]);
				
				GlobalVar.UserID.likesCountList.Add((string)jdworkslist [i] ["likes"]);
				
				//获取赏析图片的链接
				GlobalVar.UserID.upLoadUrlList.Add((string)jdworkslist [i] ["image_url"]);
				GlobalVar.UserID.likesStatusList.Add((string)jdworkslist[i]["like_status"]);
			}
			
			
			int valueData = GlobalVar.UserID.upLoadIdList.Count;
			print("我上传了多少张-----------------------------" + valueData);
			// Rows hold two works each, so the row count rounds up: 5 works give 5 / 2 = 2, plus 1
			// for the odd one, 3 rows.
			int total = valueData / 2;
			if (valueData % 2 == 1) {
				total++;
			}
			
			WorksView.Setup (total);
			// The view is reloaded only with at least two works; with one work it is set up for
			// one row without InternalReload.
			if (valueData / 2 > 0)
				WorksView.InternalReload ();
		}
	}
	
	IEnumerator WaitForRequestWritings(WWW www)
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
			//获取消息
			msg = (string)jd["msg"];
			//获取数据
			if(msg == "请求成功")
			{
				LitJson.JsonData jdlist  = jd["content"]["list"];
				// As in Reload, the four lists are cleared only after a success message.
				GlobalVar.UserID.upLoadIdList.Clear ();
				GlobalVar.UserID.likesCountList.Clear ();
				GlobalVar.UserID.upLoadUrlList.Clear ();
				GlobalVar.UserID.likesStatusList.Clear ();
				for(int i = 0;i < jdlist.Count;i++)
				{
					GlobalVar.UserID.upLoadIdList.Add((string)jdlist [i] ["writing_id"]);
					GlobalVar.UserID.likesCountList.Add((string)jdlist [i] ["likes"]);
					GlobalVar.UserID.upLoadUrlList.Add((string)jdlist [i] ["image_url"]);
					GlobalVar.UserID.likesStatusList.Add((string)jdlist[i]["like_status"]);
				}

				
				int valueData = GlobalVar.UserID.upLoadIdList.Count;
				print("我上传了多少张-----------------------------" + valueData);
				int total = valueData / 2;
				print("Total-----------------------------" + total);
				// Same rounding as in Reload: 3 works give 1 row plus 1, so 2 rows.
				if (valueData % 2 == 1) {
					total++;
					print("Total--------2--------------------" + total);
				}
				
				WorksView.Setup (total);
				if (valueData / 2 > 0)
					WorksView.InternalReload ();
				
				
			}

		}
	}

	// Update is called once per frame
	private void Update () {
	}

	public void OnClickItem(int index)
	{
		// The URL array is rebuilt on every click from the current upLoadIdList, so it follows the
		// latest refresh.
		likeURL = new string[GlobalVar.UserID.upLoadIdList.Count];
		for (int i = 0; i < GlobalVar.UserID.upLoadIdList.Count; i++) {

			likeURL[i] = GlobalVar.UserID.serverURL + "writingPage&writing_id=" + GlobalVar.UserID.upLoadIdList[i] +
			"&uid=" + GlobalVar.UserID.id;
		}
		
		// index is 1-based: index 1 opens upLoadIdList[0], and it must stay between 1 and the
		// list's count.
		videoWebViewURL = likeURL[index - 1];
		
		
		InAppBrowser.DisplayOptions options;
		options = new InAppBrowser.DisplayOptions ();
		options.displayURLAsPageTitle = false;
		options.backButtonText = "返回";
		options.pageTitle = "我的作品";
		options.barBackgroundColor = "#F7F3E7";
		options.textColor = "#000000";
		
		InAppBrowser.OpenURL (videoWebViewURL, options);
		
		Debug.Log (videoWebViewURL);
		
	}
}
