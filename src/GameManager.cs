/*
 * Runs the start and game-over flow for the panda game. Start uses
 * AdController.INSTANCE.directStart and the static firstStart flag to choose how the start and
 * game-over panels appear. StartGame then reaches RealStart either at once or after the start
 * panel's out animation, and RealStart releases the panda and shows the HUD and banner.
 * ShowGameOver saves scores to PlayerPrefs, counts game overs to drive interstitial ads, and fills
 * the game-over texts. HideGameOverPanel reads those saved values back on the next Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameManager : MonoBehaviour {

    [Header("Scripts")]
	public UIControl uiControl;
    public PandaMove pandaMove;
    public AdController adController;


	[Header("UI")]
	public GameObject uiPanel;
    public GameObject startPanel;
    public GameObject gameOverPanel;
    private Animator gameOverAnim;
    public Text yourScoreText;
    public Text highScore;
    public Text riceBowls;


    [Header("Sounds")]
    public AudioSource closeDoors;


    /// <summary>
    /// Static, so the count carries over when a new GameManager is created. It cycles 1 to 4 and
    /// goes back to 0 on the fourth game over.
    /// </summary>
    private static int gameOverNumber = 0;


    GameObject panda;
    CameraControl cameraControl;
    Vector3 cameraOffset;
    /// <summary>
    /// Static and cleared after the first Start, so every later Start in the same session plays the
    /// doors-opening animation.
    /// </summary>
    private static bool firstStart = true;


    void Awake ()
	{
		// The screen does not dim during play.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}

	void Start ()
	{
        //Get reference to player gameObject
        panda = GameObject.Find ("Panda");

        //Get reference to cameraControl script/component.
        cameraControl = Camera.main.GetComponent<CameraControl>();

        gameOverAnim = gameOverPanel.GetComponent<Animator>();

        // If game is started from the side - show gameOverPanel with out animation and start the game.
        if (AdController.INSTANCE.directStart)
        {
            //... and we assume we come from gameOver screen.
            StartGame();
            startPanel.SetActive(false);
            gameOverPanel.SetActive(true);
            gameOverAnim.SetTrigger("panel_out");
            // After 0.4 s the game-over panel is switched off, giving the "panel_out" trigger time
            // to play.
            Invoke("DisableDoorsOpening", 0.4f);
        }
        else if (!firstStart)
        {
            gameOverPanel.SetActive(true);
            gameOverAnim.SetTrigger("panel_out");
            Invoke("DisableDoorsOpening", 0.4f);
        }

        firstStart = false;
       
        // Fills the texts from the temp values saved by the last ShowGameOver, so the opening
        // doors show the previous run; each shows 0 if nothing was saved.
        HideGameOverPanel();
    }

    void DisableDoorsOpening()
    {
        gameOverPanel.SetActive(false);
    }


    public void ShowGameOver ()
	{
        adController.HideBanner();

        gameOverNumber++;

        // Example: game overs 1 and 2 do nothing, 3 plays the interstitial, and 4 reloads it and
        // resets the count, so the cycle repeats every four game overs.
        if (gameOverNumber == 3)
        {
            adController.PlayIntersticial();
        }

        if (gameOverNumber == 4)
        {
            adController.ReloadInter();

            gameOverNumber = 0;
        }


        Camera.main.GetComponent<AudioSource>().volume = 0.2f;

        SaveLastScores(); // Save lastScores before highscore
        SaveHighScore();
        SaveRiceBowls();

        gameOverPanel.SetActive(true);
        yourScoreText.text = uiControl.pointCounter.ToString();
        // Read after SaveHighScore, so a record set in this run is already shown.
        highScore.text = PlayerPrefs.GetInt("newHighscore", 0).ToString();
        riceBowls.text = uiControl.riceBowlCounter.ToString();

        // These temp keys are what HideGameOverPanel shows on the next Start.
        PlayerPrefs.SetInt("pointCounterTemp", uiControl.pointCounter);
        PlayerPrefs.SetInt("cookiesCounterTemp", uiControl.riceBowlCounter);

        closeDoors.Play();
    }

    public void HideGameOverPanel()
    {
        yourScoreText.text = PlayerPrefs.GetInt("pointCounterTemp", 0).ToString();
        highScore.text = PlayerPrefs.GetInt("newHighscore", 0).ToString();
        riceBowls.text = PlayerPrefs.GetInt("cookiesCounterTemp", 0).ToString();
    }


	public void StartGame()
	{
        if (AdController.INSTANCE.directStart)
        {

            Camera.main.orthographicSize = 17.5f;
            // The offset is measured and added back to the panda, so the camera keeps its x and y
            // offset from the panda and takes z from the CameraControl transform.
            cameraOffset = Camera.main.transform.position - panda.transform.position;
            Camera.main.transform.position = new Vector3(panda.transform.position.x + cameraOffset.x, panda.transform.position.y + cameraOffset.y, cameraControl.transform.position.z);
            RealStart();
        }
        else
        {
            startPanel.GetComponent<Animator>().SetTrigger("panel_out");
            // The 0.5 s delay lets the start panel's out animation play before the HUD appears.
            Invoke("RealStart", 0.5f);
        }
    }

    void RealStart()
    {
        cameraControl.FirstSyncCamera();
        // Until this flag is cleared the panda stays waiting.
        pandaMove.isWaitingToStart = false;
        uiPanel.SetActive(true);
        startPanel.SetActive(false);
        adController.ShowBanner();
    }



    void SaveHighScore ()
	{
		// GetInt without a default returns 0 for a missing key, so the first positive score
		// becomes the high score.
		if (uiControl.pointCounter > PlayerPrefs.GetInt ("newHighscore"))
			PlayerPrefs.SetInt ("newHighscore", uiControl.pointCounter);
	}


    void SaveRiceBowls()
    {
        PlayerPrefs.SetInt("RiceBowls", uiControl.riceBowlCounter);
    }

	void SaveLastScores()
	{
		// Shifts the history down one slot: score2 moves to score1 and so on, score5 gets the new
		// score, and the old score1 is dropped.
		PlayerPrefs.SetInt ("score1", PlayerPrefs.GetInt("score2", 0));
		PlayerPrefs.SetInt ("score2", PlayerPrefs.GetInt("score3", 0));
		PlayerPrefs.SetInt ("score3", PlayerPrefs.GetInt("score4", 0));
		PlayerPrefs.SetInt ("score4", PlayerPrefs.GetInt("score5", 0));
		PlayerPrefs.SetInt ("score5", uiControl.pointCounter);

	}

    public void CallReplay()
    {
        adController.Replay();
    }

    public void CallReloadGame()
    {
        adController.ReloadGame();
    }

    private void OnApplicationQuit()
    {
        // Cleared on quit, so the next launch begins from the start panel.
        AdController.INSTANCE.directStart = false;
    }

}
