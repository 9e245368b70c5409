/*
 * Static fields hold app-wide flags and an initially empty invited-user list.
 */
using UnityEngine;

public class ApplicationState {
    public static bool useAugmentation = false;
    public static string[] invitedFacebookUsers = new string[0];
    public static bool firstLaunch = false;
}
