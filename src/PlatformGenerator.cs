/*
 * Builds an endless row of platforms separated by holes, sizing each hole and platform from the
 * current score and from an average of five saved scores. Start computes that average once and
 * places two fixed-size platforms. Each CreatePlatform call first runs SpaceCalculation, which
 * picks the next widths and moves a running x cursor past the hole. SetPlatform then places, sizes
 * and decorates the platform and moves the cursor past it. Up to five platforms are instantiated
 * before the oldest is recycled, and Update slides the newest one in and, once moving platforms
 * are on, swings it back and forth.
 */
using UnityEngine;

public class PlatformGenerator : MonoBehaviour
{
    #region Local Variables
    /// <summary>
    /// Target position of the newest platform. ShowPlatform lerps toward it, and the Y value
    /// carries over so raised platforms step from the previous height.
    /// </summary>
    float platformPositionY,
        platformPositionX;
    /// <summary>
    /// SpaceCalculation copies each next width into its previous field before returning, so inside
    /// SetPlatform both pairs hold the same numbers.
    /// </summary>
    float previousHoleWidth, previousPlatformWidth,
        nextHoleWidth, nextPlatformWidth;
    Vector3 leftPosition, rightPosition;
    bool rightDirection;
    /// <summary>
    /// Accumulated from zero by CalculateGlobalDifficulty, so that method must run only once per
    /// instance.
    /// </summary>
    float globalDifficulty = 0;
    #endregion

    #region Scripting Vars
    [HeaderAttribute("Scripts")]
    public UIControl uiControl;
    public BackgroundGenerator backgroundGenerator;
    #endregion

    #region Platform Vars
    [HeaderAttribute("Platforms")]
    public GameObject platform;
    public GameObject initialPlatform;
    /// <summary>
    /// SetPlatform reads this before incrementing it, so the checks against 4, 8 and 15 fire while
    /// placing the 5th, 9th and 16th platform.
    /// </summary>
    int platformCounter = 0;
    public GameObject currentPlatform;
    /// <summary>
    /// False while the newest platform is still sliding in. SetPlatform clears it and ShowPlatform
    /// sets it.
    /// </summary>
    bool initialLerp = false;
    int platformRecord;
    [HeaderAttribute("Sizes & positions")]
    float minPlatformSize = 1f, maxPlatformSize = 5f,
           minHoleSize = 4f, maxHoleSize = 16f;
    public float maxPlatformHigh = 3f, minPlatformHigh = 3f;
    /// <summary>
    /// Running x cursor. SpaceCalculation adds the hole width and SetPlatform adds the platform
    /// width, so after each placement it sits at the new platform's right edge.
    /// </summary>
    float currentPosition = -12f;
    Color afternoonPlatColor = new Color(0.96f, 0.69f, 0.52f);
    Color nightPlatColor = new Color(0.47f, 0.67f, 1f);
    #endregion

    #region Soft Coin Vars
    public GameObject softCoin;
    [HeaderAttribute("Soft coin")]
    public float softCoinChance = 0.1f;
    bool isFirstOrSecondPlatform = true;
    #endregion

    #region Bamboo Vars
    [HeaderAttribute("Bamboo")]
    int childCount;
    GameObject[] bambooPieces;
    bool firstBambooCaneSetted = false;
    float previousBambooHeight;
    #endregion

    #region Difficulty Vars
    [HeaderAttribute("Difficulty")]
    float realDifficulty;
    float realDifficultyExtra;
    public bool movingPlatforms = false;
    public float movingPlatformsSpeed = 0.03f;
    public bool higherPlatforms = false;
    public AnimationCurve difficultyCurve,
        difficultyCurveExtra;
    #endregion

    #region List Vars
    [HeaderAttribute("List management")]
    public System.Collections.Generic.List<GameObject> platformList;
    #endregion

    #region Start & Update
    /// <summary>
    /// Difficulty is computed before the first CreatePlatform because SpaceCalculation uses it. The
    /// rice bowl flag is cleared only after both opening platforms exist.
    /// </summary>
    void Start()
    {
        platformRecord = PlayerPrefs.GetInt("newHighscore", 0);
        CalculateGlobalDifficulty();

        //First Platforms
        platformList = new System.Collections.Generic.List<GameObject>();
        CreatePlatform();
        CreatePlatform();
        isFirstOrSecondPlatform = false;
        SetInitialPlatformColor();
    }

    /// <summary>
    /// Only the newest platform is animated. Moving starts only after its slide-in ends and once
    /// more than two platforms exist.
    /// </summary>
    void Update()
    {
        //Animaci贸n de plataformas (Placeholder)
        if (currentPlatform != null)
            if (!initialLerp)
                ShowPlatform(currentPlatform);

        if (movingPlatforms && initialLerp)
            if(platformList.Count > 2)
                MovePlatform(currentPlatform);
    }
    #endregion

    #region Platforms Methods

    /// <summary>
    /// Averages five saved scores, each clamped to 0..30 with missing ones read as 15, into a value
    /// from 0 to 1. With all five at the default, each adds 15/30 = 0.5 and the average is 0.5.
    /// </summary>
    void CalculateGlobalDifficulty()
    {
        float[] scoreList = {
            Mathf.Clamp(PlayerPrefs.GetInt("score1",15), 0, 30),
            Mathf.Clamp(PlayerPrefs.GetInt("score2",15), 0, 30),
            Mathf.Clamp(PlayerPrefs.GetInt("score3",15), 0, 30),
            Mathf.Clamp(PlayerPrefs.GetInt("score4",15), 0, 30),
            Mathf.Clamp(PlayerPrefs.GetInt("score5",15), 0, 30)};

        for (int score = 0; score < scoreList.Length; score++)
        {
            globalDifficulty += scoreList[score] / 30f;
        }

        globalDifficulty = globalDifficulty / scoreList.Length;
    }

    /// <summary>
    /// A time of day of 3 or 4 gives the afternoon tint and 5 the night tint. Any other value
    /// leaves the colour as it is.
    /// </summary>
    void SetInitialPlatformColor()
    {
        initialPlatform = GameObject.Find("PlataformaInicial");
        if (backgroundGenerator.timeDayPublic >= 3 && backgroundGenerator.timeDayPublic <= 4)
            initialPlatform.transform.GetChild(0).GetComponent<SpriteRenderer>().color = afternoonPlatColor;
        else if (backgroundGenerator.timeDayPublic == 5)
            initialPlatform.transform.GetChild(0).GetComponent<SpriteRenderer>().color = nightPlatColor;
    }

    /// <summary>
    /// Order matters: SpaceCalculation moves the cursor past the hole before SetPlatform places the
    /// platform at it.
    /// </summary>
    public void CreatePlatform()
    {
        SpaceCalculation();

        //Create and save platforms
        if (platformList.Count < 5)
        {
            // New platforms spawn 100 units down and are moved right after. The tint is applied
            // only here, so recycled platforms keep their first colour.
            currentPlatform = Instantiate(platform, Vector3.down * 100, Quaternion.identity);
            platformList.Add(currentPlatform);

            if (backgroundGenerator.timeDayPublic >= 3 && backgroundGenerator.timeDayPublic <= 4)
                currentPlatform.transform.GetChild(0).GetComponent<SpriteRenderer>().color = afternoonPlatColor;
            else if (backgroundGenerator.timeDayPublic == 5)
                currentPlatform.transform.GetChild(0).GetComponent<SpriteRenderer>().color = nightPlatColor;
        }
        else //Pooling
        {
            // Moves the oldest platform to the end of the list. A rice bowl that SetPlatform
            // parented to it is its sixth child, which is why a child count of six triggers the
            // destroy.
            currentPlatform = platformList[0];
            platformList.RemoveAt(0);
            platformList.Add(currentPlatform);

            //Destruye cualquier moneda que pudiera quedar en la plataforma
            if (currentPlatform.transform.childCount == 6)
                Destroy(currentPlatform.transform.GetChild(5).gameObject);

            //Apaga la barra de puntos si se encuentra encendida
            currentPlatform.transform.GetChild(4).gameObject.SetActive(false);

            //Apaga la banderita si se encuentra encendida
            currentPlatform.transform.GetChild(3).gameObject.SetActive(false);
        }

        // SetPlatform also renames the platform, and SpaceCalculation's "Platform1" check relies
        // on that name.
        SetPlatform(currentPlatform);
    }

    #region Space Calculation
    /// <summary>
    /// Each point is worth (0.15 + globalDifficulty*1.85)*2: 0.3 at difficulty 0, 2.15 at 0.5 and 4
    /// at 1. At 0.5, five points give distance 10.75, which selects the middle branch and samples
    /// the extra curve at 0.075.
    /// </summary>
    void SpaceCalculation()
    {
        float distance = uiControl.pointCounter * ((0.15f + (globalDifficulty * 1.85f)) * 2);
        //Distance extra no curva
        if (distance > 20)
        {
            realDifficulty = 1f;
            realDifficultyExtra = 1f;
        }

        //Distance 20 a 10
        else if (distance > 10)
        {
            realDifficulty = 1f;
            realDifficultyExtra = difficultyCurveExtra.Evaluate((distance - 10) / 10);
        }

        else
        {
            // Up to distance 10 only the main curve applies, sampled on 0..1, and the extra stays
            // zero.
            realDifficulty = difficultyCurve.Evaluate(distance / 10);
            realDifficultyExtra = 0;
        }

        //Calculo de Platforms y Input de width de Hole
        float minFixedPlatSize = 1.5f;
        // These limits are reassigned on every call, so holes range from 2 plus 0..12 and
        // platforms from 1.5 plus 0..5.
        minPlatformSize = 0;
        maxPlatformSize = 5f;
        int minFloatHole = 2;
        minHoleSize = 0;
        maxHoleSize = 12;

        // The first two calls use a fixed 6-unit hole and platform. At those points no platform
        // exists yet, or the newest one is Platform1.
        if (currentPlatform == null || currentPlatform.name == "Platform1")
        {
            previousHoleWidth = 0;
            nextHoleWidth = 6;

            previousPlatformWidth = 0;
            nextPlatformWidth = 6;
        }
        else
        {
            // This is the lower bound of the random hole, raised by the extra difficulty. With
            // realDifficulty 1 and extra 0.5 it is 0.5*(12-1.5) = 5.25, so holes fall between 7.25
            // and 14.
            float changer = realDifficultyExtra * ((maxHoleSize * realDifficulty) - 1.5f);
            if (distance <= 20)
            {
                nextHoleWidth = minFloatHole + Random.Range(changer, maxHoleSize * realDifficulty);

                // Grows the hole in 0.2 steps until the last hole, last platform and this hole
                // span at least 15. For example, a previous hole of 2 and platform of 3 grow a
                // hole of 5 to about 10.
                while ((previousHoleWidth + previousPlatformWidth + nextHoleWidth) < 15)
                    nextHoleWidth += 0.2f;

                nextHoleWidth = Mathf.Clamp(nextHoleWidth, minFloatHole + minHoleSize, minFloatHole + maxHoleSize);
            }
            else
            {
                // Past distance 20 the hole is simply 2 plus a value from 4 to 12.
                nextHoleWidth = minFloatHole + Random.Range(maxHoleSize / 3, maxHoleSize);
            }

            // At realDifficulty 0 the range is 1..5, which gives platforms of 2.5..6.5 when the
            // extra is 0. An extra of 1 leaves only the fixed 1.5.
            float holeProportion = Random.Range((maxPlatformSize + 1 - (maxPlatformSize * (1f - realDifficulty))), (maxPlatformSize * (1f - realDifficulty)));
            nextPlatformWidth = minFixedPlatSize + (holeProportion * (1f - realDifficultyExtra));

            // Shrinks the platform in 0.2 steps until hole plus platform is at most 15, then
            // clamps it to 1.5..6.5.
            while ((nextHoleWidth + nextPlatformWidth) > 15)
                nextPlatformWidth -= 0.2f;

            nextPlatformWidth = Mathf.Clamp(nextPlatformWidth, minFixedPlatSize + minPlatformSize, minFixedPlatSize + maxPlatformSize);
        }

        previousHoleWidth = nextHoleWidth;
        previousPlatformWidth = nextPlatformWidth;

        //Movement
        currentPosition += previousHoleWidth;
    }
    #endregion

    /// <summary>
    /// Places the platform at the cursor, which already includes the new hole, resizes it to
    /// nextPlatformWidth and may add a rice bowl. The parameter shadows the field of the same name.
    /// </summary>
    GameObject SetPlatform(GameObject currentPlatform)
    {
        Vector3 platformPosition = new Vector3(currentPosition, -10, 0);
        Vector3 softCoinPosition = new Vector3(0, softCoin.transform.position.y, 0);

        //Apaga la plataforma de menu
        if (platformCounter == 4)
            Destroy(initialPlatform);

        // Raised heights and movement switch on at fixed counts and nothing in this class switches
        // them off.
        if (platformCounter == 15)
            higherPlatforms = true;

        if (platformCounter == 8)
            movingPlatforms = true;

        if (higherPlatforms)
        {
            // Height takes a random step from the previous height, clamped to -13..6. With both
            // limits at 3 and a previous height of -10, the new height lies in -13..-7.
            if (platformList.Count > 2) //Para que la plataforma inicial no sea reposicionada
                platformPositionY = Mathf.Clamp(Random.Range(platformPositionY - minPlatformHigh, platformPositionY + maxPlatformHigh), -13f, 6f);
            else
                platformPositionY = -10f;
        }
        else
        {
            platformPositionY = -10;
        }

        //Movienigo vertical
        softCoinPosition[1] = platformPositionY;

        //Movimiento Horizontal
        if (movingPlatforms)
        {
            // The left end is pulled back toward the previous platform by the hole width minus
            // half the platform width. A hole of 8 and a platform of 4 put it 6 units left of the
            // slot, which is the right end.
            leftPosition = platformPosition;
            leftPosition[0] -= previousHoleWidth - (previousPlatformWidth / 2f);
            leftPosition[1] = platformPositionY;

            rightPosition = platformPosition;
            rightPosition[1] = platformPositionY;
        }


        //Prende la barra para el record si es la plataforma
        if (platformCounter == platformRecord + 1)
            if (platformCounter > 2)
                currentPlatform.transform.GetChild(3).gameObject.SetActive(true);

        // Target x for ShowPlatform. From the third platform on, the platform starts 20 units
        // right of this target at y -10 and slides in. The record marker above lights the
        // placement after the saved record, such as Platform12 for a record of 10, and never the
        // first three.
        platformPositionX = currentPosition;

        //Reposiciona Hasta que sea iniciado el juego
        if (platformList.Count > 2)
            platformPosition = new Vector3(currentPosition + 20f, -10, 0);

        // Incremented before naming, so the first platform is Platform1.
        platformCounter += 1;

        //Posicionamiento y escalado de la plataforma en la escena
        currentPlatform.name = "Platform" + platformCounter;
        currentPlatform.transform.position = platformPosition;

        currentPlatform.transform.GetChild(0).GetComponent<SpriteRenderer>().size = new Vector2(nextPlatformWidth, currentPlatform.transform.GetChild(0).GetComponent<SpriteRenderer>().size.y);
        currentPosition = currentPosition + nextPlatformWidth;

        // Collider size and center follow the width. The center sits at half the width, so the box
        // runs from the child's origin to the full width.
        currentPlatform.transform.GetChild(0).GetComponent<BoxCollider>().size = new Vector3(nextPlatformWidth,
            currentPlatform.transform.GetChild(0).GetComponent<BoxCollider>().size.y,
            currentPlatform.transform.GetChild(0).GetComponent<BoxCollider>().size.z);

        currentPlatform.transform.GetChild(0).GetComponent<BoxCollider>().center = new Vector3(nextPlatformWidth / 2f,
            currentPlatform.transform.GetChild(0).GetComponent<BoxCollider>().center.y,
            currentPlatform.transform.GetChild(0).GetComponent<BoxCollider>().center.z);

        // Child 1 sits 0.75 in from the right end of child 0, and child 2 hangs 1.65 below it.
        // Child 2's rotation is reset on every placement, recycled platforms included.
        currentPlatform.transform.GetChild(1).transform.position = new Vector3(
            currentPlatform.transform.GetChild(0).transform.position.x + currentPlatform.transform.GetChild(0).GetComponent<SpriteRenderer>().size.x - 0.75f,
            currentPlatform.transform.GetChild(1).transform.position.y,
            currentPlatform.transform.GetChild(1).transform.position.z);

        currentPlatform.transform.GetChild(2).transform.position = currentPlatform.transform.GetChild(1).transform.position + (Vector3.down * 1.65f);
        currentPlatform.transform.GetChild(2).rotation = Quaternion.identity;

        SetBambooLength(currentPlatform.transform.GetChild(2).GetChild(0).GetComponent<BoxCollider>());

        //Creaci贸n y decisi贸n de las RiceBowls
        if (!isFirstOrSecondPlatform)
            if (Random.value < softCoinChance + (uiControl.pointCounter * 0.015f))
            {
                // The spawn chance is softCoinChance plus 0.015 per point, for example 0.1 +
                // 10*0.015 = 0.25 at ten points. The bowl is parented so it travels with the
                // platform.
                GameObject riceBowl = Instantiate(softCoin, softCoinPosition, Quaternion.identity);
                riceBowl.name = "RiceBowl" + platformCounter;
                riceBowl.transform.SetParent(currentPlatform.transform);

                // Because point falls within the platform's span, the local x (X + width - point)
                // lands between 0 and the width.
                float point = Random.Range(platformPositionX, platformPositionX + currentPlatform.transform.GetChild(0).GetComponent<SpriteRenderer>().size.x);
                softCoinPosition[0] = (platformPositionX + currentPlatform.transform.GetChild(0).GetComponent<SpriteRenderer>().size.x - point);
                riceBowl.transform.localPosition = new Vector3(softCoinPosition[0], 0.25f, riceBowl.transform.localPosition.z);
            }

        initialLerp = false;
        return currentPlatform;
    }
    #endregion

    #region Animations
    /// <summary>
    /// Moves 10% of the remaining way each frame, so the pace depends on frame rate. Only x is
    /// tested for arrival, within 0.1 of the target, since the platform approaches from the right.
    /// </summary>
    void ShowPlatform(GameObject currentPlatform)
    {
        Vector3 platformPosition = new Vector3(platformPositionX, platformPositionY, 0);

        currentPlatform.transform.position = Vector3.Lerp(currentPlatform.transform.position, platformPosition, 0.1f);
        if (currentPlatform.transform.position.x <= (platformPosition[0] + 0.1f))
            initialLerp = true;
    }

    /// <summary>
    /// Ping-pongs at movingPlatformsSpeed units per frame and turns within 0.1 of either end.
    /// Earlier platforms stop where they are once a newer one is made.
    /// </summary>
    void MovePlatform(GameObject currentPlatform)
    {
        if (currentPlatform.transform.position.x >= rightPosition[0] - 0.1f)
        {
            rightDirection = false;
        }
        else if (currentPlatform.transform.position.x <= leftPosition[0] + 0.1f)
        {
            rightDirection = true;
        }

        if (rightDirection)
        {
            currentPlatform.transform.position = Vector3.MoveTowards(currentPlatform.transform.position, rightPosition, movingPlatformsSpeed);
        }
        else
        {
            currentPlatform.transform.position = Vector3.MoveTowards(currentPlatform.transform.position, leftPosition, movingPlatformsSpeed);
        }
    }
    #endregion

    #region Bamboo Methods
    void SetBambooLength(BoxCollider bambooBoxCol)
    {
        bambooBoxCol.enabled = true;
    }
    #endregion

}
