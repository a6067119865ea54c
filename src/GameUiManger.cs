/*
 * Runs the in-game archery HUD and its overlay panels. It reads and sets the shot state through
 * the ShootManager on shootPlayer, and slides the pause, finish, target, skip and pass-target
 * panels with DOTween to match that state and the game mode (train, mission or challenge). Awake
 * caches panels found by name, and Start fills their borders from the static GameLevTargetManager
 * and ChallengeDataManager, so those must hold the current level before the scene starts. Update
 * maps Escape onto pause, resume or leaving, and in challenge mode starts a timed chain that
 * reveals AI rows on a ten-row rank board. Button handlers end in SceneOperator scene changes,
 * GameDataManager gold spends, or GameSDKManager ad calls gated by GameConfig.isUseSDK.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using System.Text;

/// <summary>
/// The public fields are wired in the Inspector and are used without null checks in Awake and
/// Start, so each one must be assigned in the scene.
/// </summary>
public class GameUiManger : MonoBehaviour
{
    /// <summary>
    /// Taken from shootPlayer in Awake. Almost every handler reads or sets its ShootStatus, so
    /// shootPlayer must carry a ShootManager component.
    /// </summary>
    ShootManager shootManager;

    public Text txtPoints;
    public Button btnPauseGame;
    /// <summary>
    /// Raised by ClickBtnPauseBegan and lowered by the pause and resume end handlers. It records
    /// that a UI button press is under way.
    /// </summary>
    public bool isGameUiClick;
        
    public GameObject cvsPause;
    public GameObject cvsTarget;
    public GameObject shootPlayer;

    public Image panelMask;
    public Image panelMaskInTarget;
   

    public Button btnContinue;

    public Image palTargetInFinish;
    public Image palTargetInPause;
    public Image palTargetInTarget;

    public Text txtResult;
    public Text txtLevel;

    public GameObject palPassTarget;
    public GameObject palOutRange;
    public GameObject txtGold;
    public GameObject palPayForMoreArrow;
    public GameObject palMaskGame;
    public GameObject gameUiShow;
    public Button btnMusicInSet;
    public Button btnSoundInSet;

    public Image palPayForSkip;
    public Image PalSkipMask;
    public Text txtDistance;
    
    /// <summary>
    /// Pixel size of the screen, captured once in Awake. The frame-stepped slide coroutines use its
    /// height, so a later resolution change is not picked up.
    /// </summary>
    Vector2 sizeScreen;


    GameObject palPause;
    GameObject palFinish;


    /// <summary>
    /// Rest positions of the pause and finish panels, read in Start while they are still parked.
    /// MoveToTop returns panels to these Y values, and BeginGame also parks the challenge target
    /// panel at initFinishPos.
    /// </summary>
    Vector3 initPausePos;
    Vector3 initFinishPos;

    /// <summary>
    /// Holds the most recently spawned pass-target banner. Earlier banners stay alive until their
    /// own sequence completes.
    /// </summary>
    GameObject passTargeShow;

    /// <summary>
    /// Recorded only in mission mode. ClickSkipNo slides the skip dialog back to this Y.
    /// </summary>
    Vector3 posPalSkip;

    GameObject cvsGame;

    /// <summary>
    /// Looked up only in challenge mode and null otherwise, so the waiting-for-AI methods are valid
    /// only in challenge games.
    /// </summary>
    GameObject palWaitingForAi;

    GameObject palCurRank;
    /// <summary>
    /// Makes sure Update starts only one RefreshRankDetal chain per round. RefreshPalRoundRank
    /// clears it so the next round can start a new chain.
    /// </summary>
    bool isBeginRefreshRank;
    public bool isBeginRefreshTotalRank;

    /// <summary>
    /// Number of AI rows revealed by the current chain. The chain stops once the count reaches 9,
    /// leaving room for the player's own row among the ten.
    /// </summary>
    float rankRefreshCount = 0;

    /// <summary>
    /// True while a native ad is on screen. ShowNativeAdv will not show a second one, and
    /// ResumeGame and ClickBtnGoLogo hide the ad and clear the flag.
    /// </summary>
    bool isShowNative;

    /// <summary>
    /// Filled by GETTexture when the download ends. Until then RefreshSelfHead leaves head images
    /// unchanged.
    /// </summary>
    Texture2D selfTexture = null;

    void Awake()
    {
        // The points text starts hidden. ShowPointsProcess spawns separate floating texts instead
        // of using it.
        txtPoints.gameObject.SetActive(false);

        isGameUiClick = false;

        shootManager = shootPlayer.GetComponent<ShootManager>();

        // These values feed the pixel distances in MoveFrmTopToCenter and MoveFrmCenterToTop.
        sizeScreen.x = Screen.width;
        sizeScreen.y = Screen.height;

        // Only the alpha is cleared, so the overlay keeps its colour but starts invisible.
        // DarkBackgroud raises the alpha again on pause or finish.
        Color tmpColor;
        tmpColor = panelMask.color;
        tmpColor.a = 0f;
        panelMask.color = tmpColor;

        // GameObject.Find returns only active objects, so cvsGame must be active when Awake runs
        // or the challenge lookups below fail.
        cvsGame = GameObject.Find("cvsGame");

        // The .gameObject access fails if a child is missing, so these names must match the
        // cvsPause hierarchy exactly.
        palPause = cvsPause.transform.Find("palPause").gameObject;
        palFinish = cvsPause.transform.Find("palFinish").gameObject;
        // The AI-waiting panel and the rank board exist only for challenge games. The waiting
        // panel is hidden until ShowWaitAiPal.
        if (GameDataManager.gameMode == GameMode.challenge) {
            palWaitingForAi = cvsPause.transform.Find("palWaitingForAi").gameObject;
            palWaitingForAi.SetActive(false);

            palCurRank = cvsGame.transform.Find("palCurRank").gameObject;
            // String concatenation gives "palPlayerResult1", the first row of the rank board.
            string palName = "palPlayerResult" + 1;
            GameObject palPlayer = palCurRank.transform.Find(palName).gameObject;
            Image imgPlayerFlag = palPlayer.transform.Find("imgPlayerFlag").GetComponent<Image>();
            Image imgRise = palPlayer.transform.Find("imgRise").GetComponent<Image>();
        }
    }

    // Use this for initialization
    void Start()
    {
        // Mission mode remembers the skip dialog's hidden position, and challenge mode draws the
        // full rank board once before play.
        if (GameDataManager.gameMode == GameMode.mission)
            posPalSkip = palPayForSkip.transform.localPosition;
        else if (GameDataManager.gameMode == GameMode.challenge)
            InitPalCurRank();
        // Both panels are parked off screen at Start. Their positions here become the return
        // targets for MoveToTop.
        initPausePos = palPause.GetComponent<RectTransform>().localPosition;
        initFinishPos = palFinish.GetComponent<RectTransform>().localPosition;

        // The Init calls switch on the text and toggle rows for each target first, so the reflush
        // calls that follow can set the toggle states on rows that are already visible.
        InitFinishBorder();
        InitPauseBorder();
        InitTargetBorder();

        reflushPauseBoder();
        reflushFinishBoder();

        // The head download runs in the background. The picture appears only in rank rows that are
        // refreshed after it arrives.
        LoadSelfHead();
        // Brings the two settings switches in line with the stored music and sound flags.
        SetBtnMask(btnMusicInSet, MusicManager.isMusicEnable);
        SetBtnMask(btnSoundInSet, MusicManager.isSoundEnable);

        txtDistance.text = GameDataManager.GetGameLevData().distBridle + "m";
        if (GameConfig.isUseSDK)
            GameSDKManager.s_instance.ShowBannerToTop(false);

        // Per-scene flags are reset here so each level starts with no rank chain and no native ad.
        rankRefreshCount = 0;
        isBeginRefreshRank = false;
        isBeginRefreshTotalRank = false;
        isShowNative = false;
    }

    // Update is called once per frame
    void Update()
    {
        // Escape follows the shot state. Finish or Sucess leaves through ClickBtnGoLogo, drawArrow
        // pauses, showTarget goes back a layer, and pause resumes. Any other state, such as
        // aiming, ignores the key.
        if (Input.GetKeyDown(KeyCode.Escape)){
            if (shootManager.getShootStatus() != ShootStatus.pause) {
                MusicManager.PlaySound("sound/UiButton");
                if (shootManager.getShootStatus() == ShootStatus.finish || shootManager.getShootStatus() == ShootStatus.Sucess)
                    ClickBtnGoLogo();
                else if(shootManager.getShootStatus() == ShootStatus.drawArrow)
                    pauseGame();
                else if(shootManager.getShootStatus() == ShootStatus.showTarget)
                    BackUiLayer();
            } 
            else
                ResumeGame();
        }
        

        // The reveal chain starts only after AIChallegeDataManager reports the round's arrows
        // complete, while the player is drawing or aiming. isBeginRefreshRank keeps it to one
        // chain.
        if (GameDataManager.gameMode == GameMode.challenge) {
            if (shootManager.getShootStatus() == ShootStatus.drawArrow || shootManager.getShootStatus() == ShootStatus.aiming) { 
                if (AIChallegeDataManager.isRoundArrowCompelete && !isBeginRefreshRank) {
                    isBeginRefreshRank = true;
                    StartCoroutine(RefreshRankDetal());
                }
            }
        }
    }

    /// <summary>
    /// Each pass waits one second, then reveals one or two AI rows and starts itself again. The
    /// chain stops when 9 or more rows have been counted, or when the player leaves drawArrow and
    /// aiming. Example: draws of 2, 1, 2, 2, 2 reach 9, and the sixth pass reveals nothing.
    /// </summary>
    IEnumerator RefreshRankDetal() {
        //等待1秒，前面的排名太快会把玩家自己的玩家挤掉，导致难以观察
        yield return new WaitForSeconds(1f);

        if (rankRefreshCount < 9) {
            if (shootManager.getShootStatus() == ShootStatus.drawArrow || shootManager.getShootStatus() == ShootStatus.aiming)
            {
                // The integer Random.Range excludes its upper bound, so count is 1 or 2. The
                // running total can pass 9; for example, 8 plus 2 gives 10.
                int count = UnityEngine.Random.Range(1, 3);
                rankRefreshCount += count;
                while (count > 0) {
                    RefreshOneRank();
                    count--;
                }

                StartCoroutine(RefreshRankDetal());
            }
        }
    }

    public void showPoint(int score)
    {
        // Runs as a coroutine so the text is spawned one frame after the call.
        StartCoroutine(ShowPointsProcess(score));
    }

    IEnumerator ShowPointsProcess(int score)
    {
        yield return null;

        // For example, a score of 8 displays "8 Point".
        string strScore = score + " Point";
        // This local shadows the txtPoints field, which stays hidden. The spawned text floats up
        // on cvsGame and is destroyed after 2 seconds.
        Text txtPoints = UIBaseManager.TextMoveUp("txtPoints", cvsGame.transform, 75, strScore);
        StartCoroutine(RemoveGmoDelay(txtPoints.gameObject, 2f));
    }

    /// <summary>
    /// The press half of the pause button only marks a UI click. The pause itself happens on
    /// release.
    /// </summary>
    public void ClickBtnPauseBegan()
    {
        Debug.Log("ClickBtnPause");
        ButtonClicked();
    }

    /// <summary>
    /// On release the click mark is cleared before pausing, so isGameUiClick is false while paused.
    /// </summary>
    public void ClickBtnPauseEnd(){
        Debug.Log("ClickBtnPauseEnd");
        CancelButtonClicked();
        MusicManager.PlaySound("sound/UiButton");
        pauseGame();
    }

    /// <summary>
    /// The same button continues after a win and resumes after a pause. On Sucess the branch
    /// depends on the mode; in every other state it resumes.
    /// </summary>
    public void ClickBtnResumeEnd() {
        Debug.Log("ClickBtnResumeEnd");
        MusicManager.PlaySound("sound/UiButton");
        CancelButtonClicked();

        if(shootManager.getShootStatus() == ShootStatus.Sucess)
        {
            if (GameDataManager.gameMode == GameMode.train)
            {
                // The train level is advanced and target data is reset before the Loading scene,
                // so the next level is read from fresh state.
                GameDataManager.curTrainLevel++;
                GameLevTargetManager.ResetTargetData();
                SceneOperator.GotoScene("Loading");
            }
            else if (GameDataManager.gameMode == GameMode.mission)
            {
                SceneOperator.GotoScene("MissionSelect");
            }else if(GameDataManager.gameMode == GameMode.challenge)
            {
                SceneOperator.GotoScene("Challenge");
            }
        }
        else
        {
            ResumeGame();
        }
    }

    /// <summary>
    /// Only the alpha changes, to a fixed partial opacity; the RGB values set in the scene are
    /// kept.
    /// </summary>
    void DarkBackgroud(Image palMask)
    {
        Color tmpColor;
        tmpColor = palMask.color;
        tmpColor.a = 0.7411765f;
        palMask.color = tmpColor;
    }

    void LightBackgroud(Image palMask)
    {
        Color tmpColor;
        tmpColor = palMask.color;
        tmpColor.a = 0f;
        palMask.color = tmpColor;
    }

    /// <summary>
    /// The current status is saved before it is switched to pause, so resumeStatus can restore it.
    /// Saving after the switch would restore pause.
    /// </summary>
    void pauseGame()
    {
        shootManager.saveBefStatus();
        shootManager.setShootStatus(ShootStatus.pause);

        // Stops the target's timer so a paused game does not run down time. ResumeGame and
        // BeginGame turn it back on.
        shootManager.bridle.GetComponent<BridleManager>().movement.GetComponent<TargetMovement>().isTiming = false;

        DarkBackgroud(panelMask);

        reflushPauseBoder();
        btnPauseGame.gameObject.SetActive(false);

        MoveToCenter(palPause);

        if (GameConfig.isUseSDK) {
            Debug.Log("call ShowPauseInterstitial");
            // In challenge mode the native ad is queued 0.8 seconds later. ShowNativeAdv checks
            // the pause state again, so resuming first cancels it in effect.
            if (GameDataManager.gameMode == GameMode.challenge)
                Invoke("ShowNativeAdv", 0.8f);

            GameSDKManager.s_instance.ShowPauseInterstitial();        
        }
    }

    /// <summary>
    /// Shows a native ad over the pause panel's palNative area, at most once until ResumeGame or
    /// ClickBtnGoLogo hides it and clears the flag.
    /// </summary>
    public void ShowNativeAdv() {
        if (!isShowNative) {
            if (shootManager.getShootStatus() == ShootStatus.pause) { 
                isShowNative = true;
            
                Image imgNative = palPause.transform.Find("palNative").GetComponent<Image>();

                // The panel's canvas size is scaled to screen pixels by screen size divided by
                // reference resolution, in float maths. Example: a width of 600 with a reference
                // of 1080 on a 2160-pixel screen gives 1200 pixels.
                int width = (int)(imgNative.GetComponent<RectTransform>().rect.width * (Screen.width / cvsPause.GetComponent<CanvasScaler>().referenceResolution.x));
                int height = (int)(imgNative.GetComponent<RectTransform>().rect.height * (Screen.height / cvsPause.GetComponent<CanvasScaler>().referenceResolution.y));
                // Subtracting half the size from the screen centre centres the rectangle. On the
                // 2160-wide screen above, x is 1080 minus 600, which is 480.
                int x = (Screen.width / 2) - (width / 2);
                int y = (Screen.height / 2) - (height / 2);
                Debug.Log("" + Screen.width + "  " + Screen.height);

                GameSDKManager.s_instance.ShowNativeAds(x, y, width, height);
            }
        }
    }

    /// <summary>
    /// Enters the target-viewing state and remembers the previous state, stops the target timer,
    /// and hides the pause button. In this state Escape calls BackUiLayer.
    /// </summary>
    public void ShowGameTarget()
    {
        shootManager.saveBefStatus();
        shootManager.setShootStatus(ShootStatus.showTarget);

        shootManager.bridle.GetComponent<BridleManager>().movement.GetComponent<TargetMovement>().isTiming = false;
        btnPauseGame.gameObject.SetActive(false);
    }


    public void BeginGame()
    {
        MusicManager.PlaySound("sound/UiButton");
        // The pause button stays hidden while any active object named palCourse exists, and is
        // shown otherwise.
        if (GameObject.Find("palCourse") != null)
        {
            btnPauseGame.gameObject.SetActive(false);
        }else
        {
            btnPauseGame.gameObject.SetActive(true);
        }

        GameObject palGameTarget = cvsTarget.transform.Find("palGameTarget").gameObject;
        // In challenge mode the target panel is hidden and parked instead of slid away. The pause
        // button is forced on for every round except round index 0, overriding the palCourse check
        // above.
        if (GameDataManager.gameMode == GameMode.challenge)
        {
            palGameTarget.gameObject.SetActive(false);
            palGameTarget.transform.localPosition = initFinishPos;
            if (ChallengeDataManager.curIndex != 0)
            {
                btnPauseGame.gameObject.SetActive(true);
            }
        }
        else{
            MoveToTop(palGameTarget, initFinishPos.y);
        }

        // The timer restarts before beginShoot, and the out-of-range prompt is checked after it,
        // using the bow state that beginShoot leaves.
        shootManager.bridle.GetComponent<BridleManager>().movement.GetComponent<TargetMovement>().isTiming = true;

        shootManager.beginShoot();

        if (!shootManager.isBowInRange)
        {
            BowOutRangePrompt();
        }
    }
    
    public void BowOutRangePrompt()
    {
        palOutRange.SetActive(true);

        Text txtOuRange = palOutRange.transform.Find("txtOuRange").GetComponent<Text>();

        // The fade to zero over 1.5 seconds is looped 100 times. With DOTween's default Restart
        // loop the alpha snaps back each cycle, so the text blinks for about 150 seconds.
        Tween t = txtOuRange.DOFade(0, 1.5f);
        t.SetLoops(100);
    }

    public void StopBowOutRangePrompt(){
        // Destroys the panel object itself rather than hiding it, so it no longer exists for the
        // rest of the scene.
        Destroy(palOutRange);
    }

    /// <summary>
    /// Completion callback for each heartbeat. It kills every tween still attached to the shop
    /// button's transform.
    /// </summary>
    void KillShopTween(){
        Button btnShop = palFinish.transform.Find("btnShop").GetComponent<Button>();
        btnShop.transform.DOKill();
    }

    /// <summary>
    /// One pulse scales the shop button up to 1.2 in 0.2 seconds, then back to 1 in 0.4 seconds.
    /// The button is looked up again on every pulse.
    /// </summary>
    void HeartbeatForShop(){
        Button btnShop = palFinish.transform.Find("btnShop").GetComponent<Button>();

        Sequence s = DOTween.Sequence();

        Tween t1 = btnShop.transform.DOScale(1.2f, 0.2f);
        t1.SetEase(Ease.Linear);

        Tween t2 = btnShop.transform.DOScale(1f, 0.4f);
        t2.SetEase(Ease.Linear);

        s.Append(t1);
        s.Append(t2);
        s.OnComplete(KillShopTween);
    }

    public void FinishPassTargetGame()
    {
        // The finish panel's content is refreshed before it slides to the centre, so the player
        // never sees stale values.
        DarkBackgroud(panelMask);

        reflushFinishBoder();

        txtGold.GetComponent<Text>().text = GameDataManager.gold.ToString();

        btnPauseGame.gameObject.SetActive(false);
        MoveToCenter(palFinish);

        // The first heartbeat comes after 2 seconds, and then one every 2 seconds.
        InvokeRepeating("HeartbeatForShop", 2, 2);

        // On failure continuing is impossible. In mission mode the skip button appears only if the
        // gold covers GameConfig.skipGoldNeed. Key 2 selects the fail interstitial.
        if (shootManager.getShootStatus() == ShootStatus.Fail)
        {
            btnContinue.gameObject.SetActive(false);

            if(GameDataManager.gameMode == GameMode.mission)
            {
                Button btnSkip = palFinish.transform.Find("btnSkip").GetComponent<Button>();
                if(GameDataManager.gold >= GameConfig.skipGoldNeed){
                    btnSkip.gameObject.SetActive(true);
                }else{
                    btnSkip.gameObject.SetActive(false);
                }
            }

            StartCoroutine(ShowInterstitialDelay(2));
        }
        else
        {
            if (GameDataManager.gameMode == GameMode.train)
            {
                // The continue button is hidden only when the current train level is at or beyond
                // both the unlocked level and the total. Example: current 20, unlocked 20, total
                // 20 hides it; current 8, unlocked 8, total 20 shows it.
                if (GameDataManager.curTrainLevel >= GameDataManager.GetUnlockTrainLev())
                {
                    if (GameDataManager.curTrainLevel >= GameDataManager.totalTrainLevel)
                    {
                        btnContinue.gameObject.SetActive(false);
                    }
                    else
                    {
                        btnContinue.gameObject.SetActive(true);
                    }
                }
                else{
                    btnContinue.gameObject.SetActive(true);
                }
            }
            else if(GameDataManager.gameMode == GameMode.mission)
            {
                // A won mission offers only continue; restart and home are hidden, so
                // ClickBtnResumeEnd leads back to MissionSelect.
                btnContinue.gameObject.SetActive(true);

                GameObject btnRestart = cvsPause.transform.Find("palFinish").Find("btnRestart").gameObject;
                GameObject btnGotoLogo = cvsPause.transform.Find("palFinish").Find("btnGotoLogo").gameObject;

                btnRestart.SetActive(false);
                btnGotoLogo.SetActive(false);
            }
            StartCoroutine(ShowInterstitialDelay(1));
        }       
    }

    /// <summary>
    /// The challenge end screen shows no continue or restart button. Key 1 selects the pass
    /// interstitial.
    /// </summary>
    public void FinishChallengeGame()
    {
        DarkBackgroud(panelMask);

        reflushFinishBoder();

        btnPauseGame.gameObject.SetActive(false);
        btnContinue.gameObject.SetActive(false);

        GameObject btnRestart = cvsPause.transform.Find("palFinish").Find("btnRestart").gameObject;
        btnRestart.SetActive(false);
        
        MoveToCenter(palFinish);

        StartCoroutine(ShowInterstitialDelay(1));
    }

    public void FinishChallengeNextRound()
    {
        DarkBackgroud(panelMask);

        btnPauseGame.gameObject.SetActive(false);

        Image palNextRound = cvsPause.transform.Find("palNextRound").GetComponent<Image>();
        palNextRound.gameObject.SetActive(true);

        Text txtPrompt = palNextRound.transform.Find("txtPrompt").GetComponent<Text>();
        // Shows the round index plus one; for example, curIndex 1 displays "Go to Round 2".
        txtPrompt.text = "Go to Round " +(ChallengeDataManager.curIndex + 1).ToString();
    }

    /// <summary>
    /// Waits one second, then offers the game-over video only when the SDK reports a video ready
    /// and GameConfig.isUseSDK is set.
    /// </summary>
    IEnumerator ShowVedioAdvDelay() 
    {
        yield return new WaitForSeconds(1f);
        if (GameSDKManager.s_instance.CanShowVideo() && GameConfig.isUseSDK) {
            GameSDKManager.s_instance.ShowVideo(SDKEventType.viewAdvWhenGameOver, null);
        }
    }

    /// <summary>
    /// Waits one second of scaled time before the ad. Key 0 shows the pause ad, 1 the pass ad, and
    /// any other value the fail ad.
    /// </summary>
    IEnumerator ShowInterstitialDelay(int key) {
        yield return new WaitForSeconds(1f);
        if (GameConfig.isUseSDK)
        {
            if (key == 0)
            {
                GameSDKManager.s_instance.ShowPauseInterstitial();
            }
            else if (key == 1)
            {
                GameSDKManager.s_instance.ShowPassInterstitial();
            }
            else {
                GameSDKManager.s_instance.ShowFailInterstitial();
            }
        }
    }

    /// <summary>
    /// For each target i it switches on the children numbered i+1 (txtTarget, txtTargetData and
    /// tgTarget), so the panel needs one set of these per target. Example: two targets use
    /// txtTarget1 and txtTarget2. Rows past the count keep their scene state.
    /// </summary>
    void SetTargetBorderForPassMode(Image palTarget){
        int targetCount = GameLevTargetManager.GetTargetCount();
        for(int i=0;i<targetCount;i++)
        {
            GameTargetData gameTargetData = GameLevTargetManager.GetTargetConf(i);

            int txtIndex = i + 1; 

            //显示内容
            string txtNameStr = "txtTarget" + txtIndex;
            Text txtTarget = palTarget.transform.Find(txtNameStr).gameObject.GetComponent<Text>();
            txtTarget.gameObject.SetActive(true);

            //设置内容显示
            string strTarget = GameLevTargetManager.GetTargetDesc(gameTargetData);
            txtTarget.text = strTarget;

            //显示数据
            string txtDataStr = "txtTargetData" + txtIndex;
            Text txtTargetData = palTarget.transform.Find(txtDataStr).gameObject.GetComponent<Text>();
            txtTargetData.gameObject.SetActive(true);

            //设置数据显示
            GameTargetData targetData = GameLevTargetManager.GetTargetConf(i);
            txtTargetData.text = targetData.passData.ToString();

            //显示toggle
            string tgTargetStr = "tgTarget" + txtIndex;
            Toggle tgTarget = palTarget.transform.Find(tgTargetStr).gameObject.GetComponent<Toggle>();
            tgTarget.gameObject.SetActive(true);
        }

        // In mission mode the three stars on the finish panel are hidden, whichever panel was
        // passed in. This runs on each call.
        if (GameDataManager.gameMode == GameMode.mission) {
            int starCount = 3;

            for (int i = 1; i <= starCount; i++) {
                string txtDataStr = "imgStar" + i;
                Image imgStar = palTargetInFinish.transform.Find(txtDataStr).gameObject.GetComponent<Image>();
                imgStar.gameObject.SetActive(false);
            }
        }
    }



    /// <summary>
    /// Train and mission share the target list layout. Challenge fills history values instead; any
    /// other mode leaves the panel untouched.
    /// </summary>
    void SetTargetBorder(Image palTarget)
    {
        if (GameDataManager.gameMode == GameMode.mission || GameDataManager.gameMode == GameMode.train)
        {
            SetTargetBorderForPassMode(palTarget);
        }else if(GameDataManager.gameMode == GameMode.challenge)
        {
            SetChallegeBeginBorder(palTarget);
        }
    }

    /// <summary>
    /// The palTarget argument is not used. The best rings and best round are written into
    /// cvsTarget's palGameTarget whichever panel is passed in.
    /// </summary>
    void SetChallegeBeginBorder(Image palTarget)
    {
        int bestRings = ChallengeDataManager.GetChallengeBestRings();
        int bestRound = ChallengeDataManager.GetChallengeBestRound();

        GameObject palGameTarget = cvsTarget.transform.Find("palGameTarget").gameObject;

        Text txtBestRingsData = palGameTarget.transform.Find("txtHistoryData").gameObject.GetComponent<Text>();
        txtBestRingsData.text = bestRings.ToString();

        Text txtBestRoundData = palGameTarget.transform.Find("txtHistoryRoundData").gameObject.GetComponent<Text>();
        txtBestRoundData.text = bestRound.ToString();
    }

    void InitFinishBorder()
    {
        SetTargetBorder(palTargetInFinish);
    }

    void InitPauseBorder()
    {
        SetTargetBorder(palTargetInPause);
    }

    /// <summary>
    /// Train also shows the stored record and level number for the current train level. Challenge
    /// does nothing here, because the finish and pause Init calls have already filled
    /// palGameTarget.
    /// </summary>
    void InitTargetBorder()
    {
        GameObject palGameTarget = cvsTarget.transform.Find("palGameTarget").gameObject;

        if (GameDataManager.gameMode == GameMode.train)
        {
            SetTargetBorder(palTargetInTarget);

            int hisRcd = GameDataManager.GetTrainHisRcd(GameDataManager.curTrainLevel);

            Text txtHistoryData = palGameTarget.transform.Find("txtHistoryData").gameObject.GetComponent<Text>();
            txtHistoryData.text = hisRcd.ToString();

            txtLevel.text = "Level " + GameDataManager.curTrainLevel;
        }
        else if (GameDataManager.gameMode == GameMode.mission)
        {
            SetTargetBorder(palTargetInTarget);
        }
        else if (GameDataManager.gameMode == GameMode.challenge)
        {
            
        }
    }

    /// <summary>
    /// The status sets both the heading and isPassTarget. Both Sucess and Fail set isPassTarget,
    /// and so pay the level award; any other status shows PAUSE and an award of 0.
    /// </summary>
    void RefreshPassTargetFinishBoder()
    {
        bool isPassTarget = true;
        bool isPassGame = false;

        Text txtResult = palFinish.transform.Find("txtResult").GetComponent<Text>();
        if (shootManager.getShootStatus() == ShootStatus.Sucess)
        {
            txtResult.text = "PASSED";
            isPassGame = true;
        }
        else if (shootManager.getShootStatus() == ShootStatus.Fail)
        {
            txtResult.text = "FAILED";
            isPassTarget = true;
        }
        else
        {
            txtResult.text = "PAUSE";
            isPassTarget = false;
        }


        Text txtRingsData = palTargetInFinish.transform.Find("txtRingsData").GetComponent<Text>();
        txtRingsData.text = RingsManager.totalScore.ToString();

        Text txtAwardData = palTargetInFinish.transform.Find("txtAwardData").GetComponent<Text>();
        int award = 0;
        if (isPassTarget)
        {
            award = GameLevTargetManager.award;
        }
        txtAwardData.text = award.ToString();

        // Each toggle shows GameLevTargetManager.IsPassTarget for its target, and passCount counts
        // the toggles that are on.
        int passCount = 0;

        int targetCount = GameLevTargetManager.GetTargetCount();
        for(int i = 0; i < targetCount; i++)
        {
            int toggleIndex = i + 1;
            string toggleName = "tgTarget" + toggleIndex;
            Toggle toggle = palTargetInFinish.transform.Find(toggleName).gameObject.GetComponent<Toggle>();

            if (GameLevTargetManager.IsPassTarget(i, isPassTarget))
            {
                passCount++;
                toggle.isOn = true;
            }
            else
            {
                toggle.isOn = false;
            }
        }

        if (GameDataManager.gameMode == GameMode.train) {
            Image imgResult = palTargetInFinish.transform.Find("imgResult").gameObject.GetComponent<Image>();
            if (isPassGame)
            {
                imgResult.gameObject.SetActive(true);
                // A winning train run loads an icon whose number falls as more targets pass. For
                // example, passCount 3 loads "UISprite/Game/archery_icon_10" and passCount 0 loads
                // _13. A missing sprite yields null, and the Image falls back to its base sprite.
                int resultIndex = 13 - passCount;
                string resultPath = "UISprite/Game/archery_icon_" + resultIndex;
                imgResult.overrideSprite = Resources.Load(resultPath, typeof(Sprite)) as Sprite;
            }
            else
            {
                imgResult.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Leaves the challenge finish panel as it is unless the round ended in Sucess.
    /// </summary>
    void RefreshChallengeFinishBoder() {
        if (shootManager.getShootStatus() != ShootStatus.Sucess)
            return;

        Text txtRingsData = palTargetInFinish.transform.Find("txtRingsData").GetComponent<Text>();
        txtRingsData.text = ChallengeDataManager.curRings.ToString();

        Text txtAwardData = palTargetInFinish.transform.Find("txtAwardData").GetComponent<Text>();
        int award = ChallengeDataManager.BalanceReward();
        txtAwardData.text = award.ToString();

        int roundNum = ChallengeDataManager.curIndex + 1;
        Text txtRoundData = palTargetInFinish.transform.Find("txtRoundData").GetComponent<Text>();
        txtRoundData.text = roundNum.ToString();

        Text txtArrowCount = palTargetInFinish.transform.Find("txtArrowCount").GetComponent<Text>();
        txtArrowCount.text = ChallengeDataManager.totalArrowCounts.ToString();

        if (ChallengeDataManager.IsBreakRecord())
        {
            Image imgNewRecord = palTargetInFinish.transform.Find("imgNewRecord").GetComponent<Image>();
            imgNewRecord.gameObject.SetActive(true);
        }

        Text txtBestRingsData = palTargetInFinish.transform.Find("txtBestRingsData").GetComponent<Text>();
        txtBestRingsData.text = ChallengeDataManager.GetChallengeBestRings().ToString();

        Text txtRankData = palTargetInFinish.transform.Find("txtRankData").GetComponent<Text>();
        txtRankData.text = ChallengeDataManager.rank.ToString();

        Image palRank = palTargetInFinish.transform.Find("palRank").GetComponent<Image>();
       
        // A stored best of 0 means no best yet, so GameConfig.defaultRank is used as the baseline.
        int bestRank = ChallengeDataManager.GetChallengeBestRank( );
        if (bestRank == 0)
            bestRank = GameConfig.defaultRank;

        // A smaller rank number is better. Example: best 12 and rank 7 show "+5" and save 7 as the
        // new best. Because of that save, a second call finds the rank equal to the best and hides
        // the rise panel.
        if (ChallengeDataManager.rank < bestRank) {
            palRank.gameObject.SetActive(true);

            int rankRise = bestRank - ChallengeDataManager.rank;
            Text txtRiseData = palRank.transform.Find("txtRiseData").GetComponent<Text>();
            txtRiseData.text = "+" + rankRise.ToString();

            bestRank = ChallengeDataManager.rank;
            ChallengeDataManager.SaveChallengeBestRank(bestRank);
        }else{
            palRank.gameObject.SetActive(false);
        }
        Text txtBestRankData = palTargetInFinish.transform.Find("txtBestRankData").GetComponent<Text>();
        txtBestRankData.text = bestRank.ToString();
    }

    /// <summary>
    /// Labels the next-round panel with the round index plus one; for example, curIndex 2 displays
    /// "ROUND 3".
    /// </summary>
    void RefreshChallengeRoundBoder(){
        Image palNextRound = cvsPause.transform.Find("palNextRound").GetComponent<Image>();

        Text txtResult = palNextRound.transform.Find("txtResult").GetComponent<Text>();
        int round = ChallengeDataManager.curIndex + 1;
        txtResult.text = "ROUND " + round;
    }

    /// <summary>
    /// Challenge fills its own finish layout; train and mission share the target-based one.
    /// </summary>
    void reflushFinishBoder()
    {
        if(GameDataManager.gameMode == GameMode.challenge)
        {
            RefreshChallengeFinishBoder();
        }else{
            RefreshPassTargetFinishBoder();
        }
    }

    /// <summary>
    /// Writes into the txtResult field wired in the Inspector, not into the finish panel's
    /// txtResult. Pause and any unlisted status keep targets marked as unpassed; Sucess and Fail
    /// mark them as passed.
    /// </summary>
    void ReflushPauseBoderForPassTarget()
    {
        bool isPassTarget = true;
        if (shootManager.getShootStatus() == ShootStatus.Sucess)
        {
            txtResult.text = "PASSED";
        }
        else if (shootManager.getShootStatus() == ShootStatus.pause)
        {
            txtResult.text = "PAUSE";
            isPassTarget = false;
        }
        else if (shootManager.getShootStatus() == ShootStatus.Fail)
        {
            txtResult.text = "FAILED";
            isPassTarget = true;
        }
        else
        {
            txtResult.text = "PAUSE";
            isPassTarget = false;
        }

        int passCount = 0;

        int targetCount = GameLevTargetManager.GetTargetCount();
        for (int i = 0; i < targetCount; i++)
        {
            int toggleIndex = i + 1;
            string toggleName = "tgTarget" + toggleIndex;
            Toggle toggle = palTargetInPause.transform.Find(toggleName).gameObject.GetComponent<Toggle>();
            if (GameLevTargetManager.IsPassTarget(i, isPassTarget))
            {
                passCount++;
                toggle.isOn = true;
            }
            else
            {
                toggle.isOn = false;
            }
        }
    }

    /// <summary>
    /// Challenge has no target list on its pause panel, so nothing is refreshed in that mode.
    /// </summary>
    void reflushPauseBoder()
    {
        if(GameDataManager.gameMode == GameMode.train || GameDataManager.gameMode == GameMode.mission)
        {
            ReflushPauseBoderForPassTarget();
        }
    }

    void ResumeGame()
    {
        LightBackgroud(panelMask);

        if (GameConfig.isUseSDK) {
            // Any native ad shown during the pause is hidden before play resumes.
            if (isShowNative) {
                isShowNative = false;
                GameSDKManager.s_instance.HideNativeAds();
            }
        }

        // This local finds the same palPause object that the field already holds.
        GameObject palPause = cvsPause.transform.Find("palPause").gameObject;
        // resumeStatus restores the status stored by saveBefStatus, which is pause's caller state
        // from pauseGame or ShowGameTarget.
        shootManager.resumeStatus();
        shootManager.bridle.GetComponent<BridleManager>().movement.GetComponent<TargetMovement>().isTiming = true;

        btnPauseGame.gameObject.SetActive(true);
        MoveToTop(palPause, initPausePos.y);

    }

    /// <summary>
    /// Sets the flag on a mouse or first-touch press and clears it on release or cancel. A press
    /// and release in the same frame leave it false, because the release check runs second.
    /// </summary>
    void SetButtonClicked()
    {
        if (Input.GetMouseButtonDown(0)|| (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began))
        {
            Debug.Log("SetButtonClicked Down");
            isGameUiClick = true;
        }
        if(Input.GetMouseButtonUp(0) || (Input.touchCount > 0 && (Input.GetTouch(0).phase == TouchPhase.Canceled|| Input.GetTouch(0).phase == TouchPhase.Ended)))
        {
            Debug.Log("SetButtonClicked Up");
            isGameUiClick = false;
        }
    }


    void ButtonClicked()
    {
        isGameUiClick = true;
    }

    void CancelButtonClicked()
    {
        isGameUiClick = false;
    }


    /// <summary>
    /// Moves the panel down over exactly 15 frames, so its speed depends on frame rate. Example: a
    /// screen height of 1920 and a panel height of 600 give a total of 1260, or 84 per frame.
    /// </summary>
    IEnumerator MoveFrmTopToCenter(GameObject ui)
    {
        Vector3 endPostion = new Vector3(0, 0, 0);

        int duration = 15;
        RectTransform rTrans = ui.GetComponent<RectTransform> ();
        float unitMoveDistance = -(sizeScreen.y / 2 + rTrans.rect.height / 2) / duration;      //每次移动距离根据动画执行的帧数确定，step越大means速度越快

        int test = 0;
        for (int i = 0; i < duration; i++)
        {
            ui.transform.Translate(new Vector3(0, unitMoveDistance, 0));
            yield return null;
        }

        Debug.Log("test=" + test);
    }


    /// <summary>
    /// The mirror of MoveFrmTopToCenter: the same 15 frame steps of half the screen height plus
    /// half the panel height, moving upward.
    /// </summary>
    IEnumerator MoveFrmCenterToTop(GameObject ui)
    {
        Vector3 startPostion = new Vector3(0, sizeScreen.y / 2, 0);

        RectTransform rTrans = ui.GetComponent<RectTransform>();

        Vector3 endPostion = new Vector3(0, sizeScreen.y / 2 + rTrans.rect.height / 2, 0);

        int duration = 15;
        float unitMoveDistance = (sizeScreen.y / 2 + rTrans.rect.height / 2) / duration;      //每次移动距离根据动画执行的帧数确定，step越大means速度越快
        for (int i = 0; i < duration; i++)
        {
            ui.transform.Translate(new Vector3(0, unitMoveDistance, 0));
            yield return null;
        }
    }

    public void ClickBtnRestart(){
        MusicManager.PlaySound("sound/UiButton");

        // Target data is reset in every mode before the scene loads. Challenge also resets its
        // round and AI data, then reloads through Loading.
        GameLevTargetManager.ResetTargetData();

        string sceneName = string.Empty;
        if(GameDataManager.gameMode == GameMode.train)
        {
            sceneName = "TrainLevel";
        }else if(GameDataManager.gameMode == GameMode.mission)
        {
            sceneName = "MissionMap";
        }
        else if (GameDataManager.gameMode == GameMode.challenge)
        {
            ChallengeDataManager.ResetChallengeData();
            AIChallegeDataManager.InitAiData();
            sceneName = "Loading";
        }
        SceneOperator.GotoScene(sceneName);
    }

    public void ClickBtnGoLogo(){
        MusicManager.PlaySound("sound/UiButton");

        // Hides any native ad still showing from the pause screen before leaving through
        // BackUiLayer.
        if (GameConfig.isUseSDK) {
            if (isShowNative) {
                isShowNative = false;
                GameSDKManager.s_instance.HideNativeAds();
            }
        }
        BackUiLayer();
    }

    public void BackUiLayer()
    {       
        // The banner shown by Start is hidden before each mode returns to its own selection scene.
        if (GameConfig.isUseSDK)
        {
            GameSDKManager.s_instance.HideBanner();
        }

        if (GameDataManager.gameMode == GameMode.train)
        {
            SceneOperator.GotoScene("TrainLevelSelect");
        }
        else if (GameDataManager.gameMode == GameMode.mission)
        {
            SceneOperator.GotoScene("MissionSelect"); 
        }
        else if(GameDataManager.gameMode == GameMode.challenge)
        {
            SceneOperator.GotoScene("ChallegeRank");
        }

        // Menu music track 0 is restarted after the scene change request.
        MusicManager.StopMusic();
        MusicManager.PlayMusic(0);
    }

    void MoveToTop(GameObject ui, float endY)
    {
        RectTransform rTrans = ui.GetComponent<RectTransform>();
        Tween animation0 = rTrans.DOLocalMoveY(endY , 0.5f);

        // SetUpdate(true) makes the tween run on unscaled time, so it still moves if
        // Time.timeScale is 0. InBack dips first, then moves off.
        animation0.SetUpdate(true);

        animation0.SetEase(Ease.InBack);
    }

    void MoveToCenter(GameObject ui)
    {
        RectTransform rTrans = ui.GetComponent<RectTransform>();
        float endY = 0;
        Tween animation0 = rTrans.DOLocalMoveY(endY, 0.5f);

        animation0.SetUpdate(true);

        // The panel's local Y goes to 0 on unscaled time, overshooting slightly with OutBack
        // before it settles.
        animation0.SetEase(Ease.OutBack);
    }

    void DeletePassTargetShow(GameObject banner)
    {
        // Unity's overloaded bool check is false for a destroyed object, so a banner that is
        // already gone is skipped.
        if(banner)
            Destroy(banner);
    }

    public void ShowPassTarget(int index,int order = 0)
    {
        // The pause panel toggles are refreshed first, so they already show the newly passed
        // target.
        reflushPauseBoder();

        // passTargeShow holds only the newest banner; each sequence's completion destroys its own.
        passTargeShow = Instantiate(palPassTarget);
        GameObject banner = passTargeShow;
        // Passing false keeps the template's local layout under cvsTarget instead of its world
        // position.
        passTargeShow.transform.SetParent(cvsTarget.transform, false);

        float heightTarget = palPassTarget.GetComponent<Image>().rectTransform.rect.height + 10f;
        // Each order step lifts the banner 65 units, so simultaneous banners stack. Example: order
        // 2 raises it by 130.
        passTargeShow.transform.position = passTargeShow.transform.position + new Vector3(0, 65*order, 0);

        Text txtTarget = passTargeShow.transform.Find("txtTarget").GetComponent<Text>();

        GameTargetData gameTargetData = GameLevTargetManager.GetTargetConf(index);
        txtTarget.text = GameLevTargetManager.GetTargetDescForMission(gameTargetData);

        Image imgTarget = passTargeShow.GetComponent<Image>();

        // The banner slides to X 0 in 0.5 seconds. At 1 second every child Image and Text fades
        // over 1 second, so the banner lasts about 2 seconds before completion destroys it. All
        // tweens use unscaled time.
        Sequence mySequence = DOTween.Sequence();

        Tween animation0 = imgTarget.rectTransform.DOLocalMoveX(0, 0.5f);
        animation0.SetUpdate(true);
        animation0.SetEase(Ease.OutBack);
        mySequence.Append(animation0);

        Image[] imageContainers = passTargeShow.GetComponentsInChildren<Image>();
        for (int i = 0; i < imageContainers.Length;i++)
        {
            Tween animation1 = imageContainers[i].DOFade(0, 1f);
            animation1.SetUpdate(true);
            animation1.SetEase(Ease.Linear);
            mySequence.Insert(1f, animation1);
        }

        Text[] textContainers = passTargeShow.GetComponentsInChildren<Text>();
        for (int i = 0; i < textContainers.Length; i++)
        {
            Tween animation2 = textContainers[i].DOFade(0, 1f);
            animation2.SetUpdate(true);
            animation2.SetEase(Ease.Linear);
            mySequence.Insert(1f, animation2);
        }

        // Captures the local banner instead of the passTargeShow field, so a newer banner spawned
        // meanwhile is not destroyed by this sequence.
        mySequence.OnComplete(() => DeletePassTargetShow(banner));

    }

    public void ClichBtnShop()
    {
        // Hands the shop scene name to UIBaseManager.PushAndGoto.
        UIBaseManager.PushAndGoto("EquipShop");
    }

    public void ShowExtraArrowBorder()
    {
        palMaskGame.SetActive(true);
        palPayForMoreArrow.SetActive(true);
    }

    public void HideExtraArrowBorder()
    {
        palMaskGame.SetActive(false);
        palPayForMoreArrow.SetActive(false);
    }

    /// <summary>
    /// Paying grants exactly one arrow (set, not added) and continues via nextRound. Without
    /// enough gold nothing is paid or granted and the offer stays open.
    /// </summary>
    public void ClickBtnPayExtraArrow()
    {
        if (!GameDataManager.ChangeGold(-GameConfig.castForExtralArrow))
            return;
        ArrowCountManager arrowCountCom = gameUiShow.GetComponent<ArrowCountManager>();
        // The count is replaced by 1 before the panel hides, so the nextRound status handed to
        // ShootManager starts with that single arrow.
        arrowCountCom.arrowCount = 1;
        HideExtraArrowBorder();
        shootManager.setShootStatus(ShootStatus.nextRound);
    }

    public void ClickBtnNotPayExtraArrow()
    {
        HideExtraArrowBorder();
        // Declining closes the offer and ends the game through the finish status.
        shootManager.setShootStatus(ShootStatus.finish);
    }

    /// <summary>
    /// The knob moves half its own width left when on and right when off, keeping Y and Z. Example:
    /// a width of 60 gives x -30 when on and +30 when off. imgClose is shown only when off.
    /// </summary>
    public void SetBtnMask(Button button,bool isOn){
        Image imgMask = button.transform.Find("imgMask").GetComponent<Image>();
        float widthMask = imgMask.rectTransform.rect.width;

        Vector3 posMask = imgMask.transform.localPosition;
        if (isOn)
        {
            posMask.x = -widthMask / 2;
        }
        else
        {
            posMask.x = widthMask / 2;
        }

        imgMask.transform.localPosition = posMask;

        GameObject imgClose = button.transform.Find("imgClose").gameObject;
        imgClose.SetActive(!isOn);

        Debug.Log("isSoundEnable=" + MusicManager.isSoundEnable);
    }

    public void ClickBtnSoundInSet(){
        // The flag flips before the click sound and the switch refresh, so the switch shows the
        // new state.
        MusicManager.ChangeSoundEnable();
        MusicManager.PlaySound("sound/UiButton");
        SetBtnMask(btnSoundInSet, MusicManager.isSoundEnable);
    }

    public void ClickBtnMusicInSet(){
        MusicManager.ChangeMusicEnable();
        MusicManager.PlaySound("sound/UiButton");
        SetBtnMask(btnMusicInSet, MusicManager.isMusicEnable);
    }

    public void ShowSkipPal(){
        MusicManager.PlaySound("sound/UiButton");
        PalSkipMask.gameObject.SetActive(true);
        Button btnOk = palPayForSkip.transform.Find("btnOk").GetComponent<Button>();
        // The OK button is enabled only if gold covers GameConfig.skipGoldNeed, so ClickSkipYes is
        // normally reached with enough gold.
        if(GameDataManager.gold >= GameConfig.skipGoldNeed){
            btnOk.interactable = true;
        }else{
            btnOk.interactable = false;
        }
        palPayForSkip.gameObject.SetActive(true);
        // Unlike MoveToCenter this tween uses scaled time, and it lands at local Y 0.
        Tween t1 = palPayForSkip.rectTransform.DOLocalMoveY(0,0.5f);
        t1.SetEase(Ease.OutBack);
    }

    public void ClickSkipYes(){
        MusicManager.PlaySound("sound/UiButton");
        // The mission is marked finished and removed only when the gold deduction succeeds. The
        // return to MissionSelect happens either way.
        if(GameDataManager.ChangeGold(-GameConfig.skipGoldNeed)){
            MissionDataManager.FinishOneMission(MissionDataManager.GetCurMissionDataId());
            MissionDataManager.RemoveMissionAfterAward(MissionDataManager.curIndex);
        }
        SceneOperator.GotoScene("MissionSelect");
    }

    public void ClickSkipNo(){
        MusicManager.PlaySound("sound/UiButton");
        PalSkipMask.gameObject.SetActive(false);
        Tween t1 = palPayForSkip.rectTransform.DOLocalMoveY(posPalSkip.y,0.5f);
        t1.SetEase(Ease.InBack);
    }

    public void RefreshScoreUi(){
        // Both refreshes look up the GameUiShow child under shootManager.gameInfo, so that child
        // must carry RingsManager and ArrowCountManager.
        Transform palScore = shootManager.gameInfo.transform.Find("GameUiShow");
        palScore.GetComponent<RingsManager>().RefreshUi();
    }

    public void RefreshArrowCountUi(){
        Transform palArrowCount = shootManager.gameInfo.transform.Find("GameUiShow");
        palArrowCount.GetComponent<ArrowCountManager>().RefreshArrowCount();
    }

    public void ShowAddArrow(int addCount){
        StartCoroutine(ShowAddArrowDelay(addCount));
    }

    /// <summary>
    /// After half a second a fading "Add N Arrow" text appears on cvsGame and is destroyed 1.5
    /// seconds later. For example, 3 displays "Add 3 Arrow".
    /// </summary>
    IEnumerator ShowAddArrowDelay(int addCount){
        yield return new WaitForSeconds(0.5f);
        string strContent = "Add " + addCount + " Arrow";
        Text txtAwardArrow = UIBaseManager.TextFadeIn("txtAwardArrow", cvsGame.transform, strContent);
        StartCoroutine(RemoveGmoDelay(txtAwardArrow.gameObject,1.5f));
    }

    /// <summary>
    /// The parameter shadows Component.gameObject, so the object passed in is destroyed, not this
    /// manager's.
    /// </summary>
    IEnumerator RemoveGmoDelay(GameObject gameObject,float delaytime)
    {
        yield return new WaitForSeconds(delaytime);
        Destroy(gameObject);
    }

    /// <summary>
    /// The finish button stays disabled until NoticeWaitAiOk enables it. This panel only exists in
    /// challenge mode.
    /// </summary>
    public void ShowWaitAiPal() {
        Text txtPrompt = palWaitingForAi.transform.Find("txtPrompt").GetComponent<Text>();
        txtPrompt.text = "         Your game is ended.\nYou are waiting other players.";

        palWaitingForAi.SetActive(true);

        Button btnFinishGame = palWaitingForAi.transform.Find("btnFinishGame").GetComponent<Button>();
        btnFinishGame.interactable = false;
    }

    public void NoticeWaitAiOk() {
        Text txtPrompt = palWaitingForAi.transform.Find("txtPrompt").GetComponent<Text>();
        txtPrompt.text = "All players haves finish the game,click ok to view result.";

        Button btnFinishGame = palWaitingForAi.transform.Find("btnFinishGame").GetComponent<Button>();
        btnFinishGame.interactable = true;

        // Ranks are recomputed from the player's total and the AI manager before the board is
        // redrawn, so the board shows final ranks.
        ChallengeDataManager.UpdateRank(RingsManager.totalScore, shootManager.aiManager);

        RefreshPalTotalRank();
    }

    public void ClickBtnWaitForAi() {
        // Opens the challenge finish panel, then hides the waiting panel.
        FinishChallengeGame();
        palWaitingForAi.SetActive(false);
    }

    public void WaitingForAi()
    {
        GameObject imgLoadingBtm = palWaitingForAi.transform.Find("imgLoadingBtm").gameObject;
        GameObject imgLoading = imgLoadingBtm.transform.Find("imgLoding").gameObject;

        // Turns the loading icon around its base at 360 degrees per second of frame time. The
        // caller must call this every frame to keep it spinning.
        imgLoading.transform.RotateAround(imgLoadingBtm.transform.position, Vector3.forward * -1f, 360f * Time.deltaTime);
    }

    public void WaitingForAiEnd()
    {
        GameObject imgLoadingBtm = palWaitingForAi.transform.Find("imgLoadingBtm").gameObject;

        imgLoadingBtm.SetActive(false);
    }

    /// <summary>
    /// Maps a ring score to a result background path. 9 and up gives phb_17, 7–8 gives phb_18, 5–6
    /// gives phb_19, 0–4 gives phb_21, and negatives, including the default -1, give phb_16.
    /// Example: ring 8 returns "UISprite/Challenge/archery_phb_18".
    /// </summary>
    string GetResultBtmPath(int ring = -1)
    {
        StringBuilder resultPath = new StringBuilder("UISprite/Challenge/");

        if (ring >= 9)
        {
            resultPath.Append(("archery_phb_17"));
        }
        else if (ring <= 8 && ring >= 7)
        {
            resultPath.Append("archery_phb_18");
        }
        else if (ring <= 6 && ring >= 5)
        {
            resultPath.Append("archery_phb_19");
        }
        else if (ring <= 4 && ring >= 0)
        {
            resultPath.Append("archery_phb_21");
        }
        else
        {
            resultPath.Append("archery_phb_16");
        }

        return resultPath.ToString();
    }

    public void InitPalCurRank() {
        // A score of zero is replaced by the challenge's running rings, so a new round's board
        // starts from the carried total.
        if (RingsManager.totalScore == 0)
            RingsManager.totalScore = ChallengeDataManager.curRings;

        isBeginRefreshTotalRank = false;

        int countShowRank = 10;
        int selfRank = ChallengeDataManager.rank;
        bool isSelfPlayer = false;
        // Reads the first ten entries of curRankList, so the list must hold at least ten. The
        // entry whose id equals AIChallegeDataManager.playerCount is the player; every other id is
        // looked up as an AI.
        for (int j = 1; j <= countShowRank; j++) {
            CurRoundRankRst curRank = ChallengeDataManager.curRankList[j - 1];

            AIPlayer aiPlayer = null;
            int score = 0;
            if (curRank.id == AIChallegeDataManager.playerCount) {
                score = RingsManager.totalScore;
                isSelfPlayer = true;
            }
            else {
                aiPlayer = AIChallegeDataManager.GetAiPlayerData(curRank.id);
                score = aiPlayer.aiChallengeData.totalRings;
                isSelfPlayer = false;
            }

            string palName = "palPlayerResult" + j;
            GameObject palPlayer = palCurRank.transform.Find(palName).gameObject;
            Text txtRank = palPlayer.transform.Find("txtRank").GetComponent<Text>();
            Image imgRankBtm = palPlayer.transform.Find("imgRankBtm").GetComponent<Image>();


            Image imgHead = palPlayer.transform.Find("imgHead").GetComponent<Image>();

            Image btmArrowRslt = palPlayer.transform.Find("btmArrowRslt").GetComponent<Image>();
            Text txtArrowRslt = btmArrowRslt.transform.Find("txtArrowRslt").GetComponent<Text>();

            // Rows start with the no-score background. An AI that has finished gets the 0–4 band
            // background instead, and the player's row gets the downloaded head if one has
            // arrived.
            string resultPath = GetResultBtmPath();

            if (!isSelfPlayer) {
                if (aiPlayer != null)
                {
                    if (aiPlayer.aiChallengeData.isFinish)
                    {
                        resultPath = GetResultBtmPath(0);
                    }
                }
            }
            else {
                RefreshSelfHead(imgHead);
            }
            btmArrowRslt.overrideSprite = Resources.Load(resultPath, typeof(Sprite)) as Sprite;

            Text txtName = palPlayer.transform.Find("txtName").GetComponent<Text>();
            txtName.gameObject.SetActive(false);

            // Ranks 1 to 3 use a badge sprite numbered 12 plus the rank; for example, rank 2 loads
            // archery_phb_14. Lower ranks show the number as text.
            if (curRank.rank <= 3)
            {
                txtRank.gameObject.SetActive(false);
                imgRankBtm.gameObject.SetActive(true);
                string rankBtmPath = "UISprite/Challenge/archery_phb_" + (12 + curRank.rank).ToString();
                imgRankBtm.overrideSprite = Resources.Load(rankBtmPath, typeof(Sprite)) as Sprite;
            }
            else
            {
                txtRank.gameObject.SetActive(true);
                imgRankBtm.gameObject.SetActive(false);

                txtRank.text = curRank.rank.ToString();
            }

            txtArrowRslt.text = score.ToString();

            Image imgPlayerFlag = palPlayer.transform.Find("imgPlayerFlag").GetComponent<Image>();
            Image imgRise = palPlayer.transform.Find("imgRise").GetComponent<Image>();

            // The player's marker goes on the row whose rank equals ChallengeDataManager.rank.
            if (curRank.rank == selfRank)
            {
                imgPlayerFlag.gameObject.SetActive(true);
            }
            else
            {
                imgPlayerFlag.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Chooses at random one row that is neither the player's rank nor already updated. It writes
    /// that AI's total and its last-arrow background, then marks the row updated so it is not
    /// picked again. When every row is done it returns without change.
    /// </summary>
    public void RefreshOneRank()
    {
        List<int> preRefreshRank = new List<int>();

        for (int i = 0; i < 10; i++)
        {
            if (ChallengeDataManager.curRankList[i].rank == ChallengeDataManager.rank)
                continue;

            if (ChallengeDataManager.curRankList[i].isUpdate)
                continue;

            preRefreshRank.Add(i);
        }

        if (preRefreshRank.Count == 0)
            return;

        int listIndex = UnityEngine.Random.Range(0, preRefreshRank.Count);
        int index = preRefreshRank[listIndex];

        int row = index + 1;

        string palName = "palPlayerResult" + row;
        GameObject palPlayer = palCurRank.transform.Find(palName).gameObject;

        Image btmArrowRslt = palPlayer.transform.Find("btmArrowRslt").GetComponent<Image>();
        Text txtArrowRslt = btmArrowRslt.transform.Find("txtArrowRslt").GetComponent<Text>();

        AIPlayer aiPlayer = AIChallegeDataManager.GetAiPlayerData(ChallengeDataManager.curRankList[index].id);

        txtArrowRslt.text = aiPlayer.aiChallengeData.totalRings.ToString();

        string resultPath = GetResultBtmPath(aiPlayer.aiChallengeData.curArrowRing);

        btmArrowRslt.overrideSprite = Resources.Load(resultPath, typeof(Sprite)) as Sprite;

        ChallengeDataManager.curRankList[index].isUpdate = true;
    }

    public void RefreshPalRoundRank()
    {
        // Clears the chain flags so Update can start a new reveal chain next round.
        isBeginRefreshRank = false;
        rankRefreshCount = 0;
        if (rankRefreshCount >= 9)
            return;

        List<int> preRefreshRank = new List<int>();

        Debug.Log("curRankList.count = " + ChallengeDataManager.curRankList.Count);
        for (int i = 0; i < 10; i++)
        {
            if (ChallengeDataManager.curRankList[i].rank == ChallengeDataManager.rank)
                continue;

            if (ChallengeDataManager.curRankList[i].isUpdate)
                continue;

            preRefreshRank.Add(i);
        }
        Debug.Log("get needRefreshList ok! count = " + preRefreshRank.Count);
        if (preRefreshRank.Count == 0)
            return;

        // Every row still pending is filled at once, with totals and last-arrow backgrounds.
        // isUpdate is left unchanged here.
        for (int i = 0; i < preRefreshRank.Count; i++)
        {
            int index = preRefreshRank[i];

            int row = index + 1;

            string palName = "palPlayerResult" + row;
            GameObject palPlayer = palCurRank.transform.Find(palName).gameObject;

            Image btmArrowRslt = palPlayer.transform.Find("btmArrowRslt").GetComponent<Image>();
            Text txtArrowRslt = btmArrowRslt.transform.Find("txtArrowRslt").GetComponent<Text>();

            Text txtName = palPlayer.transform.Find("txtName").GetComponent<Text>();
            txtName.gameObject.SetActive(false);

            Debug.Log("Refresh i = " + i + "index = " + index);

            AIPlayer aiPlayer = AIChallegeDataManager.GetAiPlayerData(ChallengeDataManager.curRankList[index].id);
            Debug.Log("Refresh ok");
            txtArrowRslt.text = aiPlayer.aiChallengeData.totalRings.ToString();

            string resultPath = GetResultBtmPath(aiPlayer.aiChallengeData.curArrowRing);

            btmArrowRslt.overrideSprite = Resources.Load(resultPath, typeof(Sprite)) as Sprite;
        }
    }

    /// <summary>
    /// Redraws all ten rows with final totals. The player's data is chosen by id, while the marker,
    /// the rise icon and the head are chosen by rank. Rank text is written without switching back
    /// the top-three badges that InitPalCurRank may have shown.
    /// </summary>
    public void RefreshPalTotalRank()
    {
        int countShowRank = 10;
        int selfRank = ChallengeDataManager.rank;
        for (int j = 1; j <= countShowRank; j++)
        {
            CurRoundRankRst curRank = ChallengeDataManager.curRankList[j - 1];

            int score = 0;
            int rings = 0;
            if (curRank.id == AIChallegeDataManager.playerCount)
            {
                score = RingsManager.totalScore;
                rings = RingsManager.curRing;
            }
            else
            {
                AIPlayer aiPlayer = AIChallegeDataManager.GetAiPlayerData(curRank.id);
                score = aiPlayer.aiChallengeData.totalRings;
                rings = aiPlayer.aiChallengeData.curArrowRing;
            }

            string palName = "palPlayerResult" + j;
            GameObject palPlayer = palCurRank.transform.Find(palName).gameObject;
            Text txtRank = palPlayer.transform.Find("txtRank").GetComponent<Text>();

            Image imgHead = palPlayer.transform.Find("imgHead").GetComponent<Image>();

            Image btmArrowRslt = palPlayer.transform.Find("btmArrowRslt").GetComponent<Image>();
            Text txtArrowRslt = btmArrowRslt.transform.Find("txtArrowRslt").GetComponent<Text>();

            Image imgRise = palPlayer.transform.Find("imgRise").GetComponent<Image>();

            Text txtName = palPlayer.transform.Find("txtName").GetComponent<Text>();
            txtName.gameObject.SetActive(false);

            txtArrowRslt.text = score.ToString();

            txtRank.text = curRank.rank.ToString();

            Image imgPlayerFlag = palPlayer.transform.Find("imgPlayerFlag").GetComponent<Image>();

            if (curRank.rank == selfRank)
            {
                imgPlayerFlag.gameObject.SetActive(true);
                // The rise icon shows only when the new rank number is smaller, that is better,
                // than lastRank.
                if (ChallengeDataManager.rank < ChallengeDataManager.lastRank)
                    imgRise.gameObject.SetActive(true);
                else
                    imgRise.gameObject.SetActive(false);

                RefreshSelfHead(imgHead);
            }
            else
            {
                imgRise.gameObject.SetActive(false);
                imgPlayerFlag.gameObject.SetActive(false);

                // AI rows always get the default head sprite, replacing any earlier picture.
                string defaultHeadPath = "UISprite/Challenge/timg";
                imgHead.overrideSprite = Resources.Load(defaultHeadPath, typeof(Sprite)) as Sprite;
            }

            // The row's background follows the last arrow's ring, for example phb_17 for a 9 or
            // 10.
            string resultPath = GetResultBtmPath(rings);

            btmArrowRslt.overrideSprite = Resources.Load(resultPath, typeof(Sprite)) as Sprite;
        }
    }


    /// <summary>
    /// Builds a new Sprite from the whole texture with a centred pivot on every call, and assigns
    /// the base sprite rather than overrideSprite.
    /// </summary>
    void RefreshSelfHead(Image headImage) {
      
        if (selfTexture != null)
            headImage.sprite = Sprite.Create(selfTexture,new Rect(0,0,selfTexture.width,selfTexture.height), new Vector2(0.5f, 0.5f));
    }

    void LoadSelfHead() {
        // Unity's bool check on the texture means the download starts only while no texture is
        // held.
        if (!selfTexture) {
            DownloadTextrue(GameSDKManager.s_instance.selfGGPLB.headUri);
        }
    }

    public void DownloadTextrue(string url)
    {
        StartCoroutine(GETTexture(url));
    }
    
    IEnumerator GETTexture(string picURL)
    {
        // Yielding the WWW object resumes the coroutine once the request has finished. On error
        // only a log is written and selfTexture stays null.
        WWW wwwTexture = new WWW(picURL);

        yield return wwwTexture;

        if (wwwTexture.error != null)
            Debug.Log("error :" + wwwTexture.error);
        else
        {
            Texture2D tex = wwwTexture.texture;

            if (tex != null)
            {
                selfTexture = tex;
            }
            else {
                Debug.Log("error : load head image failed");
            }
        }
    }
}
