using UnityEngine;

namespace NativeDialogModes {
    public enum eModes {
        WEBVIEW_DIALOG_MODE, //will use system WebView
        FAST_APP_SWITCH_SHARE_DIALOG //will try to switch to FB App or show WebView Dialog
    }
}
