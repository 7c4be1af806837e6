/*
 * Drives the player character through a repeating cycle: it walks right along a platform, notices
 * the platform's end and a bamboo within reach, leaps onto the bamboo and climbs it, then rides
 * the bamboo as it tips over and lands on the next platform or falls off. Update gates everything
 * on fallen, a short landing pause measured by assWaitTimer, and camera sync. PandaMovement casts
 * rays down from both feet to choose between walking, starting JumpAnimation and falling.
 * BambooFall and DisappearBamboo rotate the bamboo pivot with the character parented to it, and
 * PandaFallsImpact then scores the landing and raises the speed, or starts the physics fall that
 * leads to the delayed game over. Flags such as grapped, jumping, stopClimbing and
 * playingJumpCoroutine are shared by Update, the coroutines and AnimatorControl.
 */
using System.Collections;
using UnityEngine;

public class PandaMove : MonoBehaviour { 
    public PlatformGenerator platformGenerator;
    public UIControl uiControl;
    public ParticleSystem[] perfectParticles;
    public ParticleSystem[] hitParticles;
    public GameObject starsPrefab;
    private BoxCollider boxCol;
    private Rigidbody pandaRb;
    public LayerMask onlyGround;
    public LayerMask onlyBamboo;
    /// <summary>
    /// Once true, Update stops all movement and schedules the game over screen a single time.
    /// </summary>
    public bool fallen = false;
    /// <summary>
    /// Set when the record marker is shown, and ShowGameOver submits the score only if it is true.
    /// </summary>
    private bool recordExplosionShownOnce = false;
    /// <summary>
    /// Stored highscore read in Start; while it is 0, RecordPopUp never shows the marker.
    /// </summary>
    private int lastRecord = 0;

    public bool bambooImpactedOnGround = false;
    /// <summary>
    /// Reset to 0 on each scoring landing; movement resumes only once it climbs back to
    /// assWaitTime.
    /// </summary>
    float assWaitTimer = 0f; //In this case is "Wait Ass Hit Time"
    bool walking;
    /// <summary>
    /// True from the end of JumpAnimation until PandaFallsImpact; while it is true and stopClimbing
    /// is false, PandaMovement climbs instead of walking.
    /// </summary>
    bool grapped;    
    bool jumping;
    /// <summary>
    /// Set when a tap or the top check starts BambooFall, which stops a second BambooFall from
    /// starting; cleared when walking resumes or the landing pause ends.
    /// </summary>
    bool stopClimbing;
    /// <summary>
    /// Keeps PandaMovement from starting another JumpAnimation on each frame while one is still
    /// running.
    /// </summary>
    bool playingJumpCoroutine;
    public bool bambooFalling;
    public bool assHitComplete;
    /// <summary>
    /// Blocks scoring for 1 second after a landing; ReEnablePoints clears it.
    /// </summary>
    bool noMorePointsIn1Second;
    bool justOneGameOver = false;

    //AUDIO
    private AudioSource audio_fall;
    public AudioSource bambooFall;

    CameraControl camScript;

    public float moveSpeed = 8f;
    public float climbSpeed = 6f;
    public float jumpAnticipationOffset = 2f;
    public float waitTimeBeforeJumping = 0.25f;
    public float jumpingAirTime = 0.25f;
    public float bambooFallTime = 0.6f;
    public float leftFeetWidthOffset = 0.25f;
    public float rightFeetWidthOffset = 1.25f;
    private float assWaitTime = 0.25f;
    public float gameOverDelay = 2f;
    public bool isWaitingToStart = true;

    /// <summary>
    /// Added to the y of the platform hit on landing to get the standing height.
    /// </summary>
    [HideInInspector] public float pandaStandardHeightOffset = 0.55f;
    /// <summary>
    /// Starts at the spawn height, is held at -100 during a bamboo fall and is recomputed from the
    /// platform hit on landing.
    /// </summary>
    public float pandaStandardHeight;

    public bool tutorialShown = false;

    /// <summary>
    /// Written by DetectBamboo and read by the jump target, BambooFall, the top check and
    /// PandaFallsImpact.
    /// </summary>
    GameObject lastBambooSeen;
    BoxCollider lastBambooSeenCollider;

    public AnimationCurve verticalJumpCurve;
    public AnimationCurve bambooFallCurve; 
    public AnimationCurve bambooDisappearCurve;
    public AnimationCurve speedCurve;

    Animator pandaAnim;
    /// <summary>
    /// The last value sent to the Animator's "Animations" integer, so SetInteger is called only on
    /// a change.
    /// </summary>
    int animNumber = 0;

    GameManager gameManager;
    Tutorial tutorialScript;


    // Start is called before the first frame update
    void Start() {
        audio_fall = GetComponent<AudioSource>();
        boxCol = GetComponent<BoxCollider>();
        pandaRb = GetComponent<Rigidbody>();
        // Remembers the spawn height as the first standing height.
        pandaStandardHeight = transform.position.y;

        // Starting the timer at its limit means there is no landing pause before the first move.
        assWaitTimer = assWaitTime;

        pandaAnim = transform.GetChild(0).GetComponent<Animator>();
        camScript = Camera.main.GetComponent<CameraControl>();
        gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
        tutorialScript = GameObject.Find("Tutorial").GetComponent<Tutorial>();

        // A stored 1 means the tutorial was already completed in an earlier session.
        tutorialShown = PlayerPrefs.GetInt("tutorialShown", 0) == 1 ? true : false;

        // Restores the base speeds and a timeScale of 1 at the start of every run.
        SpeedReset();

        lastRecord = PlayerPrefs.GetInt("newHighscore", 0);
    }

    // Update is called once per frame
    void Update() {
        if (!fallen) {
            // Cleared every frame and set again only if Walk runs, so AnimatorControl sees just
            // this frame's walking.
            walking = false;

            if (assWaitTimer >= assWaitTime) {
                assHitComplete = true;
                if (camScript.cameraSynched && !isWaitingToStart) { PandaMovement(); }
            }
            else {
                assHitComplete = false;
                assWaitTimer += Time.deltaTime;
                // The end of the landing pause also clears stopClimbing, so the next bamboo can be
                // climbed.
                if (assWaitTimer >= assWaitTime) { stopClimbing = false; }
            }

            if (Input.GetMouseButtonDown(0)) {
                if (tutorialShown || tutorialScript.showingTutorial) {
                    // A tap drops the bamboo only while climbing and only once, because
                    // stopClimbing is set right away.
                    if (!stopClimbing && grapped) {
                        stopClimbing = true;
                        bambooFalling = true;
                        StartCoroutine(BambooFall());
                    }
                }
            }

            // While climbing, checks every frame whether the character has reached the top of the
            // bamboo.
            if (!stopClimbing && lastBambooSeen != null) { BambooAutoBreakChecker(); }
        }
        else {
            if (!justOneGameOver) {
                justOneGameOver = true;
                // justOneGameOver makes sure ShowGameOver is invoked only once, even though this
                // branch runs on every frame after the fall.
                Invoke("ShowGameOver", gameOverDelay);
            }
        }
        
        // Runs even after the fall, so the falling animation still gets selected.
        AnimatorControl();
    }

    private void ShowGameOver() {
        if (recordExplosionShownOnce) {
            // The score is submitted only when this run passed the stored record, under the saved
            // nickname or "PandaLover".
            HighScores.AddNewHighscore(PlayerPrefs.GetString("nickname", "PandaLover"), uiControl.pointCounter);
        }

        gameManager.ShowGameOver();
    }

    private void AnimatorControl() {
        // The first matching branch wins. Each condition also checks animNumber, so a state whose
        // value is already set fails its branch and the later branches are still tested.
        if (tutorialScript.showingTutorial && animNumber != 5) {           //Is Waiting Tutorial
            animNumber = 5;
            pandaAnim.SetInteger("Animations", animNumber);
        }
        else if (jumping && animNumber != 2) {        //Is Jumping
            animNumber = 2;
            pandaAnim.SetInteger("Animations", animNumber);
        }
        else if (grapped && !stopClimbing && animNumber != 3 && !tutorialScript.showingTutorial) {         //Is Climbing
            animNumber = 3;
            pandaAnim.SetInteger("Animations", animNumber);
        }
        else if (stopClimbing && grapped && animNumber != 5) {            //Is Falling from Bamboo - Right Meow       
            animNumber = 5;
            pandaAnim.SetInteger("Animations", animNumber);
        }        
        else if (fallen && animNumber != 6) {              //Is Falling
            animNumber = 6;
            pandaAnim.SetInteger("Animations", animNumber);
        }
        else if (assWaitTimer < assWaitTime && !fallen && animNumber != 4) {           //Is Falling on The Platform
            animNumber = 4;
            pandaAnim.SetInteger("Animations", animNumber);
        }
        else if (isWaitingToStart && !grapped && assWaitTimer >= assWaitTime && !walking && !fallen && animNumber != 0) {             //Is Waiting to Start
            animNumber = 0;
            pandaAnim.SetInteger("Animations", animNumber);
        }
        else if (!camScript.cameraSynched && !isWaitingToStart && !grapped && assWaitTimer >= assWaitTime && !walking && !fallen && animNumber != 7) {             //Is Standying on a Platform
            animNumber = 7;
            pandaAnim.SetInteger("Animations", animNumber);
        }
        else if (walking && animNumber != 1) {                 //Is Walking
            animNumber = 1;
            pandaAnim.SetInteger("Animations", animNumber);
        }
    }

    void PandaMovement() {
        // z is forced to 0 so the rays stay in the gameplay plane.
        Vector3 rayCastStartPosition = new Vector3(transform.position.x, transform.position.y, 0);

        if (grapped && !stopClimbing) {
            jumping = false;
            //Climb logic
            if (!stopClimbing) { BambooClimb(); }
        }
        else {
            //Brand new collision detection
            RaycastHit hit;

            // Ground under the right foot or, failing that, the left foot counts as standing; the
            // foot offsets are halved.
            if (Physics.Raycast(rayCastStartPosition + Vector3.right * rightFeetWidthOffset / 2, Vector3.down, out hit, 20f, onlyGround)) {
                // Walks and looks ahead until JumpAnticipation sets jumping; on the next frame the
                // else branch starts JumpAnimation.
                if (!jumping && !grapped) { //Go verify!
                    stopClimbing = false;
                    Walk();
                    JumpAnticipation();
                }
                else {
                    if (!playingJumpCoroutine && !grapped) {
                        playingJumpCoroutine = true;
                        StartCoroutine(JumpAnimation());
                    }                    
                }
            }
            else if (Physics.Raycast(rayCastStartPosition + Vector3.left * leftFeetWidthOffset / 2, Vector3.down, out hit, 20f, onlyGround)) {
                if (!jumping && !grapped) { //Go verify!
                    stopClimbing = false;
                    Walk();
                    JumpAnticipation();
                }
                else {
                    if (!playingJumpCoroutine && !grapped) {
                        playingJumpCoroutine = true;
                        StartCoroutine(JumpAnimation());
                    }
                }
            }
            else if (DetectBamboo()) {
                if (!playingJumpCoroutine && !grapped) {
                    playingJumpCoroutine = true;
                    StartCoroutine(JumpAnimation());
                }
            }
            else {
                // No ground and no bamboo means the character has walked off the edge.
                PandaFallsOutPlatform();
            }
        }       
    }

    void Walk() { //Apenas andar
        walking = true;
        transform.Translate(moveSpeed * Time.deltaTime, 0, 0);
    }

    void JumpAnticipation() { //Verificar se no fim da plataforma da para agarrar no bamb, e realizar transicao
        // The probe point sits jumpAnticipationOffset ahead of the front edge, at foot height; for
        // example, a box width of 1 and an offset of 2 put it 2.5 units right of centre.
        Vector3 rayCastStartPosition = new Vector3(transform.position.x + boxCol.size.x / 2 + jumpAnticipationOffset, transform.position.y - boxCol.size.y / 2, 0);
        RaycastHit hit;

        //Awful - Raycast in the direction of the platform; if the platform is found... Dont jump; else, jump and do the animation
        if (Physics.Raycast(rayCastStartPosition, Vector3.down, out hit, 20f, onlyGround)) {
            //Raycast right down, bamboo doesnt exist, platform exist.. dont do anything = no jump
        }
        else {
            if (!grapped) { //For some unknown reason Im calling Jump multiple times even if it shoudnt. This is just an easy shitty solution.
                jumping = true; //No reason to call jump anmiation here, we just have to call it when a bamboo is going to be detected
            }
        }
    }

    IEnumerator JumpAnimation() {      
        // A short pause at the edge before leaving the ground.
        yield return new WaitForSeconds(waitTimeBeforeJumping);

        // Called again so that lastBambooSeenCollider points at the bamboo in front at the moment
        // of takeoff.
        DetectBamboo(); //Search for the bamboo to set the correct destination for the animation

        Vector3 startJumpPosition = transform.position;
        // Aims half a box width left of the bamboo's centre, so the character ends up alongside
        // it.
        float endJumpPositionX = lastBambooSeenCollider.transform.position.x - boxCol.size.x / 2;

        float jumpTime = 0f;

        while (jumpTime < 1) {
            // jumpTime is normalized flight progress; with jumpingAirTime 0.25 it grows by 4 per
            // second and reaches 1 after about 0.25 s.
            jumpTime += 1 / jumpingAirTime * Time.deltaTime;
            // x is interpolated toward the bamboo, while y is the takeoff height plus the curve's
            // offset at this progress.
            transform.position = new Vector3(Mathf.Lerp(startJumpPosition.x, endJumpPositionX, jumpTime), startJumpPosition.y + verticalJumpCurve.Evaluate(jumpTime), 0f);
            yield return null;
        }

        playingJumpCoroutine = false;
        
        // On the next frame PandaMovement sees grapped and switches to climbing.
        grapped = true;

        //Force a rotation fix (So Noob)
        transform.localScale = new Vector3(1, 1, 1); //If we are climbing we dont wanna have the shit knockback

        yield return null;
    }

    bool DetectBamboo() {
        //Right side
        Vector3 rayCastStartPosition = new Vector3(transform.position.x + boxCol.size.x, transform.position.y, 0);
        RaycastHit hit;

        if (Physics.Raycast(rayCastStartPosition, Vector3.left, out hit, jumpAnticipationOffset, onlyBamboo)) {
            // If the character is more than 0.25 past the bamboo's x, its x scale is flipped to
            // face back toward it.
            lastBambooSeen = hit.collider.gameObject;
            lastBambooSeenCollider = lastBambooSeen.GetComponent<BoxCollider>();

            //Check if the bamboo is in the oposite side far away
            if (transform.position.x > lastBambooSeen.transform.position.x + 0.25f) transform.localScale = new Vector3(-1, 1, 1);

            return true;
        }

        //Left side
        rayCastStartPosition = new Vector3(transform.position.x - boxCol.size.x, transform.position.y, 0);

        // The left check starts one box width left and casts right over that width plus
        // jumpAnticipationOffset, so it covers from there to jumpAnticipationOffset past the
        // centre.
        if (Physics.Raycast(rayCastStartPosition, Vector3.right, out hit, boxCol.size.x + jumpAnticipationOffset, onlyBamboo)) {
            lastBambooSeen = hit.collider.gameObject;
            lastBambooSeenCollider = lastBambooSeen.GetComponent<BoxCollider>();

            return true;
        }

        return false;
    }

    void BreakParticles(Transform bambooAxis) {
        // The bamboo pivot is expected to hold ParticleSystems on its second and third children.
        bambooAxis.GetChild(1).GetComponent<ParticleSystem>().Play();
        bambooAxis.GetChild(2).GetComponent<ParticleSystem>().Play();
    }
    
    IEnumerator BambooFall() {
        bambooFall.Play();

        // The rotation is applied to the bamboo's parent, which acts as its pivot.
        Transform bambooAxis = lastBambooSeen.transform.parent;

        // Stays at this value until PandaFallsImpact recomputes it from the platform hit.
        pandaStandardHeight = -100f; //So noob

        BreakParticles(bambooAxis);

        // Parenting makes the character swing along with the tipping bamboo.
        transform.SetParent(bambooAxis);

        float bambooFallTimer = 0;
        // The loop ends only when the character is at or below the current platform's y and
        // bambooImpactedOnGround is true; this class itself only ever clears that flag.
        while (pandaRb.transform.position.y > platformGenerator.currentPlatform.transform.position.y || !bambooImpactedOnGround) {
            // The timer reaches 1 after bambooFallTime seconds, and the curve is sampled at a
            // sixth-tenths of that: for example, with 0.6 s, 0.6 s in the curve input is 0.625,
            // scaled to as much as -250 degrees (clockwise).
            bambooFallTimer += (1 / bambooFallTime) * Time.deltaTime;
            bambooAxis.rotation = Quaternion.Euler(new Vector3(0, 0, bambooFallCurve.Evaluate(bambooFallTimer / 1.6f)*-250));
            yield return null;
        }

        PandaFallsImpact();
        // After the landing is handled, the empty pivot keeps turning until it is out of view.
        StartCoroutine(DisappearBamboo(bambooAxis));
        yield return null;
    }

    IEnumerator DisappearBamboo(Transform bambooAxis) {
        Vector3 startingRotation = bambooAxis.rotation.eulerAngles;
        float bambooFallTimer = 0;
        // eulerAngles.z is reported in the range 0 to 360, so a clockwise tilt reads above 180;
        // the loop turns until the reading drops to 180 or below.
        while (bambooAxis.rotation.eulerAngles.z > 180) {
            bambooFallTimer += 0.5f * Time.deltaTime;
            // The per-frame step is the curve value times -90 degrees and is not scaled by
            // deltaTime; only the curve input advances at 0.5 per second.
            bambooAxis.Rotate(new Vector3(0, 0, bambooDisappearCurve.Evaluate(bambooFallTimer) * -90));
            yield return null;
        }

        //Set the fallen flag only when the panda is falling = still attached to a father
        if (transform.parent != null) {         
            // PandaFallsImpact detaches the character only from a parent tagged Bamboo, so the
            // character counts as fallen if it still has any other parent here.
            fallen = true;
        }
        
        yield return null;
    }

    void BambooClimb() {
        // Moves in world space, so a flipped x scale or any leftover rotation cannot change the
        // climb direction.
        transform.Translate(0, climbSpeed * Time.deltaTime, 0, Space.World);
    }

    void BambooAutoBreakChecker() { //This function is just to check if the panda is hitting the bamboo limit
        // Compares the top of the character's box with the top of the bamboo's collider; for
        // example, a bamboo at y 0 with center.y 5 and size.y 10 tops out at 10, so a character of
        // height 1 stops at y 9.5.
        if (transform.position.y + boxCol.size.y/2 >= lastBambooSeenCollider.transform.position.y + lastBambooSeenCollider.center.y + lastBambooSeenCollider.size.y / 2) {
            stopClimbing = true;
            bambooFalling = true;
            StartCoroutine(BambooFall());
        }
    }

    void PandaFallsImpact() { //Anim + Fisica
        audio_fall.Play(); //YEah, lets play the maaeooooo here
        
        grapped = false; //We cannot be grapped...

        //A little safe
        bambooFalling = false;
        // Cleared for the next bamboo, since BambooFall waits for this flag to become true.
        bambooImpactedOnGround = false;
        // Disabling the spent bamboo's collider keeps DetectBamboo from finding it again.
        lastBambooSeenCollider.enabled = false;

        //Force the panda to remove from the child, or he will be loop killed in other scripts later on
        if (transform.parent != null) if (transform.parent.tag == "Bamboo") transform.parent = null;

        //Force a rotation fix (So Noob)
        transform.rotation = Quaternion.identity;

        // The rays start 15 units up and reach 30 down, so they still find a platform even if the
        // character ended the fall inside or below its surface.
        Vector3 rayCastStartPosition = new Vector3(transform.position.x, transform.position.y + 15, 0);

        //Brand new collision detection
        RaycastHit hit;

        // This check tries the left foot first, unlike PandaMovement.
        if (Physics.Raycast(rayCastStartPosition + Vector3.left * leftFeetWidthOffset / 2, Vector3.down, out hit, 30f, onlyGround)) {
            pandaStandardHeight = hit.collider.transform.position.y + pandaStandardHeightOffset;
            PandaFallsInPlatform();
        }
        else if (Physics.Raycast(rayCastStartPosition + Vector3.right * rightFeetWidthOffset / 2, Vector3.down, out hit, 30f, onlyGround)) {
            pandaStandardHeight = hit.collider.transform.position.y + pandaStandardHeightOffset;         
            PandaFallsInPlatform();    
        }
        else {
            PandaFallsOutPlatform();
        }        
    }

    void PandaFallsOutPlatform() { //Anim + Fisica
        // Setting fallen also makes Update schedule the game over screen.
        fallen = true;

        // timeScale goes back to 1, so the fall plays at normal speed.
        SpeedReset();

        // Hands the body over to physics: it is pushed down and spun, then BounceDelay turns this
        // into an upward hop 0.05 s later.
        pandaRb.isKinematic = false;
        pandaRb.velocity = Vector3.down * 5;
        pandaRb.AddTorque(Vector3.back * -180);

        Invoke("BounceDelay", 0.05f);
    }

    void BounceDelay() {
        pandaRb.velocity = Vector3.up * 9;
        pandaRb.AddTorque(Vector3.back * 180);
    }

    void PandaFallsInPlatform() {
        // A new platform is created on every call, even inside the one-second window when no point
        // is given.
        platformGenerator.CreatePlatform();

        if (!noMorePointsIn1Second) {
            noMorePointsIn1Second = true;

            // Snaps the character onto the platform surface using the freshly computed standing
            // height.
            transform.position = new Vector3(transform.position.x, pandaStandardHeight, 0); //Align
            SetLastPlatformToBackground(); //Yep, it's pretty noob... But I have no patience

            uiControl.AddPoint(pointsToAdd: 1);

            // A value of exactly 0 also lets OnTriggerEnter accept coins in the frame of the
            // landing.
            assWaitTimer = 0f; //Start Waiting to Falling

            camScript.CameraShakeAssHit(); //Shake them all!

            for (int i = 0; i < hitParticles.Length; i++) { hitParticles[i].Play(); }

            SpeedIncrease();

            RecordPopUp();

            Invoke("ReEnablePoints", 1f);
        }
    }

    void RecordPopUp() {
        // Shown at most once per run, the first time the score passes a stored, nonzero record.
        if (!recordExplosionShownOnce && uiControl.pointCounter > lastRecord && lastRecord != 0) {
            Vector3 rayCastStartPosition = new Vector3(transform.position.x, transform.position.y + 2, 0);

            RaycastHit hit;

            if (Physics.Raycast(rayCastStartPosition + Vector3.left * leftFeetWidthOffset / 2, Vector3.down, out hit, 20f, onlyGround)) {
                Transform recordExplosion = hit.transform.root.GetChild(4); //Ther rule is: 0 The Platform | 1 Coin | 2 Height Line | 3 Bamboo | 4 Record
                // Moves the marker onto the character while keeping the marker's own z.
                recordExplosion.position = new Vector3(transform.position.x, transform.position.y, recordExplosion.position.z);

                recordExplosion.gameObject.SetActive(true);
                recordExplosionShownOnce = true;
            }
        }        
    }

    void SpeedIncrease() {
        // Speed grows with points over a 30-point scale; for example, at 15 points, if the curve
        // returns 0.5, moveSpeed is 9, climbSpeed is 6.75 and timeScale is 1.125.
        moveSpeed = 8F + 2F * speedCurve.Evaluate(uiControl.pointCounter / 30f);
        climbSpeed = moveSpeed * 0.75f;
        Time.timeScale = 1F + 0.25F * speedCurve.Evaluate(uiControl.pointCounter / 30f);
    }

    void SpeedReset() {
        // The base values: walk speed 8 and climb speed 6.
        moveSpeed = 8f;
        climbSpeed = moveSpeed * 0.75f;
        Time.timeScale = 1f;
    }

    void ReEnablePoints() { noMorePointsIn1Second = false; }

    /// <summary>
    /// Moves the parent of the last bamboo collider 3 units along its local z.
    /// </summary>
    void SetLastPlatformToBackground() { lastBambooSeenCollider.transform.parent.Translate(Vector3.forward * 3); }

    void OnTriggerEnter(Collider col) {
        if (col.tag == "SoftCoin") {
            // Coins count only while on a bamboo, or in the exact frame of a landing before Update
            // advances the timer.
            if (grapped || assWaitTimer == 0f) { //assWaitTimer for instantly after panda hit
                //Instantiate some stars
                Vector3 position = col.transform.position;
                // Places the stars at a fixed depth of 0.2.
                position[2] = 0.2f;
                Instantiate(starsPrefab, position, Quaternion.identity);

                for (int i = 0; i < perfectParticles.Length; i++) { perfectParticles[i].Play(); }

                uiControl.AddCoin();

                // Destroying the coin makes sure it is collected only once.
                Destroy(col.gameObject);
            }
        }

    }

}
