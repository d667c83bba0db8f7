// The example host: sets the app's server address from a setting, builds the scene, runs the
// frames about 30 a second, and reads the user's commands from standard input.
using System;
using System.Threading;
using UnityEngine;

GlobalVar.UserID.serverURL = Environment.GetEnvironmentVariable("APP_SERVER_URL")
    ?? "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("SERVER_PORT") ?? "8765") + "/api.php?a=";
// The recognizer's reference pictures ship with the example.
if (Environment.GetEnvironmentVariable("APP_CHARREF") == null)
    Environment.SetEnvironmentVariable("APP_CHARREF", System.IO.Path.Combine(AppContext.BaseDirectory, "data", "charref"));
var host = new Host();
bool quit = false;
new Thread(() =>
{
    string line;
    while (!quit && (line = Console.ReadLine()) != null)
    {
        var cmd = line.Trim();
        if (cmd == "quit") break;
        if (cmd.StartsWith("wait ")) { Thread.Sleep((int)(double.Parse(cmd.Substring(5)) * 1000)); continue; }
        if (cmd != "") Player.Post(() => { Console.WriteLine("> " + cmd); Console.WriteLine(host.Do(cmd)); });
    }
    Player.Post(() => quit = true);
}) { IsBackground = true }.Start();
while (!quit) { Player.Tick(); Thread.Sleep(33); }
