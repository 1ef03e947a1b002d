/*
 * Returns play to the scene named "Menu" whenever RestartGame is invoked.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CreditsScript : MonoBehaviour
{
    public void RestartGame()
    {
        SceneManager.LoadScene("Menu");
    }
}
