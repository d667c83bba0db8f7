using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using TheNextFlow.UnityPlugins;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The app as the example starts it, against a fresh server stand-in, with its own PlayerPrefs file.</summary>
public sealed class App : IDisposable
{
    readonly WebApplication server;
    readonly StringWriter output = new StringWriter();
    public readonly Host Host;

    public App(string uid = null)
    {
        Player.Reset();
        MobileNativePopups.Open.Clear();
        AndroidNativePopups.Toasts.Clear();
        Console.SetOut(TextWriter.Synchronized(output));
        Environment.SetEnvironmentVariable("APP_PLAYERPREFS", Path.GetTempFileName());
        Environment.SetEnvironmentVariable("APP_CHARREF", Data("charref"));
        WebCamTexture.PictureFile = "";
        if (uid != null) PlayerPrefs.SetString("UID", uid);
        server = ApiServer.Start(0);
        GlobalVar.UserID.serverURL = server.Urls.First() + "/api.php?a=";
        Host = new Host();
    }

    // As a user would: waits until the button or field named is on screen, then taps or types.
    public string Do(string line)
    {
        var target = line.Split(' ')[0] == "tap" ? line.Substring(4) : line.Split(' ')[0] == "type" ? line.Split(' ')[1] : null;
        if (target != null && Shows(target)) Player.Tick();
        return Host.Do(line);
    }
    // A picture the example ships in example/data.
    public static string Data(string name) { return Path.Combine(AppContext.BaseDirectory, "data", name); }
    public bool Until(Func<bool> done, double seconds = 10) { return Player.RunUntil(done, seconds); }
    public bool Shows(string name) { return Until(() => GameObject.Find(name) != null); }
    public string Text(string name) { return GameObject.Find(name).GetComponent<Text>().text; }
    public bool Dialog(string title) { return Until(() => MobileNativePopups.Open.Any(d => d.title == title)); }
    public string SmsCode() { Logged("verification code"); return Regex.Match(output.ToString(), @"verification code (\d+)").Groups[1].Value; }

    // The network fails from here on: requests get no response.
    public void StopServer() { server.StopAsync().Wait(); }
    public bool Logged(string text, double seconds = 10) { return Until(() => output.ToString().Contains(text), seconds); }

    public void Dispose() { Player.Reset(); server.StopAsync().Wait(); }
}
