/*
 * Shows the saved high score, and the score saved as "score5" as the last score.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreControl : MonoBehaviour
{
    public Text highScoreText;
    public Text lastScoreText;

    void Start()
    {
        highScoreText.text = string.Empty + PlayerPrefs.GetInt("newHighscore");
        lastScoreText.text = "Last score: " + PlayerPrefs.GetInt("score5");
    }
}
