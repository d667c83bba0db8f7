// The host's part of Unity's player: turns typed lines into the user's taps and typing, and
// prints what the screen shows. Commands: type <field> <text>, tap <button>, dialog <label>,
// show, camera <file>, picture <file>, wait <seconds>, quit.
using System;
using System.IO;
using System.Linq;
using System.Text;
using RenbeVik.InfinityScrollView;
using TheNextFlow.UnityPlugins;
using UnityEngine;
using UnityEngine.UI;

public class Host
{
    /// <summary>
    /// Building the scene in the constructor means every command sent to Do finds the objects
    /// already created and active.
    /// </summary>
    public Host() { Scene.Build(); }

    // Runs one command on the frame loop's thread; returns what it prints.
    public string Do(string line)
    {
        // Splitting into at most two parts keeps the rest whole, so "type userName a b" gives
        // parts "type" and "userName a b", and the field then gets "a b".
        var parts = line.Trim().Split(' ', 2);
        var rest = parts.Length > 1 ? parts[1].Trim() : "";
        switch (parts[0])
        {
            case "type":
                {
                    var p = rest.Split(' ', 2);
                    var field = GameObject.Find(p[0])?.GetComponent<InputField>();
                    if (field == null) return "no input field " + p[0];
                    // With no text after the field name the field is cleared, so "type passWord"
                    // sets it to "".
                    field.text = p.Length > 1 ? p[1] : "";
                    return "typed into " + p[0];
                }
            case "tap":
                {
                    var button = GameObject.Find(rest)?.GetComponent<Button>();
                    if (button == null) return "no button " + rest + " on screen";
                    // A button whose component is disabled refuses the tap, matching what Show
                    // prints as "[button, disabled]".
                    if (!button.enabled) return rest + " is disabled";
                    // Runs the persistent listeners that Scene added to this button, in the order
                    // they were added.
                    button.onClick.Invoke();
                    return "tapped " + rest;
                }
            case "dialog":
                // Only the newest open dialog is searched for the label; its callback is posted,
                // so it runs on a later frame tick, not before this reply.
                return MobileNativePopups.Answer(rest) ? "answered " + rest : "no open dialog has " + rest;
            case "camera":
                // Nothing is loaded now; the file is read when the app next takes a photo or shows
                // the camera.
                WebCamTexture.PictureFile = rest;
                return "camera shows " + rest;
            case "picture":
                {
                    var tex = new Texture2D(2, 2);
                    // The 2x2 size is replaced by the image's own size when LoadImage succeeds; a
                    // missing file is checked first so ReadAllBytes is never called on it.
                    if (!File.Exists(rest) || !tex.LoadImage(File.ReadAllBytes(rest))) return "no picture " + rest;
                    // The picture goes to the scene's DecodeByStaticPic; tapping BtnDecodePicture
                    // then decodes it.
                    UnityEngine.Object.FindObjectOfType<DecodeByStaticPic>().targetTex = tex;
                    return "still picture " + rest;
                }
            case "show":
                return Show();
        }
        // An unknown or empty command gets this usage line; wait and quit are handled by the input
        // loop in Program before they reach Do.
        return "commands: type <field> <text>, tap <button>, dialog <label>, show, camera <file>, picture <file>, wait <seconds>, quit";
    }

    // The active objects with their texts, inputs, buttons, pictures, sub-panel states and lists.
    public static string Show()
    {
        var sb = new StringBuilder();
        // Inactive roots are skipped here and inactive children in the recursion, so hidden panels
        // and their contents don't appear at all.
        foreach (var root in UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects().Where(g => g.activeSelf)) Show(root, 0, sb);
        // Unanswered dialogs follow the object tree, oldest first.
        foreach (var d in MobileNativePopups.Open) sb.AppendLine("dialog: " + d.title + " | " + d.message + " | " + string.Join(" / ", d.buttons));
        return sb.ToString().TrimEnd();
    }

    static void Show(GameObject go, int depth, StringBuilder sb)
    {
        var info = new StringBuilder();
        if (go.GetComponent<Text>() is Text t) info.Append(" \"" + t.text + "\"");
        if (go.GetComponent<InputField>() is InputField f) info.Append(" [input \"" + f.text + "\"]");
        // Scene's Btn names a button's label child after the button plus "Text"; its text is
        // printed on the button's line and the child itself is skipped below.
        var label = go.transform.Find(go.name + "Text")?.GetComponent<Text>();
        if (go.GetComponent<Button>() is Button b) info.Append((label ? " \"" + label.text + "\"" : "") + (b.enabled ? " [button]" : " [button, disabled]"));
        // Every button carries an Image, so a button's image is printed only when it has a sprite;
        // other images print even without one.
        if (go.GetComponent<Image>() is Image i && (i.sprite != null || go.GetComponent<Button>() == null)) info.Append(Picture(i.sprite ? i.sprite.texture : null));
        if (go.GetComponent<RawImage>() is RawImage r) info.Append(Picture(r.texture));
        // Any Animator counts as open when either of the two panel bools is set.
        if (go.GetComponent<Animator>() is Animator a) info.Append(a.GetBool("MSubPanelOn") || a.GetBool("LeftPanelOn") ? " (open)" : " (closed)");
        if (go.GetComponent<InfinityScrollView>() is InfinityScrollView v) info.Append(" [list, " + v.Items.Count + " rows]");
        // Each level of depth indents two spaces.
        sb.AppendLine(new string(' ', depth * 2) + go.name + info);
        foreach (Transform c in go.transform) if (c.gameObject.activeSelf && c != label?.transform) Show(c.gameObject, depth + 1, sb);
    }

    static string Picture(Texture tex) { return tex == null ? " (no picture)" : " (picture " + tex.width + "x" + tex.height + ")"; }
}
