/*
 * Draws three buttons that load the scenes at build index 1, 2 and 3.
 */
using UnityEngine;

public class DummySceneLoader : MonoBehaviour {

    void OnGUI()
    {
        // The else-if chain acts on at most one click per OnGUI pass.
        if (GUI.Button(new Rect(10,10,100,30), "Scene 1"))
        {
            Application.LoadLevel(1);
        }
        else if (GUI.Button(new Rect(10, 70, 100, 30), "Scene 2"))
        {
            Application.LoadLevel(2);
        }
        else if (GUI.Button(new Rect(10, 130, 100, 30), "Scene 3"))
        {
            Application.LoadLevel(3);
        }
    }
}
