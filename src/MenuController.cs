/*
 * Drives the main menu's panels: a name-entry panel shown on first run, then intro, shop,
 * highscores and a fourth panel that are swapped with exit animations. Each Show method does
 * nothing while a transition is in progress or once GameHasStarted has been called. Otherwise it
 * sets waitingForAnotherAnimation, starts exit coroutines for the other panels, and starts a
 * coroutine that enables the target after 0.4 seconds and then clears the flag. The nickname is
 * kept in PlayerPrefs under "nickname", and ShowHighscores also asks the HighScores component to
 * refresh the online list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class MenuController : MonoBehaviour {

    public HighScores highscoreManager;

    public GameObject namePanel;
    public Text nameInput;
    public Text namePlaceholder;
    public Text yourHighscore;

    public Animator animPanelIntro;
    public Animator animPanelTienda;
    public Animator animPanelGameOver;
    public Animator animPanelHighscores;
    public Animator animPanelGalleta;
    public Animator animPanelNombre;
    public Image okButton;

    public bool waitingForAnotherAnimation;
    private bool gameHasStarted;

    /// <summary>
    /// Hides every menu panel except the name panel. When AdController reports a direct start,
    /// nothing is shown afterwards; otherwise the name panel opens if no nickname is saved, and the
    /// intro menu opens if one is.
    /// </summary>
    void Start () {
		animPanelIntro.gameObject.SetActive(false);
        animPanelTienda.gameObject.SetActive(false);
        animPanelGameOver.gameObject.SetActive(false);
        animPanelHighscores.gameObject.SetActive(false);
        animPanelGalleta.gameObject.SetActive(false);

        if(!AdController.INSTANCE.directStart)
        {
            if (PlayerPrefs.GetString("nickname", string.Empty).Length == 0)
            {
                OpenNamePanel();
            }
            else
            {
                namePanel.SetActive(false);
                ShowStartMenu();
            }
        }
	}

    #region Name
    public void OpenNamePanel()
    {
        // The InputField is reached through the placeholder's parent and is prefilled with any
        // saved nickname.
        InputField input = namePlaceholder.transform.parent.GetComponent<InputField>();
        namePlaceholder.text = PlayerPrefs.GetString("nickname", string.Empty);
        if (namePlaceholder.text != string.Empty)
        {
            input.text = namePlaceholder.text;
            nameInput.text = namePlaceholder.text;
        }

        namePanel.SetActive(true);
    }

    public void SetName()
    {
        // Whitespace-only names are rejected. An accepted name is stored lowercased, the name
        // panel closes and the intro menu opens.
        if(nameInput.text.Trim() != string.Empty)
        {
            string name = nameInput.text;
            name = name.ToLower();
            PlayerPrefs.SetString("nickname", name);
            CloseNamePanel();
            ShowStartMenu();
        }
    }

    void CloseNamePanel()
    {
        animPanelNombre.SetBool("panel_out", true);
        // The 1.2 second delay lets the exit animation play before the panel is deactivated and
        // its flag is reset.
        Invoke("CloseNamePanelDelay", 1.2f);
    }
    void CloseNamePanelDelay()
    {
        animPanelNombre.SetBool("panel_out", false);
        namePanel.SetActive(false);
    }

    public void ChangeNameOkColor()
    {
        // The colour update runs 0.05 seconds later rather than at once. It then shows grey for
        // empty text and green otherwise, checking the untrimmed text, unlike SetName.
        Invoke("ChangeOkColor", .05f);
    }

    void ChangeOkColor()
    {
        string nameAux = nameInput.text;
        if (nameAux.Length == 0)
        {
            okButton.color = new Color(0.75f, 0.75f, 0.75f);
        }
        else
        {
            okButton.color = new Color(0.29f, 0.79f, 0.29f);
        }
    }
    #endregion

    #region ShowMenus
    public void ShowStartMenu()
    {
        if(!waitingForAnotherAnimation && !gameHasStarted)
        {
            waitingForAnotherAnimation = true;
            StartCoroutine("UnactivePanelTienda");
            StartCoroutine("UnactivePanelHighscores");
            StartCoroutine("UnactivePanelGalleta");
            StartCoroutine("WaitToEnableNewMenu", animPanelIntro.gameObject);
        }
    }

    public void ShowShopMenu()
    {
        if (!waitingForAnotherAnimation && !gameHasStarted)
        {
            waitingForAnotherAnimation = true;
            StartCoroutine("UnactivePanelIntro");
            StartCoroutine("UnactivePanelHighscores");
            StartCoroutine("UnactivePanelGalleta");
            StartCoroutine("WaitToEnableNewMenu", animPanelTienda.gameObject);
        }
    }

    public void ShowHighscores()
    {
        if (!waitingForAnotherAnimation && !gameHasStarted)
        {
            waitingForAnotherAnimation = true;
            LoadHighscoreValues();
            highscoreManager.DownloadHighscores();
            StartCoroutine("UnactivePanelIntro");
            StartCoroutine("UnactivePanelTienda");
            StartCoroutine("UnactivePanelGalleta");
            StartCoroutine("WaitToEnableNewMenu", animPanelHighscores.gameObject);
        }
    }

    void LoadHighscoreValues()
    {
        yourHighscore.text = "YOU - " + PlayerPrefs.GetInt("newHighscore", 0);
    }

    /// <summary>
    /// The menu is turned off for one frame and back on, so even an already active panel is enabled
    /// afresh. The 0.4 second wait matches the exit animations running in parallel.
    /// </summary>
    IEnumerator WaitToEnableNewMenu(GameObject menu)
    {
        yield return new WaitForSeconds(0.4f);
        menu.SetActive(false);
        yield return null;

        menu.SetActive(true);
        waitingForAnotherAnimation = false;
        yield return null;
    }
    #region Unactive
    IEnumerator UnactivePanelIntro()
    {
        // An active panel plays its exit animation for 0.4 seconds first, while an inactive one is
        // just reset and left disabled. The other three Unactive coroutines follow the same steps.
        if (animPanelIntro.gameObject.activeSelf)
        {
            animPanelIntro.SetBool("panel_out", true);
            yield return new WaitForSeconds(0.4f);

        }
        animPanelIntro.SetBool("panel_out", false);
        animPanelIntro.gameObject.SetActive(false);
        yield return null;
    }

    IEnumerator UnactivePanelTienda()
    {
        if (animPanelTienda.gameObject.activeSelf)
        {
            animPanelTienda.SetBool("panel_out", true);
            yield return new WaitForSeconds(0.4f);

        }
        animPanelTienda.SetBool("panel_out", false);
        animPanelTienda.gameObject.SetActive(false);
        yield return null;
    }

    IEnumerator UnactivePanelHighscores()
    {
        if (animPanelHighscores.gameObject.activeSelf)
        {
            animPanelHighscores.SetBool("panel_out", true);
            yield return new WaitForSeconds(0.4f);

        }
        animPanelHighscores.SetBool("panel_out", false);
        animPanelHighscores.gameObject.SetActive(false);
        yield return null;
    }

    IEnumerator UnactivePanelGalleta()
    {
        if (animPanelGalleta.gameObject.activeSelf)
        {
            animPanelGalleta.SetBool("panel_out", true);
            yield return new WaitForSeconds(0.4f);

        }
        animPanelGalleta.SetBool("panel_out", false);
        animPanelGalleta.gameObject.SetActive(false);
        yield return null;
    }
    #endregion
    #endregion

    public void GameHasStarted()
    {
        // Once set, this flag is never cleared here, so all Show methods stop responding.
        gameHasStarted = true;
    }
}
