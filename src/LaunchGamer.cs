/*
 * Loads the scene at build index 2 each frame the M key is pressed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


public class LaunchGamer : MonoBehaviour
{

    public void LoadGame()
    {
    }

    void Update()
    {
        if (Input.GetKeyDown("m"))
        {
            SceneManager.LoadScene(2);

        }
    }
}
