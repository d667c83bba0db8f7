/*
 * Loads the works list for the UID stored in PlayerPrefs, shows the works two per row in WorksNew,
 * and opens a chosen work in the in-app browser. It fills the same four GlobalVar.UserID lists
 * that ControlItemWorks fills, so whichever response arrives last decides what both classes read
 * when building rows or click URLs.
 */
using UnityEngine;

public class ControlItemWorksNew : RenbeVik.Samples.SingletonMono<ControlItemWorksNew>
{
	public RenbeVik.InfinityScrollView.InfinityScrollView WorksNew;
	public int totalItem = 0;
	
	WWW www;
	WWWForm form;
	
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
		Debug.Log ("ControlItemWorksNew--------------------------start-----------------------------------------");
		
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

		// Unlike ControlItemWorks, the uid here comes from PlayerPrefs rather than
		// GlobalVar.UserID.id.
		getWritingsURL = GlobalVar.UserID.serverURL + "getWritings&uid=" + PlayerPrefs.GetString("UID");
		
		BestHTTP.HTTPRequest request = new BestHTTP.HTTPRequest(new System.Uri (getWritingsURL), onWorksRequestFinished);
		request.Send();
	}
	
	private void onWorksRequestFinished(BestHTTP.HTTPRequest worksRequest,BestHTTP.HTTPResponse worksResponse )
	{
		// A null response returns before any shared list is touched.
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

			// The lists are cleared only after the success message, keeping the previous works on
			// an error reply.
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
			// Two works per row, rounded up: 4 works give 2 rows, 5 give 3.
			int total = valueData / 2;
			if (valueData % 2 == 1) {
				total++;
			}

			WorksNew.Setup (total);
			
			// InternalReload runs only when there are at least two works.
			if (valueData / 2 > 0)
				WorksNew.InternalReload ();
		}
	}

	// Update is called once per frame
	private void Update () {
		
	}
	
	public void OnClickItem(int index)
	{
		// URLs are rebuilt from the current ids on each click, and the PlayerPrefs UID is read
		// again for every entry.
		likeURL = new string[GlobalVar.UserID.upLoadIdList.Count];
		for (int i = 0; i < GlobalVar.UserID.upLoadIdList.Count; i++) {
			likeURL[i] = GlobalVar.UserID.serverURL + "writingPage&writing_id=" + GlobalVar.UserID.upLoadIdList[i] + 
				"&uid=" + PlayerPrefs.GetString("UID");
		}
		
		// index is 1-based, so 1 maps to the first id and the value must stay within 1 to the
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
