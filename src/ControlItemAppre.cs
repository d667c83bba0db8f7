/*
 * Fetches the list of appreciation writings from the server, shows it in a two-column infinity
 * scroll view, and opens a clicked writing's page in an in-app browser. Start calls Reload, which
 * posts page "1" with BestHTTP and handles the reply in onAppreRequestFinished; updateZiTie sends
 * the same request through a WWW coroutine. On a success message, both paths refill the shared
 * GlobalVar.UserID id and image lists and size the view from them. OnClickItem reads those same
 * lists, so it relies on a finished load.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BestHTTP;
using System;
using LitJson;
using RenbeVik.InfinityScrollView;
using RenbeVik.Samples;

public class ControlItemAppre : SingletonMono<ControlItemAppre>
{
    public int totalItem = 0;
    public InfinityScrollView AppreView;
    WWW www;//服务器请求所用结构WWW
    WWWForm form;//参数类型
    string videoWebViewURL;//点击播放视频的URL
    /// <summary>
    /// Rebuilt on each click, with one page URL for each entry of appreIdLIst, in the same order.
    /// </summary>
    string[] likeURL;//拼接url

    int listCount;
    /// <summary>
    /// Holds the "msg" field of the last parsed reply, which is compared with the success message.
    /// </summary>
    string msg;//状态

    public int GetTotalItem()
    {
        return totalItem;
    }
    void Start()
    {
        Debug.Log("ControlItemAppre--------------------------start-----------------------------------------");
        // When offline, the first load is skipped and the lists and view stay as they were.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }
     
        Reload();
    }
    //请求赏析列表
    public void updateZiTie()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }
        //制作表单
        form = new WWWForm();
        form.AddField("p", "1");
        // Uses the same endpoint and field as Reload; only the transport differs.
        string url = GlobalVar.UserID.serverURL + "getAllWritings";
        www = new WWW(url, form);
        StartCoroutine(WaitForRequestgetWritings(www));
    }
    public void Reload()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }
        string appreServerURL = GlobalVar.UserID.serverURL + "getAllWritings";
        // BestHTTP calls onAppreRequestFinished when the request ends, whether it succeeded or
        // failed.
        HTTPRequest appreRequest = new HTTPRequest(new Uri(appreServerURL), HTTPMethods.Post, onAppreRequestFinished);
        appreRequest.AddField("p", "1");
        appreRequest.Send();
    }
    void onAppreRequestFinished(HTTPRequest appreRequest, HTTPResponse appreResponse)
    {
        // A null response means the request produced no reply, so nothing is changed.
        if (appreResponse == null)
        {
            return;
        }
         Debug.Log("赏析返回的消息---" + appreResponse.DataAsText);
        // Parsing or the casts below throw if the body is not JSON of the expected shape.
        JsonData data = JsonMapper.ToObject(appreResponse.DataAsText);
        msg = (string)data["msg"];
        if (msg == "请求成功")
        {
            GlobalVar.UserID.appreIdLIst.Clear();
            GlobalVar.UserID.appreImgUrlList.Clear();

            // Each list item needs string writing_id and image_url. Both lists are filled in one
            // loop, so index i names the same writing in both.
            JsonData dataTemp = data["content"]["list"];
            listCount = dataTemp.Count;
            GlobalVar.UserID.appreIdLIst.Clear();
            GlobalVar.UserID.appreImgUrlList.Clear();
            for (int i = 0; i < listCount; i++)
            {
                GlobalVar.UserID.appreIdLIst.Add((string)dataTemp[i]["writing_id"]);
                GlobalVar.UserID.appreImgUrlList.Add((string)dataTemp[i]["image_url"]);
            }
            int valueData = GlobalVar.UserID.appreIdLIst.Count;
            Debug.Log("共有多少个赏析-----------------------------" + valueData);
            // Two writings share one row, so the row count rounds up: 5 writings give 5/2 = 2,
            // plus 1 for the odd one, making 3 rows.
            int total = valueData / 2;
            if (valueData % 2 == 1)
            {
                total = total + 1;
            }
            AppreView.Setup(total);
            // InternalReload runs only for two or more writings; with one writing, 1/2 is 0, so
            // only Setup is called.
            if ((valueData / 2) > 0)
            {
                AppreView.InternalReload();
            }
        }
    }
    //加载赏析列表
    IEnumerator WaitForRequestgetWritings(WWW www)
    {
        // Waits until the WWW request finishes before reading its text or error.
        yield return www;
        print(www.text);
        if (www.error != null)
        {
            Debug.Log("fail to request..." + www.error);
        }
        else
        {
            print(www.text);
            JsonData data = JsonMapper.ToObject(www.text);
            msg = (string)data["msg"];
            if (msg == "请求成功")
            {
                JsonData dataTemp = data["content"]["list"];
                // Emptied only after a success message, so a failed request leaves them as they were.
                GlobalVar.UserID.appreIdLIst.Clear();
                GlobalVar.UserID.appreImgUrlList.Clear();
                listCount = dataTemp.Count;
                for (int i = 0; i < listCount; i++)
                {
                    GlobalVar.UserID.appreIdLIst.Add((string)dataTemp[i]["writing_id"]);
                    GlobalVar.UserID.appreImgUrlList.Add((string)dataTemp[i]["image_url"]);
                }
                int valueData = GlobalVar.UserID.appreIdLIst.Count;
                Debug.Log("共有多少个赏析-----------------------------" + valueData);
                int total = valueData / 2;
                // Uses the same rounding as the BestHTTP path, because the count is never
                // negative.
                if (valueData % 2 > 0)
                {
                    total = total + 1;
                }
                AppreView.Setup(total);
                if ((valueData / 2) > 0)
                {
                    AppreView.InternalReload();
                }
            }
        }
    }
    void Update()
    {
    }
    //点击赏析的回调
    public void OnClickItem(int index)
    {
        likeURL = new string[GlobalVar.UserID.appreIdLIst.Count];
        //拼出一个网址直接用
        for (int i = 0; i < GlobalVar.UserID.appreIdLIst.Count; i++)
        {
            // Each URL is the server base plus the writingPage query, carrying the writing id and
            // the UID saved in PlayerPrefs.
            likeURL[i] = GlobalVar.UserID.serverURL + "writingPage&writing_id=" + GlobalVar.UserID.appreIdLIst[i] + "&uid=" + PlayerPrefs.GetString("UID");
        }
        for (int i = 0; i < GlobalVar.UserID.appreIdLIst.Count; i++)
        {
            Debug.Log(likeURL[i]);
        }
        //获取跳转到字帖详情页面的所点击Item对应url
        videoWebViewURL = likeURL[index - 1];
        // The browser shows a fixed title and back-button text instead of the page URL.
        InAppBrowser.DisplayOptions options;
        options = new InAppBrowser.DisplayOptions();
        options.displayURLAsPageTitle = false;
        options.backButtonText = "返回";
        options.pageTitle = "赏析";
        options.barBackgroundColor = "#F7F3E7";
        options.textColor = "#000000";
        InAppBrowser.OpenURL(videoWebViewURL, options);
        Debug.Log(videoWebViewURL);
    }
}
