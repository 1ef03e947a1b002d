/*
 * Plays the assigned audio source whenever this body hits anything not tagged "Player".
 */
using UnityEngine;

public class RagDollScript : MonoBehaviour
{
    public AudioSource audioSrc;

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.tag != "Player")
        {
            audioSrc.Play();
        }
    }
}
