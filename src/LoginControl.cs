/*
 * Drives the phone login screen. It asks the server to text a verification code and logs the user
 * in, either by that code or by username and password. It then preloads the user's data into
 * GlobalVar.UserID and swaps the login panel for the scan panel. Each request's completion handler
 * starts the next one: send, then login, ownZt, getWords and getWritings, with the BestHTTP chain
 * adding getAllWritings before getWritings. A WWW coroutine chain and a BestHTTP callback chain
 * share the fields msg, uid, cookie and isLogin. Code login relies on the session cookie captured
 * from the send reply.
 */
using UnityEngine;
using LitJson;
using System.Collections;
using UnityEngine.UI;
using System.Text;
using System.Collections.Generic;
using System;
using BestHTTP;
using TheNextFlow.UnityPlugins;

public class LoginControl : MonoBehaviour
{
    public GameObject phoneLoginPanel;

    public GameObject PanelLogin;
    public GameObject PanelScan;


    public InputField userName;
    public InputField passWord;

    public Button LoginBtn;
    public Button SubLoginBtn;

    public Button RegBtn;
    public Text RegBtnText;
    /// <summary>
    /// Set to true only after a login chain succeeds: in WaitForRequestWords for the WWW chain and
    /// in OnLoginRequestFinished for the BestHTTP chain. The last handler of each chain reads it to
    /// decide whether to leave the login panel, and nothing here sets it back to false.
    /// </summary>
    private bool isLogin;

    /// <summary>
    /// Holds the GET for the user's uploaded writings; its URL is rebuilt from the current uid on
    /// every login.
    /// </summary>
    private WWW getWritings;
    private string getWritingsUrl;

    //-----------------登录部分-----START

    private int countTimes = 60;
    /// <summary>
    /// Shared by every WWW request in the class and overwritten by each new one; the coroutines
    /// work on the request passed to them, not on this field.
    /// </summary>
    private WWW www;
    /// <summary>
    /// Rebuilt before every WWW POST, so no fields carry over between requests.
    /// </summary>
    private WWWForm form;
    private string loginURL;
    /// <summary>
    /// uid of the last successful login, also written to PlayerPrefs "UID" and GlobalVar.UserID.id.
    /// </summary>
    public string uid;
    private string msg;
    private string username;
    private string code;
    /// <summary>
    /// The numeric "code" from the send reply; it is only logged.
    /// </summary>
    private int msgcode;
    /// <summary>
    /// Value part of the session cookie from the send reply, sent back as PHPSESSID when logging in
    /// by code. It stays null until a send reply with headers has been handled.
    /// </summary>
    private string cookie;
    //-----------------登录部分-----END

    private void Start()
    {
        // Only warns; the screen still starts normally when there is no network.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            MobileNativePopups.OpenAlertDialog("本应用需联网使用", "请连接网络后使用", "OK", () => { });

        }
        // The phone sub-panel starts hidden and is opened by PhoneLogin.
        phoneLoginPanel.SetActive(false);

        Debug.Log("LoginControl----------");
    }

    private void Update()
    {
        // Runs every frame so the native text box shown above the on-screen keyboard stays hidden.
        TouchScreenKeyboard.hideInput = true;
    }

    public void PhoneLogin()
    {
        Debug.Log("这是手机号登录按钮");
        phoneLoginPanel.SetActive(true);
    }



    /// <summary>
    /// Starts the 60-second button countdown at once, then POSTs the typed phone number as "tel" to
    /// the send endpoint. The countdown runs whether or not the request succeeds.
    /// </summary>
    public void onRegBtnClick()
    {
        StartCoroutine(WaitForOneSecond());
        Debug.Log("这是手机号子页面里获取验证码按钮");
        username = userName.GetComponent<InputField>().text;
        form = new WWWForm();
        form.AddField("tel", username);
        Debug.Log(username);
        string url = GlobalVar.UserID.serverURL + "send";
        www = new WWW(url, form);
        StartCoroutine(WaitForRequestCode(www));
    }

    //POST 获取验证码
    private IEnumerator WaitForRequestCode(WWW www)
    {
        print("调 WaitForRequestCode");
        // Suspends the coroutine until the WWW request finishes or fails.
        yield return www;
        if (www.error != null)
        {
            Debug.Log("获取验证码失败" + www.error);
        }
        else
        {
            if (www.isDone)
            {
                Debug.Log("获取验证码的返回内容" + www.text);
                Debug.Log("获取验证码的返回内容" + www.responseHeaders);


                // The reply is JSON with "code" and "msg". The popup is chosen by exact msg text,
                // and any other message shows nothing.
                JsonData jd = JsonMapper.ToObject(www.text);
                msgcode = (int)jd["code"];
                msg = (string)jd["msg"];
                Debug.Log("msg----------" + msg);
                if (msg == "请求成功")
                {
                    msgcode = (int)jd["code"];
                    Debug.Log("code----------" + msgcode);
                    MobileNativePopups.OpenAlertDialog("发送验证码", msg, "OK", () => { });
                }
                else if (msg == "手机号不能为空")
                {
                    MobileNativePopups.OpenAlertDialog("手机号不能为空", "请输入手机号", "OK", () => { });

                }
                else if (msg == "验证码发送失败")
                {
                    MobileNativePopups.OpenAlertDialog(string.Empty, "验证码发送失败", "OK", () => { });
                }

            }
            // Takes the session id from Set-Cookie. For example, "PHPSESSID=abc; path=/" splits on
            // ';' to "PHPSESSID=abc", then on '=' to "abc", which is stored. This runs even when
            // msg reported a failure.
            if (www.responseHeaders.Count > 0)
            {
                var setCookie = www.responseHeaders["SET-COOKIE"];
                string[] cookieParts = setCookie.Split(';');
                var sessionCookie = cookieParts[0];
                string[] nameAndValue = sessionCookie.Split('=');
                this.cookie = nameAndValue[1];
                Debug.Log("cookie------------------" + (string.IsNullOrEmpty(cookie) ? "未获取" : "已获取"));
            }
        }

    }

    /// <summary>
    /// Code login. It reads the phone number and the code typed into the password field, then POSTs
    /// them with the cookie captured by the send reply, so the server can match the code to that
    /// session. If no send reply has been handled, cookie is null and the header becomes just
    /// "PHPSESSID=".
    /// </summary>
    public void LoginConfirm()
    {
        Debug.Log("这是手机号子页面里手机号登录按钮");

        username = userName.GetComponent<InputField>().text;
        code = passWord.GetComponent<InputField>().text;
        
        Debug.Log("cookie------------------" + (string.IsNullOrEmpty(cookie) ? "未获取" : "已获取"));
        string myCookie = "PHPSESSID=" + cookie;

        byte[] bytes;
        Dictionary<string, string> headers;
        // The body is built by hand, so each value is escaped. For example, tel "a b" and code
        // "12" give "type=2&tel=a%20b&verify=12".
        string postString = "type=2&tel=" + Uri.EscapeDataString(username) + "&verify=" + Uri.EscapeDataString(code);
        bytes = System.Text.Encoding.UTF8.GetBytes(postString);
        headers = new Dictionary<string, string>();
        headers["Content-Type"] = "application/x-www-form-urlencoded";
        headers["Cookie"] = myCookie;

        loginURL = GlobalVar.UserID.serverURL + "login";
        // The WWW overload with a byte body and headers is needed here, because WWWForm cannot
        // carry the Cookie header.
        www = new WWW(loginURL, bytes, headers);
        StartCoroutine(WaitForRequestLoginverify(www));
    }

    //POST 登录验证 验证码方式
    private IEnumerator WaitForRequestLoginverify(WWW www)
    {
        print("调 用了WaitForRequestLoginverify");
        yield return www;

        if (www.error != null)
        {
            Debug.Log("登录失败" + www.error);
        }
        else if (www.isDone)
        {
            Debug.Log("登录的返回内容" + www.text);

            JsonData jd = JsonMapper.ToObject(www.text);

            msg = (string)jd["msg"];
            // On success the server's content.uid is saved in three places, and the chain
            // continues with the user's copybooks.
            if (msg == "请求成功")
            {
                JsonData jdcontent = jd["content"];
                uid = (string)jdcontent["uid"];
                PlayerPrefs.SetString("UID", uid);
                Debug.Log("uid----------" + uid);
                // Later requests and other screens read the uid from here or from PlayerPrefs
                // "UID".
                GlobalVar.UserID.id = uid;

                form = new WWWForm();
                form.AddField("uid", uid);
                var ownZTUrl = GlobalVar.UserID.serverURL + "ownZt";
                www = new WWW(ownZTUrl, form);
                StartCoroutine(WaitForRequestZitie(www));

            }
            else if (msg == "请输入有效的手机号")
            {
                MobileNativePopups.OpenAlertDialog("手机号错误", "请重新输入", "OK", () => { });
            }
            else if (msg == "验证码不正确")
            {
                MobileNativePopups.OpenAlertDialog("验证码不正确", "请重新输入", "OK", () => { });
            }
        }
    }

    /// <summary>
    /// Username and password login (type 0). It reuses the same two input fields, sends no cookie,
    /// and on success continues the chain exactly like code login.
    /// </summary>
    public void PhoneLoginConfirm()
    {
        Debug.Log("这是手机号子页面里确认登录按钮");

        username = userName.GetComponent<InputField>().text;
        code = passWord.GetComponent<InputField>().text;

        form = new WWWForm();
        form.AddField("type", "0");
        form.AddField("username", username);
        form.AddField("password", code);
        loginURL = GlobalVar.UserID.serverURL + "login";
        www = new WWW(loginURL, form);
        StartCoroutine(WaitForRequestLogin(www));

    }

    //POST 登录验证
    private IEnumerator WaitForRequestLogin(WWW www)
    {
        print("调 用了WaitForRequestLogin");
        yield return www;

        if (www.error != null) {
            Debug.Log("登录失败" + www.error);
        }
        else if (www.isDone) {
            Debug.Log("登录的返回内容" + www.text);
            JsonData jd = JsonMapper.ToObject(www.text);

            msg = (string)jd["msg"];
            if (msg == "请求成功")
            {
                JsonData jdcontent = jd["content"];
                uid = (string)jdcontent["uid"];
                PlayerPrefs.SetString("UID", uid);
                Debug.Log("uid----------" + uid);
                GlobalVar.UserID.id = uid;

                form = new WWWForm();
                form.AddField("uid", uid);
                var ownZTUrl = GlobalVar.UserID.serverURL + "ownZt";
                www = new WWW(ownZTUrl, form);
                StartCoroutine(WaitForRequestZitie(www));

            }
            else if (msg == "用户名或密码不正确")
            {
                MobileNativePopups.OpenAlertDialog("用户名或密码不正确", "请重新输入", "OK", () => { });
            }
            else if (msg == "用户名和密码不能为空")
            {
                MobileNativePopups.OpenAlertDialog("用户名和密码不能为空", "请重新输入", "OK", () => { });
            }

        }
    }

    //POST 请求用户拥有的字帖
    private IEnumerator WaitForRequestZitie(WWW www)
    {
        print("调 用了WaitForRequestZitie");

        // The lists are cleared before waiting, so they stay empty if this request fails or does
        // not report success.
        GlobalVar.UserID.idList.Clear();
        GlobalVar.UserID.imgUrlList.Clear();
        GlobalVar.UserID.titleList.Clear();

        yield return www;

        if (www.error != null) {
            Debug.Log("获得字帖失败" + www.error);
        }
        else if (www.isDone) {

            print("字帖的返回内容" + www.text);
            JsonData jd = JsonMapper.ToObject(www.text);

            msg = (string)jd["msg"];
            if (msg == "请求成功")
            {
                JsonData jdlist = jd["content"]["list"];

                // The three lists are filled in step, so index i in each describes the same
                // copybook.
                for (int i = 0; i < jdlist.Count; i++)
                {
                    GlobalVar.UserID.idList.Add((string)jdlist[i]["zt_id"]);
                    GlobalVar.UserID.imgUrlList.Add((string)jdlist[i]["cover"]);
                    GlobalVar.UserID.titleList.Add((string)jdlist[i]["title"]);
                }

                Debug.Log("字帖长度----------" + GlobalVar.UserID.idList.Count);
                // Saves the first copybook id, or an empty string when the user owns none.
                PlayerPrefs.SetString("ziTieID", GlobalVar.UserID.idList.Count > 0 ? GlobalVar.UserID.idList[0] : string.Empty);

                form = new WWWForm();
                // With no owned copybook, the words of copybook "1" are requested instead.
                form.AddField("zt_id", PlayerPrefs.GetString("ziTieID") == string.Empty ? "1" : PlayerPrefs.GetString("ziTieID"));

                string getWordsUrl = GlobalVar.UserID.serverURL + "getWords";
                www = new WWW(getWordsUrl, form);
                StartCoroutine(WaitForRequestWords(www));
            }
        }
    }

    //POST 用户拥有的第一个字帖里所包含的字
    private IEnumerator WaitForRequestWords(WWW www)
    {
        yield return www;
        print(www.text);
        if (www.error != null)
        {
            Debug.Log("fail to request..." + www.error);
        }
        else {
            print(www.text);
            JsonData jd = JsonMapper.ToObject(www.text);

            // Unlike the copybook lists, these are cleared only once a reply arrives without a
            // network error.
            GlobalVar.UserID.wordIdList.Clear();
            GlobalVar.UserID.wordNameList.Clear();
            GlobalVar.UserID.wordUrlList.Clear();

            string msg = (string)jd["msg"];
            if (msg == "请求成功")
            {
                // Login counts as complete once the words reply reports success, before the
                // writings are fetched.
                isLogin = true;
                JsonData jdlist = jd["content"]["list"];

                int listCount = jdlist.Count;

                for (int i = 0; i < listCount; i++)
                {
                    GlobalVar.UserID.wordIdList.Add((string)jdlist[i]["word_id"]);
                    GlobalVar.UserID.wordNameList.Add((string)jdlist[i]["wname"]);
                    GlobalVar.UserID.wordUrlList.Add((string)jdlist[i]["image_url"]);
                }
                Debug.Log("多少个字----------" + GlobalVar.UserID.wordNameList.Count);

                // GET request with the uid placed in the URL, not in a form.
                getWritingsUrl = GlobalVar.UserID.serverURL + "getWritings&uid=" + GlobalVar.UserID.id;
                Debug.Log(getWritingsUrl);
                getWritings = new WWW(getWritingsUrl);
                StartCoroutine(WaitForRequestWritings(getWritings));
            }
        }
    }

    //GET 请求用户上传的赏析
    private IEnumerator WaitForRequestWritings(WWW www)
    {
        yield return www;
        print(www.text);

        // All four lists are cleared after any reply, error or not, and refilled only on success.
        GlobalVar.UserID.upLoadIdList.Clear();
        GlobalVar.UserID.likesCountList.Clear();
        GlobalVar.UserID.upLoadUrlList.Clear();
        GlobalVar.UserID.likesStatusList.Clear();


        if (www.error != null)
        {
            Debug.Log("fail to request..." + www.error);
        }
        else {
            print(www.text);
            JsonData jd = JsonMapper.ToObject(www.text);
            msg = (string)jd["msg"];
            if (msg == "请求成功")
            {
                JsonData jdlist = jd["content"]["list"];

                for (int i = 0; i < jdlist.Count; i++)
                {
                    GlobalVar.UserID.upLoadIdList.Add((string)jdlist[i]["writing_id"]);
                    GlobalVar.UserID.likesCountList.Add((string)jdlist[i]["likes"]);
                    GlobalVar.UserID.upLoadUrlList.Add((string)jdlist[i]["image_url"]);
                    GlobalVar.UserID.likesStatusList.Add((string)jdlist[i]["like_status"]);
                }

            }
            
        }

        print(isLogin);
        // The panel switch depends only on isLogin, so it also happens when this writings request
        // fails. It resets the code button and countdown and clears the code field before showing
        // the scan panel.
        if (isLogin)
        {
            RegBtn.enabled = true;
            RegBtnText.text = "获取验证码";
            countTimes = 60;
            passWord.GetComponent<InputField>().text = string.Empty;
            PanelLogin.SetActive(false);
            PanelScan.SetActive(true);
        }
    }




    public void BackToPanel()
    {
        Debug.Log("这是手机号子页面里返回登录页面按钮");
        phoneLoginPanel.SetActive(false);
    }

    //---------------------------------------------------------------获取验证码-------
    /// <summary>
    /// 协同程序倒计时结束后才可再点击
    /// </summary>
    /// <returns></returns>
    public IEnumerator WaitForOneSecond()
    {
        // Each pass disables the button, shows the seconds left, decrements the counter and waits
        // one second. Starting from 60, the text runs "60 S后重试" down to "1 S后重试", then after about
        // 60 seconds the button comes back and the counter is reset.
        while (countTimes > 0)
        {
            Debug.Log(">0-----------" + RegBtn.isActiveAndEnabled);
            RegBtn.enabled = false;
            RegBtnText.text = countTimes + " S后重试";
            countTimes--;
            yield return new WaitForSeconds(1f);
        }
        RegBtn.enabled = true;
        RegBtnText.text = "获取验证码";
        countTimes = 60;
    }
    //---------------------------------------------------------------获取验证码-------
    //-------------------------------------------------------------| 使用BestHTTP优化 |---------------------------------------
    public void onBestRegBtnClick()
    {
        // BestHTTP version of onRegBtnClick: the same countdown and the same POST of "tel", with
        // the reply handled by onRequestFinished.
        StartCoroutine(WaitForOneSecond());
        username = userName.GetComponent<InputField>().text;
        string url = GlobalVar.UserID.serverURL + "send";
        HTTPRequest verifyRequest = new HTTPRequest(new Uri(url), HTTPMethods.Post, onRequestFinished);
        verifyRequest.AddField("tel", username);
        verifyRequest.Send();
    }

    private void onRequestFinished(HTTPRequest verifyRequest, HTTPResponse verifyResponse)
    {
        // A null response ends the handler without any popup, and cookie keeps its previous value.
        if (verifyResponse == null)
        {
            return;
        }
        JsonData jd = JsonMapper.ToObject(verifyResponse.DataAsText);
        msgcode = (int)jd["code"];
        msg = (string)jd["msg"];
        Debug.Log("msg----------" + msg);
        if (msg == "请求成功")
        {
            msgcode = (int)jd["code"];
            Debug.Log("code----------" + msgcode);
            MobileNativePopups.OpenAlertDialog("发送验证码", msg, "OK", () => { });
        }
        else if (msg == "手机号不能为空")
        {
            MobileNativePopups.OpenAlertDialog("手机号不能为空", "请输入手机号", "OK", () => { });

        }
        else if (msg == "验证码发送失败")
        {
            MobileNativePopups.OpenAlertDialog(string.Empty, "验证码发送失败", "OK", () => { });
        }
        Debug.Log("Request Text---" + verifyResponse.DataAsText);

        // BestHTTP exposes headers as lists; the first set-cookie entry is split the same way as
        // in WaitForRequestCode.
        List<string> setCookies = verifyResponse.Headers["set-cookie"];
        string[] cookieParts = setCookies[0].Split(';');
        string sessionCookie = cookieParts[0];
        string[] nameAndValue = sessionCookie.Split('=');
        this.cookie = nameAndValue[1];

    }

    /// <summary>
    /// BestHTTP version of LoginConfirm: the fields go through AddField and the session cookie is
    /// sent as a header; the reply goes to OnLoginRequestFinished.
    /// </summary>
    public void BestLoginConfirm()
    {
        Debug.Log("这是手机号子页面里手机号登录按钮");
        username = userName.GetComponent<InputField>().text;
        code = passWord.GetComponent<InputField>().text;

        Debug.Log("cookie------------------" + (string.IsNullOrEmpty(cookie) ? "未获取" : "已获取"));
        string myCookie = "PHPSESSID=" + cookie;

        loginURL = GlobalVar.UserID.serverURL + "login";
        HTTPRequest loginRequest = new HTTPRequest(new Uri(loginURL), HTTPMethods.Post, OnLoginRequestFinished);

        loginRequest.AddHeader("content-type", "application/x-www-form-urlencoded");
        loginRequest.AddHeader("cookie", myCookie);
        loginRequest.AddField("type", "2");
        loginRequest.AddField("tel", username);
        loginRequest.AddField("verify", code);
        loginRequest.Send();
    }

    private void OnLoginRequestFinished(HTTPRequest loginRequest, HTTPResponse loginResponse)
    {
        if (loginResponse == null)
        {
            return;
        }

        Debug.Log("登录的返回内容" + loginResponse.DataAsText);

        JsonData jd = JsonMapper.ToObject(loginResponse.DataAsText);

        msg = (string)jd["msg"];
        if (msg == "请求成功")
        {
            // This chain marks login done at once, whereas the WWW chain waits for the words
            // reply.
            isLogin = true;
            
            JsonData jdcontent = jd["content"];
            uid = (string)jdcontent["uid"];
            PlayerPrefs.SetString("UID", uid);
            Debug.Log("uid----------" + uid);
            GlobalVar.UserID.id = uid;

            var ownZTUrl = GlobalVar.UserID.serverURL + "ownZt";
            HTTPRequest ziTieRequest = new HTTPRequest(new Uri(ownZTUrl), HTTPMethods.Post, OnZiTieRequestFinished);
            ziTieRequest.AddField("uid", uid);
            ziTieRequest.Send();

        }
        else if (msg == "请输入有效的手机号")
        {
            MobileNativePopups.OpenAlertDialog("手机号错误", "请重新输入", "OK", () => { });
        }
        else if (msg == "验证码不正确")
        {
            MobileNativePopups.OpenAlertDialog("验证码不正确", "请重新输入", "OK", () => { });
        }

    }

    /// <summary>
    /// Copybook lists are cleared only on success here, so a failed reply leaves the previous lists
    /// in place.
    /// </summary>
    private void OnZiTieRequestFinished(HTTPRequest ziTieRequest, HTTPResponse ziTieResponse)
    {
        if (ziTieResponse == null)
        {
            return;
        }
        Debug.Log("请求用户拥有的字帖的返回内容" + ziTieResponse.DataAsText);

        JsonData jd = JsonMapper.ToObject(ziTieResponse.DataAsText);

        msg = (string)jd["msg"];
        if (msg == "请求成功")
        {
            JsonData jdlist = jd["content"]["list"];
            GlobalVar.UserID.idList.Clear();
            GlobalVar.UserID.imgUrlList.Clear();
            GlobalVar.UserID.titleList.Clear();
            for (int i = 0; i < jdlist.Count; i++)
            {
                GlobalVar.UserID.idList.Add((string)jdlist[i]["zt_id"]);
                GlobalVar.UserID.imgUrlList.Add((string)jdlist[i]["cover"]);
                GlobalVar.UserID.titleList.Add((string)jdlist[i]["title"]);
            }

            Debug.Log("字帖长度----------" + GlobalVar.UserID.idList.Count);
            PlayerPrefs.SetString("ziTieID", GlobalVar.UserID.idList.Count > 0 ? GlobalVar.UserID.idList[0] : string.Empty);

            string getWordsUrl = GlobalVar.UserID.serverURL + "getWords";
            HTTPRequest getWordsRequest = new HTTPRequest(new Uri(getWordsUrl), HTTPMethods.Post, OnGetWordsRequestFinished);
            // The same fallback to copybook "1" as the WWW chain when the user owns none.
            getWordsRequest.AddField("zt_id", PlayerPrefs.GetString("ziTieID") == string.Empty ? "1" : PlayerPrefs.GetString("ziTieID"));
            getWordsRequest.Send();
        }
    }

    private void OnGetWordsRequestFinished(HTTPRequest getWordsRequest, HTTPResponse getWordsResponse)
    {
        if (getWordsResponse == null)
        {
            return;
        }

        Debug.Log("请求用户拥有的第一个字帖里的字的返回内容" + getWordsResponse.DataAsText);

        JsonData jd = JsonMapper.ToObject(getWordsResponse.DataAsText);
        msg = (string)jd["msg"];
        if (msg == "请求成功")
        {
            JsonData jdlist = jd["content"]["list"];

            int listCount = jdlist.Count;
            GlobalVar.UserID.wordIdList.Clear();
            GlobalVar.UserID.wordNameList.Clear();
            GlobalVar.UserID.wordUrlList.Clear();

            for (int i = 0; i < listCount; i++)
            {
                GlobalVar.UserID.wordIdList.Add((string)jdlist[i]["word_id"]);
                GlobalVar.UserID.wordNameList.Add((string)jdlist[i]["wname"]);
                GlobalVar.UserID.wordUrlList.Add((string)jdlist[i]["image_url"]);
            }
            Debug.Log("多少个字----------" + GlobalVar.UserID.wordNameList.Count);

            // Requests page "1" of all writings before the user's own writings; the WWW chain has
            // no such step.
            string appreUrl = GlobalVar.UserID.serverURL + "getAllWritings";
            HTTPRequest appreRequest = new HTTPRequest(new Uri(appreUrl), HTTPMethods.Post, onAppreRequestFinished);
            appreRequest.AddField("p", "1");
            appreRequest.Send();
        }

    }

    private void onAppreRequestFinished(HTTPRequest appreRequest, HTTPResponse appreResponse)
    {
        if (appreResponse == null)
        {
            return;
        }
        Debug.Log("请求所有的赏析的返回内容" + appreResponse.DataAsText);

        JsonData jd = JsonMapper.ToObject(appreResponse.DataAsText);
        msg = (string)jd["msg"];
        if (msg == "请求成功")
        {
            // The appreciation id and image lists are filled in step, one entry per writing on the
            // first page.
            GlobalVar.UserID.appreIdLIst.Clear();
            GlobalVar.UserID.appreImgUrlList.Clear();

            JsonData jdlist = jd["content"]["list"];

            GlobalVar.UserID.appreIdLIst.Clear();
            GlobalVar.UserID.appreImgUrlList.Clear();

            for (int i = 0; i < jdlist.Count; i++)
            {
                GlobalVar.UserID.appreIdLIst.Add((string)jdlist[i]["writing_id"]);
                GlobalVar.UserID.appreImgUrlList.Add((string)jdlist[i]["image_url"]);
            }

            // Takes the uid from PlayerPrefs, which OnLoginRequestFinished has just written.
            getWritingsUrl = GlobalVar.UserID.serverURL + "getWritings&uid=" + PlayerPrefs.GetString("UID");
            // This constructor has no method argument, so the request is sent as a GET, like the
            // WWW writings request.
            HTTPRequest getWritingsRequest = new HTTPRequest(new Uri(getWritingsUrl), onWorksRequestFinished);
            getWritingsRequest.Send();

        }

    }

    private void onWorksRequestFinished(HTTPRequest getWritingsRequest, HTTPResponse getWritingsResponse)
    {
        if (getWritingsResponse == null)
        {
            return;
        }
        Debug.Log("请求用户上传的赏析的返回内容" + getWritingsResponse.DataAsText);
        JsonData jd = JsonMapper.ToObject(getWritingsResponse.DataAsText);
        msg = (string)jd["msg"];

        if (msg == "请求成功")
        {
            JsonData jdlist = jd["content"]["list"];
            GlobalVar.UserID.upLoadIdList.Clear();
            GlobalVar.UserID.likesCountList.Clear();
            GlobalVar.UserID.upLoadUrlList.Clear();
            GlobalVar.UserID.likesStatusList.Clear();

            for (int i = 0; i < jdlist.Count; i++)
            {
                GlobalVar.UserID.upLoadIdList.Add((string)jdlist[i]["writing_id"]);
                GlobalVar.UserID.likesCountList.Add((string)jdlist[i]["likes"]);
                GlobalVar.UserID.upLoadUrlList.Add((string)jdlist[i]["image_url"]);
                GlobalVar.UserID.likesStatusList.Add((string)jdlist[i]["like_status"]);
            }

            print(isLogin);
            // Here the panel switch happens only when the writings reply reports success;
            // otherwise the login panel stays open.
            if (isLogin)
            {
                RegBtn.enabled = true;
                RegBtnText.text = "获取验证码";
                countTimes = 60;
                passWord.GetComponent<InputField>().text = string.Empty;
                PanelLogin.SetActive(false);
                PanelScan.SetActive(true);
            }


        }
    }

}
