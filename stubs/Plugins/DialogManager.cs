// Stands in for the native dialogs plugin (DialogManager): a dialog prints its message through the
// player, and the player's `answer yes|no` calls the dialog's handler.
using System;
using System.Collections.Generic;
using UnityEngine;

public class DialogManager
{
    static DialogManager instance;
    readonly Queue<Action<bool>> waiting = new Queue<Action<bool>>();

    public static DialogManager Instance
    {
        get
        {
            if (instance == null) { instance = new DialogManager(); Player.onAnswer += instance.Answer; }
            return instance;
        }
    }

    void Answer(bool yes)
    {
        if (waiting.Count == 0) return;
        var handler = waiting.Dequeue();
        if (handler != null) handler(yes);
    }

    void Show(string message, string buttons, Action<bool> handler)
    {
        Player.Out.WriteLine("[dialog] " + message + " (" + buttons + ")");
        waiting.Enqueue(handler);
    }

    /// One-button dialog.
    public void ShowSubmitDialog(string message, Action<bool> handler) { Show(message, "answer yes", handler); }

    /// Yes/no dialog.
    public void ShowSelectDialog(string message, Action<bool> handler) { Show(message, "answer yes|no", handler); }
}
