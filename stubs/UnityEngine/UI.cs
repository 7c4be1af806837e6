// Stand-in for the Unity engine (not Unity itself): the UI components and the scene manager that the
// game's scripts use, and the hooks by which the host wires them. See README.md.
using System;

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
    }

    public class Image : Component
    {
        public Color color = Color.white;
        public Sprite sprite;
    }

    public class Button : Component
    {
        public bool interactable = true;
        public Action onClick;
    }

    // Setting the text shows it in textComponent and reports the change, as typing does.
    public class InputField : Component
    {
        public Text textComponent;
        public Action<string> onValueChanged;
        string value = "";

        public string text
        {
            get { return value; }
            set
            {
                this.value = value;
                if (textComponent != null) textComponent.text = value;
                if (onValueChanged != null) onValueChanged(value);
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        internal static Action build;
        internal static bool loadPending;

        // The host registers the code that builds the scene; a load builds it again after the frame.
        public static void Register(Action buildScene) { build = buildScene; }
        public static void LoadScene(int sceneBuildIndex) { loadPending = true; }
    }
}
