/*
 * Logs in from a stored user id and fills the shared lists in GlobalVar.UserID through a chain of
 * server requests. The id is read in OnEnable. If it is empty, Start shows the login panel.
 * Otherwise Start sends the first BestHTTP request, and each callback parses the JSON, checks
 * "msg" for the success text, refills its lists and only then sends the next request: "ownZt",
 * "getWords", "getAllWritings", then "getWritings". The last callback swaps the login panel for
 * the scan and bottom panels. The WWW coroutines run a similar chain that skips the
 * "getAllWritings" step. Every step overwrites the shared msg field.
 */
using UnityEngine;
using System.Collections;
using System.Text;
using LitJson;
using BestHTTP;
using System;

public class CheckLogin : MonoBehaviour {
	private string uid;
	public GameObject PanelLogin;
	public GameObject PanelScan;
	public GameObject PanelBottom;

	private WWW www;
	private WWW getWritings;
	private WWWForm form;
	private string getWritingsUrl;
	//jsondata
	private string msg;
	private bool isLogin;
	/// <summary>
	/// OnEnable runs before Start, so uid is already loaded when Start tests it; a missing "UID"
	/// key comes back as an empty string.
	/// </summary>
	void OnEnable(){
		
		uid=PlayerPrefs.GetString("UID");
	}

	// Use this for initialization
	void Start () {
		Debug.Log ("CheckLogin-------Start-------");
		Debug.Log("Start 里的UID----"+uid);
		// An empty id means no stored login, so only the login panel is shown and no request is
		// sent.
		if(uid==string.Empty){
			PanelLogin.SetActive(true);
		}
		else{
			PanelLogin.SetActive(false);
			PanelBottom.SetActive(false);
			GlobalVar.UserID.id = uid;
			// isLogin must be true here because the final callback shows the scan panels only when
			// it is set.
			isLogin=true;
			//post请求 把uid发送给服务器，得到字帖列表
			string url = GlobalVar.UserID.serverURL+"ownZt";
			// OnZiTieRequestFinished runs when this POST completes and starts the rest of the
			// chain.
			HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Post, OnZiTieRequestFinished);
			request.AddField("uid",uid);					   
			request.Send();	
		}

		
	}
	/// <summary>
	/// Clears the three copybook lists before yielding, so they stay empty while the request is
	/// pending and after a failure; on success it posts the first id to "getWords", which needs at
	/// least one entry in the list.
	/// </summary>
	IEnumerator WaitForRequestZitie(WWW www) {
		print("调 用了WaitForRequestZitie");
		//Empty the character lists
		GlobalVar.UserID.idList.Clear();
		GlobalVar.UserID.imgUrlList.Clear();
		GlobalVar.UserID.titleList.Clear();

		yield return www;// 请求字帖
		if(www.error!= null){
			Debug.Log("获得字帖失败"+www.error);
		}
		else if(www.isDone){ // 请求字
			print ("字帖的返回内容"+www.text);
			JsonData jd=JsonMapper.ToObject(www.text);
			msg=(string)jd["msg"];
			//如果返回的数据状态是“请求成功”就解析json数据
			if(msg=="请求成功"){
				
				JsonData jdlist=jd["content"]["list"];
				for(int i=0;i<jdlist.Count;i++){
					GlobalVar.UserID.idList.Add((string)jdlist[i]["zt_id"]);
					GlobalVar.UserID.imgUrlList.Add((string)jdlist[i]["cover"]);
					GlobalVar.UserID.titleList.Add((string)jdlist[i]["title"]);
				}
				Debug.Log("字帖长度----------"+GlobalVar.UserID.idList.Count);
				//根据ZitTieId得到相应字帖上字的信息
				form=new WWWForm();
				form.AddField("zt_id",GlobalVar.UserID.idList[0]);
				string getWordsUrl=GlobalVar.UserID.serverURL+"getWords";
				www=new WWW(getWordsUrl,form);
				StartCoroutine(WaitForRequestWords(www));
			}
		}
	}

	IEnumerator WaitForRequestWords(WWW www){
		yield return www;
		if(www.error!=null){
			Debug.Log ("fail to request..."+www.error);
		}
		else{
			print (www.text);
			JsonData jd=JsonMapper.ToObject (www.text);
			GlobalVar.UserID.wordIdList.Clear();
			GlobalVar.UserID.wordNameList.Clear();
			GlobalVar.UserID.wordUrlList.Clear();
			string msg=(string)jd["msg"];
			if(msg=="请求成功"){
				isLogin=true;
				JsonData	jdlist=jd["content"]["list"];
				int listCount=jdlist.Count;
				for(int i=0;i<listCount;i++){
					GlobalVar.UserID.wordIdList.Add((string)jdlist[i]["word_id"]);
					GlobalVar.UserID.wordNameList.Add((string)jdlist[i]["wname"]);
					GlobalVar.UserID.wordUrlList.Add((string)jdlist[i]["image_url"]);
				}
				Debug.Log("多少个字----------"+GlobalVar.UserID.wordNameList.Count);
				// Unlike the other steps this is a GET, with the uid appended to the URL instead
				// of sent as a form field.
				getWritingsUrl=GlobalVar.UserID.serverURL+"getWritings&uid="+GlobalVar.UserID.id;
				Debug.Log (getWritingsUrl);
				getWritings=new WWW(getWritingsUrl);
				StartCoroutine(WaitForRequestWritings(getWritings));
			}
		}
	}
	//http协议
	IEnumerator WaitForRequestWritings(WWW www){
		yield return www;
			print (www.text);
			GlobalVar.UserID.upLoadIdList.Clear();
			GlobalVar.UserID.likesCountList.Clear();
			GlobalVar.UserID.upLoadUrlList.Clear();
			GlobalVar.UserID.likesStatusList.Clear();
			if(www.error!=null){
				Debug.Log ("fail to request..."+www.error);
			}else{
				print (www.text);
				JsonData	jd=JsonMapper.ToObject (www.text);
				msg=(string)jd["msg"];
				if(msg=="请求成功"){
					JsonData jdlist=jd["content"]["list"];
					for(int i=0;i<jdlist.Count;i++){
						GlobalVar.UserID.upLoadIdList.Add((string)jdlist[i]["writing_id"]);
						GlobalVar.UserID.likesCountList.Add((string)jdlist[i]["likes"]);
						GlobalVar.UserID.upLoadUrlList.Add((string)jdlist[i]["image_url"]);
						GlobalVar.UserID.likesStatusList.Add((string)jdlist[i]["like_status"]);
					}

				}
			}
		print (isLogin);
		if(isLogin){
			PanelLogin.SetActive(false);
			PanelScan.SetActive(true);
			PanelBottom.SetActive(true);
		}
	}

	// Update is called once per frame
	void Update () {
	
	}



	//bestHTTP协议



	private void OnZiTieRequestFinished(HTTPRequest ziTieRequest, HTTPResponse ziTieResponse){
		// A null response ends the chain here, so the later lists are not refilled and the panels
		// are never switched.
		if(ziTieResponse==null){
			return;
		}
	
		Debug.Log("请求用户拥有的字帖的返回内容"+ziTieResponse.DataAsText);
		JsonData	jd=JsonMapper.ToObject (ziTieResponse.DataAsText);
		msg=(string)jd["msg"];
		//如果返回的数据状态是“请求成功”就解析json数据
		if(msg=="请求成功"){

			JsonData jdlist=jd["content"]["list"];
			GlobalVar.UserID.idList.Clear();
			GlobalVar.UserID.imgUrlList.Clear();
			GlobalVar.UserID.titleList.Clear();
			for(int i=0;i<jdlist.Count;i++){
				GlobalVar.UserID.idList.Add((string)jdlist[i]["zt_id"]);
				GlobalVar.UserID.imgUrlList.Add((string)jdlist[i]["cover"]);
				GlobalVar.UserID.titleList.Add((string)jdlist[i]["title"]);
			}
			Debug.Log("字帖长度----------"+GlobalVar.UserID.idList.Count);
			// Stores the first id, or an empty string when the list is empty. For example, an
			// empty list stores "", and the check below then posts zt_id "1".
			PlayerPrefs.SetString("ziTieID",GlobalVar.UserID.idList.Count>0?GlobalVar.UserID.idList[0]:string.Empty);
			//根据ZitTieId得到相应字帖上字的信息
			string getWordsUrl=GlobalVar.UserID.serverURL+"getWords";
			HTTPRequest request = new HTTPRequest(new Uri(getWordsUrl), HTTPMethods.Post, OnGetWordsRequestFinished);
			Debug.Log ("checkLogin里的zitieID-----"+PlayerPrefs.GetString("ziTieID"));
			if(PlayerPrefs.GetString("ziTieID")==string.Empty){
				request.AddField("zt_id","1");	
			}else{
				request.AddField("zt_id",PlayerPrefs.GetString("ziTieID"));	
			}				   
			request.Send();	

		}
	}


	//已知ziTieId去请求对应的字
	private void OnGetWordsRequestFinished(HTTPRequest getWordsRequest, HTTPResponse getWordsResponse){
		if(getWordsResponse==null){
			return;
		}
		Debug.Log ("请求用户拥有的第一个字帖里的字的返回内容"+getWordsResponse.DataAsText);
		JsonData jd=JsonMapper.ToObject (getWordsResponse.DataAsText);
		msg=(string)jd["msg"];
		// The word lists are cleared only on success, so a failed reply leaves the previous words
		// in place.
		if(msg=="请求成功"){
			JsonData jdlist=jd["content"]["list"];
			int listCount=jdlist.Count;
			GlobalVar.UserID.wordIdList.Clear();
			GlobalVar.UserID.wordNameList.Clear();
			GlobalVar.UserID.wordUrlList.Clear();
			for(int i=0;i<listCount;i++){
				GlobalVar.UserID.wordIdList.Add((string)jdlist[i]["word_id"]);
				GlobalVar.UserID.wordNameList.Add((string)jdlist[i]["wname"]);
				GlobalVar.UserID.wordUrlList.Add((string)jdlist[i]["image_url"]);
			}
			Debug.Log("多少个字----------"+GlobalVar.UserID.wordNameList.Count);

			string appreUrl=GlobalVar.UserID.serverURL+"getAllWritings";
			HTTPRequest request = new HTTPRequest(new Uri(appreUrl), HTTPMethods.Post, onAppreRequestFinished);
			// Requests only page "1" of all writings.
			request.AddField("p","1");	
			request.Send();	

		}
	}

	/**
	 * 所有赏析的请求回调
	 */	
	void onAppreRequestFinished(HTTPRequest appreRequest, HTTPResponse appreResponse ){
		if(appreResponse==null){
			return;
		}
		Debug.Log ("请求所有的赏析的返回内容"+appreResponse.DataAsText);

		JsonData ap=JsonMapper.ToObject (appreResponse.DataAsText);
		msg=(string)ap["msg"];
		if(msg=="请求成功"){
			// The two lists are cleared twice. The second clear changes nothing because nothing is
			// added between the two.
			GlobalVar.UserID.appreIdLIst.Clear();
			GlobalVar.UserID.appreImgUrlList.Clear();
			JsonData jdlist=ap["content"]["list"];
			GlobalVar.UserID.appreIdLIst.Clear();
			GlobalVar.UserID.appreImgUrlList.Clear();
			for(int i=0;i<jdlist.Count;i++){
				GlobalVar.UserID.appreIdLIst.Add((string)jdlist[i]["writing_id"]);
				GlobalVar.UserID.appreImgUrlList.Add((string)jdlist[i]["image_url"]);
			}
			// Reads the id again from PlayerPrefs. Start copied that same value into
			// GlobalVar.UserID.id.
			getWritingsUrl=GlobalVar.UserID.serverURL+"getWritings&uid="+PlayerPrefs.GetString("UID");
			HTTPRequest request = new HTTPRequest(new Uri(getWritingsUrl), HTTPMethods.Get, onWorksRequestFinished);	
			request.Send();	
		}

	}


	/**
	 * 用户上传的赏析的请求回调
	 */
	private void onWorksRequestFinished(HTTPRequest getWritingsRequest, HTTPResponse getWritingsResponse){
		if(getWritingsResponse==null){
			return;
		}
		Debug.Log ("请求用户上传的赏析的返回内容"+getWritingsResponse.DataAsText)	;
	
		JsonData jd=JsonMapper.ToObject (getWritingsResponse.DataAsText);
		msg=(string)jd["msg"];
		// Any other message leaves the upload lists unchanged and skips the panel switch, so the
		// user stays on the current panels.
		if(msg=="请求成功"){
			JsonData jdlist=jd["content"]["list"];
			GlobalVar.UserID.upLoadIdList.Clear();
			GlobalVar.UserID.likesCountList.Clear();
			GlobalVar.UserID.upLoadUrlList.Clear();
			GlobalVar.UserID.likesStatusList.Clear();
			for(int i=0;i<jdlist.Count;i++){
				GlobalVar.UserID.upLoadIdList.Add((string)jdlist[i]["writing_id"]);
				GlobalVar.UserID.likesCountList.Add((string)jdlist[i]["likes"]);
				GlobalVar.UserID.upLoadUrlList.Add((string)jdlist[i]["image_url"]);
				GlobalVar.UserID.likesStatusList.Add((string)jdlist[i]["like_status"]);
			}
			print (isLogin);
			// This is the only place in the BestHTTP chain where the panels change, so the scan
			// view appears only after all four requests succeed.
			if(isLogin){
				PanelLogin.SetActive(false);
				PanelScan.SetActive(true);
				PanelBottom.SetActive(true);
			}
		}

	}




}
