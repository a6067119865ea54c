/*
 * Loads the named scene through Unity's SceneManager, replacing the current one.
 */
using UnityEngine;
using UnityEngine.SceneManagement;



public class SceneOperator : MonoBehaviour {

    public static void GotoScene(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
    }
}
