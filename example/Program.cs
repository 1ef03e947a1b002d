// The start: a short host that does the Unity engine's part. It builds each scene's objects in code,
// in place of the scene files, with blank placeholder art and sounds, and runs typed commands.
using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        Start();
        string line;
        while (!Application.hasQuit && (line = Console.ReadLine()) != null)
        {
            Run(line);
        }
    }

    // Loads the Menu on a fresh engine.
    public static void Start()
    {
        Engine.Reset();
        // Invariant culture lets "wait 0.1" parse with a dot and keeps the "0.00" figures in show
        // output in one form; the tests match on both.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        SceneManager.scenes.Clear();
        SceneManager.scenes.Add(("Menu", Menu));
        // This fixes the build indexes: Menu is 0, Level1 to Level4 are 1 to 4 and all share the
        // Level builder, and Credits is 5.
        for (int i = 1; i <= 4; i++)
        {
            SceneManager.scenes.Add(("Level" + i, Level));
        }
        SceneManager.scenes.Add(("Credits", Credits));
        // LoadScene only records a pending index, and Frame builds the scene at its end; without
        // this Frame no object would exist and Scene 0 would not be printed.
        SceneManager.LoadScene(0);
        Engine.Frame();
    }

    public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name);

    public static void Run(string line)
    {
        // Splitting drops repeated spaces, so "touch  Friend Wall" still gives three words.
        var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Each word after the first is looked up by name, and a missing name gives null in its
        // slot.
        var o = w.Skip(1).Select(Find).ToArray();
        // The key joins the first word and the word count, so "touch Friend Wall" becomes
        // "touch3"; an empty line gives null plus 0, which is "0", and falls through to the help
        // text.
        var command = w.FirstOrDefault() + w.Length;
        // The letter check rejects numeric text such as "3", which Enum.TryParse would take as a
        // number, and IsDefined rejects values outside KeyCode.
        if (command == "press2" && char.IsLetter(w[1][0]) && Enum.TryParse(w[1], true, out KeyCode key) && Enum.IsDefined(key))
        {
            Engine.Press(key);
            Engine.Frame();
        }
        else if (command == "wait2" && float.TryParse(w[1], out float seconds))
        {
            // The frame count is seconds divided by the fixed one-sixtieth step and then rounded,
            // so "wait 0.1" runs 6 frames and "wait 1" runs 60; a quit stops the loop early.
            for (int i = 0; i < Math.Round(seconds / Time.deltaTime) && !Application.hasQuit; i++)
            {
                Engine.Frame();
            }
        }
        else if (command is "press2" or "wait2")
        {
            Console.WriteLine("Not a key or a number: " + w[1]);
        }
        else if (command is "touch3" or "leave3" or "enter3" or "click2" or "show2" && o.Any(x => !x))
        {
            // The index is offset by one because o skips the command word, so this prints the
            // first name that found no object.
            Console.WriteLine("No such object: " + w[Array.FindIndex(o, x => !x) + 1]);
        }
        else if (command is "touch3" or "leave3" or "enter3")
        {
            (command == "touch3" ? Engine.Touch : command == "leave3" ? Engine.Leave : (Action<GameObject, GameObject>)Engine.Enter)(o[0], o[1]);
        }
        else if (command == "click2" && o[0].GetComponent<Button>() is Button button)
        {
            // A click on an object without a Button fails the pattern and falls to the help text;
            // the Frame after the click applies any scene load the handler asked for.
            button.onClick();
            Engine.Frame();
        }
        else if (command == "show2")
        {
            var p = o[0].transform.position;
            var body = o[0].GetComponent<Rigidbody2D>();
            var sprite = o[0].GetComponent<SpriteRenderer>();
            var sound = o[0].GetComponent<AudioSource>();
            // Each part appears only when its component exists, since the null-or-destroyed check
            // goes through Object's bool conversion.
            Console.WriteLine($"{w[1]} at ({p.x:0.00}, {p.y:0.00})" + (body ? $", velocity ({body.velocity.x:0.00}, {body.velocity.y:0.00})" : "")
                + (sprite ? (sprite.enabled ? ", shown" : ", hidden") + (sprite.flipX ? ", facing left" : ", facing right") : "")
                + (sound ? $", pitch {sound.pitch:0.000}" : ""));
        }
        else
        {
            // Known commands with the wrong number of words also land here.
            Console.WriteLine("Commands: press KEY, wait SECONDS, touch A B, leave A B, enter A B, click BUTTON, show NAME");
        }
    }

    static GameObject Make(string name, string tag = "Untagged", bool active = true, bool prefab = false)
    {
        var o = new GameObject(name, prefab) { tag = tag };
        // Every object gets a Collider2D, which is what Engine.Enter passes to OnTriggerEnter2D.
        o.AddComponent<Collider2D>();
        // Builders run inside Frame while Engine.building is set, so an object made inactive here
        // prints no "hidden" line.
        o.SetActive(active);
        return o;
    }

    /// <summary>
    /// For example, Clips("lose", 9) makes lose0 to lose8; the tests read these digits back from
    /// the output.
    /// </summary>
    static AudioClip[] Clips(string name, int count) => Enumerable.Range(0, count).Select(i => new AudioClip(name + i)).ToArray();

    static void Menu()
    {
        var music = Make("Music", "Music");
        // This first AudioSource is the one GetComponent and "show Music" read, and Audio2 gets
        // the second.
        music.AddComponent<AudioSource>();
        var keeper = music.AddComponent<DontDestroy>();
        keeper.Audio2 = music.AddComponent<AudioSource>();
        keeper.levelSounds = Clips("level", 3);
        Make("Menu").AddComponent<MenuScript>();
    }

    static void Level()
    {
        var o = Make("Friend", "Player");
        var friend = o.AddComponent<FriendScript>();
        friend.rigidBody = o.AddComponent<Rigidbody2D>();
        friend.rigidBody.mass = 3;
        o.AddComponent<SpriteRenderer>();
        friend.animator = o.AddComponent<Animator>();
        friend.dust = o.AddComponent<ParticleSystem>();
        friend.audioSrc = o.AddComponent<AudioSource>();
        friend.fallSrc = o.AddComponent<AudioSource>();
        (friend.fallSound, friend.jumpSound, friend.hitSound, friend.landSound) = (new AudioClip("fall"), new AudioClip("jump"), new AudioClip("hit"), new AudioClip("land"));
        friend.winSounds = Clips("win", 2);
        friend.loseSounds = Clips("lose", 9);
        friend.walkForce = 1.5f;
        friend.velocityLimit = -12;
        // Prefabs stay out of Engine.objects, so Find cannot see them until a copy is instantiated
        // as "RagDoll(Clone)".
        friend.ragDoll = Make("RagDoll", prefab: true);
        friend.ragDoll.AddComponent<Rigidbody2D>();
        // Instantiate remaps fields that point into the prefab, so the clone's audioSrc is the
        // clone's own AudioSource with the thud clip.
        friend.ragDoll.AddComponent<RagDollScript>().audioSrc = friend.ragDoll.AddComponent<AudioSource>();
        friend.ragDoll.GetComponent<AudioSource>().clip = new AudioClip("thud");
        friend.dustParticle = Make("Dust", prefab: true);
        // The cards start inactive, so the "shown" line printed when they change marks the moment
        // each appears.
        friend.hitCard = Make("HitCard", active: false);
        friend.retryCard = Make("RetryCard", active: false);
        friend.winCard = Make("WinCard", active: false);
        friend.retryText = Make("RetryText").AddComponent<TMP_Text>();
        friend.winText = Make("WinText").AddComponent<TMP_Text>();

        o = Make("Spring", "Spring");
        var spring = o.AddComponent<SpringScript>();
        spring.rigidBody = o.AddComponent<Rigidbody2D>();
        spring.rigidBody.mass = 0.25f;
        spring.animator = o.AddComponent<Animator>();
        spring.springAudio = o.AddComponent<AudioSource>();
        (spring.jumpSound, spring.landSound) = (new AudioClip("jump"), new AudioClip("land"));
        // SpringCollider starts inactive, and FindGameObjectsWithTag skips inactive objects, so it
        // is not found by its "Spring" tag until shown.
        spring.springCollider = Make("SpringCollider", "Spring", false);
        spring.springEffect = Make("SpringEffect", active: false);

        // These objects carry only a tag and a collider and are named in touch and enter commands.
        Make("Floor", "Death");
        Make("Ground", "Ground");
        Make("Wall", "Wall");
        Make("Goal", "Goal");
        Make("Spikes", "Die");
        o = Make("Marker");
        o.AddComponent<SpriteRenderer>();
        o.AddComponent<HideSelf>();
    }

    static void Credits()
    {
        var credits = Make("Credits").AddComponent<CreditsScript>();
        // The Restart button's click runs the credits script's RestartGame.
        Make("Restart").AddComponent<Button>().onClick = credits.RestartGame;
    }
}
