/*
 * When the assigned QR controller reports a scan, the decoded text is shown and posted with the
 * stored UID to the server's addZitie endpoint, and the UI switches to its post-scan state. A
 * coroutine reads the JSON reply's msg field and shows a popup for each known value. On success it
 * posts the UID to ownZt, and a second coroutine refills the three shared lists in
 * GlobalVar.UserID from content.list. Reset returns the controller and UI to scanning.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using LitJson;
using TheNextFlow.UnityPlugins;

public class QRDecodeTest : MonoBehaviour {

	public QRCodeDecodeController e_qrController; //二维码扫描控制器
    public Text UiText;
    public GameObject resetBtn;
    public GameObject scanLineObj;

    private UnityEngine.WWW www;
    private WWWForm form;
    private string msg;
    // Use this for initialization
    void Start () {
		if (e_qrController != null) 
		{
			// Subscribing only when a controller is assigned means that without one, scans never
			// reach qrScanFinished.
			e_qrController.onQRScanFinished += qrScanFinished;
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void qrScanFinished(string dataText)
	{
        UiText.text = dataText;
        form = new WWWForm();
        form.AddField("uid", PlayerPrefs.GetString("UID"));
        form.AddField("zt", dataText);

        string addZT = GlobalVar.UserID.serverURL + "addZitie";
        // Constructing the WWW sends the request; the coroutine below only waits for it to finish
        // and reads the reply.
        www = new WWW(addZT, form);

        StartCoroutine(WaitForRequestAddZT(www));


        if (resetBtn != null) {
            resetBtn.SetActive(true);
        }
        if (scanLineObj!=null)
        {
            scanLineObj.SetActive(false);
        }


    }

	public void Reset()
	{
		if (e_qrController != null) 
		{
			e_qrController.Reset();
		}
        if (UiText!=null)
        {
            UiText.text = string.Empty;
        }
        if (resetBtn!=null)
        {
            resetBtn.SetActive(false);
        }
        if (scanLineObj!=null)
        {
            scanLineObj.SetActive(true);
        }
    }

    #region WWW网络请求

    // 请求添加字帖
    IEnumerator WaitForRequestAddZT(WWW www)
    {
        // Yielding the WWW suspends the coroutine until the request completes or fails.
        yield return www;

        print(www.text);

        // check for error
        if (www.error != null)
        {
            Debug.Log("fail to request..." + www.error);
        }
        else
        {
            print(www.text);
            // The reply must be JSON with a string msg field; a msg matching none of the three
            // branches produces no popup.
            JsonData jd = JsonMapper.ToObject(www.text);
            string msg = (string)jd["msg"];

            if (msg == "请求成功")
            {
                MobileNativePopups.OpenAlertDialog("添加字帖", "成功", "OK", ()=> { });
                // 请求字帖
                form = new WWWForm();
                form.AddField("uid", PlayerPrefs.GetString("UID"));
                string ownZTUrl = GlobalVar.UserID.serverURL + "ownZt";
                www = new WWW(ownZTUrl, form);
                StartCoroutine(WaitForRequestZitie(www));
            }
            else if (msg == "字帖已被使用")
            {
                MobileNativePopups.OpenAlertDialog("字帖已被使用", "失败", "OK", () => { });
            }
            else if (msg =="请扫描正确的字帖二维码")
            {
                MobileNativePopups.OpenAlertDialog("请扫描正确的字帖二维码", string.Empty, "OK", () => { });
            }
        }
    }


    IEnumerator WaitForRequestZitie(WWW www)
    {
        print("调 用了WaitForRequestZitie");
        // The lists are cleared before the request finishes, so they are empty while it is pending
        // and stay empty on an error or a non-success reply.
        GlobalVar.UserID.idList.Clear();
        GlobalVar.UserID.imgUrlList.Clear();
        GlobalVar.UserID.titleList.Clear();
        yield return www;

        // check for error
        if (www.error != null)
        {
            Debug.Log("获得字帖失败" + www.error);
        }
        else if (www.isDone)
        {
            print("字帖的返回内容" + www.text);
            JsonData jd = JsonMapper.ToObject(www.text);
            msg = (string)jd["msg"];

            if (msg =="请求成功")
            {
                JsonData jdlist = jd["content"]["list"];

                // Each entry adds one item to each list, so index i refers to the same entry in
                // all three lists.
                for (int i = 0; i < jdlist.Count; i++)
                {
                    GlobalVar.UserID.idList.Add((string)jdlist[i]["zt_id"]);
                    GlobalVar.UserID.imgUrlList.Add((string)jdlist[i]["cover"]);
                    GlobalVar.UserID.titleList.Add((string)jdlist[i]["title"]);
                }
                Debug.Log("字帖长度----------" + GlobalVar.UserID.idList.Count);
            }
        }
    }

    #endregion
}
