using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Writes the downloaded leaderboard into the rows in the order received and blanks the rows left
/// over.
/// </summary>
public class DisplayHighscores : MonoBehaviour {

    public Text[] rankTexts;

    public void OnHighscoresDownloaded(Highscore[] highscoreList)
    {
        for (int i = 0; i < rankTexts.Length; i++)
        {
            if (i < highscoreList.Length)
                rankTexts[i].text = (i + 1) + ". " + highscoreList[i].username + " - " + highscoreList[i].score;
            else
                rankTexts[i].text = string.Empty;
        }
    }
}
