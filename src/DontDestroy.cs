/*
 * Keeps one music object alive across scene loads, plays a clip for build indices 2 to 4, and
 * quits on Escape.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.UI;


public class DontDestroy : MonoBehaviour
{
    public AudioClip[] levelSounds;
    public AudioSource Audio2;  
    void Awake()
    {
        // More than one tagged object means a copy already exists, so this one is removed.
        if(GameObject.FindGameObjectsWithTag("Music").Length > 1)
        {
            Destroy(gameObject);
        }
        DontDestroyOnLoad(gameObject);
    }

    public void PlayLevelSound()
    {
        if(SceneManager.GetActiveScene().buildIndex > 1)
        {
            if(SceneManager.GetActiveScene().buildIndex < 5)
            {
                // Build index 3, for example, plays levelSounds[1].
                Audio2.PlayOneShot(levelSounds[SceneManager.GetActiveScene().buildIndex - 2]);
            }
        }
    }

    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }

    }
}
