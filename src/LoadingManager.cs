/*
 * Loading screen between scenes. On the first run a coroutine sets up the SDK and each static data
 * manager, one step per frame. On later visits in challenge mode it only builds the AI players.
 * Update spins an icon and shows a percentage taken from elapsed time over loadingTime, held at
 * 90% until CheckLoadFinish reports the data (and, in challenge mode, the AI) ready. It then goes
 * to the main menu on the first run or to the scene for the current game mode.
 * GameDataManager.isGameInit chooses between these paths and is set only in GotoMainMenu.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// 负责场景间过渡以及数据加载等工作
/// </summary>
public class LoadingManager : MonoBehaviour {

	public GameObject imgLoding;
	public GameObject txtLoding;

	private float startTime;

	//显示加载时间最低标准,这样玩家不会感觉游戏像是坏了一样.
	//2秒的加载时间会让时间显示比较人性化
	public float loadingTime = 2;

	void Awake () {
	}

	void Start () {
		// The seed comes from the current UTC time's binary form, cut to int, so random sequences
		// differ between launches.
		Random.seed = (int)(System.DateTime.Now.ToUniversalTime().ToBinary());
		//载入游戏数据
		StartCoroutine (LoadingData ());
		startTime = Time.time;
	}

	private IEnumerator LoadingData(){
		//开始加载游戏数据
		//如果是第一次加载,则加载游戏数据
		if (!GameDataManager.isGameInit) {
			//SDK加载
			InitSDK();
			Debug.Log("InitSDK");
			CDManager.InitCD();
			Debug.Log("InitCD");

			// Each yield ends the frame between setup steps, so Update keeps animating the spinner
			// and percentage while loading runs.
			yield return null;

			MusicManager.InitSoundInfo();
			Debug.Log("InitSoundInfo");

			yield return null;

			GameDataManager.LoadGameMoney();
			Debug.Log("LoadGameMoney");

			yield return null;

			GameDataManager.LoadTrainData();
	        Debug.Log("LoadTrainData");

			yield return null;

	        MissionDataManager.InitMissionData();
	        Debug.Log("InitMissionData");	        

			yield return null;

			ChallengeDataManager.InitChallengeData();
			Debug.Log("InitChallengeData");	        

			yield return null;
			//加载装备配置
			EquipDataManager.LoadEquipConf();
			Debug.Log("LoadEquipConf");

			yield return null;

			GameCourseDataManager.InitGameCourseData();
			Debug.Log("InitGameCourseData");

			yield return null;

			RechargeDataManager.InitRechargeDataList();
			Debug.Log("InitRechargeDataList");

			yield return null;

			// isUseSDK was set by InitSDK at the start of this same coroutine, so the check
			// reflects the current platform.
			if (GameConfig.isUseSDK)
			{
				GameSDKManager.s_instance.HideBanner();
			}

			Debug.Log("isGameInit end");
		}else{
			if(GameDataManager.gameMode == GameMode.challenge && ! AIChallegeDataManager.isChallengeAIReady){
				// A separate coroutine builds the AI; the isChallengeAIReady check stops a rebuild
				// when the players are already prepared.
				StartCoroutine(GeneralChallegeData());
			}
		}
	}

	/*
	 * 1 设定阶级
	 * 2 根据规则及数值设置虚拟选手
	 */
	private IEnumerator GeneralChallegeData(){

		//1 设定阶级
		AIChallegeDataManager.GeneralAiPlayerByLev(ChallengeDataManager.GetChallengeBestRings());
		//2 根据规则及数值设置虚拟选手
		int iCount = AIChallegeDataManager.GetAiPlayerCount();
		// One AI player is initialized per frame; isChallengeAIReady turns true only after the
		// loop, and CheckLoadFinish waits on that flag in challenge mode.
		for(int i=0;i<iCount;i++){
			AIChallegeDataManager.GetAiPlayerData(i).InitLevData();
			yield return null;
		}

		AIChallegeDataManager.isChallengeAIReady = true;
	}

	private void InitSDK()
	{
		//此处判断平台,是否使用SDK
		if(Application.platform == RuntimePlatform.Android)
		{
			GameConfig.isUseSDK = true;
		}else{
			GameConfig.isUseSDK = false;
		}

		// The GameSDKManager component sits on an object kept across scene loads; later calls here
		// and in other scripts reach it through GameSDKManager.s_instance.
		GameObject GameStatic = new GameObject("GameStaticController");
		GameStatic.AddComponent<GameSDKManager>();
		DontDestroyOnLoad(GameStatic);



		//是否显示SDK闪屏
		if(GameConfig.isUseSDK)
		{
			GameSDKManager.s_instance.ShowSplashInterstitial();
		}
	}

	private bool CheckLoadFinish(){
		bool bDateLoaded = false;
		bool bMissonGameReady = false;

		//检查大数据是否加载完成
		if(MissionDataManager.isMissionDataLoaded
			&& GameDataManager.isTrainDataLoaded
			&& ChallengeDataManager.isChallengeDataLoaded
		){
			bDateLoaded = true;
		}else{
			bDateLoaded = false;
		}

		//检查虚拟选手是否准备
		if(bDateLoaded){
			if(GameDataManager.gameMode == GameMode.challenge){
				if(AIChallegeDataManager.isChallengeAIReady){
					bMissonGameReady = true;
				}
			}else{
				bMissonGameReady = true;
			}
			
		}

		// True only if mission, training and challenge data have all loaded and, in challenge
		// mode, the AI players are ready as well.
		return bMissonGameReady;
	}

	void Update () {
		float realTime = Time.time - startTime;
		imgLoding.transform.RotateAround (transform.position, Vector3.forward*-1, 360 * Time.deltaTime);

		//显示百分比
		float percent = realTime / loadingTime;
		// With loadingTime 2, at 1 s this shows 50%; past 1.8 s it jumps to 100% if loading is
		// done, otherwise it stays at 90%.
		if(percent > 0.9f){
			if(CheckLoadFinish()){
				percent = 1f;
			}else{
				percent = 0.9f;
			}
		}

		txtLoding.GetComponent<Text> ().text = (int)(percent*100) + "%";

		if(percent >= 1){
			//载入菜单界面
			if(!GameDataManager.isGameInit){
				GotoMainMenu();	
			}else{
				GotoGame();
			}
		}
	}

	private void GotoGame(){
		//然后执行相应界面的跳转
		string sceneName = string.Empty;
		
		if(GameDataManager.gameMode == GameMode.train){
			sceneName = "TrainLevel";
		}else if(GameDataManager.gameMode == GameMode.mission){
			sceneName = "MissionMap";
		}else if(GameDataManager.gameMode == GameMode.challenge){
			sceneName = "Challenge";
		}
		
		SceneOperator.GotoScene(sceneName);
	}

	private void GotoMainMenu(){
		// Set before leaving, so every later visit to this scene takes the non-first-run branch
		// and ends in GotoGame.
		GameDataManager.isGameInit =true;
		UIBaseManager.PushAndGotoWithoutSound ("MainMenu");
	}
}
