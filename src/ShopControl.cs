/*
 * Runs the skin shop. It reads sprite arrays from a SkinManager asset, keeps per-piece unlock
 * flags in PlayerPrefs, and lets the player step through owned hats, faces and bodies. BuyNewSkin
 * spends a saved rice bowl and opens the reward panel. RandomizeNextReward picks a random piece,
 * saves it as unlocked at once and makes it the worn piece. OpenCookieButton only plays the
 * reveal, SkipObjectButton applies the piece and refreshes the counters, and DisablePanelGalleta
 * resets the panel a second later.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopControl : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the most recently woken instance is the one held here.
    /// </summary>
    public static ShopControl INSTANCE;
    #region Control Vars
    public UIControl uiControl;
    public SkinManager skinManager;
    #endregion

    #region Choreo Vars
    public SpriteRenderer pandaHat;
    public SpriteRenderer pandaFace;
    public SpriteRenderer pandaBody, pandaLeftArm, pandaRightArm, pandaLeftLeg, pandaRightLeg;

    public Button openCookieButton;
    public Button newCookieButton;
    public Button rewardCookieButton;
    public Animator panelIntroAnim;
    #endregion

    #region Skins Vars
    Sprite[] hatSpritePieces,
        faceSpritePieces,
        bodySpritePieces,
        armSpritePieces;
    /// <summary>
    /// Flags of 0 or 1 mirrored from PlayerPrefs, one per sprite. The matching actualUnlocked
    /// fields count the ones.
    /// </summary>
    int[] unlockedHatPieces,
        unlockedFacePieces,
        unlockedBodyPieces;
    int actualUnlockedHatPieces = 0,
        actualUnlockedFacePieces = 0,
        actualUnlockedBodyPieces = 0;

    /// <summary>
    /// Indices of the worn pieces, restored from PlayerPrefs and saved back by SetPandaActualSkin.
    /// </summary>
    int actualHatSprite,
        actualFaceSprite,
        actualBodySprite;

    public Text ownedHatsText,
        ownedFacesText,
        ownedBodiesText;

    int ownedPieces,
        totalPieces;
    #endregion

    #region Reward & Sounds

    public Text cookiesShopText;
    public Animator panelGalletas;

    public Image rewardImage,
        rewardBGStar, rewardBGStarBack;
    public Text rewardText;

    public Sprite rewardPaper,
        frontStarColor,
        backStarColor,
        frontStarGrey,
        backStarGrey;

    public AudioSource cookieCrack,
        reward,
        repeated;
    /// <summary>
    /// Set by RandomizeNextReward and read by OpenCookieButton to pick the sound.
    /// </summary>
    bool rewardIsNew = false;
    int wearablePart;
    int newPiece;
    #endregion

    #region Awake & Start
    void Awake()
    {
        INSTANCE = this;
    }
    void Start()
    {
        hatSpritePieces = skinManager.hatSpritePieces;
        faceSpritePieces = skinManager.faceSpritePieces;
        bodySpritePieces = skinManager.bodySpritePieces;
        armSpritePieces = skinManager.armSpritePieces;

        //Unlocks Basic Skins
        PlayerPrefs.SetInt("unlockedHatPieces0", 1);
        // Piece 0 of each kind is saved as owned on every start. This lets the selection loops
        // stop, and the owned counters subtract one to discount it.
        PlayerPrefs.SetInt("unlockedFacePieces0", 1);
        PlayerPrefs.SetInt("unlockedBodyPieces0", 1);

        //Setup the total amount of recoverable pieces
        totalPieces = hatSpritePieces.Length + faceSpritePieces.Length + bodySpritePieces.Length;

        // The saved indices are used without bounds checks, so they must stay within the sprite
        // arrays.
        actualHatSprite = PlayerPrefs.GetInt("actualHatSprite", 0);
        actualFaceSprite = PlayerPrefs.GetInt("actualFaceSprite", 0);
        actualBodySprite = PlayerPrefs.GetInt("actualBodySprite", 0);

        // Flags must be loaded before UpdateOwnedPiecesCounter reads their arrays.
        LoadUnlockeds();
        SetPandaActualSkin();
        UpdateOwnedPiecesCounter();

        UpdateRiceBowlsCounter(PlayerPrefs.GetInt("RiceBowls", 0));
    }
    #endregion

    #region Skin Methods

    /// <summary>
    /// Rebuilds each flag array from PlayerPrefs and sums it. Since the flags are 0 or 1, the sum
    /// is the owned count. A kind with no sprites leaves its array and count untouched.
    /// </summary>
    void LoadUnlockeds()
    {
        if (hatSpritePieces.Length > 0)
        {
            unlockedHatPieces = new int[hatSpritePieces.Length];
            actualUnlockedHatPieces = 0;
            for (int piece = 0; piece < unlockedHatPieces.Length; piece++)
            {
                unlockedHatPieces[piece] = PlayerPrefs.GetInt("unlockedHatPieces" + piece, 0);
                actualUnlockedHatPieces += unlockedHatPieces[piece];
            }
        }

        if (faceSpritePieces.Length > 0)
        {
            unlockedFacePieces = new int[faceSpritePieces.Length];
            actualUnlockedFacePieces = 0;
            for (int piece = 0; piece < unlockedFacePieces.Length; piece++)
            {
                unlockedFacePieces[piece] = PlayerPrefs.GetInt("unlockedFacePieces" + piece, 0);
                actualUnlockedFacePieces += unlockedFacePieces[piece];
            }
        }

        if (bodySpritePieces.Length > 0)
        {
            actualUnlockedBodyPieces = 0;
            unlockedBodyPieces = new int[bodySpritePieces.Length];
            for (int piece = 0; piece < unlockedBodyPieces.Length; piece++)
            {
                unlockedBodyPieces[piece] = PlayerPrefs.GetInt("unlockedBodyPieces" + piece, 0);
                actualUnlockedBodyPieces += unlockedBodyPieces[piece];
            }
        }
    }
    /// <summary>
    /// Saves every piece as owned, then reloads the in-memory flags from the saved ones.
    /// </summary>
    public void UnlockAllSkins()
    {
        if (hatSpritePieces.Length > 0)
        {
            unlockedHatPieces = new int[hatSpritePieces.Length];
            for (int piece = 0; piece < unlockedHatPieces.Length; piece++)
            {
                PlayerPrefs.SetInt("unlockedHatPieces" + piece, 1);
            }
        }

        if (faceSpritePieces.Length > 0)
        {
            unlockedFacePieces = new int[faceSpritePieces.Length];
            for (int piece = 0; piece < unlockedFacePieces.Length; piece++)
            {
                PlayerPrefs.SetInt("unlockedFacePieces" + piece, 1);
            }
        }

        if (bodySpritePieces.Length > 0)
        {
            unlockedBodyPieces = new int[bodySpritePieces.Length];
            for (int piece = 0; piece < unlockedBodyPieces.Length; piece++)
            {
                PlayerPrefs.SetInt("unlockedBodyPieces" + piece, 1);
            }
        }
        // Replaces the arrays allocated above with ones read back from the ones just saved.
        LoadUnlockeds();
    }
    /// <summary>
    /// Arms and both legs all use armSpritePieces at the body index, so that array needs at least
    /// as many entries as the body array. Saving here makes every change persist at once.
    /// </summary>
    void SetPandaActualSkin()
    {
        pandaHat.sprite = hatSpritePieces[actualHatSprite];
        pandaFace.sprite = faceSpritePieces[actualFaceSprite];
        pandaBody.sprite = bodySpritePieces[actualBodySprite];
        pandaLeftArm.sprite = armSpritePieces[actualBodySprite];
        pandaRightArm.sprite = armSpritePieces[actualBodySprite];
        pandaLeftLeg.sprite = armSpritePieces[actualBodySprite];
        pandaRightLeg.sprite = armSpritePieces[actualBodySprite];

        PlayerPrefs.SetInt("actualHatSprite", actualHatSprite);
        PlayerPrefs.SetInt("actualFaceSprite", actualFaceSprite);
        PlayerPrefs.SetInt("actualBodySprite", actualBodySprite);

    }

    #endregion

    #region Shop Methods

    public void OpenShop()
    {
        panelIntroAnim.Play("IntroTienda");
    }

    public void CloseShop()
    {
        panelIntroAnim.SetTrigger("panel_out");
    }

    /// <summary>
    /// Does nothing without a saved rice bowl. The open button stays disabled until
    /// DisablePanelGalleta, and only the saved count changes here.
    /// </summary>
    public void BuyNewSkin()
    {
        int actualCookies = PlayerPrefs.GetInt("RiceBowls", 0);

        if (actualCookies > 0)
        {
            openCookieButton.interactable = false;
            actualCookies--;

            PlayerPrefs.SetInt("RiceBowls", actualCookies);
            UpdateRiceBowlsCounter(actualCookies);

            StartCookieAnimation();
        }
    }

    /// <summary>
    /// Steps with wrap-around until it reaches an owned piece. With 4 hats at index 0, stepping
    /// back gives Mathf.Repeat(-1, 4) = 3. If the current piece is the only one owned, the loop
    /// returns to it.
    /// </summary>
    public void MoveHatSelection(bool advanceToNext)
    {
        while (unlockedHatPieces.Length > 0)
        {
            int offset = advanceToNext ? 1 : -1;
            actualHatSprite = (int)Mathf.Repeat(actualHatSprite + offset, unlockedHatPieces.Length);

            if (unlockedHatPieces[actualHatSprite] == 1)
            {
                SetPandaActualSkin();
                break;
            }
        }
    }

    /// <summary>
    /// Same wrap-around search as MoveHatSelection, over faces.
    /// </summary>
    public void MoveFaceSelection(bool advanceToNext)
    {
        while (unlockedFacePieces.Length > 0)
        {
            int offset = advanceToNext ? 1 : -1;
            actualFaceSprite = (int)Mathf.Repeat(actualFaceSprite + offset, unlockedFacePieces.Length);

            if (unlockedFacePieces[actualFaceSprite] == 1)
            {
                SetPandaActualSkin();
                break;
            }
        }
    }

    /// <summary>
    /// Same wrap-around search as MoveHatSelection, over bodies.
    /// </summary>
    public void MoveBodySelection(bool advanceToNext)
    {
        while (unlockedBodyPieces.Length > 0)
        {
            int offset = advanceToNext ? 1 : -1;
            actualBodySprite = (int)Mathf.Repeat(actualBodySprite + offset, unlockedBodyPieces.Length);

            if (unlockedBodyPieces[actualBodySprite] == 1)
            {
                SetPandaActualSkin();
                break;
            }
        }
    }
    #endregion

    #region Reward Methods

    void UpdateRiceBowlsCounter(int actualCookies)
    {
        cookiesShopText.text = "x " + actualCookies.ToString();
    }

    /// <summary>
    /// The reward is rolled and saved before the panel is shown.
    /// </summary>
    void StartCookieAnimation()
    {
        newCookieButton.interactable = true;
        rewardCookieButton.interactable = true;
        RandomizeNextReward();
        panelGalletas.gameObject.SetActive(true);
    }

    public void OpenCookieButton()
    {
        newCookieButton.interactable = false;
        panelGalletas.SetBool("abreGalleta", true);
        PlayCookieCrack();

        if (rewardIsNew)
            PlaySuccessSound();
        else
            PlayRepeatedSound();
    }

    /// <summary>
    /// Applies the rolled piece, which is already the selection, and refreshes the counts.
    /// DisablePanelGalleta is invoked by name, so renaming it breaks the reset.
    /// </summary>
    public void SkipObjectButton()
    {
        rewardCookieButton.interactable = false;
        panelGalletas.SetBool("abreGalleta", false);
        panelGalletas.SetBool("out_panel", true);
        SetPandaActualSkin();
        UpdateOwnedPiecesCounter();
        Invoke("DisablePanelGalleta", 1.0f);
    }

    /// <summary>
    /// Clears both animator flags so the next purchase starts the panel from its first state.
    /// </summary>
    void DisablePanelGalleta()
    {
        openCookieButton.interactable = true;
        panelGalletas.gameObject.SetActive(false);
        panelGalletas.SetBool("abreGalleta", false);
        panelGalletas.SetBool("out_panel", false);
    }

    #endregion

    #region Get Random Skins
    /// <summary>
    /// Picks one of three kinds, since the int Random.Range excludes 3, and then any piece of that
    /// kind, owned or not. A new piece is saved before the cookie is opened, and the piece becomes
    /// the worn one even when it is a repeat.
    /// </summary>
    void RandomizeNextReward()
    {
        wearablePart = Random.Range(0, 3);
        bool isNewPiece = false;

        switch (wearablePart)
        {
            case 0:                                                                     //Hat

                newPiece = Random.Range(0, hatSpritePieces.Length);
                isNewPiece = PlayerPrefs.GetInt("unlockedHatPieces" + newPiece, 0) == 0 ? true : false;

                if (isNewPiece)
                {
                    rewardIsNew = true;
                    PlayerPrefs.SetInt("unlockedHatPieces" + newPiece, 1);
                }
                else
                    rewardIsNew = false;

                //Set Skin
                actualHatSprite = newPiece;

                //Set reward image & paper text
                rewardImage.sprite = hatSpritePieces[newPiece];
                rewardBGStar.sprite = isNewPiece ? frontStarColor : frontStarGrey;
                rewardBGStarBack.sprite = isNewPiece ? backStarColor : backStarGrey;
                // A new piece shows its sprite name minus the first three characters, so "abcCap"
                // shows "Cap". Names need at least three characters.
                rewardText.text = isNewPiece ? hatSpritePieces[newPiece].name.Substring(3, hatSpritePieces[newPiece].name.Length - 3) : "Repeated";

                break;

            case 1:                                                                     //Face

                newPiece = Random.Range(0, faceSpritePieces.Length);
                isNewPiece = PlayerPrefs.GetInt("unlockedFacePieces" + newPiece, 0) == 0 ? true : false;

                if (isNewPiece)
                {
                    rewardIsNew = true;
                    PlayerPrefs.SetInt("unlockedFacePieces" + newPiece, 1);
                }
                else
                    rewardIsNew = false;

                //Set Skin
                actualFaceSprite = newPiece;

                //Set reward image & paper text
                rewardImage.sprite = faceSpritePieces[newPiece];
                rewardBGStar.sprite = isNewPiece ? frontStarColor : frontStarGrey;
                rewardBGStarBack.sprite = isNewPiece ? backStarColor : backStarGrey;
                rewardText.text = isNewPiece ? faceSpritePieces[newPiece].name.Substring(3, faceSpritePieces[newPiece].name.Length - 3) : "Repeated";

                break;

            case 2:                                                                     //Body

                newPiece = Random.Range(0, bodySpritePieces.Length);
                isNewPiece = PlayerPrefs.GetInt("unlockedBodyPieces" + newPiece, 0) == 0 ? true : false;

                if (isNewPiece)
                {
                    rewardIsNew = true;
                    PlayerPrefs.SetInt("unlockedBodyPieces" + newPiece, 1);
                }
                else
                    rewardIsNew = false;

                //Set Skin
                actualBodySprite = newPiece;

                //Set reward image & paper text
                rewardImage.sprite = bodySpritePieces[newPiece];
                rewardBGStar.sprite = isNewPiece ? frontStarColor : frontStarGrey;
                rewardBGStarBack.sprite = isNewPiece ? backStarColor : backStarGrey;
                rewardText.text = isNewPiece ? bodySpritePieces[newPiece].name.Substring(3, bodySpritePieces[newPiece].name.Length - 3) : "Repeated";

                break;

        }
        //Actualiza los espacios coleccionados
        LoadUnlockeds();
    }
    #endregion

    #region Owned Pieces
    /// <summary>
    /// Shows owned over total with the default piece removed from both. With 5 hats and one besides
    /// the default owned, this reads "1/4".
    /// </summary>
    void UpdateOwnedPiecesCounter()
    {
        //Los -1 son por los pedacitos que son skins predeterminadas...
        ownedHatsText.text = (actualUnlockedHatPieces - 1).ToString() + "/" + (unlockedHatPieces.Length - 1).ToString();
        ownedFacesText.text = (actualUnlockedFacePieces - 1).ToString() + "/" + (unlockedFacePieces.Length - 1).ToString();
        ownedBodiesText.text = (actualUnlockedBodyPieces - 1).ToString() + "/" + (unlockedBodyPieces.Length - 1).ToString();
    }
    #endregion

    #region Sounds
    void PlaySuccessSound()
    {
        reward.Play();
    }
    void PlayRepeatedSound()
    {
        repeated.Play();
    }
    void PlayCookieCrack()
    {
        cookieCrack.Play();
    }
    #endregion
}
