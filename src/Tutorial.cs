/*
 * Shows a one-time tutorial. While the saved flag is unset and the panda climbs above y -1, it
 * stops the climb, plays an animation and shows a message. The next mouse click restores the climb
 * speed and saves the flag.
 */
using UnityEngine;
using UnityEngine.UI;
using GameAnalyticsSDK;

using UnityEngine.SceneManagement;

public class Tutorial : MonoBehaviour
{
    private GameObject panda;
    private PandaMove pandaMove;

    bool tutorialShown;
    [HideInInspector] public bool showingTutorial = false;
    float auxClimbSpeed;

    public GameObject textMessage;
    public GameObject firstRiceBowl;

    void Start()
    {
        // When the tutorial was already seen, the first rice bowl object is hidden.
        tutorialShown = PlayerPrefs.GetInt("tutorialShown", 0) == 1 ? true : false;
        panda = GameObject.Find("Panda");
        if (tutorialShown)
            firstRiceBowl.SetActive(false);
    }

    void Update()
    {
        if (!tutorialShown)
        {

            if (panda.transform.position.y > -1f && !showingTutorial)
            {
                // pandaMove is fetched only here. The click branch depends on it and runs only
                // after showingTutorial is set.
                pandaMove = panda.GetComponent<PandaMove>();
                showingTutorial = true;
                // The original speed is kept so the click can restore it.
                auxClimbSpeed = pandaMove.climbSpeed;
                pandaMove.climbSpeed = 0;
                panda.transform.GetChild(0).GetComponent<Animator>().SetInteger("Animations", 5);
                textMessage.SetActive(true);
            }
        }

        if (showingTutorial)
            if (Input.GetMouseButtonDown(0))
            {
                showingTutorial = false;
                PlayerPrefs.SetInt("tutorialShown", 1);
                pandaMove.climbSpeed = auxClimbSpeed;
                pandaMove.tutorialShown = true;
                tutorialShown = true;
                textMessage.SetActive(false);
            }

    }
}
