/*
 * Keeps the run's score and rice bowl count and mirrors them into two Text labels.
 * PlatformGenerator reads pointCounter to scale difficulty.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.SceneManagement;

public class UIControl : MonoBehaviour
{
    public int pointCounter;
    public int riceBowlCounter;

    Text scoreText;
    Text riceBowlText;

    void Start()
    {
        // Starts from the saved rice bowl total. AddCoin raises it only in memory.
        riceBowlCounter = PlayerPrefs.GetInt("RiceBowls", 0);
        pointCounter = 0;
        // Labels are found by child order: the first child of children 0 and 2.
        scoreText = transform.GetChild(0).GetChild(0).GetComponent<Text>();
        riceBowlText = transform.GetChild(2).GetChild(0).GetComponent<Text>();

        scoreText.text = "0";
        riceBowlText.text = riceBowlCounter.ToString();
    }

    public void AddPoint(int pointsToAdd)
    {
        pointCounter += pointsToAdd;
        scoreText.text = pointCounter.ToString();
    }

    public void AddCoin()
    {
        GetComponent<AudioSource>().Play();
        riceBowlCounter++;
        riceBowlText.text = riceBowlCounter.ToString();
    }
}
