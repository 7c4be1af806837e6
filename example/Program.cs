using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Does the host's part: loads the scene, runs frames of 1/60 s and hands in taps, clicks and typed
/// text, one command a line on standard input.
/// </summary>
public static class Program
{
    public static void Main()
    {
        // The leaderboard goes to this machine (stubs/Leaderboard) unless a proxy is named.
        if (Environment.GetEnvironmentVariable("http_proxy") == null)
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:8765");
        // SEED fixes what chance decides, so that a run can be repeated.
        if (int.TryParse(Environment.GetEnvironmentVariable("SEED"), out int seed))
            UnityEngine.Random.InitState(seed);
        Launch();
        string line;
        while ((line = Console.ReadLine()) != null && Run(line)) { }
        Engine.Quit();
    }

    public static void Launch()
    {
        SceneManager.Register(Scene.Build);
        SceneManager.LoadScene(0);
        // The first frame loads the scene, the second starts it.
        Engine.Frame();
        Engine.Frame();
    }

    /// <summary>Runs one command; false once the program is to quit.</summary>
    public static bool Run(string line)
    {
        string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        string name = words.Length > 1 ? words[1] : "";
        switch (words.Length == 0 ? "" : words[0])
        {
            case "":
                break;
            case "tap":
                Engine.Tap();
                Engine.Frame();
                break;
            case "click":
                if (!Scene.buttons.TryGetValue(name, out Button button)) Console.WriteLine("'" + name + "' matches no button");
                else if (button.gameObject.activeInHierarchy && button.interactable) button.onClick();
                break;
            case "type":
                if (!Scene.fields.TryGetValue(name, out InputField field)) Console.WriteLine("'" + name + "' matches no field");
                else field.text = words.Length > 2 ? words[2] : "";
                break;
            case "wait":
                if (!float.TryParse(name, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds)) Console.WriteLine("'" + name + "' matches no number of seconds");
                for (int i = 0; i < Math.Round(seconds / Engine.frameStep); i++) Engine.Frame();
                break;
            case "look":
                Console.Write(Look());
                break;
            case "quit":
                return false;
            default:
                Console.WriteLine("'" + words[0] + "' matches no command");
                break;
        }
        return true;
    }

    /// <summary>Each active Text, Image colour and Button, the panda and each platform's span.</summary>
    public static string Look()
    {
        StringBuilder s = new StringBuilder();
        foreach (Text text in Scene.texts)
            if (text.gameObject.activeInHierarchy) s.AppendLine("text " + text.transform.parent?.name + "/" + text.name + ": " + text.text);
        foreach (Image image in Scene.images)
            if (image.gameObject.activeInHierarchy) s.AppendLine("image " + image.name + ": " + image.color);
        foreach (var button in Scene.buttons)
            if (button.Value.gameObject.activeInHierarchy) s.AppendLine("button " + button.Key + (button.Value.interactable ? "" : " (not interactable)"));
        s.AppendLine("panda at " + GameObject.Find("Panda").transform.position);
        GameObject initialPlatform = GameObject.Find("PlataformaInicial");
        if (initialPlatform != null) s.AppendLine(Span(initialPlatform));
        // PlatformGenerator makes its list in Start, which a reloaded scene runs in its first frame.
        List<GameObject> platforms = GameObject.Find("PlatformGenerator").GetComponent<PlatformGenerator>().platformList;
        if (platforms != null) foreach (GameObject platform in platforms) s.AppendLine(Span(platform));
        return s.ToString();
    }

    static string Span(GameObject platform)
    {
        Transform ground = platform.transform.GetChild(0);
        float width = ground.GetComponent<SpriteRenderer>().size.x;
        return FormattableString.Invariant($"platform {platform.name}: x {ground.position.x:F2} to {ground.position.x + width:F2}, top {ground.position.y:F2}");
    }
}
