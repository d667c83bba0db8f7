/*
 * Loads the user's own copybooks from the server and shows them in a two-column infinity scroll
 * view. When online, Start calls updateZiTie, which posts the saved UID to the ownZt endpoint and
 * waits for the reply in the WaitForRequestZitie coroutine. On a success message, the coroutine
 * refills the shared GlobalVar.UserID id, cover and title lists and sizes BooksView from their
 * count.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using RenbeVik.InfinityScrollView;
using RenbeVik.Samples;


public class ControlItemBook : SingletonMono<ControlItemBook>
{
    public int totalItem = 0;
    public InfinityScrollView BooksView;
    WWW www;
    WWWForm form;
    string getBookURL;
    string uid;
    int listCount;
    string msg;
    
    public int GetTotalItem()
    {
        return totalItem;
    }

    void Start()
    {
        Debug.Log("ControlItemBook--------------------------start-----------------------------------------");
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }
        updateZiTie();
    }
    
    public void updateZiTie()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }
        form = new WWWForm();
        // The user id is read from PlayerPrefs under "UID" when this runs, so it must be saved
        // before this call.
        form.AddField("uid", PlayerPrefs.GetString("UID"));
        string url = GlobalVar.UserID.serverURL + "ownZt";
        www = new WWW(url, form);
        StartCoroutine(WaitForRequestZitie(www));
    }
    IEnumerator WaitForRequestZitie(WWW www)
    {
        // Suspends until the request completes; error is set when the request fails.
        yield return www;
        print(www.text);
        if (www.error != null) {
            Debug.Log("fail to request..." + www.error);
        }
        else {
            print(www.text);
            if (www.isDone) {
                print("字帖的返回内容" + www.text);
                // Expects a JSON body with a string msg and, on success, content.list items that
                // hold string zt_id, cover and title.
                JsonData data = JsonMapper.ToObject(www.text);
                msg = (string)data["msg"];
                if (msg == "请求成功") {
                    JsonData dataTemp = data["content"]["list"];
                    // The three lists are cleared after a success message and filled in one loop, so index i
                    // gives the same copybook's id, cover and title. A failed request leaves them as they were.
                    GlobalVar.UserID.idList.Clear();
                    GlobalVar.UserID.imgUrlList.Clear();
                    GlobalVar.UserID.titleList.Clear();
                    for (int i = 0; i < dataTemp.Count; i++) {
                        GlobalVar.UserID.idList.Add((string)dataTemp[i]["zt_id"]);
                        GlobalVar.UserID.imgUrlList.Add((string)dataTemp[i]["cover"]);
                        GlobalVar.UserID.titleList.Add((string)dataTemp[i]["title"]);
                    }
                    int valueData = GlobalVar.UserID.idList.Count;
                    Debug.Log("我有多少张字帖-----------------------------" + valueData);
                    // Two copybooks fill one row and the count rounds up: 3 copybooks give 3/2 =
                    // 1, plus 1, making 2 rows.
                    int total = valueData / 2;
                    if (valueData % 2 > 0)
                    {
                        total = total + 1;
                    }
                    BooksView.Setup(total);
                    // With fewer than two copybooks, only Setup runs and InternalReload is not
                    // called.
                    if ((valueData / 2) > 0)
                    {
                        BooksView.InternalReload();
                    }
                }
            }
        }
    }

    void Update()
    {
    }
    //点击我的字帖的回调
    public void OnClickItem(int index)
    {
        Debug.Log("hahahahaa");
    }
}
