/*
 * Closes this window and pops it from openedWindows, on its button or on Escape when it is
 * topmost.
 */
using UnityEngine;

public class WinEmpty : BaseWindow {
    private void btnCloseClick(BaseButton btn) {
        Destroy(gameObject);
        MenuController.runtime.openedWindows.Pop();
    }

    void Update () {
        if (Input.GetKeyDown(KeyCode.Escape) && MenuController.runtime.openedWindows.Peek() == transform) {
            btnCloseClick(null);
        }
    }
}
