// Stand-in for the iOS store plugin's native pop-ups (IOSNativePopUpManager): no dialog is
// shown; the message is logged.
using UnityEngine;

public class IOSNativePopUpManager
{
    public static void showMessage(string _title, string _message)
    {
        Debug.Log("[IOSNativePopUp] " + _title + ": " + _message);
    }
}
