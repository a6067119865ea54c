/*
 * Runs one archer's shooting cycle as a state machine: Update reads the status field each frame
 * and advances it through drawing, aiming, firing, predicting the result, tracking the arrow's
 * flight, showing the result and starting the next round or finishing. Awake builds the bow and
 * arrow from the current equipment and stores their rest poses. Start uses the target distance to
 * set the launch impulse and to decide whether the bow can reach. After the result is shown, the
 * timed steps need outside calls to ChangeShootStatutsDelay, which use Invoke to run
 * NoticeNextStatus. The finish logic splits into challenge mode, which waits for the AI, and the
 * target-pass modes, which handle unlocks, stars, records and gold.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

// 选中目标状态，不射箭
// 点击后，进入射箭准心瞄准状态
// 松手后，进入射靶状态
// 射靶后，进入中靶状态
// 射靶后，箭靶去中心
public class ShootManager : MonoBehaviour {
    //Manager
    public GameUiManger gameUiManager;
    private CameraManager cameraManager;
    private BridleManager bridleManager;
    private EnvironmentManager environmentManager;
    private AimTimeManager aimTimeManager;
    public ArrowCountManager arrowCountManager;
    public AIManager aiManager;
    
    //gameobject
    public GameObject bridle;
    public GameObject cameraController;
    public GameObject gameInfo;

    private GameObject arrowModel;
    private GameObject bowModel;

    private GameObject movement;

    private EquipData arrowData;
    private EquipData bowData;

    /// <summary>
    /// ShootForecast adds frame time to this until it passes 0.03 seconds, then sets it back to 0.
    /// </summary>
    private float launchTime;

    /// <summary>
    /// Makes sure the draw sound starts once when a press begins and stops once when it ends, not
    /// every frame.
    /// </summary>
    private bool isDrawing;
    /// <summary>
    /// Once true, the extra-arrow border is not shown again, and NoticeNextStatus no longer offers
    /// waitContinue.
    /// </summary>
    private bool isAddShootTime;

    public float maxAimTime = 10f;
    /// <summary>
    /// An extra downward impulse that shoot adds when the bow's strength is below the target
    /// distance.
    /// </summary>
    private float outRangeImpulse = 15f;
    public float arrowImplus = 10f;
    /// <summary>
    /// Seconds the draw has been held. It grows while input is held, shrinks at twice that rate on
    /// release, and stays between 0 and timeDrawArrow.
    /// </summary>
    private float curDrawtime; //current draw time

    private ShootStatus status;
    /// <summary>
    /// saveBefStatus writes this and resumeStatus copies it back into status, so a pause returns to
    /// the exact earlier state.
    /// </summary>
    private ShootStatus statusBefPause;

    /// <summary>
    /// The target's world z plus the arrow collider's length. An arrow whose z reaches this value
    /// counts as having passed the target.
    /// </summary>
    private float outBridleZ;
    
    //init Parameter
    public float timeBtwRound = 1.5f;
    public float drawDistance = 0.5f;
    /// <summary>
    /// Holding input for 0.8 seconds moves the draw from rest to full and switches to aiming.
    /// </summary>
    private float timeDrawArrow = 0.8f;
    public float timeWhenshowResult = 1; //the time for showing result info

    public float timeWhenMoveCnt; //the time which the bridle moving to Centerx

    public Vector3 initRotation;

    /// <summary>
    /// Holds the sight-minus-arrow offset with z cleared. shoot computes it and ShootForecast adds
    /// it to the arrow, so only x and y are corrected.
    /// </summary>
    public Vector3 offsetArrowAndSight;
    public Vector3 velocityArrow = new Vector3(0, 0, 0);

    public bool isBowInRange;
    public bool isIgnoreOutArrow;

    /// <summary>
    /// CreateNewArrow sets this true and shoot sets it false. DrawArrow does nothing while it is
    /// false, so a flying arrow cannot be drawn again.
    /// </summary>
    private bool isArrowNew;

    /// <summary>
    /// TimeScaleChange evaluates this curve to get the time scale during the arrow's flight. Its
    /// input is the time since startTime.
    /// </summary>
    public AnimationCurve curve;
    public float startTime;
    public ShootResult shootResult = ShootResult.outBridle;//after shooting,reset

    //gameobject
    public GameObject arrow;
    public GameObject bow;
    public GameObject sight;

    //arrorw
    private Vector3 initArrowPos;
    private Vector3 initArrowEuler;

    //boswstring
    private GameObject bowString;
    private Vector3 initBowstringPos;

    //RightArm
    public GameObject rightArm;
    public GameObject rightElbow;
    private Vector3 initRightArmPos;
    private Vector3 inityRightElbowArmEuler;

    //PalTime
    private float waitTimeForAi;

    /// <summary>
    /// The order matters here. The bow must exist before its sight and bowstring children are
    /// found, the arm offset must be set before the arm rest pose is stored, and initArrowPos must
    /// be set before CreateNewArrow uses it.
    /// </summary>
    void Awake()
    {
        //init Manager
        gameUiManager = GameObject.Find("GameUiController").GetComponent<GameUiManger>();
        cameraManager = GameObject.Find("CameraController").GetComponent<CameraManager>();
        environmentManager = GameObject.Find("EnvmController").GetComponent<EnvironmentManager>();

        aimTimeManager = gameInfo.transform.Find("GameUiShow").GetComponent<AimTimeManager>();
        arrowCountManager = gameInfo.transform.Find("GameUiShow").GetComponent<ArrowCountManager>();

        // aiManager is looked up only in challenge mode. Every other use of it in this class sits
        // behind a challenge-mode check.
        if (GameDataManager.gameMode == GameMode.challenge)
        {
            aiManager = GameObject.Find("AiController").GetComponent<AIManager>();
            waitTimeForAi = 0;
        }

        // Overrides whatever value the inspector gave drawDistance.
        drawDistance = 0.5f;

        bowData = EquipDataManager.GetCurEquipData(EquipType.bow);
        bowModel = ResourceManager.LoadEquipPrep(bowData.fileName);
        initArrowPos = bowData.arrowOffset;
        initArrowEuler = new Vector3(0, 0, 0);
        // Instantiates bowModel under this transform. The Find calls below search inside this new
        // bow.
        CreateNewBow();
        
        sight = bow.transform.Find("sight").gameObject;
        bowString = bow.transform.Find("bowstring").gameObject;
        initBowstringPos = bowString.transform.localPosition;

        // The bow's arm offset becomes the arm rest pose. DrawArrow pulls back from this pose and
        // gotoNextRound restores it.
        rightArm.transform.localPosition = bowData.armOffset;
        initRightArmPos = rightArm.transform.localPosition;
        inityRightElbowArmEuler = rightElbow.transform.localEulerAngles;

        arrowData = EquipDataManager.GetCurEquipData(EquipType.arrow);
        arrowModel = ResourceManager.LoadEquipPrep(arrowData.fileName);
        // Places the first arrow at initArrowPos, which was set from the bow data above.
        CreateNewArrow();

        status = ShootStatus.idle;
        curDrawtime = 0;
        isDrawing = false;
        shootResult = ShootResult.outBridle;
        
        ResetShootRotation();
    }
    

    void Start()
    {
        // Runs after every Awake, so the target frame from the scene initializer is ready to be
        // searched.
        GameSenceInitor gameSenceInit = GameObject.Find("SenceInit").GetComponent<GameSenceInitor>();

        //find AttachedObjects
        bridle = gameSenceInit.bridleFrame.transform.Find("bridle").gameObject;

        //init Class
       bridleManager = bridle.GetComponent<BridleManager>();
       //initiaze Parameter

        //use distBridle to init impulse
        {
            //create const A
            float distFar = 10;
            //calculate arrowImplus
            float A = 10 - 1 * (bridleManager.distBridle - 10) / 10; 
            // The impulse grows with distance at a slightly falling rate. For distBridle 10: A =
            // 10 and impulse = 10. For 20: A = 9 and impulse = 18. For 30: A = 8 and impulse = 24.
            arrowImplus = A * (bridleManager.distBridle / distFar);
        }

        outBridleZ = bridle.transform.position.z;
        // Extends the threshold by the arrow capsule's height times its z scale, so the arrow must
        // travel that much farther past the target plane.
        outBridleZ = outBridleZ + arrow.GetComponent<CapsuleCollider>().height * arrow.transform.localScale.z;

        // Needs bridleManager, which is assigned above, because it compares against distBridle.
        CheckBowInRange();
        //init UI order
        if (GameDataManager.gameMode == GameMode.challenge)
        {
            // In challenge mode only round index 0 shows the target panel. Later rounds start the
            // game directly.
            if (ChallengeDataManager.curIndex == 0)
            {
                gameUiManager.ShowGameTarget();
            }
            else
            {
                gameUiManager.BeginGame();
            }
            
        }
        else
        {
            gameUiManager.ShowGameTarget();
        }

        // Sends a level tracking event with code 1 at start. FinishGame sends code 2 for success
        // or code 3 for failure.
        UmengTrack.Track(UmengTrack.TRACK_ID.Level, 1, GameDataManager.GetGameLevData().umengID, string.Empty, 0, 0);
    }

    private void CheckTouchUi()
    {
        Camera curCamera = cameraManager.GetCurCamera();

        //位置在HUD中。
        Ray ray = curCamera.ScreenPointToRay(Input.mousePosition);
    }
    /// <summary>
    /// Sets the in-range flag when the bow's strength is at least the target distance. For example,
    /// strength 25 with distance 30 gives false, so shoot adds a downward impulse and ShootForecast
    /// forces an outBridle result.
    /// </summary>
    private void CheckBowInRange()
    {
        EquipData equipData = EquipDataManager.GetCurEquipData (EquipType.bow);
		float curBowStrengh = EquipDataManager.GetEquipPropData (equipData, PropType.strength);

        if (curBowStrengh >= bridleManager.distBridle)
        {
            isBowInRange = true;
        }
        else
        {
            isBowInRange = false;
        }
    }

    /// <summary>
    /// While the UI flag reports a click, nothing below runs, so no state advances on that frame.
    /// </summary>
    void Update()
    {
        Vector3 posInputFinger = Input.mousePosition;

        if (gameUiManager.isGameUiClick)
        {
            return;
        }

        if (status == ShootStatus.idle)
        {
            // Accepts a mouse press or the start of the first touch. beginShoot then moves to
            // drawArrow.
            if (Input.GetMouseButtonDown(0)
                || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began))
            {
                beginShoot();              
            }
        }
        else if (status == ShootStatus.showTarget)
        {
        }
        else if (status == ShootStatus.pause)
        {
        }
        else if (status == ShootStatus.coursePause)
        {
        }
        else if (status == ShootStatus.drawArrow)
        {
            // drawArrow is also the state after nextRound. On frames when the camera reports
            // isCameraBack, the next round is prepared and no drawing happens.
            if (cameraManager.isCameraBack)
            {
                NextRoundPrepare();
            }
            else
            {
                DrawArrow();
            }
        }
        else if (status == ShootStatus.aiming)
        {
            aimBeforeShoot();
        }
        else if (status == ShootStatus.shootForecast)
        {
            ShootForecast();
        }
        else if (status == ShootStatus.shooting)
        {
            // May switch the status to showResult, which ends this branch on later frames.
            CheckArrowOutBridle();
            if (cameraManager.isFollowArrow)
            {
                // Applies slow motion only while the camera follows the arrow. A predicted miss
                // always gets it. A plain hit gets it only for the last arrow outside challenge
                // mode. A perfect result gets none.
                if (shootResult != ShootResult.outBridle)
                {
                    if (GameDataManager.gameMode != GameMode.challenge && arrowCountManager.arrowCount <= 0 && shootResult == ShootResult.hitBridle)
                    {
                        TimeScaleChange();
                    }
                }
                else
                {
                    TimeScaleChange();
                }
            }
        }
        else if (status == ShootStatus.showResult)
        {
			//as the set the damn shoot forecast timeSale
            if (Time.timeScale != 1.0f)
            {
                // Restores the normal time scale and the 0.02 physics step that TimeScaleChange
                // changed during the flight.
                Time.timeScale = 1.0f;
            }
            if (Time.fixedDeltaTime != 0.02f)
            {
                Time.fixedDeltaTime = 0.02f;
            }
        }
		//as add finish TimeScaling
        else if (status == ShootStatus.moveToBridleCenter)
		{
			// Stops the target's vibration once and resets that movement's timers, so the target
			// sits at its current position.
			if (bridleManager.isVibrating)
			{
				//destroy the effect
				bridleManager.isVibrating = false;
				bridleManager.vibrateMovement.GetComponent<TargetMovement>().ResetParam();
			}
        }
        else if (status == ShootStatus.waitContinue)
        {
            if (!isAddShootTime)
            {
                isAddShootTime = true;
                gameUiManager.ShowExtraArrowBorder();
            }
        }
        else if (status == ShootStatus.finish)
        {
            // FinishGame always moves status to Sucess, Fail or waitAiGame, so it runs only once
            // each time finish is entered.
            FinishGame();
        }
        else if (status == ShootStatus.waitAiGame)
        {
            WaitAiGameOver();
        }
    }

    /// <summary>
    /// Declares success only when the AI game is over and at least 2 seconds have passed here. For
    /// example, if the AI ends at 0.5 seconds, the waiting UI stays up until the timer reaches 2.
    /// </summary>
    private void WaitAiGameOver()
    {
        if (GameDataManager.gameMode != GameMode.challenge)
        {
            return;
        }

        waitTimeForAi += Time.deltaTime;
        float maxWaitTimeForAi = 2;

        if (AIChallegeDataManager.isGameOver)
        {
            if (waitTimeForAi >= maxWaitTimeForAi)
            {
                gameUiManager.WaitingForAiEnd();
                status = ShootStatus.Sucess;
                // The final rank comes from the player's total score, ranked by the AI manager.
                ChallengeDataManager.rank = aiManager.CalRank(RingsManager.totalScore);
                gameUiManager.NoticeWaitAiOk();
            }
            else
            {
                gameUiManager.WaitingForAi();
            }
        }
        else
        {
            gameUiManager.WaitingForAi();
        }
    }
    
    /// <summary>
    /// Choosing the mode sets the new status first. The tracking code then depends on that status,
    /// and waitAiGame counts as success.
    /// </summary>
    private void FinishGame()
    {
        if (GameDataManager.gameMode == GameMode.challenge)
        {
            ChallengeModeFinish();
        }
        else
        {
            PassTargetModeFinish();
        }

        // The challenge's last round waits for the AI, and counts as a success.
        if (status == ShootStatus.Sucess || status == ShootStatus.waitAiGame)
        {
            UmengTrack.Track(UmengTrack.TRACK_ID.Level, 2, GameDataManager.GetGameLevData().umengID, string.Empty, 0, 0);
        }
        else
        {
            UmengTrack.Track(UmengTrack.TRACK_ID.Level, 3, GameDataManager.GetGameLevData().umengID, string.Empty, 0, 0);
        }

        if (GameDataManager.gameMode == GameMode.challenge)
        {
            // Integer division floors the score into buckets. For example, a total of 1234 reports
            // 1230 and 1200.
            int score10 = (RingsManager.totalScore / 10) * 10;
            int score100 = (RingsManager.totalScore / 100) * 100;
            UmengTrack.Track(UmengTrack.TRACK_ID.OlympicsScore, 0, "" + score10, "" + score100, 0, 0);
        }
    }
    

    /// <summary>
    /// The status is set to Sucess first and may be replaced by waitAiGame. The run ends when no
    /// arrows remain or the last round index is reached. Otherwise the round index moves forward
    /// and the next-round UI is shown.
    /// </summary>
    private void ChallengeModeFinish()
    {
        status = ShootStatus.Sucess;

        ChallengeDataManager.surplusArrowCount = arrowCountManager.arrowCount;
        ChallengeDataManager.curRings = RingsManager.totalScore;
        // With 3 rounds, GetRoundDataCount returns 3, so the run finishes once curIndex reaches 2.
        if (ChallengeDataManager.surplusArrowCount <= 0 || ChallengeDataManager.curIndex >= ChallengeDataManager.GetRoundDataCount() - 1)
        {
            //当所有轮数全部完成，计算奖励，解锁信息。

            int reward = ChallengeDataManager.BalanceReward();
            GameDataManager.ChangeGold(reward);
            ChallengeDataManager.CheckBreakRecord();

            if (GameConfig.isUseSDK)
            {
                GameSDKManager.s_instance.googleUploadLB(RingsManager.totalScore, 0);
            }

            //UI
            aiManager.ContinueAiPlay();
            status = ShootStatus.waitAiGame;
            waitTimeForAi = 0;
            gameUiManager.ShowWaitAiPal();

        }
        else
        {
            /// 剩余箭数，但是还有轮数
            ChallengeDataManager.curIndex++;
            ShowFinishUI( false);
        }
    }
    
    /// <summary>
    /// Success comes from GameLevTargetManager. Train mode then updates the unlock level, stars and
    /// record, and mission mode marks the mission as finished.
    /// </summary>
    private void PassTargetModeFinish()
    {
        if (GameLevTargetManager.IsPassThisLev())
        {
            //成功闯关
            status = ShootStatus.Sucess;

            //check
            GameLevTargetManager.BalanceAwardWhenFinish(true);

            if (GameDataManager.gameMode == GameMode.train)
            {
                //计算星数，
                int unlockLevBef = GameDataManager.GetUnlockTrainLev();
                // Unlocks the next level only when the player is on the highest unlocked level and
                // it is below the total. For example, with 4 unlocked, playing level 4 of 10
                // stores 5, while replaying level 3 changes nothing.
                if (GameDataManager.curTrainLevel >= unlockLevBef && GameDataManager.curTrainLevel < GameDataManager.totalTrainLevel)
                {
                    ++unlockLevBef;
                    GameDataManager.SetUnlockTrainLev(unlockLevBef);
                }

                int curStarCount = GameDataManager.GetTrainStar(GameDataManager.curTrainLevel);
                int finStarCount = GameLevTargetManager.GetFinishStar();

                // Stars and the score record are only ever raised, never lowered.
                if (finStarCount > curStarCount)
                {
                    GameDataManager.SetTrainStar(GameDataManager.curTrainLevel, finStarCount);
                }
                if (RingsManager.totalScore > GameDataManager.GetTrainHisRcd(GameDataManager.curTrainLevel))
                    GameDataManager.SetTrainHisRcd(GameDataManager.curTrainLevel, RingsManager.totalScore);

            }
            else if (GameDataManager.gameMode == GameMode.mission)
            {
                //修改任务数据
                MissionDataManager.FinishOneMission(MissionDataManager.GetCurMissionDataId());
            }
            else if (GameDataManager.gameMode == GameMode.challenge)
            {

            }
        }
        else
        {
            GameLevTargetManager.BalanceAwardWhenFinish(false);
            //失败闯关
            status = ShootStatus.Fail;
        }

        //结算奖励
        if (GameDataManager.gameMode == GameMode.train)
        {
            // Only train mode adds the award computed by BalanceAwardWhenFinish to the player's
            // gold here.
            GameDataManager.ChangeGold(GameLevTargetManager.award);
        }

        // PassTargetShow marks newly reached targets as passed. If any were shown, the finish UI
        // waits 1.5 seconds so those notices can be seen.
        if (PassTargetShow(true))
        {
            //有消息显示
            StartCoroutine(ShowFinishUIDelay());
        }
        else
        {
            ShowFinishUI();
        }
    }

    private IEnumerator ShowFinishUIDelay(bool isFinish = true)
    {
        yield return new WaitForSeconds(1.5f);

        ShowFinishUI();
    }

    /// <summary>
    /// isFinish only matters in challenge mode, where false shows the next-round screen instead of
    /// the final one.
    /// </summary>
    private void ShowFinishUI(bool isFinish = true)
    {
        if (GameDataManager.gameMode == GameMode.challenge)
        {
            if (isFinish)
            {
                gameUiManager.FinishChallengeGame();
            }
            else
            {
                gameUiManager.FinishChallengeNextRound();                
            }
        }
        else
        {
            gameUiManager.FinishPassTargetGame();
        }

    }

    /// <summary>
    /// The curve input is the elapsed time divided by twice the camera's shooting time, so the
    /// input range 0 to 1 covers 2 × timeShooting seconds. For timeShooting 1.5, the input is 0.5
    /// after 1.5 seconds. fixedDeltaTime is scaled by the same value.
    /// </summary>
    private void TimeScaleChange()
    {
        float cvScale = 1.0f / (cameraManager.timeShooting * 2);
        Time.timeScale = curve.Evaluate((Time.time - startTime) * cvScale);//anitmation cuvr
        Time.fixedDeltaTime = 0.02f * curve.Evaluate((Time.time - startTime) * cvScale);
    }

    
    
    /// <summary>
    /// Runs on each drawArrow frame while the camera reports isCameraBack. It resets the camera and
    /// wind, shows the pause button that DrawArrow hid, and restarts the target timer that
    /// CheckArrowOutBridle stopped.
    /// </summary>
    private void NextRoundPrepare()
    {
        cameraManager.ResetShootCamera();
        cameraManager.isCameraBackStart = false;

        if (GameDataManager.gameMode == GameMode.challenge)
        {
            // Challenge wind depends on the round's arrow count, and that count is increased
            // further down in this method.
            environmentManager.resetWindForceForChallenge(arrowCountManager.curRoundArrowCount);
        }
        else
        {
            environmentManager.resetWindForce();
        }
        

        GameUiManger gameUiManager = GameObject.Find("GameUiController").GetComponent<GameUiManger>();
        Button btnPauseGame = gameUiManager.btnPauseGame;
        btnPauseGame.gameObject.SetActive(true);



        TargetMovement tgtMove = bridleManager.movement.GetComponent<TargetMovement>();
        tgtMove.isTiming = true;

        if (GameDataManager.gameMode == GameMode.challenge)
        {
            // In challenge mode this also starts the AI's round and saves the current rank as the
            // previous one for the rank display.
            arrowCountManager.curRoundArrowCount++;
            arrowCountManager.RefreshRoundArrowCount();
            aiManager.BeginAiPlayRound();

            ChallengeDataManager.lastRank = ChallengeDataManager.rank;//更新上轮的排名
            gameUiManager.InitPalCurRank();
        }
            
    }

    /// <summary>
    /// Called from Update on the first press while idle. It switches the camera through the
    /// component on cameraController and starts drawing.
    /// </summary>
    public void beginShoot()
    {
        status = ShootStatus.drawArrow;

        //switch camera
        CameraManager cam = cameraController.GetComponent<CameraManager>();
        cam.ChangeCamera();

        if (GameDataManager.gameMode == GameMode.challenge)
        {
            aiManager.BeginAiPlayRound();
        }
    }

    /// <summary>
    /// Moves the arrow, bowstring and right arm back in a straight line as curDrawtime grows. With
    /// drawDistance 0.5 and 0.8 seconds, holding for 0.4 seconds pulls them back 0.25 and turns the
    /// arrow and elbow by 4.5 degrees.
    /// </summary>
    private void DrawArrow()
    {
        if (!isArrowNew)
        {
            return;
        }

        Vector3 arrowPos = initArrowPos;
        Vector3 arrowEuler = initArrowEuler;
        Vector3 bowstringPos = initBowstringPos;
        Vector3 rightArmPos = initRightArmPos;
        Vector3 rightElbowArmEuler = inityRightElbowArmEuler;
        float EulerMax = 9;
        // A touch counts as holding only in its Moved phase.
        if (Input.GetMouseButton(0)
            || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Moved))
        {
            if (!isDrawing)
            {
                isDrawing = true;
                MusicManager.PlaySound("sound/BowDraw");
            }
            curDrawtime += Time.deltaTime;

            // The poses for this frame use the draw time before the reset below, so the full draw
            // is applied on the frame that enters aiming.
            arrowPos.z = initArrowPos.z - drawDistance * curDrawtime / timeDrawArrow;
            arrowEuler.z = initArrowEuler.z + EulerMax * curDrawtime / timeDrawArrow;
            bowstringPos.z = initBowstringPos.z - drawDistance * curDrawtime / timeDrawArrow;
            rightArmPos.z = initRightArmPos.z - drawDistance * curDrawtime / timeDrawArrow;
            rightElbowArmEuler.x = inityRightElbowArmEuler.x + EulerMax * curDrawtime / timeDrawArrow;

            // A full draw ends the draw phase and hides the pause button until NextRoundPrepare
            // shows it again.
            if (curDrawtime >= timeDrawArrow)//draw time
            {
                curDrawtime = 0;
                status = ShootStatus.aiming;

                GameUiManger gameUiManager = GameObject.Find("GameUiController").GetComponent<GameUiManger>();
                Button btnPauseGame = gameUiManager.btnPauseGame;
                btnPauseGame.gameObject.SetActive(false);
            }
        }
        else
        {
            if (isDrawing)
            {
                isDrawing = false;
                MusicManager.StopSound();
            }
            // Releasing early undoes the draw at twice the draw speed. The elbow angle is not
            // recalculated in this branch, so it goes straight back to rest.
            curDrawtime -= 2 * Time.deltaTime;
            if (curDrawtime < 0)
            {
                curDrawtime = 0;
            }

            arrowPos.z = initArrowPos.z - drawDistance * curDrawtime / timeDrawArrow;
            arrowEuler.z = initArrowEuler.z + EulerMax * curDrawtime / timeDrawArrow;
            bowstringPos.z = initBowstringPos.z - drawDistance * curDrawtime / timeDrawArrow;
            rightArmPos.z = initRightArmPos.z - drawDistance * curDrawtime / timeDrawArrow;

            if (arrowPos.z > initArrowPos.z)
            {
                arrowPos.z = initArrowPos.z;
            }
        }

        arrow.transform.localPosition = arrowPos;
        arrow.transform.localRotation = Quaternion.Euler(arrowEuler);

        bowString.transform.localPosition = bowstringPos;

        rightArm.transform.localPosition = rightArmPos;
        rightElbow.transform.localRotation = Quaternion.Euler(rightElbowArmEuler); 
    }

    /// <summary>
    /// Public reset for a new round. It clears the aim timer and the ignore flag, spawns a fresh
    /// arrow so DrawArrow runs again, and returns the arm to rest.
    /// </summary>
    public void gotoNextRound()
    {
        aimTimeManager.reset();
        isIgnoreOutArrow = false;
        CreateNewArrow();

        rightArm.transform.localPosition = initRightArmPos;
    }

    //update the sight info
    private void aimBeforeShoot()
    {
        //check if start time
        if (!aimTimeManager.isTiming)
        {
            // Starts the aim timer on the first aiming frame. shoot stops it.
            aimTimeManager.isTiming = true;
        }

        // Firing happens on release or, further down, when the aim time reaches
        // GameConfig.maxAimTime, not this class's maxAimTime field. The status changes before
        // shoot is called.
        if (Input.GetMouseButtonUp(0) 
            || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
        {
            status = ShootStatus.shootForecast;//change state
            shoot();
        }
        else
        {
            //自动松手发射箭
            if (aimTimeManager.duration >= GameConfig.maxAimTime)
            {
                status = ShootStatus.shootForecast;//change state
                shoot();
            }
        }
    }
    
    /// <summary>
    /// Compares the arrow's world z with the precomputed threshold. Because showResult is set here,
    /// the check runs only once per arrow.
    /// </summary>
    private void CheckArrowOutBridle()
    {
        float arrowZ = arrow.transform.position.z;
        //判断箭是否脱靶
		if (arrowZ >= outBridleZ)
		{
            GameLevTargetManager.CheckChangeTargetRecOutObj();

            //刷新总排名
            //用总总分来做最终排名
            if (GameDataManager.gameMode == GameMode.challenge && !gameUiManager.isBeginRefreshTotalRank)
            {
                // The flag makes the total rank update once per result in challenge mode.
                gameUiManager.isBeginRefreshTotalRank = true;
                ChallengeDataManager.UpdateRank(RingsManager.totalScore, aiManager);
                gameUiManager.RefreshPalTotalRank();
            }

            setShootStatus(ShootStatus.showResult);

            TargetMovement tgtMove = bridleManager.movement.GetComponent<TargetMovement>();
            tgtMove.isTiming = false;
            // Invoke by name removes the arrow after the result has been shown for
            // timeWhenshowResult seconds.
            Invoke("DestroyCurArrow", timeWhenshowResult);//wait some seconds , then reset
        }
    }

    /// <summary>
    /// Schedules NoticeNextStatus after a delay that depends on the current state. Other states
    /// schedule nothing, so callers must call this once per timed step.
    /// </summary>
    public void ChangeShootStatutsDelay()
    {
        if (status == ShootStatus.showResult)
        {
            Invoke("NoticeNextStatus", timeWhenshowResult); //wait, then change
        }
        else if (status == ShootStatus.moveToBridleCenter)
        {
            Invoke("NoticeNextStatus", timeWhenMoveCnt);
        }
        else if (status == ShootStatus.nextRound)
        {
            Invoke("NoticeNextStatus", timeBtwRound);
        }
    }

    private void NoticeNextStatus()
    {
        // Moves showResult to moveToBridleCenter, then to finish, waitContinue or nextRound, and
        // finally nextRound to drawArrow.
        if (status == ShootStatus.showResult)
        {
            status = ShootStatus.moveToBridleCenter;
        }
        else if (status == ShootStatus.moveToBridleCenter)
        {
            // With no arrows left the game finishes, unless the conditions below allow an offer to
            // buy an extra arrow.
            if (arrowCountManager.arrowCount <= 0)
            {
                // finish game
                status = ShootStatus.finish;

                //check if have arrowCastToExtraArrow
                // if wanna extra arrow
                if (GameDataManager.gameMode == GameMode.train
                    && GameDataManager.GetUnlockTrainLev() == GameDataManager.curTrainLevel
                    && !isAddShootTime
                    && !GameLevTargetManager.IsPassThisLev()
                    && GameDataManager.gold >= GameConfig.castForExtralArrow)
                {
                    // The offer needs all of these: train mode, the highest unlocked level, no
                    // earlier offer, the level not yet passed, and enough gold.
                    status = ShootStatus.waitContinue;
                }
            }
            else
            {

                // In challenge mode the round ends once the arrows used this round reach the
                // level's arrow count.
                if (GameDataManager.gameMode == GameMode.challenge)
                {
                    if (arrowCountManager.curRoundArrowCount >= GameDataManager.GetGameLevData().arrowCount)
                    {
                        status = ShootStatus.finish;
                        return;
                    }
                }
                else
                {
                    // The other modes can end early once failure or success is already certain.
                    if (GameLevTargetManager.CheckGameFailedAdvance())
                    {
                        status = ShootStatus.finish;
                        return;
                    }

                    if (GameLevTargetManager.CheckGameSuccessAdvance())
                    {
                        status = ShootStatus.finish;
                        return;
                    }
                }
                // continue 
                status = ShootStatus.nextRound;
            }
        }
        else if (status == ShootStatus.nextRound)
        {
            //show image and text 
            status = ShootStatus.drawArrow;
        }
    }
    
    // when shhot result change Transform 
    private void changeShootTransform()
    {
        
    }

    void OnGUI()
    {
    }
    
    public ShootStatus getShootStatus()
    {
        return status;
    }

    public void setShootStatus(ShootStatus curStatus)
    {
        status = curStatus;
    }

    public void saveBefStatus()
    {
        statusBefPause = status;
    }

    public void resumeStatus()
    {
        status = statusBefPause;
    }

    /// <summary>
    /// The arrow gets a forward impulse along this object's facing and is then detached. Because of
    /// that, the re-aim further down does not move the arrow.
    /// </summary>
    public void shoot()
    {
        MusicManager.PlaySound("sound/ArrowShoot");
        //add force to Arrow
        offsetArrowAndSight = sight.transform.position - arrow.transform.position; //caculate offset 

        // Keeps only the sideways and vertical gap, so ShootForecast does not move the arrow along
        // its flight.
        offsetArrowAndSight.z = 0;
        Rigidbody arrowRigibody = arrow.GetComponent<Rigidbody>();
        arrowRigibody.AddForce(transform.forward * arrowImplus, ForceMode.Impulse);
        if (!isBowInRange)
        {
            // Out of range, the arrow gets an extra downward push and turns up to 15 degrees
            // toward the point straight below it at y = 0.
            arrowRigibody.AddForce(Vector3.down * outRangeImpulse, ForceMode.Impulse);
            Vector3 lookatTarget = arrow.transform.position;
            lookatTarget.y = 0;
            LookatPoint(arrow, lookatTarget, 15f);
        }
        // add the parent to null
        arrow.transform.SetParent(null);
        arrow.GetComponent<ArrowObj>().StartRotaion();

        isArrowNew = false;

        //reset the shoot orientation
        //bridleMove
        if (GameDataManager.GetGameLevData().bridleMoveType == MoveType.line)
        {
            ResetMoveShootRotation();
        }
        else
        {
            ResetShootRotation();
        }
		//arrow count
		arrowCountManager.arrowCount--;
        // The decrement happens here, so NoticeNextStatus sees the new count when it decides
        // whether the game is finished.
        if (GameDataManager.gameMode == GameMode.challenge)
        {
            ChallengeDataManager.totalArrowCounts++;
        }
        gameUiManager.RefreshArrowCountUi();
        aimTimeManager.isTiming = false;
        // The bowstring and elbow are reset here, while the arm position waits until
        // gotoNextRound.
        bowString.transform.localPosition = initBowstringPos;
        rightElbow.transform.localRotation = Quaternion.Euler(inityRightElbowArmEuler);

        arrow.transform.Find("erraweffect").gameObject.SetActive(true);
        Debug.Log("shoot now! time=" + Time.time);

		if (GameDataManager.gameMode == GameMode.challenge)
		{
            Debug.Log("RefreshPalRoundRank begin");
			gameUiManager.RefreshPalRoundRank ();
            Debug.Log("RefreshPalRoundRank end");
		}
    }

    private void ResetShootRotation()
    {
        // insideUnitCircle × 2 gives a point within radius 2. For example, (1.2, -0.8) gives a yaw
        // of 1.2 and a pitch of -1.8.
        Vector2 offsetRotation = Random.insideUnitCircle * 2.0f;

        initRotation.y = offsetRotation.x;
        // The vertical angle (Euler x, pitch) is always at least 1 degree, at most 3, in the
        // negative direction (upward); the horizontal angle (Euler y, yaw) is within ±2.
        initRotation.x = -1 - Mathf.Abs(offsetRotation.y);
        

        transform.rotation = Quaternion.Euler(initRotation);
    }

    /// <summary>
    /// Aims near the target's center: up to 0.5 off sideways and up to 0.25 higher. LookatPoint
    /// turns at most 10 degrees per call.
    /// </summary>
    private void ResetMoveShootRotation()
    {
        Vector2 offsetRotation = Random.insideUnitCircle * 0.5f;
        Vector3 bridleCenter = bridleManager.GetBridleCenterPos();
        bridleCenter.x += offsetRotation.x;
        // Taking Abs of y means the aim point is never below the center.
        bridleCenter.y += Mathf.Abs(offsetRotation.y) * 0.5f;
        LookatPoint(this.gameObject, bridleCenter);
    }
    
    /// <summary>
    /// Casts a ray up to 200 units from the sight along its forward. It scores only hits on objects
    /// tagged "Bridle" and returns 0 otherwise.
    /// </summary>
    private int PreCalRings()
    {
        Vector3 bgbridlPosition = sight.transform.position;
        Vector3 directions = sight.transform.forward;
        float maxDistance = 200.0f;
        Ray ray = new Ray(bgbridlPosition, directions.normalized);
        RaycastHit hitInfo;

        int ringforecast = 0;
        if (Physics.Raycast(ray, out hitInfo, maxDistance))
        {
            if (hitInfo.collider.tag == "Bridle")
            {
                Vector3 forecastPos = hitInfo.point;
                Vector3 windOffset = new Vector3(0, 0, 0);
                //初步提前射箭的
                if (environmentManager.windImpulse != 0)
                {
                    windOffset = CalOffsetWithWind();
                }

                forecastPos += windOffset;

                Vector3 objectCenterPos = forecastPos;
                Vector3 toCenterDir = objectCenterPos - bridleManager.GetBridleCenterPos();
                // Only the distance in the target's plane counts for scoring, so z is cleared.
                toCenterDir.z = 0;
                float distToCenter = toCenterDir.magnitude;

				ringforecast = bridleManager.CalScore(distToCenter );

            }
        }

        Debug.Log("you will hit " + ringforecast + " rings!");
        return ringforecast;
    }

    /// <summary>
    /// Scores from the distance predicted by constant-velocity motion, without a raycast.
    /// </summary>
    private int PreCalRingsWithOutRay()
    {
        float distToCenter = Getppredictionmagnitude();


        int ringforecast = bridleManager.CalScore(distToCenter);
        
        Debug.Log("you will hit " + ringforecast + " rings!");
        return ringforecast;
    }
    
    /// <summary>
    /// Waits until the arrow has flown at least 0.03 seconds so its velocity can be read. If the z
    /// velocity is still 0, the wait starts again, because launchTime was already reset.
    /// </summary>
    private void ShootForecast()
    {
        if (launchTime < 0.03f)
        {
            launchTime += Time.deltaTime;
        }
        else
        {
            launchTime = 0;
            //caculate the effect of the wind
            Rigidbody arrowRigibody = arrow.GetComponent<Rigidbody>();
            if (arrowRigibody.velocity.z == 0)
            {
                return;
            }
            // After the arrow is detached, localPosition equals its world position, so adding the
            // offset moves it onto the sight line.
            velocityArrow = arrowRigibody.velocity;//caculate initial impulse

            //caculate the effect of the wind
            arrow.transform.localPosition = arrow.transform.localPosition + offsetArrowAndSight;

            float shootTime = GetShootTime();

            environmentManager.AddWindOffset(arrow, shootTime);

            if (!isBowInRange)
            {
                shootResult = ShootResult.outBridle;
            }
            else
            {
                //caculate rings with not ray
                int ringScore = PreCalRingsWithOutRay();

                // A score of 11 counts as perfect and 0 counts as a miss.
                if (ringScore == 11)
                {
                    shootResult = ShootResult.perfecet;
                }
                else if (ringScore == 0)
                {
                    shootResult = ShootResult.outBridle;
                }
                else
                {
                    shootResult = ShootResult.hitBridle;
                }
            }
            status = ShootStatus.shooting;
        }
    }

    /// <summary>
    /// Assumes constant speed along z. With the target at z 30, the arrow at z 2 and a z velocity
    /// of 14, it returns 2 seconds.
    /// </summary>
    private float GetShootTime()
    {
        Rigidbody arrowRigibody = arrow.GetComponent<Rigidbody>();
        //assuming  the arrow move at a constant speed
        //shooting time = DistBetArrowAndBridle / Velocity.z
        float DistBetArrowAndBridle = bridle.transform.position.z - arrow.transform.position.z;
        Vector3 velocity = arrowRigibody.velocity;
        float shootingTime = DistBetArrowAndBridle / velocity.z;

        return shootingTime;
    }

    /// <summary>
    /// Predicts where the arrow will be when it reaches the target and measures its distance from
    /// the target's center in x and y.
    /// </summary>
    private float Getppredictionmagnitude()
    {
        //calculate the arrow position based on constant velocity
        Vector3 arrMovPred = new Vector3(0, 0, 0);

        Rigidbody arrowRigibody = arrow.GetComponent<Rigidbody>();
        Vector3 velocity = arrowRigibody.velocity;
        float timeShoting = GetShootTime();

        arrMovPred = arrow.transform.position + velocity * timeShoting;
        
        TargetMovement tgtMove = bridleManager.movement.GetComponent<TargetMovement>();
        Vector3 bridleCenter = new Vector3(0, 0, 0);
        // A vibrating target is measured at its current position. Other targets use the line
        // movement's predicted position at the arrival time.
        if (tgtMove.movenType == MoveType.vibrate)
        {
            bridleCenter = bridle.transform.position;
        }
        else
        {
            bridleCenter = tgtMove.GetPredictionMoveLine(timeShoting);
        }

        Vector3 distVector = arrMovPred - bridleCenter;
        distVector.z = 0;

        float distToCenter = distVector.magnitude;

        return distToCenter;
    }

    /// <summary>
    /// Treats the wind as a constant sideways speed of impulse ÷ mass for the whole flight. With
    /// impulse 2, mass 0.5 and time 2, the offset is 8, positive x for left wind and negative
    /// otherwise.
    /// </summary>
    private Vector3 CalOffsetWithWind()
    {
        Vector3 windOffset = new Vector3(0, 0, 0);

        Rigidbody arrowRigibody = arrow.GetComponent<Rigidbody>();
        float ShootTime = GetShootTime();
        float initWindSpeed = environmentManager.windImpulse / arrowRigibody.mass;

        if (environmentManager.windDirection == WindDirection.left)
        {
            windOffset.x = initWindSpeed * ShootTime;
        }
        else
        {
            windOffset.x = -initWindSpeed * ShootTime;
        }

        return windOffset;
    }
    /// <summary>
    /// worldPositionStays is false, so the bow keeps its prefab pose relative to this object.
    /// </summary>
    public void CreateNewBow()
    {
        bow = Instantiate(bowModel);
        bow.transform.SetParent(this.transform, false);
        bow.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
    }

    /// <summary>
    /// Replaces the arrow reference without destroying the old arrow. DestroyCurArrow removes the
    /// flown arrow separately.
    /// </summary>
    public void CreateNewArrow()
    {
        // create new one
        arrow = Instantiate(arrowModel);
        arrow.transform.SetParent(this.transform, false);
        arrow.transform.localPosition = initArrowPos;
        arrow.transform.localRotation = Quaternion.Euler(0, 0, 0);
        arrow.transform.Find("erraweffect").gameObject.SetActive(false);

        isArrowNew = true;
    }

    public GameObject GetCurArrow()
    {
        return arrow;
    }

    /// <summary>
    /// Runs through Invoke after the result delay.
    /// </summary>
    private void DestroyCurArrow()
    {
        Destroy(arrow);
        arrow = null;
    }

    /// <summary>
    /// Shows each target that was not yet passed and is now reached. alreadyCnt gives each notice
    /// its place in the stack. Marking targets as passed keeps them from showing again, and the
    /// result is whether anything was shown.
    /// </summary>
    public bool PassTargetShow(bool isFinish)
    {
        bool ret = false;
        int alreadyCnt = 0;
        //有挑战目标提醒
        //_需求告知用户达成的目标
        for (int i = 0; i < GameLevTargetManager.GetTargetCount(); ++i)
        {
            if (!GameLevTargetManager.IsPassed(i) && GameLevTargetManager.IsPassTarget(i, isFinish))
            {
                //try to show param
                //title content        
                gameUiManager.ShowPassTarget(i, alreadyCnt);

                alreadyCnt++;

                //if show set the state
                GameLevTargetManager.SetPassed(i, true);
                ret = true;
            }
        }
        return ret;
    }

    /// <summary>
    /// Turns srcObj toward the point by at most maxDegressDetal degrees, so one call may not face
    /// it fully.
    /// </summary>
    private void LookatPoint(GameObject srcObj, Vector3 targetPoint, float maxDegressDetal = 10)
    {
        Vector3 curPosition = srcObj.transform.position;
        Quaternion curRotation = srcObj.transform.rotation;
        Vector3 directions = (targetPoint - curPosition).normalized;
        Quaternion toRotation = Quaternion.LookRotation(directions);
        srcObj.transform.rotation = Quaternion.RotateTowards(curRotation, toRotation, maxDegressDetal);
    }

    /// <summary>
    /// Works like LookatPoint but aims at another object's position, turning at most 0.5 degrees by
    /// default.
    /// </summary>
    private void LookatTarget(GameObject srcObj, GameObject targetObj, float maxDegressDetal = 0.5f)
    {
        Vector3 curPosition = srcObj.transform.position;
        Quaternion curRotation = srcObj.transform.rotation;
        Vector3 directions = (targetObj.transform.position - curPosition).normalized;
        Quaternion toRotation = Quaternion.LookRotation(directions);
        srcObj.transform.rotation = Quaternion.RotateTowards(curRotation, toRotation, maxDegressDetal);
    }
}
