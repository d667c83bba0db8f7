// Stand-in for the in-app browser plug-in: OpenURL prints the page title and URL, fetches the page
// and prints its text (tags stripped) on the frame loop. Not the plug-in.
using System.Net;
using System.Text.RegularExpressions;
using UnityEngine;

public static class InAppBrowser
{
    public class DisplayOptions
    {
        public bool displayURLAsPageTitle;
        public string backButtonText, pageTitle, barBackgroundColor, textColor;
    }

    /// <summary>The last page opened: title, URL and text once fetched (host API).</summary>
    public static string LastTitle, LastURL, LastText;

    public static void OpenURL(string url, DisplayOptions options)
    {
        LastTitle = options.displayURLAsPageTitle ? url : options.pageTitle;
        LastURL = url;
        LastText = null;
        Debug.Log("[browser] " + LastTitle + " <" + url + ">");
        WWW.client.GetAsync(url).ContinueWith(t =>
        {
            var text = t.IsFaulted ? "(page failed: " + t.Exception.GetBaseException().Message + ")"
                : WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(t.Result.Content.ReadAsStringAsync().Result, "<[^>]+>", " "), @"\s+", " ").Trim());
            Player.Post(() => { LastText = text; Debug.Log("[browser page] " + text); });
        });
    }
}
