/*
 * Submits scores to a leaderboard web service over HTTP, fetches the board back, and hands the
 * parsed list to a DisplayHighscores component on the same GameObject. AddNewHighscore is a static
 * entry point that goes through the instance set in Awake, so it can only be used after Awake has
 * run. A successful upload immediately triggers a download. Each download replaces highscoresList
 * before notifying the display.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds one leaderboard row as parsed from the downloaded text.
/// </summary>
public struct Highscore
{
    public string username;
    public int score;
    public Highscore(string _username, int _score)
    {
        username = _username;
        score = _score;
    }
}
 
public class HighScores : MonoBehaviour {
    private const string privateCode = "YOUR_DREAMLO_PRIVATE_CODE";
    private const string publicCode = "YOUR_DREAMLO_PUBLIC_CODE";
    private const string webURL = "http://dreamlo.com/lb/";

    public Highscore[] highscoresList;
    private static HighScores instance;
    private DisplayHighscores highscoresDisplay;

    private void Awake()
    {
        instance = this;
        highscoresDisplay = GetComponent<DisplayHighscores>();
    }

    public static void AddNewHighscore(string username, int score)
    {
        // A score of zero is never uploaded.
        if (score != 0)
        {
            instance.StartCoroutine(instance.UploadNewHighscore(username, score));
        }
            
    }

    public IEnumerator UploadNewHighscore(string username, int score)
    {
        // The username is URL-escaped because it becomes a path segment of the add request.
        WWW www = new WWW(webURL + privateCode + "/" + "add/" + WWW.EscapeURL(username) + "/" + score);
        yield return www;
 
        if (string.IsNullOrEmpty(www.error))
        {
            print("Subida completada: " + username +" / "+ score);
            DownloadHighscores();
        }
        else
        {
            print("Error de subida" + www.error);
        }
    }

    public void DownloadHighscores()
    {
        StartCoroutine("DownloadHighscoreFromDatabase");
    }

    IEnumerator DownloadHighscoreFromDatabase()
    {
        Debug.Log("DESCARGA");
        WWW www = new WWW(webURL + publicCode + "/" + "pipe/");
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            FormatHightscores(www.text);
            highscoresDisplay.OnHighscoresDownloaded(highscoresList);
        }
        else
        {
            print("Error de carga" + www.error);
        }
    }
    private void FormatHightscores(string textStream)
    {
        // Each non-empty line is one entry, and its fields are separated by '|', so "ana|120"
        // becomes Highscore("ana", 120).
        string[] entries = textStream.Split(new char[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
        int i = entries.Length;
        highscoresList = new Highscore[i];

        for (int x = 0; x < i; x++)
        {
            string[] esplit = entries[x].Split(new char[] { '|' });
            highscoresList[x] = new Highscore(esplit[0], int.Parse(esplit[1]));
            
        }
    }
}
