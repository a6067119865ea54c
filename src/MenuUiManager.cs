/*
 * Main menu controller. Start sets up the UI stack, draws the music and sound switches, and shows
 * the gold price and cooldown text on the ad button. Update handles Escape and, while the ad
 * cooldown runs, refreshes the button and countdown each frame. The mode buttons set
 * GameDataManager.gameMode before pushing a scene, so the loading screen later opens the matching
 * game scene. The Began/Cancel handlers swap sprites as press feedback. The ad button starts the
 * cooldown and grants gold through an SDK video or straight through coinsShopUi. A DOTween test
 * sequence is also included.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class MenuUiManager : MonoBehaviour {
    
    public GameObject palSetting;
	public GameObject palMask;
    //在设定界面的按钮在代码中配置,所以有以下属性
    public Button btnMusicInSet;
    public Button btnSoundInSet;

    public Button btnTrain;
    public Button btnMissions;
    public Button btnOlympics;
    public Button btnAdv;
    public CoinsShopUi coinsShopUi;
    //测试动画
    private Text txtTest;
    private Text txtCDForAdv;

    //寄存配置面板的初始位置
    private Vector3 initSettingPos;
	

    void Awake () {


	}

	// Use this for initialization
	void Start () {
        //UI界面初始化
        UIBaseManager.UiInit();
        //保存配置面板的初始值
        initSettingPos = palSetting.transform.localPosition;
        //设置界面中按钮的样式
        SetBtnMask(btnMusicInSet,MusicManager.isMusicEnable);
        // Switches are drawn from the current MusicManager flags, so they match the saved state
        // when the menu opens.
        SetBtnMask(btnSoundInSet,MusicManager.isSoundEnable);
        //设定广告按钮上的金钱
        Text txtGold = btnAdv.transform.Find("imgPrice").Find("txtPrice").GetComponent<Text>();
        txtGold.text = "+" + GameConfig.goldPerAdv.ToString();
        // Expects children "txtCutdown" and "imgPrice/txtPrice" under the ad button;
        // Transform.Find returns null if either is missing.
        txtCDForAdv = btnAdv.transform.Find("txtCutdown").GetComponent<Text>();
        //检查广告按钮CD是否处于cd中
		if(CDManager.IsAdvGoldInCD()){
			CDManager.CheckCDForAdvGold();
			// The cooldown is read again after CheckCDForAdvGold, so the interactable state
			// follows whatever that check updated.
			btnAdv.interactable = !CDManager.IsAdvGoldInCD();
		}
		// The countdown text is written even when no cooldown is running, with the remaining time
		// formatted by TransToDataTime.
		float surplusTime = CDManager.CalSurplusTimeForAdvTime();
		txtCDForAdv.text = CDManager.TransToDataTime(surplusTime);

	}
	
	// Update is called once per frame
	void Update () {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
			// Hides the settings mask before UIBaseManager handles Escape, matching what
			// ClickCloseSetting does for the close button.
			palMask.SetActive(false);
            UIBaseManager.EspaseProc();
        }
        //倒计时中
		if(CDManager.IsAdvGoldInCD()){
			//检查cd是否正在计时中
			CDManager.CheckCDForAdvGold();
			// This block runs only while a cooldown is active. On the frame it ends, the button is
			// re-enabled from the refreshed check, and the text keeps its last value.
			btnAdv.interactable = !CDManager.IsAdvGoldInCD();
			float surplusTime = CDManager.CalSurplusTimeForAdvTime();
			txtCDForAdv.text = CDManager.TransToDataTime(surplusTime);
		}
	}

    public void ClickBtnTrain(string sceneName)
    {

        // The mode must be set before navigating: LoadingManager.GotoGame later reads it to choose
        // the game scene.
        GameDataManager.gameMode = GameMode.train;
        UIBaseManager.PushAndGoto(sceneName);
    }
    public void ClickBtnMission(string sceneName)
    {
        GameDataManager.gameMode = GameMode.mission;
        UIBaseManager.PushAndGoto(sceneName);
    }
    public void ClickBtnSound()
    {
        MusicManager.ChangeSoundEnable();
	    MusicManager.PlaySound("sound/UiButton");
    }
    public void ClickBtnMusic()
    {
        MusicManager.ChangeMusicEnable();
		MusicManager.PlaySound("sound/UiButton");
    }


    public void KillSelf(GameObject obj) 
    {
        Debug.Log("twFadeOut Finish!");
        Destroy(obj);
    }
    /// <summary>
    /// 消除文本框
    /// </summary>
    private void FadeOutFinish()
    {
        Debug.Log("twFadeOut Finish!");
        Destroy(txtTest.gameObject);
    }
    public void clickBtnTestTween()
    {
       
        // Looks the text up by name on each click. The sequence moves it for one second, then
        // fades it for one second.
        txtTest = GameObject.Find("txtTestTween").GetComponent<Text>();
        //设定顺序动画
        Sequence mSequence = DOTween.Sequence();

        //创建一个横向移动的动画
        Tween twMoveX = txtTest.rectTransform.DOLocalMoveX(0f, 1f , false);
        //忽略时间的影响
        twMoveX.SetUpdate(true);
        twMoveX.SetEase(Ease.InOutBack);

        //创建一个渐变消失的动画
        Tween twFadeOut = txtTest.DOFade(0f, 1f);
        twFadeOut.SetEase(Ease.Linear);
        // The fade's completion destroys the test text.
        twFadeOut.OnComplete(FadeOutFinish);

		Tween twScaleUp = txtTest.rectTransform.DOScale(3,1);
		twScaleUp.SetEase(Ease.Linear);
			
		Tween twRotate  = txtTest.rectTransform.DORotate(Vector3.forward*180,1,RotateMode.Fast);
		twRotate.SetEase(Ease.Linear);

        //把动画添加到顺序动画里面,那样动画就成为顺序动画了；
		mSequence.Append(twMoveX);
		mSequence.Append(twFadeOut);
		// Insert at time 1 starts the scale-to-3 and the 180-degree rotation just as the fade
		// begins, so all three run together over the second second.
		mSequence.Insert(1, twScaleUp);
		mSequence.Insert(1, twRotate);

        //设定顺序动画结束后执行的事件
        mSequence.OnComplete(FadeOutFinish);
    }
    public void ClickBtnSetting() 
    {
		MusicManager.PlaySound("sound/UiButton");
		palMask.SetActive(true);
		// Opening pairs the mask with PushBorder; ClickCloseSetting undoes both with PopBorder.
		UIBaseManager.PushBorder ("palSetting");
    }
    public void ClickCloseSetting()
    {
		MusicManager.PlaySound("sound/UiButton");
		palMask.SetActive(false);
		UIBaseManager.PopBorder ();
    }
    /// <summary>
    /// 设置按钮样式
    /// </summary>
    /// <param name="isOn"></param>
    public void SetBtnMask(Button button, bool isOn)
    {
        // Needs children "imgMask" and "imgClose" on the button; the mask slides like a switch
        // knob.
        Image imgMask = button.transform.Find("imgMask").GetComponent<Image>();
        float maskWidth = imgMask.rectTransform.rect.width;

        Vector3 maskPos = imgMask.transform.localPosition;

        if (isOn)
        {
            // With a mask 60 wide, on puts it at x = -25 and off at x = 20, and imgClose shows
            // only when off.
            maskPos.x = -maskWidth/2 + 5;
        }
        else
        {
            maskPos.x = maskWidth / 2 - 10;
        }
        imgMask.transform.localPosition = maskPos;

        button.transform.Find("imgClose").gameObject.SetActive(!isOn);
        Debug.Log("isSoundEnable=" + MusicManager.isSoundEnable);
    }

    public void ClickBtnSoundInSet()
    {
        MusicManager.ChangeSoundEnable();
		MusicManager.PlaySound("sound/UiButton");
        // Redraws with the flag as it stands after the toggle.
        SetBtnMask(btnSoundInSet, MusicManager.isSoundEnable);
    }
    public void ClickBtnMusicInSet()
    {
        MusicManager.ChangeMusicEnable();
		MusicManager.PlaySound("sound/UiButton");
        SetBtnMask(btnMusicInSet, MusicManager.isMusicEnable);
    }
    public void ClickBtnRecharge(string sceneName)
    {
        UIBaseManager.PushAndGoto("RechargeShop"); 
    }
    public void ClickBtnEquipShop()
    {
        UIBaseManager.PushAndGoto("EquipShop");
    }
 
    /// <summary>
    /// 选择某个按钮
    /// </summary>
    /// <param name="btn"></param>
    private void SelectButton(Button btn)
    {
        //显示高亮边框
        btn.transform.Find("imgSelect").gameObject.SetActive(true);
        //更改名字颜色
        btn.transform.Find("imgName").GetComponent<Image>().color = new Color(255,255,255);
    }

    /// <summary>
    /// 取消某个按钮的选中样式
    /// </summary>
    /// <param name="btn"></param>
    private void CancleSelectButton(Button btn)
    {
        //隐藏高亮边框
        btn.transform.Find("imgSelect").gameObject.SetActive(false);
        //更改名字颜色
        btn.transform.Find("imgName").GetComponent<Image>().color = new Color(0, 0, 0);
    }

    /// <summary>
    /// 开始按下训练按钮的动作
    /// </summary>
    public void ClickBtnTrainBegan()
    {
        // Pressed sprites end in "b"; the matching Cancel handler puts the plain sprites back.
        UIBaseManager.ChangeBtnStatus(this.btnTrain, "UISprite/MainMenu/archery_bottun_2b", string.Empty, string.Empty);
    }
    public void ClickBtnTrainCancel()
    {
        UIBaseManager.ChangeBtnStatus(this.btnTrain, "UISprite/MainMenu/archery_bottun_2", string.Empty, string.Empty);
    }
    public void ClickBtnTrainEnd()
    {
        // Unlike ClickBtnTrain, the target scene is fixed here rather than passed in.
        GameDataManager.gameMode = GameMode.train;
        UIBaseManager.PushAndGoto("TrainLevelSelect");
    }
    public void ClickBtnMissionBegan()
    {
        UIBaseManager.ChangeBtnStatus(this.btnMissions, "UISprite/MainMenu/archery_bottun_1b", "UISprite/MainMenu/archery_txt_2b", string.Empty);
    }
    public void ClickBtnMissionCancel()
    {
        UIBaseManager.ChangeBtnStatus(this.btnMissions, "UISprite/MainMenu/archery_bottun_1", "UISprite/MainMenu/archery_txt_2", string.Empty);
    }
    public void ClickBtnMissionEnd()
    {
        GameDataManager.gameMode = GameMode.mission;
        UIBaseManager.PushAndGoto("MissionSelect");
    }
    public void ClickBtnOlympicsBegan()
    {
        UIBaseManager.ChangeBtnStatus(this.btnOlympics, "UISprite/MainMenu/archery_bottun_1b", "UISprite/MainMenu/archery_txt_1b", string.Empty);
    }
    public void ClickBtnOlympicsCancel()
    {
        UIBaseManager.ChangeBtnStatus(this.btnOlympics, "UISprite/MainMenu/archery_bottun_1", "UISprite/MainMenu/archery_txt_1", string.Empty);
    }
    public void ClickBtnOlympicsEnd()
    {
        // Does not change gameMode, unlike the Train and Mission end handlers.
        UIBaseManager.PushAndGoto("ChallegeRank");
        
    }
    public void ClickBtnAdvBegan()
    {
        UIBaseManager.ChangeBtnStatus(this.btnAdv, "UISprite/MainMenu/archery_bottun_1b", "UISprite/MainMenu/archery_txt_5b", string.Empty);
    }
    public void ClickBtAdvCancel()
    {
        UIBaseManager.ChangeBtnStatus(this.btnAdv, "UISprite/MainMenu/archery_bottun_1", "UISprite/MainMenu/archery_txt_5", string.Empty);
    }
    public void ClickBtnAdvEnd()
    {
        // A reward is given only when the cooldown is over and, with the SDK, it reports a video
        // can be shown.
        if(!CDManager.IsAdvGoldInCD() 
			&& (!GameConfig.isUseSDK || GameSDKManager.s_instance.CanShowVideo())){
			// The cooldown starts before the video plays, so repeated taps fail the cooldown check
			// above.
			CDManager.SetAdvGoldCD();
			
			float surplusTime = CDManager.CalSurplusTimeForAdvTime();
			txtCDForAdv.text = CDManager.TransToDataTime(surplusTime);
			
			// Disabled at once; Update re-enables it when the cooldown check clears.
			btnAdv.interactable = false;
			if(GameConfig.isUseSDK)
			{
				// The event type and coinsShopUi go to the SDK for the video; without the SDK,
				// gold is granted directly through AdvForGoldCallback.
				GameSDKManager.s_instance.ShowVideo(SDKEventType.viewAdvForGold,coinsShopUi);
			}else{
				//如果无SDK则放过后面的步骤
				coinsShopUi.AdvForGoldCallback();
			}
		}
    }
}
