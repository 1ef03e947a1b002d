// Part of the plain stand-in for the Unity engine: scenes, the button and the text.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    public static class SceneManager
    {
        // The build list: each scene's name and the host's builder, in place of the scene files.
        public static readonly List<(string name, Action build)> scenes = new();
        internal static int active, pending = -1;

        public static void LoadScene(int sceneBuildIndex) => pending = sceneBuildIndex;

        public static void LoadScene(string sceneName) => pending = scenes.FindIndex(s => s.name == sceneName);

        public static Scene GetActiveScene() => new Scene { buildIndex = active };
    }
}

namespace UnityEngine.UI
{
    public class Button : Component
    {
        public Action onClick;
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Component
    {
        string value;

        public string text
        {
            get => value;
            set => Console.WriteLine(gameObject.name + ": " + (this.value = value));
        }
    }
}
