/*
 * Builds one copy of the game's scene as GameObjects and wires each script's public references by
 * hand. Build first empties the static lookup tables, then makes the inactive templates, the start
 * platform, the panda with its seven skin renderers, the camera, the HUD, the generators and
 * managers, and last the menu panels. The panels' buttons carry lambdas or method groups that call
 * MenuController, GameManager and ShopControl. The Make helpers place each object and record every
 * Text, Image, Button and InputField they create, so Program's click, type and look commands find
 * them by name or in creation order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the game's scene in code, as the Unity scene would: the objects, their components and the
/// public fields that the scripts read. Registered with SceneManager, so a reload builds it again.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Layers become masks by shifting: ground is 1 &lt;&lt; 8 = 256 and bamboo is 1 &lt;&lt; 9 =
    /// 512, the values given to PandaMove and BambooImpact below.
    /// </summary>
    public const int groundLayer = 8, bambooLayer = 9;
    // PlatformGenerator's widest hole is 27.25: a moving platform 1.5 wide after a hole of 14 slides
    // back by 14 - 1.5 / 2 = 13.25, and the next hole is 14 too. With the next platform 3 higher,
    // its nearest corner lies 28.24 from the bamboo's foot (0.75 inside the edge, 1.65 below the
    // top), so the bamboo is 28.5 long.
    public const float platformY = -10f, bambooLength = 28.5f;

    // What the host's commands reach by name, and what look prints.
    public static Dictionary<string, Button> buttons = new Dictionary<string, Button>();
    /// <summary>
    /// Keyed by object name; Build enters only the name panel's field.
    /// </summary>
    public static Dictionary<string, InputField> fields = new Dictionary<string, InputField>();
    /// <summary>
    /// Kept in creation order, which is the order look prints them in; several Texts share a name
    /// such as RiceBowls and are told apart only by their parent's name in that listing.
    /// </summary>
    public static List<Text> texts = new List<Text>();
    public static List<Image> images = new List<Image>();

    /// <summary>
    /// The position is set after parenting, so x and y are relative to the parent; with a null
    /// parent they are world coordinates, and z always starts at 0.
    /// </summary>
    static GameObject Make(string name, Transform parent, float x = 0f, float y = 0f)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, 0f);
        return go;
    }

    /// <summary>
    /// Registering here is what makes a Text appear in look; one added to an object any other way
    /// never shows there.
    /// </summary>
    static Text MakeText(string name, Transform parent, string text = "")
    {
        Text t = Make(name, parent).AddComponent<Text>();
        t.text = text;
        texts.Add(t);
        return t;
    }

    static Image MakeImage(string name, Transform parent)
    {
        Image image = Make(name, parent).AddComponent<Image>();
        images.Add(image);
        return image;
    }

    /// <summary>
    /// A second button with the same name would replace the first in the table, so only the later
    /// one could be clicked; the names Build uses are all distinct.
    /// </summary>
    static Button MakeButton(string name, Transform parent, Action onClick)
    {
        Button button = Make(name, parent).AddComponent<Button>();
        button.onClick = onClick;
        buttons[name] = button;
        return button;
    }

    /// <summary>
    /// Panels sit at the root and their controls are children, so deactivating a panel's object
    /// makes every control in it inactive in the hierarchy, which the click command checks.
    /// </summary>
    static Animator MakePanel(string name)
    {
        return Make(name, null).AddComponent<Animator>();
    }

    /// <summary>
    /// Unlike MakeText and MakeImage, it registers nothing, so sprite renderers never show in look.
    /// </summary>
    static SpriteRenderer MakeSprite(string name, Transform parent)
    {
        return Make(name, parent).AddComponent<SpriteRenderer>();
    }

    /// <summary>
    /// Each sprite is named prefix plus entry, in the order given: Sprites("hat", "Basic", "Straw")
    /// gives hatBasic and hatStraw.
    /// </summary>
    static Sprite[] Sprites(string prefix, params string[] names)
    {
        return Array.ConvertAll(names, n => new Sprite { name = prefix + n });
    }

    static GameObject MakeRiceBowl(string name, Transform parent, float x, float y)
    {
        GameObject bowl = Make(name, parent, x, y);
        bowl.tag = "SoftCoin";
        bowl.AddComponent<SpriteRenderer>();
        // The box is a trigger, so it reports overlaps without pushing anything; its 0.8 by 0.8
        // face is centred on the bowl's position.
        BoxCollider box = bowl.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(0.8f, 0.8f, 1f);
        return bowl;
    }

    // Children in the order the scripts use: 0 ground, 1 edge marker, 2 bamboo axis, 3 record flag,
    // 4 record burst. The bamboo stands 0.75 inside the edge, 1.65 below it.
    static GameObject MakePlatform(string name, float x, float width)
    {
        // The root stands at the ground's top-left corner, y -10, and every child is placed from
        // there, so moving the root moves the whole platform.
        GameObject root = Make(name, null, x, platformY);

        GameObject ground = Make("Ground", root.transform);
        ground.layer = groundLayer;
        // This size.x is the width that look's Span reads, so it has to match the collider's width
        // set below.
        ground.AddComponent<SpriteRenderer>().size = new Vector2(width, 1f);
        BoxCollider groundBox = ground.AddComponent<BoxCollider>();
        // Centre and size put the box from 0 to width across and from -1 to 0 down, so the
        // walkable top lies at the root's y; for the 6-wide template the centre is (3, -0.5).
        groundBox.center = new Vector3(width / 2f, -0.5f, 0f);
        groundBox.size = new Vector3(width, 1f, 1f);

        // For the 6-wide template the marker sits at local x 5.25.
        Make("Edge", root.transform, width - 0.75f, 0f);

        // The Bamboo child and both particle systems hang from this axis, so any rotation of the
        // axis carries them with it.
        GameObject axis = Make("BambooAxis", root.transform, width - 0.75f, -1.65f);
        axis.tag = "Bamboo";
        GameObject bamboo = Make("Bamboo", axis.transform);
        bamboo.layer = bambooLayer;
        BoxCollider trigger = bamboo.AddComponent<BoxCollider>();
        trigger.isTrigger = true;
        // A centre at half the length, 14.25, puts the trigger from the axis up to 28.5, so it
        // begins at the bamboo's foot.
        trigger.center = new Vector3(0f, bambooLength / 2f, 0f);
        trigger.size = new Vector3(0.5f, bambooLength, 1f);
        // Unity reports trigger contacts only when one of the pair has a Rigidbody; being
        // kinematic keeps physics from moving the bamboo itself.
        bamboo.AddComponent<Rigidbody>().isKinematic = true;
        for (int i = 0; i < 3; i++)
        {
            // Three pieces at local heights 3, 7 and 11, each tagged BambooPiece and holding five
            // leaf sprites, fifteen leaves in all.
            GameObject piece = Make("BambooPiece", bamboo.transform, 0f, 3f + 4f * i);
            piece.tag = "BambooPiece";
            for (int j = 0; j < 5; j++) MakeSprite("Leaf" + j, piece.transform);
        }
        bamboo.AddComponent<LeaveCreator>();
        // The mask is 256, so only colliders on the ground layer count for BambooImpact.
        bamboo.AddComponent<BambooImpact>().onlyGround = 1 << groundLayer;
        Make("BreakParticles", axis.transform).AddComponent<ParticleSystem>();
        Make("LeafParticles", axis.transform).AddComponent<ParticleSystem>();

        // The record flag and the record burst both start inactive; nothing in Build turns them
        // on.
        Make("RecordFlag", root.transform, 0f, 0f).SetActive(false);
        GameObject burst = Make("RecordBurst", root.transform);
        burst.AddComponent<ParticleSystem>();
        burst.SetActive(false);
        return root;
    }

    public static void Build()
    {
        // A reload runs Build again; without clearing, the lists would still hold the previous
        // load's objects and look would print them next to the new ones.
        buttons.Clear();
        fields.Clear();
        texts.Clear();
        images.Clear();

        // Prefabs: kept inactive, copied by Instantiate.
        GameObject platformPrefab = MakePlatform("Platform", 0f, 6f);
        // Inactive, so the template itself takes no part in play while Instantiate copies it.
        platformPrefab.SetActive(false);
        // The y is 0.25 above the ground top of -10, that is -9.75.
        GameObject riceBowlPrefab = MakeRiceBowl("RiceBowl", null, 0f, platformY + 0.25f);
        riceBowlPrefab.SetActive(false);
        GameObject starsPrefab = Make("Stars", null);
        starsPrefab.AddComponent<ParticleSystem>();
        starsPrefab.SetActive(false);

        // The start platform ends where the first hole begins, at x -12.
        GameObject initialPlatform = MakePlatform("PlataformaInicial", -24f, 12f);
        // Parented to the start platform, so (10.75, 5) is local: world (-13.25, -5), 1.25 short
        // of the platform's end and 5 above its top.
        GameObject firstRiceBowl = MakeRiceBowl("FirstRiceBowl", initialPlatform.transform, 10.75f, 5f);

        // At x -20, 4 in from the start platform's left end, and 0.55 above its top: y -9.45.
        GameObject panda = Make("Panda", null, -20f, platformY + 0.55f);
        PandaMove pandaMove = panda.AddComponent<PandaMove>();
        panda.AddComponent<AudioSource>();
        panda.AddComponent<BoxCollider>();
        panda.AddComponent<Rigidbody>().isKinematic = true;
        GameObject pandaSprites = Make("Sprites", panda.transform);
        pandaSprites.AddComponent<Animator>();
        SpriteRenderer[] skin = new SpriteRenderer[7];
        string[] skinParts = { "Hat", "Face", "Body", "LeftArm", "RightArm", "LeftLeg", "RightLeg" };
        for (int i = 0; i < skin.Length; i++) skin[i] = MakeSprite(skinParts[i], pandaSprites.transform);
        pandaMove.perfectParticles = new[] { Make("PerfectParticles", panda.transform).AddComponent<ParticleSystem>() };
        pandaMove.hitParticles = new[] { Make("HitParticles", panda.transform).AddComponent<ParticleSystem>() };
        pandaMove.bambooFall = Make("BambooSound", panda.transform).AddComponent<AudioSource>();
        pandaMove.starsPrefab = starsPrefab;
        pandaMove.onlyGround = 1 << groundLayer;
        pandaMove.onlyBamboo = 1 << bambooLayer;
        // Rises from 0 at the start to 1 at the midpoint and falls back to 0 at the end; the other
        // curves here run straight between their two keys.
        pandaMove.verticalJumpCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
        pandaMove.bambooFallCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        pandaMove.bambooDisappearCurve = new AnimationCurve(new Keyframe(0, 0.05f), new Keyframe(1, 0.2f));
        pandaMove.speedCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));

        // With the move back by 10 below, the camera stands at (-12, -3, -10); when
        // CameraControl.FirstSyncCamera runs with the panda still at (-20, -9.45, 0), the offset
        // is (8, 6.45, -10).
        GameObject mainCamera = Make("Main Camera", null, -12f, -3f);
        // Camera.main returns only a Camera on an active object carrying this tag.
        mainCamera.tag = "MainCamera";
        mainCamera.transform.localPosition += Vector3.back * 10;
        mainCamera.AddComponent<Camera>().orthographicSize = 15f;
        mainCamera.AddComponent<CameraControl>();
        mainCamera.AddComponent<AudioSource>();

        // HUD: child 0 holds the score, child 2 the rice bowls.
        GameObject hud = Make("HUD", null);
        UIControl uiControl = hud.AddComponent<UIControl>();
        hud.AddComponent<AudioSource>();
        // Each value Text sits in a box of its own, so the boxes are children 0 and 2 with the
        // icon between them at 1.
        MakeText("Score", Make("ScoreBox", hud.transform).transform);
        MakeImage("RiceBowlIcon", hud.transform);
        MakeText("RiceBowls", Make("RiceBowlBox", hud.transform).transform);
        // The HUD starts hidden; GameManager receives it as uiPanel below.
        hud.SetActive(false);
        pandaMove.uiControl = uiControl;

        // Look finds this object by the name PlatformGenerator to read platformList, so the name
        // must stay.
        PlatformGenerator platformGenerator = Make("PlatformGenerator", null).AddComponent<PlatformGenerator>();
        platformGenerator.uiControl = uiControl;
        platformGenerator.backgroundGenerator = Make("BackgroundGenerator", null).AddComponent<BackgroundGenerator>();
        platformGenerator.platform = platformPrefab;
        platformGenerator.softCoin = riceBowlPrefab;
        platformGenerator.difficultyCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        platformGenerator.difficultyCurveExtra = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        pandaMove.platformGenerator = platformGenerator;

        Tutorial tutorial = Make("Tutorial", null).AddComponent<Tutorial>();
        // It has no parent, so look lists it as /TutorialMessage once it is active.
        tutorial.textMessage = MakeText("TutorialMessage", null, "Tap to topple the bamboo").gameObject;
        tutorial.textMessage.SetActive(false);
        tutorial.firstRiceBowl = firstRiceBowl;

        // After a reload this new AdController gives way in its Awake to the kept instance, so
        // gameManager.adController below may point at the copy that gave way.
        AdController adController = Make("AdController", null).AddComponent<AdController>();
        GameManager gameManager = Make("GameManager", null).AddComponent<GameManager>();
        MenuController menu = Make("MenuController", null).AddComponent<MenuController>();
        ShopControl shop = Make("ShopControl", null).AddComponent<ShopControl>();
        GameObject highScoresObject = Make("HighScores", null);
        HighScores highScores = highScoresObject.AddComponent<HighScores>();
        DisplayHighscores display = highScoresObject.AddComponent<DisplayHighscores>();
        ScoreControl scoreControl = Make("ScoreControl", null).AddComponent<ScoreControl>();

        // Name panel: the field's own Text shows what is typed.
        Animator namePanel = MakePanel("NamePanel");
        InputField nameField = Make("NameField", namePanel.transform).AddComponent<InputField>();
        fields["NameField"] = nameField;
        menu.namePlaceholder = MakeText("Placeholder", nameField.transform);
        // One Text serves both as the field's textComponent and as the menu's nameInput, so
        // MenuController sees exactly what the field displays.
        menu.nameInput = nameField.textComponent = MakeText("Text", nameField.transform);
        // The new value is ignored; each change only calls ChangeNameOkColor.
        nameField.onValueChanged = value => menu.ChangeNameOkColor();
        MakeButton("OK", namePanel.transform, menu.SetName);
        // Found through the table just filled, so the image becomes a child of the OK button; it
        // starts grey, 0.75 in each channel.
        menu.okButton = MakeImage("OKImage", buttons["OK"].transform);
        menu.okButton.color = new Color(0.75f, 0.75f, 0.75f);
        // The name panel is the only panel Build hides; the others start active.
        namePanel.gameObject.SetActive(false);

        Animator startPanel = MakePanel("StartPanel");
        // StartGame runs before GameHasStarted within the same click.
        MakeButton("Play", startPanel.transform, () => { gameManager.StartGame(); menu.GameHasStarted(); });
        MakeButton("Shop", startPanel.transform, () => { menu.ShowShopMenu(); shop.OpenShop(); });
        MakeButton("HighScores", startPanel.transform, menu.ShowHighscores);
        MakeButton("Name", startPanel.transform, menu.OpenNamePanel);
        scoreControl.highScoreText = MakeText("Best", startPanel.transform);
        scoreControl.lastScoreText = MakeText("LastScore", startPanel.transform);

        Animator shopPanel = MakePanel("ShopPanel");
        MakeButton("ShopBack", shopPanel.transform, () => { menu.ShowStartMenu(); shop.CloseShop(); });
        shop.openCookieButton = MakeButton("OpenReward", shopPanel.transform, shop.BuyNewSkin);
        // false and true step the hat selection in opposite directions; the face and body pairs
        // below follow the same pattern.
        MakeButton("HatPrev", shopPanel.transform, () => shop.MoveHatSelection(false));
        MakeButton("HatNext", shopPanel.transform, () => shop.MoveHatSelection(true));
        MakeButton("FacePrev", shopPanel.transform, () => shop.MoveFaceSelection(false));
        MakeButton("FaceNext", shopPanel.transform, () => shop.MoveFaceSelection(true));
        MakeButton("BodyPrev", shopPanel.transform, () => shop.MoveBodySelection(false));
        MakeButton("BodyNext", shopPanel.transform, () => shop.MoveBodySelection(true));
        // The second Text named RiceBowls; look shows it as ShopPanel/RiceBowls.
        shop.cookiesShopText = MakeText("RiceBowls", shopPanel.transform);
        shop.ownedHatsText = MakeText("OwnedHats", shopPanel.transform);
        shop.ownedFacesText = MakeText("OwnedFaces", shopPanel.transform);
        shop.ownedBodiesText = MakeText("OwnedBodies", shopPanel.transform);

        Animator rewardPanel = MakePanel("RewardPanel");
        shop.newCookieButton = MakeButton("OpenIt", rewardPanel.transform, shop.OpenCookieButton);
        shop.rewardCookieButton = MakeButton("CloseReward", rewardPanel.transform, shop.SkipObjectButton);
        shop.rewardImage = MakeImage("RewardImage", rewardPanel.transform);
        shop.rewardBGStar = MakeImage("RewardStar", rewardPanel.transform);
        shop.rewardBGStarBack = MakeImage("RewardStarBack", rewardPanel.transform);
        shop.rewardText = MakeText("RewardText", rewardPanel.transform);

        Animator highScoresPanel = MakePanel("HighScoresPanel");
        MakeButton("HighScoresBack", highScoresPanel.transform, menu.ShowStartMenu);
        menu.yourHighscore = MakeText("You", highScoresPanel.transform);
        // Ten rows named Row1 to Row10; DisplayHighscores writes entry i into row i and blanks the
        // rest, so at most ten entries show.
        display.rankTexts = new Text[10];
        for (int i = 0; i < display.rankTexts.Length; i++) display.rankTexts[i] = MakeText("Row" + (i + 1), highScoresPanel.transform);

        Animator gameOverPanel = MakePanel("GameOverPanel");
        gameManager.closeDoors = gameOverPanel.gameObject.AddComponent<AudioSource>();
        gameManager.yourScoreText = MakeText("YourScore", gameOverPanel.transform);
        gameManager.highScore = MakeText("HighScore", gameOverPanel.transform);
        // The third RiceBowls Text, shown in look as GameOverPanel/RiceBowls.
        gameManager.riceBowls = MakeText("RiceBowls", gameOverPanel.transform);
        MakeButton("Replay", gameOverPanel.transform, gameManager.CallReplay);
        MakeButton("Home", gameOverPanel.transform, gameManager.CallReloadGame);

        gameManager.uiControl = uiControl;
        gameManager.pandaMove = pandaMove;
        gameManager.adController = adController;
        gameManager.uiPanel = hud;
        gameManager.startPanel = startPanel.gameObject;
        gameManager.gameOverPanel = gameOverPanel.gameObject;

        menu.highscoreManager = highScores;
        menu.namePanel = namePanel.gameObject;
        menu.animPanelIntro = startPanel;
        menu.animPanelTienda = shopPanel;
        menu.animPanelGameOver = gameOverPanel;
        menu.animPanelHighscores = highScoresPanel;
        menu.animPanelGalleta = rewardPanel;
        menu.animPanelNombre = namePanel;

        // Blank placeholder sprites; the names start with three letters that the reward label drops.
        SkinManager skinManager = ScriptableObject.CreateInstance<SkinManager>();
        // Four sprites in each list, Basic first; the arm list reuses the body names.
        skinManager.hatSpritePieces = Sprites("hat", "Basic", "Straw", "Crown", "Chef");
        skinManager.faceSpritePieces = Sprites("fac", "Basic", "Shades", "Mask", "Moustache");
        skinManager.bodySpritePieces = Sprites("bod", "Basic", "Kimono", "Suit", "Ninja");
        skinManager.armSpritePieces = Sprites("arm", "Basic", "Kimono", "Suit", "Ninja");
        shop.skinManager = skinManager;
        shop.uiControl = uiControl;
        // The indices follow skinParts: 0 Hat, 1 Face, 2 Body, 3 and 4 the arms, 5 and 6 the legs.
        shop.pandaHat = skin[0];
        shop.pandaFace = skin[1];
        shop.pandaBody = skin[2];
        shop.pandaLeftArm = skin[3];
        shop.pandaRightArm = skin[4];
        shop.pandaLeftLeg = skin[5];
        shop.pandaRightLeg = skin[6];
        shop.panelIntroAnim = shopPanel;
        shop.panelGalletas = rewardPanel;
        shop.rewardPaper = new Sprite { name = "rewardPaper" };
        shop.frontStarColor = new Sprite { name = "frontStarColor" };
        shop.backStarColor = new Sprite { name = "backStarColor" };
        shop.frontStarGrey = new Sprite { name = "frontStarGrey" };
        shop.backStarGrey = new Sprite { name = "backStarGrey" };
        // The crack sound sits on the reward panel's own object, while the reward and repeated
        // sounds get child objects of their own.
        shop.cookieCrack = rewardPanel.gameObject.AddComponent<AudioSource>();
        shop.reward = Make("RewardSound", rewardPanel.transform).AddComponent<AudioSource>();
        shop.repeated = Make("RepeatedSound", rewardPanel.transform).AddComponent<AudioSource>();
    }
}
