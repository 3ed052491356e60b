/*
 * Replaces the open scenes with the scene whose name is passed in.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadLevel : MonoBehaviour {

	public void LevelLoad(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
    }
}
