/*
 * Drives a walking character through a level. Each frame it moves the character sideways at
 * walkForce in the current direction, records its last fast downward speed and watches for
 * failure. Collisions and triggers turn it at walls, bounce it off springs, judge landings on
 * "Death"-tagged surfaces against velocityLimit, and start either the Goal or the RagDoll
 * coroutine. The failed and goal flags keep the two endings apart: each flag is set before its
 * coroutine starts, and each coroutine checks the other's flag. After a failure, Update fades the
 * music pitch and RagDoll swaps the sprite for a thrown ragdoll, while Goal loads the next scene
 * in build order.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class FriendScript : MonoBehaviour {

	public GameObject ragDoll;
	public ParticleSystem dust;
	public GameObject dustParticle;
	
	public Rigidbody2D rigidBody;
	/// <summary>
	/// Holds the last vertical speed below -1, so after any fall it is negative and keeps that
	/// value while the character rests. Before any fall it is 0, which makes the spring and ragdoll
	/// impulses zero.
	/// </summary>
	public float velocityY;
	/// <summary>
	/// A landing with velocityY below this fails. With a limit of -10, a landing at -12 starts
	/// RagDoll, while one at -8 plays the land sound.
	/// </summary>
	public float velocityLimit;
	public float walkForce;
	
	/// <summary>
	/// Set once when a failure begins. It blocks Goal and any further RagDoll start, and it makes
	/// Update fade the music.
	/// </summary>
	private bool failed;
	public bool goal;
	/// <summary>
	/// True after touching a "Death"-tagged surface, so OnCollisionExit2D can tell walking off an
	/// edge apart from other exits.
	/// </summary>
	private bool ground;

	public AudioSource musicMan;
	public GameObject retryCard;
	public GameObject hitCard;
	public GameObject winCard;
	public TMP_Text retryText;
	public TMP_Text winText;

	public AudioSource audioSrc;
	public AudioSource fallSrc;
	public AudioClip fallSound;
	public AudioClip jumpSound;
	public AudioClip hitSound;
	public AudioClip landSound;
	public AudioClip[] levelSounds;
	public Animator animator;
	public AudioClip[] winSounds;
	public AudioClip[] loseSounds;

	void Start () 
	{
		fallSrc.Stop();
		// When no music source is assigned, it is found by tag and its pitch reset to 1, since
		// Update lowers it after a failure.
		if(!musicMan)
		{
			musicMan = GameObject.FindGameObjectWithTag("Music").GetComponent<AudioSource>();
			musicMan.pitch = 1f;
		}
	}

	public System.Collections.IEnumerator RagDoll()
	{
		if(!goal)
		{
			fallSrc.Stop();
			hitCard.SetActive(true);
			fallSrc.PlayOneShot(hitSound);
			GameObject ragDollClone = Instantiate(ragDoll, gameObject.transform.parent);
			ragDollClone.transform.position = gameObject.transform.position;
			// Throws the ragdoll up and forward in the walking direction. With velocityY -5 and a
			// fixed step of 0.02, the impulse is (25, 50) when walking right and (-25, 50) when
			// walking left.
			if(direction == 1)
			{
				ragDollClone.GetComponent<Rigidbody2D>().AddForce(new Vector2(-(velocityY * Time.fixedDeltaTime * 250), -(velocityY * Time.fixedDeltaTime * 500)), ForceMode2D.Impulse);
			} else
			{
				ragDollClone.GetComponent<Rigidbody2D>().AddForce(new Vector2(velocityY * Time.fixedDeltaTime * 250, -(velocityY * Time.fixedDeltaTime * 500)), ForceMode2D.Impulse);
			}
			gameObject.GetComponent<SpriteRenderer>().enabled = false;
			yield return new WaitForSeconds(1f);
			retryCard.SetActive(true);
			// Destroy takes effect at the end of the frame, so the lose sound and text below still
			// run.
			Destroy(gameObject);
			AudioClip clip = loseSounds[Random.Range(0,loseSounds.Length)];
			audioSrc.PlayOneShot(clip);
			// The retry text is chosen by which slot of loseSounds the random clip came from.
			if(clip == loseSounds[0])
			{
				retryText.text = "Foghorn.wav";
			} else if(clip == loseSounds[1])
			{
				retryText.text = "HAHAHAHAHAHAHAHA!";
			} else if(clip == loseSounds[2])
			{
				retryText.text = "Oops!";
			} else if(clip == loseSounds[3])
			{
				retryText.text = "Uh-uh!";
			} else if(clip == loseSounds[4])
			{
				retryText.text = "Bro?";
			} else if(clip == loseSounds[5])
			{
				retryText.text = "Oh dear!";
			} else if(clip == loseSounds[6])
			{
				retryText.text = "Oh-oh no!";
			} else if(clip == loseSounds[7])
			{
				retryText.text = "Oh dear...";
			} else if(clip == loseSounds[8])
			{
				retryText.text = "You alright?";
			}
		}
	}

	public System.Collections.IEnumerator Goal()
	{
		if(!failed)
		{
			winCard.SetActive(true);
			AudioClip clip = winSounds[Random.Range(0,winSounds.Length)];
			if(audioSrc)
			{
				audioSrc.PlayOneShot(clip);
			}
			// Only the first two clips set winText; any other clip leaves it unchanged.
			if(clip == winSounds[0])
			{
				winText.text = "Outstanding work!";
			} else if(clip == winSounds[1])
			{
				winText.text = "Nice job";
			}
			yield return new WaitForSeconds(2f);
			print("Next level!");
			if(musicMan)
			{
				musicMan.gameObject.GetComponent<DontDestroy>().PlayLevelSound();
			} 
			// Loads the scene after the current one in build order.
			SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
		}
	}

	public System.Collections.IEnumerator JumpDelay(GameObject springEffect)
	{
		yield return new WaitForSeconds(1f);
		// Hiding the effect again lets the spring accept another bounce, since the bounce code
		// skips springs whose effect is active.
		springEffect.SetActive(false);
	}

	public int direction = 1;

	void Update () 
	{
		if(direction == 1)
		{
			transform.position += new Vector3(Time.deltaTime * walkForce, 0f, 0f);
			var dustShape = dust.shape;
			dustShape.rotation = new Vector3(0f, 180f, 0f);
		} else
		{
			transform.position -= new Vector3(Time.deltaTime * walkForce, 0f, 0f);
			var dustShape = dust.shape;
			dustShape.rotation = new Vector3(0f, 0f, 0f);
		}

		if(rigidBody.velocity.y < -1)
		{
			velocityY = rigidBody.velocity.y;
		}

		// An upward speed above 8 counts as a failure.
		if(rigidBody.velocity.y > 8 && !failed)
		{
			failed = true;
			StartCoroutine(RagDoll());
		}

		if(failed && musicMan && musicMan.pitch > 0)
		{
			// Lowers the pitch by 0.005 per frame, taking it from 1 to about 0 in roughly 200
			// frames.
			musicMan.pitch -= 0.005f;
		}
	}

	void OnCollisionExit2D(Collision2D collision) 
	{
		if(collision.gameObject.tag == "Death")
		{
			var dustMain = dust.main;
			dustMain.loop = false;
			if(ground && !failed)
			{
				// Plays the fall sound only when leaving while not moving up, as when walking off
				// a ledge.
				if(rigidBody.velocity.y < 0.1f)
				{
					fallSrc.PlayOneShot(fallSound);
					animator.SetTrigger("Fall");
				}
				ground = false;
				return;
			} 
			fallSrc.Stop();
		}
	}

	void OnCollisionEnter2D(Collision2D collision) 
	{
		if(collision.gameObject.tag == "Wall")
		{
			if(direction == 1)
			{
				direction = -1;
				// Steps back one frame's distance in the new direction so the character moves away
				// from the wall.
				transform.position -= new Vector3(Time.deltaTime * walkForce, 0f, 0f);
				var dustShape = dust.shape;
				dustShape.rotation = new Vector3(0f, 0f, 0f);
				GetComponent<SpriteRenderer>().flipX = true;
			} else
			{
				direction = 1;
				transform.position += new Vector3(Time.deltaTime * walkForce, 0f, 0f);
				var dustShape = dust.shape;
				dustShape.rotation = new Vector3(0f, 180f, 0f);
				GetComponent<SpriteRenderer>().flipX = false;
			}
		}
		if(collision.gameObject.tag == "Death")
		{
			fallSrc.Stop();
			ground = true;
			animator.SetTrigger("Land");
			Instantiate(dustParticle, gameObject.transform);
			// A more negative velocityY is a harder landing.
			if(velocityY < velocityLimit)
			{
				if(!failed)
				{
					failed = true;
					StartCoroutine(RagDoll());
				}
			} else
			{
				fallSrc.PlayOneShot(landSound);
				animator.SetTrigger("Land");
			}
		}

		if(collision.gameObject.tag == "Spring" && !collision.gameObject.GetComponent<SpringScript>().springEffect.activeInHierarchy)
		{
			GameObject springEffect = collision.gameObject.GetComponent<SpringScript>().springEffect;
			springEffect.SetActive(true);
			collision.gameObject.GetComponent<SpringScript>().jump = false;
			if(direction == 1)
			{
				// The impulse is opposite to the negative velocityY, so the character bounces up.
				// With -5 and a step of 0.02, the impulse is (1, 11) walking right.
				rigidBody.AddForce(new Vector2(-(velocityY * Time.fixedDeltaTime * 10), -(velocityY * Time.fixedDeltaTime * 110)), ForceMode2D.Impulse);
			} else
			{
				rigidBody.AddForce(new Vector2(velocityY * Time.fixedDeltaTime * 10, -(velocityY * Time.fixedDeltaTime * 110)), ForceMode2D.Impulse);
			}
			fallSrc.Stop();
			fallSrc.Play();
			fallSrc.PlayOneShot(jumpSound);
			animator.SetTrigger("Fall");
			StartCoroutine(JumpDelay(springEffect));
		}
	}

	void OnTriggerEnter2D(Collider2D collision) 
	{
		if(collision.gameObject.tag == "Goal" && !goal)
		{
			goal = true;
			StartCoroutine(Goal());
		}

		if(collision.gameObject.tag == "Spring")
		{
			transform.position += new Vector3(0, 0.05f, 0);
			// Clearing the velocity means the spring impulse is not added to the current motion.
			rigidBody.velocity = default;
			if(collision.gameObject.GetComponent<SpringScript>() && !collision.gameObject.GetComponent<SpringScript>().springEffect.activeInHierarchy)
			{
				GameObject springEffect = collision.gameObject.GetComponent<SpringScript>().springEffect;
				springEffect.SetActive(true);
				collision.gameObject.GetComponent<SpringScript>().jump = false;
				if(direction == 1)
				{
					rigidBody.AddForce(new Vector2(-(velocityY * Time.fixedDeltaTime * 10), -(velocityY * Time.fixedDeltaTime * 110)), ForceMode2D.Impulse);
				} else
				{
					rigidBody.AddForce(new Vector2(velocityY * Time.fixedDeltaTime * 10, -(velocityY * Time.fixedDeltaTime * 110)), ForceMode2D.Impulse);
				}
				fallSrc.Stop();
				fallSrc.Play();
				fallSrc.PlayOneShot(jumpSound);
				animator.SetTrigger("Fall");
				StartCoroutine(JumpDelay(springEffect));
			}
		}

		if(collision.gameObject.tag == "Ground")
		{
			var dustMain = dust.main;
			dustMain.loop = true;
		}

		if(collision.gameObject.tag == "Die" && !failed)
		{
			failed = true;
			StartCoroutine(RagDoll());
		}
	}
}
