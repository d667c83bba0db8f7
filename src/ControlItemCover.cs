/*
 * Fetches the current user's copybook covers and shows them in CoverView. updateZiTie, run from
 * Start and callable again, posts the stored UID to the ownZt endpoint. The coroutine waits for
 * the reply, and on a success message refills the shared id, cover-image and title lists in
 * GlobalVar.UserID in matching order. It then sizes the scroll view to one row per cover.
 */
using UnityEngine;
using System.Collections;

public class ControlItemCover : MonoBehaviour {

	public RenbeVik.InfinityScrollView.InfinityScrollView CoverView;
	public int totalItem = 0;

	WWW www;
	WWWForm form;

	/// <summary>
	/// Returns the inspector-set count; nothing in this class updates it.
	/// </summary>
	public int GetTotalItem()
	{
		return totalItem;
	}

	void Start () {
		updateZiTie ();
	}

	public void updateZiTie()
	{
		// With no network the request is skipped and the view keeps whatever it last showed.
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			return;	
		}

		form = new WWWForm ();
		form.AddField ("uid", PlayerPrefs.GetString("UID"));
		
		string getZiTieIDURL = GlobalVar.UserID.serverURL + "ownZt";
		www = new WWW (getZiTieIDURL, form);
		StartCoroutine(WaitForRequestZitie(www));	
	}


	IEnumerator WaitForRequestZitie(WWW www)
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
			if(www.isDone)
			{
				print("字帖的返回内容" + www.text);
				var jd = LitJson.JsonMapper.ToObject(www.text);
				//获取消息
				string msg = (string)jd["msg"];
				//获取数据
				if(msg == "请求成功")
				{
					LitJson.JsonData jdlist  = jd["content"]["list"];
					// Cleared only after a success message, so a failed request leaves the shown covers' lists.
					GlobalVar.UserID.idList.Clear ();
					GlobalVar.UserID.imgUrlList.Clear ();
					GlobalVar.UserID.titleList.Clear ();
					for(int i = 0;i < jdlist.Count;i++)
					{
						GlobalVar.UserID.idList.Add((string)jdlist [i] ["zt_id"]);
						GlobalVar.UserID.imgUrlList.Add((string)jdlist [i] ["cover"]);

						GlobalVar.UserID.titleList.Add((string)jdlist [i] ["title"]);

					}

					int valueData = GlobalVar.UserID.idList.Count;
					print("我有多少张字帖-----------------------------" + valueData);

					CoverView.Setup (GlobalVar.UserID.idList.Count);
					CoverView.InternalReload ();

				}
				
			}

		}
	}

	// Update is called once per frame
	private void Update () {
	
	}
}
