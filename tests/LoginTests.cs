/*
 * The tests drive the app through App, which runs one session per using block; it is built with no
 * argument or with a UID, and is disposed before the next session starts. Do sends text commands
 * ("tap", "type", "dialog") and returns a reply string. Until polls a condition, and Shows,
 * Dialog, Text and Logged read the resulting screen, alerts and log. Results are checked through
 * GameObject.Find, PlayerPrefs, GlobalVar.UserID and the plugin stubs' recorded toasts and browser
 * pages. The tests share this static state, so they run one at a time under the assembly-wide
 * xUnit CollectionBehavior setting.
 */
using System;
using System.Linq;
using TheNextFlow.UnityPlugins;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LoginTests
{
    // Job 1: no stored UID shows the login panel; a stored one runs CheckLogin's chain.
    [Fact]
    public void StartShowsLoginOrRunsTheChainForAStoredUid()
    {
        // With no UID argument, the app should stop at the login panel and never reach the scan
        // panel.
        using (var app = new App())
        {
            Assert.True(app.Shows("PanelLogin"));
            Assert.Null(GameObject.Find("PanelScan"));
        }
        using (var app = new App("1"))
        {
            // CheckLogin's chain does not finish while the app is being constructed, so the test
            // polls with Until instead of calling Find once.
            Assert.True(app.Until(() => GameObject.Find("PanelScan") && GameObject.Find("PanelBottom")));
            Assert.Null(GameObject.Find("PanelLogin"));
            Assert.Equal(new[] { "1" }, GlobalVar.UserID.idList);
            Assert.Equal(new[] { "永", "一", "人", "大" }, GlobalVar.UserID.wordNameList);
            Assert.Equal(3, GlobalVar.UserID.appreIdLIst.Count);
            Assert.Equal(new[] { "1", "3" }, GlobalVar.UserID.upLoadIdList);
        }
        using (var app = new App("1"))
        {
            // Once the server is gone, the chain's requests fail; the check passes only if no
            // "Exception:" line is logged within the window set by the second argument.
            app.StopServer();
            Assert.False(app.Logged("Exception:", 3));
        }
    }

    [Fact]
    public void OfflineStartShowsTheAlert()
    {
        // The variable is set before App is constructed so that startup sees it. The finally block
        // clears it, otherwise later tests would start offline.
        Environment.SetEnvironmentVariable("APP_OFFLINE", "1");
        try { using (var app = new App()) Assert.True(app.Dialog("本应用需联网使用")); }
        finally { Environment.SetEnvironmentVariable("APP_OFFLINE", null); }
    }

    // Jobs 2 and 3 by WWW and by BestHTTP: the code is sent, the button counts down, the cookie carries the session;
    // a new number (uid 3) owns no copybook and still reaches the scan panel.
    [Theory]
    [InlineData("RegBtn", "LoginBtn", "13800000000", "1")]
    [InlineData("BestRegBtn", "BestLoginBtn", "13800000000", "1")]
    [InlineData("RegBtn", "LoginBtn", "13900000001", "3")]
    [InlineData("BestRegBtn", "BestLoginBtn", "13900000001", "3")]
    public void SmsCodeAndLogin(string regButton, string loginButton, string tel, string uid)
    {
        using (var app = new App())
        {
            app.Do("tap BtnPhoneLogin");
            app.Do("type userName " + tel);
            app.Do("tap " + regButton);
            Assert.True(app.Dialog("发送验证码"));
            Assert.EndsWith("S后重试", app.Text("RegBtnText"));
            // The test taps RegBtn here even in the BestHTTP cases, so the countdown must disable
            // that button whichever send button was used.
            Assert.Equal("RegBtn is disabled", app.Do("tap RegBtn"));
            // SmsCode returns the code the server issued for this number, so this login is the
            // valid one.
            app.Do("type passWord " + app.SmsCode());
            app.Do("tap " + loginButton);
            Assert.True(app.Shows("PanelScan"));
            Assert.Equal(uid, PlayerPrefs.GetString("UID"));
            // Uid 3 owns no copybook, so idList is empty, yet wordIdList is still filled with four
            // entries.
            Assert.Equal(uid == "1" ? new[] { "1" } : new string[0], GlobalVar.UserID.idList);
            Assert.Equal(4, GlobalVar.UserID.wordIdList.Count);
        }
    }

    [Fact]
    public void SmsErrors()
    {
        using (var app = new App())
        {
            app.Do("tap BtnPhoneLogin");
            app.Do("tap BestRegBtn");
            Assert.True(app.Dialog("手机号不能为空"));
            app.Do("type userName 13800000000");
            app.Do("tap BestRegBtn");
            Assert.True(app.Dialog("发送验证码"));
            // The leading "x" makes the code wrong while still leaving the field non-empty.
            app.Do("type passWord x" + app.SmsCode());
            app.Do("tap BestLoginBtn");
            Assert.True(app.Dialog("验证码不正确"));
            // "123" fails the phone-number check on the WWW path before any request is sent.
            app.Do("type userName 123");
            app.Do("tap LoginBtn");
            Assert.True(app.Dialog("手机号错误"));
            Assert.Null(GameObject.Find("PanelScan"));
            // A login with no server running must fail without logging an exception.
            app.StopServer();
            app.Do("tap BestLoginBtn");
            Assert.False(app.Logged("Exception:", 3));
        }
    }

    // Job 4: user name and password.
    [Fact]
    public void PhoneLoginWithUserNameAndPassword()
    {
        using (var app = new App())
        {
            app.Do("tap BtnPhoneLogin");
            Assert.True(app.Shows("phoneLoginPanel"));
            // Both fields are still empty here, so the app must refuse before contacting the
            // server.
            app.Do("tap SubLoginBtn");
            Assert.True(app.Dialog("用户名和密码不能为空"));
            app.Do("type userName calligrapher");
            app.Do("type passWord wrong");
            app.Do("tap SubLoginBtn");
            Assert.True(app.Dialog("用户名或密码不正确"));
            app.Do("type passWord 123456");
            app.Do("tap SubLoginBtn");
            Assert.True(app.Shows("PanelScan"));
            Assert.Equal("1", PlayerPrefs.GetString("UID"));
            app.Do("tap BtnBackToLogin");
            Assert.Null(GameObject.Find("phoneLoginPanel"));
        }
    }

    // Job 14: the nickname is fetched and changed; sub-panels switch; about opens its page.
    [Fact]
    public void MinePanel()
    {
        using (var app = new App("1"))
        {
            Assert.True(app.Shows("PanelBottom"));
            app.Do("tap BtnMine");
            Assert.True(app.Until(() => app.Text("nicheng") == "墨客"));
            app.Do("tap BtnWorks");
            // The works sub-panel opens by setting this Animator flag rather than by being
            // created.
            Assert.True(GameObject.Find("subPanelworks").GetComponent<Animator>().GetBool("MSubPanelOn"));
            app.Do("tap BtnEditName");
            app.Do("type changeNicheng 新名字");
            app.Do("tap BtnSaveName");
            Assert.True(app.Until(() => AndroidNativePopups.Toasts.Contains("修改成功")));
            // After a successful save, the edit sub-panel is removed.
            Assert.Null(GameObject.Find("subPanelUser"));
            app.Do("tap BtnAbout");
            Assert.True(app.Until(() => InAppBrowser.LastText != null && InAppBrowser.LastTitle == "关于我们"));
            // Leaving the panel and coming back makes the app fetch the nickname again, which
            // shows that the change was stored on the server.
            app.Do("tap BtnScan");
            app.Do("tap BtnMine");
            Assert.True(app.Until(() => app.Text("nicheng") == "新名字"));
        }
    }

    // Job 15: log out asks first; 取消 keeps everything, 确认 clears and shows the login panel.
    [Fact]
    public void LogOut()
    {
        using (var app = new App("1"))
        {
            Assert.True(app.Until(() => GameObject.Find("PanelScan")));
            app.Do("tap BtnMine");
            app.Do("tap BtnExit");
            // The dialog command answers the confirm prompt and echoes the chosen button.
            Assert.Equal("answered 取消", app.Do("dialog 取消"));
            // The condition is never true, so this is simply a 0.3 wait that gives a wrong
            // reaction to 取消 time to show up. Its result is ignored.
            app.Until(() => false, 0.3);
            Assert.Equal("1", PlayerPrefs.GetString("UID"));
            app.Do("tap BtnExit");
            app.Do("dialog 确认");
            Assert.True(app.Shows("PanelLogin"));
            // Confirming logout must delete the UID key itself, not just empty it, and must clear
            // the cached copybook list.
            Assert.False(PlayerPrefs.HasKey("UID"));
            Assert.Empty(GlobalVar.UserID.idList);
            Assert.Null(GameObject.Find("PanelMine"));
        }
    }
}
