/*
 * Draws this object's anchored position (when it has a RectTransform), world and local positions
 * and world and local Euler rotations as large red labels on every GUI pass.
 */
using UnityEngine;

public class DebugTransform : MonoBehaviour
{
    Transform saveTr;
    public bool down;

    void Awake()
    {
        saveTr = GetComponent<Transform>();
    }

    void OnGUI()
    {
        GUILayout.BeginVertical();
        // Pushes the labels 700 pixels down from the top; setting down adds 500 pixels more.
        GUILayout.Space(700);

        if (down)
            GUILayout.Space(500);

        if (GetComponent<RectTransform>())
            GUILayout.Label("<size=50><color=red>" + GetComponent<RectTransform>().anchoredPosition + "</color></size>");
        GUILayout.Label("<size=50><color=red>" + transform.position + "</color></size>");
        GUILayout.Label("<size=50><color=red>" + transform.localPosition + "</color></size>");
        GUILayout.Label("<size=50><color=red>" + transform.rotation.eulerAngles + "</color></size>");
        GUILayout.Label("<size=50><color=red>" + transform.localRotation.eulerAngles + "</color></size>");
        GUILayout.EndVertical();
    }
}
