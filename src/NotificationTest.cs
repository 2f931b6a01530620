/*
 * Draws an on-screen debug menu of buttons for resource loading and local notifications. Both
 * notification buttons use id 100001 with a one-second delay. The Update path first cancels that
 * id and waits three seconds before scheduling it again.
 */
using DalriVex.Center;
using System;
using System.Collections;
using UnityEngine;

public class NotificationTest: MonoBehaviour
{
    private void Start()
    {

    }

    private void Update()
    {

    }

    void OnGUI()
    {
        // The width and each button height scale with screen height, so the menu keeps its
        // proportions across resolutions.
        GUILayout.BeginVertical(GUILayout.Width(Screen.height * 0.3f));

        if (GUILayout.Button("LoadAll", GUILayout.Height(Screen.height * 0.1f)))
        {
            UnityEngine.Object[] data = Resources.LoadAll(string.Empty);
            foreach (var item in data)
            {

            }
        }

        if (GUILayout.Button("UnloadUnusedAssets", GUILayout.Height(Screen.height * 0.1f)))
        {
            Resources.UnloadUnusedAssets();
        }
        {
            var delay = new TimeSpan(0, 0, 1);
            if (GUILayout.Button("Update", GUILayout.Height(Screen.height * 0.1f)))
            {
                StartCoroutine(Notification());
            }
            if (GUILayout.Button("Send only", GUILayout.Height(Screen.height * 0.1f)))
            {
                SGNotification.SendNotification(100001, delay, "qweasd", "asdzxc", Color.white, true, true, true, string.Empty);
            }

            // Still runs on every OnGUI call despite the inner block, closing the BeginVertical
            // above.
            GUILayout.EndVertical();
        }
    }

    IEnumerator Notification()
    {
        // Cancels id 100001 first, then waits three seconds of scaled game time before sending it
        // again with the same contents.
        SGNotification.CancelNotification(100001);
        yield return new WaitForSeconds(3);

        var delay = new TimeSpan(0, 0, 1);
        SGNotification.SendNotification(100001, delay, "qweasd", "asdzxc", Color.white, true, true, true, string.Empty);
    }
}
