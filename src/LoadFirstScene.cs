/*
 * Waits half a second after start, initialises ads, then loads the scene at build index 1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class loadFirstScene : MonoBehaviour
{
    private void Start()
    {
        Invoke("loadScene", 0.5f);
    }

    private void loadScene()
    {
        AdsWrapper.Initialize();
        SceneManager.LoadScene(1);
    }
}
