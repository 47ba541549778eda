/*
 * Keeps one persistent escape menu across scenes. Escape toggles the back-to-main panel outside
 * the MainMenu scene, and BackToMain shuts down networking and returns there.
 */
using Unity.Netcode;
using UnityEngine;
using UnityEngine.SceneManagement;

public class EscMenu : MonoBehaviour
{
    public GameObject backToMain;

    private void Awake()
    {
        // More than one tagged object means an earlier menu already persists, so this copy removes
        // itself.
        if (GameObject.FindGameObjectsWithTag("Esc").Length > 1)
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if(SceneManager.GetActiveScene().name!= "MainMenu")
            {
                backToMain.SetActive(!backToMain.activeSelf);
            }
        }
            
    }

    public void BackToMain()
    {
        // Networking stops before the scene loads.
        NetworkManager.Singleton.Shutdown();
        backToMain.SetActive(false);
        SceneManager.LoadScene("MainMenu");
    }

}
