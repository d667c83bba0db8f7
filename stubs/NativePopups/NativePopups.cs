// Stand-in for the native popups plug-in (TheNextFlow.UnityPlugins): an alert dialog prints its
// title, message and buttons and stays open until the user answers it (Answer, the example's
// dialog command); the button's callback then runs on the frame loop. A toast prints. Not the plug-in.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TheNextFlow.UnityPlugins
{
    public static class MobileNativePopups
    {
        public class Dialog
        {
            public string title, message;
            public string[] buttons;
            internal Action[] actions;
        }

        /// <summary>Dialogs not yet answered, the newest last (host API).</summary>
        public static readonly List<Dialog> Open = new List<Dialog>();

        public static void OpenAlertDialog(string title, string message, string cancel, Action onCancel)
        {
            Show(new Dialog { title = title, message = message, buttons = new[] { cancel }, actions = new[] { onCancel } });
        }

        public static void OpenAlertDialog(string title, string message, string accept, string cancel, Action onAccept, Action onCancel)
        {
            Show(new Dialog { title = title, message = message, buttons = new[] { accept, cancel }, actions = new[] { onAccept, onCancel } });
        }

        static void Show(Dialog d)
        {
            Open.Add(d);
            Debug.Log("[dialog] " + d.title + " | " + d.message + " | buttons: " + string.Join(" / ", d.buttons));
        }

        /// <summary>Presses a button of the newest open dialog (host API). False when none has that label.</summary>
        public static bool Answer(string label)
        {
            var d = Open.LastOrDefault();
            int i = d == null ? -1 : Array.IndexOf(d.buttons, label);
            if (i < 0) return false;
            Open.Remove(d);
            var a = d.actions[i];
            if (a != null) Player.Post(a);
            return true;
        }
    }

    public static class AndroidNativePopups
    {
        public enum ToastDuration { Short, Long }
        public static readonly List<string> Toasts = new List<string>();
        public static void OpenToast(string message, ToastDuration duration)
        {
            Toasts.Add(message);
            Debug.Log("[toast] " + message);
        }
    }
}
