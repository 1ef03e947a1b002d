/*
 * Drives a jumping spring: while it is grounded, right, left or up keys start a delayed jump
 * coroutine, and ground collisions report landing. Two flags coordinate this: ground allows a jump
 * to start, and jump blocks new jumps until the coroutine has applied its impulse. The coroutine
 * clears ground itself, and landing effects play only for a ground contact that arrives after the
 * jump has finished. R reloads the current scene at any time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SpringScript : MonoBehaviour
{
    public bool ground, jump;
    public GameObject springCollider, springEffect;
    public AudioSource springAudio;
    public AudioClip jumpSound, landSound;
    public Animator animator;
    public Rigidbody2D rigidBody;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    /// <summary>
    /// The quarter-second wait lets the jump animation wind up before the impulse. Both forces are
    /// scaled by fixedDeltaTime, so if it is 0.02, Jump(45, 150) applies an impulse of (0.9, 3).
    /// </summary>
    IEnumerator Jump(int sideForce, float upForce)
    {
        animator.SetBool("Jump", true);
        yield return new WaitForSeconds(.25f);
        springAudio.PlayOneShot(jumpSound);
        springCollider.SetActive(true);
        // Cleared here so that once jump is reset below, no new jump can start until a ground
        // collision sets ground again.
        ground = false;
        rigidBody.AddForce(new Vector2(Time.fixedDeltaTime * sideForce, Time.fixedDeltaTime * upForce), ForceMode2D.Impulse);
        jump = false;
    }

    // Update is called once per frame
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.R))
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        }

        if (ground)
        {
            if (Input.GetKeyDown(KeyCode.D) || Input.GetKeyDown(KeyCode.RightArrow))
            {
                if (!jump)
                {
                    // Setting jump before the coroutine starts means only the first of several
                    // keys pressed in one frame launches a jump.
                    jump = true;
                    StartCoroutine(Jump(45, 150));
                }
            }

            if (Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.LeftArrow))
            {
                if (!jump)
                {
                    jump = true;
                    StartCoroutine(Jump(-45, 150));
                }
            }

            if (Input.GetKeyDown(KeyCode.W) || Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.Space))
            {
                if (!jump)
                {
                    jump = true;
                    StartCoroutine(Jump(0, 225));
                }
            }
        }
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if(collision.gameObject.tag == "Ground" && ground == false)
        {
            ground = true;
            // A ground hit during the wind-up, while jump is still true, sets ground but plays no
            // landing effects.
            if(!jump)
            {
                springCollider.SetActive(false);
                animator.SetBool("Jump", false);
                animator.SetTrigger("Land");
                springAudio.PlayOneShot(landSound);
            }
        }
    }

    void OnCollisionExit2D(Collision2D collision)
    {
        if (collision.gameObject.tag == "Ground" && ground == true)
        {
            ground = false;
        }
    }
}
