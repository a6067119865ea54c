/*
 * Connects the game to an Android helper class for ads, rewarded video, in-app billing, Facebook
 * scores and Google Play leaderboards, and runs sign-in and leaderboard sequences as small step
 * tables. A Begin…Proc method resets flow state, fills sdkProcess with steps, sets status to
 * waiting and starts step 1 through DoNextSdkProc. Each step sends one request and records
 * eventType. The matching OnMessage… handler receives a string reply, checks status and eventType,
 * parses the JSON into cached lists or own records, then calls DoNextSdkProc with the result to
 * pick the next step. When GameConfig.isUseSDK is false, SDKTestCaseManager methods are called
 * instead of the Android helper.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class GameSDKManager : MonoBehaviour
{
	/// <summary>
	/// Fully qualified Java class name looked up by UnityCallAndroid and CanShowVideo.
	/// </summary>
	private const string ANDROID_CLASS = "org.GameJavaHelper"; // 注意：这里路径必须指向具体的类

	/// <summary>
	/// Set in Awake to the most recently awakened instance, so other code can reach this manager
	/// statically.
	/// </summary>
	public static GameSDKManager s_instance;
	/// <summary>
	/// Target for video, product and billing results. ShowVideo, RequestProducts and DoBilling
	/// overwrite it, and the matching OnMessage handlers cast it to the UI type they expect.
	/// </summary>
	public static Object callbackClass;
	//Facebook storage
	private ArrayList facebookRankList = new ArrayList();

	//use this flag to indicate whehter Facebook Login successfully when pass the levels.
	private bool isFacebookLogin = false;

	/// <summary>
	/// Signed-in Facebook user. ParseFBSelfInfo fills id, name and picture and zeroes the score,
	/// and ParseFBSelfScore later restores the score by matching this id.
	/// </summary>
	public FacebookUserInfo selfInfo = new FacebookUserInfo();

	//GooglePlay storage
	public bool isGoogleLogin = false;
	/// <summary>
	/// Leaderboard rows, rebuilt by every OnMessageLoadGGPLB reply other than "none" and searched
	/// by GetSelfRank.
	/// </summary>
	private List<GooglePlayScoreInfo> GGPLBList = new List<GooglePlayScoreInfo>();
	/// <summary>
	/// Own leaderboard row, overwritten by both the load and the update self-leaderboard handlers.
	/// </summary>
	public GooglePlayScoreInfo selfGGPLB = new GooglePlayScoreInfo();

	// about async
	public static SDKStatus status = SDKStatus.idle;
	/// <summary>
	/// Kind of request last sent. Each request method sets it and the handlers compare against it,
	/// so any later request, ShowVideo included, changes which reply the current flow will accept.
	/// </summary>
	public static SDKEventType eventType;
	/// <summary>
	/// Step table of the current flow; step n is stored at index n-1.
	/// </summary>
	private static List<ProcFlow> sdkProcess = new List<ProcFlow>();
	/// <summary>
	/// Current 1-based step number; 0 means no step of this flow has run yet.
	/// </summary>
	private int proStep = 0;
	/// <summary>
	/// Per-flow inputs: the score to submit, plus how many user-info replies are expected and how
	/// many have arrived.
	/// </summary>
	private SDKProcessData processData = new SDKProcessData(); 
	/// <summary>
	/// Seconds accumulated while waiting on a timed step since the last ResetSdkProc; Update uses
	/// it as a timeout.
	/// </summary>
	private float procLastTime = 0;

	void Awake() {
		s_instance = this;
	}
	// Use this for initialization
	void Start () {
		status = SDKStatus.idle;
		procLastTime = 0;
	}
	
	// Update is called once per frame
	void Update () {
		// Only the rank user-info step and the leaderboard load step time out. Once the
		// accumulated time reaches GameConfig.waitingTimeForSDK, the flow moves on as if the step
		// succeeded, so a missing reply cannot stall it.
		if (status == SDKStatus.waiting) {
			if (eventType == SDKEventType.achieveRankUsrInfo) {
				procLastTime += Time.deltaTime;
				if (procLastTime >= GameConfig.waitingTimeForSDK) {
					DoNextSdkProc(true);
				}
			}

			if (eventType == SDKEventType.loadGGPCenterLB) {
				procLastTime += Time.deltaTime;
				if (procLastTime >= GameConfig.waitingTimeForSDK) {
					DoNextSdkProc(true);
				}	
			}
		}
	}

	/// <summary>
	/// Clears the step table and per-flow data but leaves status and eventType alone, so each Begin
	/// method sets status itself. Called at every flow start and by EndProc.
	/// </summary>
	public void ResetSdkProc() {
		proStep = 0;
		sdkProcess.Clear();
		processData.collectCount = 0;
		processData.curCollectCount = 0;
		processData.score = 0;
		processData.usrId = string.Empty;
		procLastTime = 0;
	}

	/// <summary>
	/// Steps must be added in step-number order, because the next-step numbers index this list.
	/// </summary>
	public void AddChildPro(ProcFlow flow) {
		sdkProcess.Add(flow);
	}

#region NEW SDK PROCESS
	// SDK procss group
	public void BeginLoginProc() {
		// Two-step flow: Facebook login, then step 2, the end, whatever the result.
		ResetSdkProc();
		SetProcData();
		// In each ProcFlow here, the two numbers are the 1-based steps to run after success and
		// after failure, and the object is the target used by ExecCallback.
		AddChildPro(new ProcFlow(SDKEventType.faceBookLogin, 2, 2, null));
		AddChildPro(new ProcFlow(SDKEventType.endSdkProc, -1, -1, null));
		status = SDKStatus.waiting;
		DoNextSdkProc();
	}

	public void BeginLoginWithUsrInfoProc(Object callbackClss) {
		// have login
		if (isFacebookLogin) {
			// When already signed in, no flow starts and the callback is not called.
			return;
		}

		// Steps: 1 login, 2 own profile, 3 own score, 4 login callback, 5 end. Every failure jumps
		// to step 5, so a failed login never reaches the callback.
		ResetSdkProc();
		SetProcData();
		AddChildPro(new ProcFlow(SDKEventType.faceBookLogin, 2, 5, null));
		AddChildPro(new ProcFlow(SDKEventType.refreshMyFBInfo, 3, 5, null));
		AddChildPro(new ProcFlow(SDKEventType.refreshMyScore, 4, 5, null));
		AddChildPro(new ProcFlow(SDKEventType.callbackLogin, 5, 5, callbackClss));
		AddChildPro(new ProcFlow(SDKEventType.endSdkProc, -1, -1, null));
		status = SDKStatus.waiting;
		DoNextSdkProc();
	}

	/// <summary>
	/// Stores the score in processData so the sumbitScoreToFB step can pass it to FacebookUpload.
	/// The flow ends either way.
	/// </summary>
	public void BeginSumbitFBScoreProc(int score) {
		ResetSdkProc();
		SetProcData(string.Empty, score);
		AddChildPro(new ProcFlow(SDKEventType.sumbitScoreToFB, 2, 2, null));
		AddChildPro(new ProcFlow(SDKEventType.endSdkProc, -1, -1, null));
		status = SDKStatus.waiting;
		DoNextSdkProc();
	}

	public void BeginGetFBRankProc(Object callbackClssRank) {
		// Needs a prior successful Facebook login; otherwise it returns without calling the
		// callback.
		if (!isFacebookLogin) {
			return;
		}

		// Steps: 1 fetch scores (2, else 4), 2 fetch each ranked user's picture (3, else 4), 3
		// success callback, 4 failure callback, 5 end.
		ResetSdkProc();
		SetProcData();
		AddChildPro(new ProcFlow(SDKEventType.achieveRankScore, 2, 4, null));
		AddChildPro(new ProcFlow(SDKEventType.achieveRankUsrInfo, 3, 4, null));
		AddChildPro(new ProcFlow(SDKEventType.callbackFBRankSuc, 5, 5, callbackClssRank));
		AddChildPro(new ProcFlow(SDKEventType.callbackFBRankFail, 5, 5, callbackClssRank));
		AddChildPro(new ProcFlow(SDKEventType.endSdkProc, -1, -1, null));
		status = SDKStatus.waiting;
		DoNextSdkProc();
	}

	/// <summary>
	/// Login and ranking in one flow, with no early login check. A failed login jumps to step 8,
	/// the rank failure callback, which skips the login callback. After step 4 calls the login
	/// callback, ExecCallback advances with success into step 5, the score fetch.
	/// </summary>
	public void BeginLoginGetFBRankProc(Object callbackClssLogin, Object callbackClssRank) {
		ResetSdkProc();
		SetProcData();
		AddChildPro(new ProcFlow(SDKEventType.faceBookLogin, 2, 8, null));
		AddChildPro(new ProcFlow(SDKEventType.refreshMyFBInfo, 3, 8, null));
		AddChildPro(new ProcFlow(SDKEventType.refreshMyScore, 4, 8, null));
		AddChildPro(new ProcFlow(SDKEventType.callbackLogin, 5, 8, callbackClssLogin));
		AddChildPro(new ProcFlow(SDKEventType.achieveRankScore, 6, 8, null));
		AddChildPro(new ProcFlow(SDKEventType.achieveRankUsrInfo, 7, 8, null));
		AddChildPro(new ProcFlow(SDKEventType.callbackFBRankSuc, 9, 9, callbackClssRank));
		AddChildPro(new ProcFlow(SDKEventType.callbackFBRankFail, 9, 9, callbackClssRank));
		AddChildPro(new ProcFlow(SDKEventType.endSdkProc, -1, -1, null));
		status = SDKStatus.waiting;
		DoNextSdkProc();
	}


	/// <summary>
	/// Steps: 1 login (2, else 4, which ends), 2 load own leaderboard row, 3 login callback, 4 end.
	/// </summary>
	public void BeginGGPLoginWithUsrInfoProc(Object callbackClss) {
		ResetSdkProc();
		SetProcData();
		AddChildPro(new ProcFlow(SDKEventType.googleplusLogin, 2, 4, null));
		AddChildPro(new ProcFlow(SDKEventType.loadGGPSelfLB, 3, 4, null));
		AddChildPro(new ProcFlow(SDKEventType.callbackLogin, 4, 4, callbackClss));
		AddChildPro(new ProcFlow(SDKEventType.endSdkProc, -1, -1, null));
		status = SDKStatus.waiting;	
		Debug.Log("init BeginGGPLoginWithUsrInfoProc ok,porc count is " + sdkProcess.Count);
		DoNextSdkProc();
	}

	/// <summary>
	/// The submit step sends the score and advances at once, without waiting for any reply.
	/// </summary>
	public void BeginSumbitGGPScoreProc(int score) {
		ResetSdkProc();
		SetProcData(string.Empty, score);
		AddChildPro(new ProcFlow(SDKEventType.sumbitScoreToGGP, 2, 2, null));
		AddChildPro(new ProcFlow(SDKEventType.endSdkProc, -1, -1, null));
		status = SDKStatus.waiting;
		DoNextSdkProc();
	}

	public void BeginLoadGGPLBProc(Object callbackClssRank) {
		// Needs isGoogleLogin. Steps: 1 refresh own row (2, else 4), 2 load leaderboard (3, else
		// 4), 3 success callback, 4 failure callback, 5 end.
		if (!isGoogleLogin) {
			return;
		}
		Debug.Log("BeginLoadGGPLBProc");
		ResetSdkProc();
		SetProcData();
		AddChildPro(new ProcFlow(SDKEventType.updateGGPSelfLB, 2, 4, null));
		AddChildPro(new ProcFlow(SDKEventType.loadGGPCenterLB, 3, 4, null));
		AddChildPro(new ProcFlow(SDKEventType.callbackGGPLBSuc, 5, 5, callbackClssRank));
		AddChildPro(new ProcFlow(SDKEventType.callbackGGPLBFail, 5, 5, callbackClssRank));
		AddChildPro(new ProcFlow(SDKEventType.endSdkProc, -1, -1, null));
		status = SDKStatus.waiting;
		DoNextSdkProc();
	}

	public void BeginLoginLoadGGPLBProc(Object callbackClssLogin, Object callbackClssRank) {
		// Steps: 1 login (2, else 6), 2 own row (3, else 6), 3 login callback (4, else 7), 4
		// leaderboard (5, else 6), 5 success callback, 6 failure callback, 7 end. A failed login
		// therefore reaches the leaderboard failure callback, not the login one.
		ResetSdkProc();
		SetProcData();
		AddChildPro(new ProcFlow(SDKEventType.googleplusLogin, 2, 6, null));
		AddChildPro(new ProcFlow(SDKEventType.loadGGPSelfLB, 3, 6, null));
		AddChildPro(new ProcFlow(SDKEventType.callbackLogin, 4, 7, callbackClssLogin));
		AddChildPro(new ProcFlow(SDKEventType.loadGGPCenterLB, 5, 6, null));
		AddChildPro(new ProcFlow(SDKEventType.callbackGGPLBSuc, 7, 7, callbackClssRank));
		AddChildPro(new ProcFlow(SDKEventType.callbackGGPLBFail, 7, 7, callbackClssRank));
		AddChildPro(new ProcFlow(SDKEventType.endSdkProc, -1, -1, null));
		status = SDKStatus.waiting;
		DoNextSdkProc();
	}

	/// <summary>
	/// Labels used only for logging. Types without a case, such as achieveFriendRankScore or the
	/// video event types, give "error Proc".
	/// </summary>
	public string GetStepName(SDKEventType type) {
		switch (type) {
		case SDKEventType.faceBookLogin: return "faceBookLogin";
		case SDKEventType.refreshMyFBInfo:	return "refreshMyFBInfo";
		case SDKEventType.refreshMyScore:	return "refreshMyScore";
		case SDKEventType.achieveRankScore:	return "achieveRankScore";
		case SDKEventType.achieveRankUsrInfo: return "achieveRankUsrInfo";
		case SDKEventType.sumbitScoreToFB: return "sumbitScoreToFB";
		case SDKEventType.callbackLogin:	return "callbackLogin";
		case SDKEventType.callbackFBRankSuc: return "callbackFBRankSuc";
		case SDKEventType.callbackFBRankFail: return "callbackFBRankFail";
		case SDKEventType.callbackGGPLBSuc	: return "callbackGGPLBSuc";
		case SDKEventType.callbackGGPLBFail: return "callbackGGPLBFail";
		case SDKEventType.googleplusLogin:	return "googleplusLogin";
		case SDKEventType.loadGGPSelfLB: return "loadGGPSelfLB";
		case SDKEventType.updateGGPSelfLB: return "updateGGPSelfLB";
		case SDKEventType.loadGGPCenterLB: return "loadGGPCenterLB";
		case SDKEventType.sumbitScoreToGGP: return "sumbitScoreToGGP";
		case SDKEventType.endSdkProc: return "endSdkProc";
		default: return "error Proc";
		}
	}

	//default id = "" and score = 0
	public void SetProcData(string id = "", int score = 0) {
		processData.usrId = id;
		processData.score = score;
	}

	/// <summary>
	/// Picks the next step from the result of the one just finished, then starts it. On the first
	/// call, proStep is 0, the result is ignored and step 1 runs. Example: at step 1 of
	/// BeginGetFBRankProc, a false result reads NextWhenfail 4 and runs the failure callback. Steps
	/// that finish at once (callbacks and Google score submission) call back into this method, so
	/// several steps can run in one call chain.
	/// </summary>
	public void DoNextSdkProc(bool lastProcRet = true) {
		if (proStep == -1) {
			return;
		}

		// With no flow loaded, for example after EndProc cleared it, a late reply that calls this
		// method does nothing. Handlers without status checks depend on this.
		if (sdkProcess == null) {
			return;
		}
		if (sdkProcess.Count == 0) {
			return;
		}

		// jump to next step
		if (proStep > 0) {
			if (lastProcRet) {
				proStep = sdkProcess[proStep-1].NextWhensuccess;
			} else {
				proStep = sdkProcess[proStep-1].NextWhenfail;
			}	
		} else {
			proStep = 1;
		}
		Debug.Log("step " + proStep + " for flow:" + GetStepName(sdkProcess[proStep-1].type));

		// Request steps return right away. The flow resumes when an OnMessage handler, the Update
		// timeout or ExecCallback calls this method again.
		switch (sdkProcess[proStep-1].type) {
		case SDKEventType.faceBookLogin:
			FacebookLogin(); 
			break;
		case SDKEventType.refreshMyFBInfo:
			FBGetSelfInfo();
			break;
		case SDKEventType.refreshMyScore:
			FBGetSelfScore();
			break;
		case SDKEventType.achieveRankScore:
			FacebookGetRankScore();
			break;
		case SDKEventType.achieveRankUsrInfo:
			FacebookGetRankUsrInfo();
			break;
		case SDKEventType.sumbitScoreToFB:
			FacebookUpload(processData.score);
			break;
		case SDKEventType.callbackLogin:
		case SDKEventType.callbackFBRankSuc:
		case SDKEventType.callbackFBRankFail:
		case SDKEventType.callbackGGPLBSuc:
		case SDKEventType.callbackGGPLBFail:
			ExecCallback();
			break;
		case SDKEventType.googleplusLogin:
			GoogleLogin();
			break;
		case SDKEventType.loadGGPSelfLB:
			LoadGGPSelfLB();
			break;
		case SDKEventType.updateGGPSelfLB:
			UpdateGGPSelfLB();
			break;
		case SDKEventType.loadGGPCenterLB:
			LoadGGPLB();
			break;
		// This step has no reply handler, so it advances immediately with success.
		case SDKEventType.sumbitScoreToGGP:
			googleUploadLB(processData.score,0);
			DoNextSdkProc();
			break;
		case SDKEventType.endSdkProc:
			EndProc();
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Run by the end step. After it, status is idle and every handler that checks status ignores
	/// replies.
	/// </summary>
	void EndProc() {
		Debug.Log("proc flow end");
		ResetSdkProc();
		status = SDKStatus.idle;
	}

	/// <summary>
	/// Calls the UI method that matches the callback step, casting the target to TopUiManager for
	/// login or ChallengeRankingManager for rank results, then advances with success.
	/// </summary>
	void ExecCallback() {
		if (sdkProcess[proStep-1].callbackClass == null) {
			return;
		}
		
		switch (sdkProcess[proStep-1].type) {
		case SDKEventType.callbackLogin:
			(sdkProcess[proStep-1].callbackClass as TopUiManager).RefeshSelfWhenLoginSuc();
			break;
		case SDKEventType.callbackFBRankSuc:
		case SDKEventType.callbackGGPLBSuc:
			(sdkProcess[proStep-1].callbackClass as ChallengeRankingManager).LoadSucCallback();
			break;
		case SDKEventType.callbackFBRankFail:
		case SDKEventType.callbackGGPLBFail:
			(sdkProcess[proStep-1].callbackClass as ChallengeRankingManager).LoadFailCallback();
			break;
		default:
			break;
		}
		DoNextSdkProc();
	}
#endregion

	/*************
	* Some interface for other modle
	**************/
	//获取 facebookRankList
	public ArrayList GetFacebookRankList(){
		// Returns the live list, which ParseFBUsrScore clears and refills.
		return facebookRankList;
	}

	//获取 GGPLBList
	public List<GooglePlayScoreInfo> GetGGPLBList(){
		return GGPLBList;
	}

	/// <summary>
	/// Linear search for selfGGPLB.id in the loaded leaderboard. Returns -1 when its own row is not
	/// in the list, for example before any load.
	/// </summary>
	public int GetSelfRank() {
		for (int i = 0; i < GGPLBList.Count; i ++) {
			if (GGPLBList[i].id == selfGGPLB.id) {
				return GGPLBList[i].rank;
			}
		}
		return -1;
	}

	public bool GetGoogleLoginStatus(){
		return isGoogleLogin;
	}

	public bool GetFacebookLoginStatus(){
		return isFacebookLogin;
	}

	/**=============================Android End =================================**/
	// 此方法用于调用封装好的Android工程内的静态方法（达到Unity调用Android的目的）
	public void UnityCallAndroid(string method, params object[] args) {
        // Calls a static method of the helper class only when running on Android. On other
        // platforms nothing is sent, so no reply will come back.
        Debug.Log("CallAndroid:" + method + args);

		// 如果是在Android平台直接运行
		if(Application.platform == RuntimePlatform.Android) {
			// 定位Java类
			using (AndroidJavaClass jc = new AndroidJavaClass(ANDROID_CLASS)) { // 注意：这里路径必须指向具体的类
				// 直接通过dll内的C#调用Java Static方法
				jc.CallStatic(method, args); // 这是一种调用方式，但该方式无法完成异步回调
            }
        }
	}

	//是否已经缓存好视频
	public bool CanShowVideo() {
		// Always false when not running on Android.
		if(Application.platform == RuntimePlatform.Android) {
			using (AndroidJavaClass jc = new AndroidJavaClass(ANDROID_CLASS)) {
				return jc.CallStatic<bool>("canShowVideo");
			}
		}

		return false;
	}

	/**-------------------------AD Start -----------------------**/
	public void ShowBanner(bool isShow) {
		// ShowBanner(false) sends the same code as HideBanner.
		UnityCallAndroid("onAdControlEvent", isShow ? 0 : 3);
	}

	public void ShowBannerToTop(bool isTop) {
		if (isTop) {
			UnityCallAndroid("onAdControlEvent", 2);
		} else {
			UnityCallAndroid("onAdControlEvent", 1);
		}
		
	}

	public void HideBanner() {
		UnityCallAndroid("onAdControlEvent", 3);
	}

	//显示开始全屏广告
	public void ShowSplashInterstitial(){
		UnityCallAndroid("onAdEvent",0);
	}

	//显示暂停的全屏广告
	public void ShowPauseInterstitial(){
		UnityCallAndroid("onAdEvent",2);
	}

	//显示过关的全屏广告
	public void ShowPassInterstitial(){
		UnityCallAndroid("onAdEvent",3);
	}

	//显示失败的全屏广告
	public void ShowFailInterstitial(){
		UnityCallAndroid("onAdEvent",4);
	}

	//显示原生的广告
	public void ShowNativeAds(int x, int y, int w, int h) {
		// Native ad calls are sent only when GameConfig.isUseSDK is set, unlike the other ad
		// calls.
		if (GameConfig.isUseSDK) {
			UnityCallAndroid("onAdEvent",6, x,y,w,h);
		}
	}
	
	//隐藏原生广告
	public void HideNativeAds() {
		if (GameConfig.isUseSDK) {
			UnityCallAndroid("onAdEvent",7,0,0,0,0);
		}
	}

	public void ShowOffer(){
		UnityCallAndroid("showOffer");
	}

	/// <summary>
	/// Stores the target and event type in the statics that OnMessageVideoReward reads. Because
	/// eventType is shared with the step flows, calling this during a flow changes which replies
	/// that flow accepts.
	/// </summary>
	public void ShowVideo(SDKEventType eventType, Object obj = null) {
		callbackClass = obj;
		GameSDKManager.eventType = eventType;

		Debug.Log("Call showVideo begin");
		UnityCallAndroid("onVideoAdsEvent", 1);
		Debug.Log("call showVideo end");
	}

	public void ShowMore(){
		UnityCallAndroid("showMore");
	}

	public void ExitGame() {
		UnityCallAndroid("onAdEvent", 5);
	}
	/**-------------------------AD End -----------------------**/

	/**-------------------------Google start-----------------------**/
	public void GoogleLogin() {
		// Sets eventType before sending, so the reply checks and the timeout see this step. When
		// the SDK is off, the test manager reports the result instead.
		eventType = SDKEventType.googleplusLogin;
		if (GameConfig.isUseSDK) {
			UnityCallAndroid("onPlayEvent", 10, string.Empty, 0);
		} else {
			SDKTestCaseManager.TestGGPLoginSuccess();
		}
	}

	public void GoogleLogout()
	{
		UnityCallAndroid("googleLogout");
	}

	public void GoogleLike()
	{
		UnityCallAndroid("googleLike");
	}
	
	public void GoogleShare()
	{
		UnityCallAndroid("googleShare");
	}

	public void GoogleLB()
	{
		UnityCallAndroid("googleLB");
	}

	/// <summary>
	/// Sends the score only when isUseSDK is set. There is no test path, and the flow does not wait
	/// for a reply.
	/// </summary>
	public void googleUploadLB(int data, int index) {
		eventType = SDKEventType.sumbitScoreToGGP;
		if (GameConfig.isUseSDK) {
			UnityCallAndroid("onPlayEvent", 13, string.Empty,data);
		}
	}

	public void LoadGGPSelfLB() {
		eventType = SDKEventType.loadGGPSelfLB;
		if (GameConfig.isUseSDK) {
			UnityCallAndroid("onPlayEvent", 15, string.Empty,0);
		} else {
			SDKTestCaseManager.TestLoadGGPSelfLBSuccess();
		}
	}

	public void UpdateGGPSelfLB() {
		eventType = SDKEventType.updateGGPSelfLB;
		if (GameConfig.isUseSDK) {
			UnityCallAndroid("onPlayEvent", 14, string.Empty,0);
		} else {
			SDKTestCaseManager.TestUpdateGGPSelfLBSuccess();
		}
	}

	public void LoadGGPLB() {
		eventType = SDKEventType.loadGGPCenterLB;
		if (GameConfig.isUseSDK) {
			UnityCallAndroid("onPlayEvent", 16, string.Empty,0);
		} else {
			SDKTestCaseManager.TestLoadGGPLBSuccess();
		}
	}

	public void LoadChallenge(){
		status = SDKStatus.waiting;
		UnityCallAndroid("googleScoreRankRequest");
	}
		
	/// <summary>
	/// Reply to loadGGPSelfLB. It reads data.user.id, data.user.name, data.headUri, data.score and
	/// data.rank into selfGGPLB and advances with success. It has no status or eventType check, so
	/// only the DoNextSdkProc guards decide whether anything runs.
	/// </summary>
	public void OnMessageLoadSelfGGPLB(string str) {
		Debug.Log(str);
		JSONNode _js = JSONNode.Parse(str);
		JSONNode sl = _js["data"];
		selfGGPLB.id = sl["user"]["id"];
		selfGGPLB.name = sl["user"]["name"];
		selfGGPLB.headUri = sl["headUri"];
		selfGGPLB.score = sl["score"].AsInt;
		selfGGPLB.rank = sl["rank"].AsInt;

		DoNextSdkProc();
	}

	/// <summary>
	/// Same parsing for the updateGGPSelfLB reply, also without a status check.
	/// </summary>
	public void OnMessageUpdateSelfGGPLB(string str) {
		Debug.Log(str);
		JSONNode _js = JSONNode.Parse(str);
		JSONNode sl = _js["data"];
		selfGGPLB.id = sl["user"]["id"];
		selfGGPLB.name = sl["user"]["name"];
		selfGGPLB.headUri = sl["headUri"];
		selfGGPLB.score = sl["score"].AsInt;
		selfGGPLB.rank = sl["rank"].AsInt;
		
		DoNextSdkProc();
	}

	public void OnMessageLoadGGPLB(string str) {
		Debug.Log(str);
		if (status != SDKStatus.waiting || eventType != SDKEventType.loadGGPCenterLB) {
			Debug.Log("receive invalid message in OnMessageFacebookGetUserInfo!");
			return;
		}

		// "none" advances with success but leaves the previous GGPLBList in place.
		if (str == "none") { 
			Debug.Log("there is no data");
			DoNextSdkProc();
			return ;
		}
		
		// Each data entry becomes one row, in reply order.
		GGPLBList.Clear();
		JSONNode _js = JSONNode.Parse(str);
		JSONArray root = _js["data"].AsArray;
		for (int i=0;i< root.Count;i++)
		{
			GooglePlayScoreInfo _info = new GooglePlayScoreInfo();
			_info.id = root[i]["user"]["id"];
			_info.name = root[i]["user"]["name"];
			_info.headUri = root[i]["headUri"];
			_info.score = root[i]["score"].AsInt;
			_info.rank= root[i]["rank"].AsInt;
			GGPLBList.Add(_info);
		}
		Debug.Log("parse json for OnMessageLoadGGPLB ok:");
		
		DoNextSdkProc();
	}


	

	/**-------------------------Google End-------------------------**/

	

	/**-------------------------Facebook Start-------------------------**/
	public void FacebookLogin() {
		eventType = SDKEventType.faceBookLogin;
		if (GameConfig.isUseSDK) {
			UnityCallAndroid("facebookLogin");
		} else {
			SDKTestCaseManager.TestFBLoginSuccess();
		}
	}

	public void FBGetSelfInfo() {
		eventType = SDKEventType.refreshMyFBInfo;
		if (GameConfig.isUseSDK) {
			UnityCallAndroid("facebookSelfInfo");
		} else {
			SDKTestCaseManager.TestFBGetSelfInfoSuccess();
		}
	}
	
	public void FBGetSelfScore() {
		eventType = SDKEventType.refreshMyScore;
		if (GameConfig.isUseSDK) {
			UnityCallAndroid("facebookGetScore");
		} else {
			SDKTestCaseManager.TestFBGetSelfScoreSuccess();
		}
	}

	public void FacebookShare() {
		UnityCallAndroid("facebookShare");
	}

	public void FacebookUpload(int data) {
		eventType = SDKEventType.sumbitScoreToFB;
		if (GameConfig.isUseSDK) {
			UnityCallAndroid("facebookUpload", data);
		} else {
			SDKTestCaseManager.TestFBUpSocreSuccess();
		}
	}
	
	public void FacebookInvite() {
		UnityCallAndroid("facebookInvite");
	}

	/// <summary>
	/// Sets achieveFriendRankScore, which OnMessageFacebookGetScore parses as rank scores into
	/// facebookRankList. The call is sent regardless of isUseSDK.
	/// </summary>
	public void FacebookGetFriendsScore() {
		eventType = SDKEventType.achieveFriendRankScore;
		UnityCallAndroid("facebookGetScore");
	}

	public void FacebookGetRankScore() {
		eventType = SDKEventType.achieveRankScore;
		if (GameConfig.isUseSDK) {
			UnityCallAndroid("facebookGetScore");
		} else {
			SDKTestCaseManager.TestFBGetRankScoreSuccess();
		}
	}


	/// <summary>
	/// Sends one user-info request per ranked user. OnMessageFacebookGetUserInfo counts the replies
	/// against processData.collectCount, and the Update timeout covers any that never arrive. An
	/// empty list is routed through the handler as "none" so the flow still advances. In test mode,
	/// v gives each test reply its list index.
	/// </summary>
	public void FacebookGetRankUsrInfo() {
		eventType = SDKEventType.achieveRankUsrInfo;
		int v = 0;
		if (facebookRankList.Count == 0) {
			OnMessageFacebookGetUserInfo("none");
			return ;
		}

		foreach(FacebookUserInfo info in facebookRankList) {
			if (GameConfig.isUseSDK) {
				FacebookGetUserInfo(info.id);
			} else {
				SDKTestCaseManager.TestFBGetRankUsrInfoSuccess(v);
				v++;
			}
		}
	}

	public void FacebookGetUserInfo(string id) {
		UnityCallAndroid("facebookGetUserInfo", id);
	}

	public void FacebookLike() {
		UnityCallAndroid("facebookLike");
	}

	/// <summary>
	/// Exact "true" sets isGoogleLogin; any other reply clears it. The result picks the success or
	/// failure branch. There is no status check here.
	/// </summary>
	public void OnMessageGoogleLogin(string str) {
		if (str == "true")
		{
			isGoogleLogin = true;
			Debug.Log("login google play successfully!");
		} 
		else 
		{
			isGoogleLogin = false;
			Debug.Log("login google play failed!");
		}

		DoNextSdkProc(isGoogleLogin);
	}

	/// <summary>
	/// Ignored unless the flow is waiting on faceBookLogin. Only exact "true" counts as success,
	/// and the flag is what the Begin methods check later.
	/// </summary>
	public void OnMessageFacebookLogin(string str) {
		if (status != SDKStatus.waiting || eventType != SDKEventType.faceBookLogin) {
			Debug.Log("receive invalid message in OnMessageFacebookLogin!");
			return ;
		}

		if (str == "true") {
			isFacebookLogin = true;
		} else {
			isFacebookLogin = false;
		}

		DoNextSdkProc(isFacebookLogin);
	}

	public void OnMessageFacebookUpload(string str) {
		if (status != SDKStatus.waiting || eventType != SDKEventType.sumbitScoreToFB) {
			Debug.Log("receive invalid message in OnMessageFacebookUpload!");
			return ;
		}

		bool isSucc = false;
		if (str == "true") {
			isSucc = true;
			Debug.Log("sumbit score facebook successfully!");
		} else {
			Debug.Log("sumbit score facebook failed!");
		}
		DoNextSdkProc(isSucc);
	}

	/// <summary>
	/// An empty reply counts as failure. Otherwise the profile fills selfInfo and zeroes its score,
	/// so refreshMyScore must run after this step to restore it.
	/// </summary>
	public void OnMessageFBGetSelfInfo(string str) {
		Debug.Log(str);
		if (status != SDKStatus.waiting || eventType != SDKEventType.refreshMyFBInfo) {
			Debug.Log("receive invalid message in OnMessageFBGetSelfInfo!");
			return ; 
		}
		bool isSucc = false;
		if (str != string.Empty) {
			isSucc = true;
			ParseFBSelfInfo(str);
		}
		DoNextSdkProc(isSucc);
	}
	
	public void OnMessageOfferReward(string str) {
		int i = 0;
		int.TryParse(str, out i);
	}

	/// <summary>
	/// "1" means the video finished and triggers the reward callback chosen by the eventType that
	/// ShowVideo stored. Any other value is recorded as an exit with no reward. Both paths send
	/// tracking, and event types other than the two video ones are reported as "other".
	/// </summary>
	public void OnMessageVideoReward(string str) {
		string rewardType = "other";

		string stateType = "other";
		if (str == "1") {
			stateType = "finish";
			if (eventType == SDKEventType.viewAdvForGold) {
				rewardType = "AddGold";
				(callbackClass as CoinsShopUi).AdvForGoldCallback();
			} else if (eventType == SDKEventType.viewAdvForReflushMissionPool) {
				rewardType = "ReflushMissions";
				(callbackClass as MissionUIManager).ReflushMissionsCallback();
			}
				
		} else {
			if (eventType == SDKEventType.viewAdvForGold) {
				rewardType = "AddGold";
			} else if (eventType == SDKEventType.viewAdvForReflushMissionPool) {
				rewardType = "ReflushMissions";
			}

			stateType = "exit";
		}

		UmengTrack.Track(UmengTrack.TRACK_ID.WatchVedio, 0, rewardType, stateType, 0, 0);
	}

	/// <summary>
	/// Shared reply for three score requests. For refreshMyScore it updates selfInfo; for the two
	/// rank types it rebuilds facebookRankList. An empty string is a failure.
	/// </summary>
	public void OnMessageFacebookGetScore(string str) {
		Debug.Log(str);
		if (status != SDKStatus.waiting || (eventType != SDKEventType.refreshMyScore
			&&eventType != SDKEventType.achieveRankScore && eventType != SDKEventType.achieveFriendRankScore)) {
			Debug.Log("receive invalid message in OnMessageFacebookGetScore!");
			return ;
		}
		
		bool isSucc = false;
		if (str != string.Empty) {
			isSucc = true;

			if (eventType == SDKEventType.refreshMyScore) {
				// in this case , will parse self info
				ParseFBSelfScore(str);
			} else {
				//in this case , will parse rank info
				ParseFBUsrScore(str);
			}
		}
		DoNextSdkProc(isSucc);
	}

	/// <summary>
	/// Expects a JSON array whose first element holds data. It copies the score of the entry whose
	/// user.id equals selfInfo.id, so selfInfo must already be filled. If no entry matches, the
	/// score stays at 0.
	/// </summary>
	private void ParseFBSelfScore(string str) {
		List<FacebookUserInfo> Frilist = new List<FacebookUserInfo>(); 
		JSONNode _js = JSONNode.Parse(str);
		JSONArray root= _js[0]["data"].AsArray;
		
		for (int i=0;i< root.Count;i++)
		{
			FacebookUserInfo info = new FacebookUserInfo();
			info.id = _js[0]["data"][i]["user"]["id"];
			info.name = _js[0]["data"][i]["user"]["name"];
			info.score = _js[0]["data"][i]["score"].AsInt;
			Frilist.Add(info);
		}
		
		foreach (FacebookUserInfo info in Frilist ) {
			if (info.id == selfInfo.id) {
				selfInfo.score = info.score;
			}
		}

		Frilist.Clear();
	}

	/// <summary>
	/// Rebuilds facebookRankList from data and sets collectCount to its size. Example: three
	/// entries give collectCount 3, so the third user-info reply advances the flow.
	/// </summary>
	private void ParseFBUsrScore(string str) {
		facebookRankList.Clear();
		JSONNode _js = JSONNode.Parse(str);
		JSONNode scoreListNode = _js["data"];
		
		for (int i=0;i<scoreListNode.Count;i++)
		{
			FacebookUserInfo info = new FacebookUserInfo();
			info.id = scoreListNode[i]["user"]["id"];
			info.name = scoreListNode[i]["user"]["name"];
			info.score = scoreListNode[i]["score"].AsInt;
			facebookRankList.Add(info);
		}

		processData.collectCount = facebookRankList.Count;
		processData.curCollectCount = 0;
	}


	public void OnMessageFacebookGetUserInfo(string str) {
		Debug.Log(str);
		if (status != SDKStatus.waiting ||eventType != SDKEventType.achieveRankUsrInfo) {
			Debug.Log("receive invalid message in OnMessageFacebookGetUserInfo!");
			return ;
		}
		
		// "none" arrives from FacebookGetRankUsrInfo when the rank list is empty.
		if (str == "none") { 
			DoNextSdkProc();
			return ;
		}

		ParseOneFBUsrInfo(str);

		// Counts every reply, even one whose id matches no row. The flow advances only on the
		// exact count, so a missing reply leaves it to the Update timeout.
		processData.curCollectCount++;
		if (processData.curCollectCount == processData.collectCount) {
			DoNextSdkProc();
		}
	}

	private void ParseFBSelfInfo(string str) {
		JSONNode _js = JSONNode.Parse(str);
		
		selfInfo.id = _js["id"];
		selfInfo.name = _js["name"];
		selfInfo.imageSource = _js["picture"]["data"]["url"];
		selfInfo.score = 0;
	}
	
	/// <summary>
	/// Adds the picture URL to the rank row with the same id. An id not in the list changes
	/// nothing.
	/// </summary>
	private void ParseOneFBUsrInfo(string str) {
		JSONNode _js = JSONNode.Parse(str);
		
		string id = _js["id"];
		string imageSource = _js["picture"]["data"]["url"];

		foreach(FacebookUserInfo info in facebookRankList ) {
			if (id == info.id) {
				
				info.imageSource = imageSource;
				break;
			}
		}
	}


	/**-------------------------Facebook End-------------------------**/

	/**---------------------------------- IAP -----------------------------------------**/
	// init bill module
	public void InitIAP() {
		UnityCallAndroid("InitBillData");
	}
	
	/// <summary>
	/// Sends the three-element array "1", "", "0" to onIAPEvent. With the SDK off, it builds a
	/// product map keyed by productid from RechargeDataManager, with price "t$" plus the rmb field
	/// and an empty title, and passes it straight to OnMessageProducts.
	/// </summary>
	public void RequestProducts(Object obj = null) {
		JSONArray iap = new JSONArray();
		iap[0] = string.Empty + 1;
		iap[1] = string.Empty;
		iap[2] = string.Empty + 0;
		Debug.Log( iap.ToString() );
		callbackClass = obj;

		if (GameConfig.isUseSDK) {
			UnityCallAndroid("onIAPEvent", iap.ToString());
		} else {
			JSONClass json = new JSONClass();
			int count = RechargeDataManager.GetRechargetDatasCount();
			for (int i = 0; i < count; i++) {
				JSONClass product = new JSONClass();
				RechargeData arg = RechargeDataManager.GetRechargeData(i);
				product["productID"] = arg.productid;
				product["price"] = "t$" + arg.rmb;
				product["title"] = string.Empty;
				json[arg.productid] = product;
			}
			
			OnMessageProducts(json.ToString());
		}
	}

	/// <summary>
	/// Forwards the raw products string to the CoinsShopUi stored by RequestProducts. Nothing
	/// happens without a target.
	/// </summary>
	public void OnMessageProducts(string products) {
		if (callbackClass != null) {
			(callbackClass as CoinsShopUi).ProductsCallback(products);
		}
	}
	
	// param : 购买的道具ID
	// ret : 1 or 0，表示购买成功与否，
	public void DoBilling(string iapStr, Object obj = null)
	{
		// Same array form as RequestProducts, with "2" first and the product id second. With the
		// SDK off, success is reported immediately.
		JSONArray iap = new JSONArray();
		iap[0] = string.Empty + 2;
		iap[1] = iapStr;
		iap[2] = string.Empty + 0;
		Debug.Log( iap.ToString() );
		callbackClass = obj;

		if (GameConfig.isUseSDK) {
			UnityCallAndroid("onIAPEvent", iap.ToString());
		} else {
			OnMessageBilling("1");
		}
	}

	/// <summary>
	/// Only "1" counts as success. callbackClass must be the CoinsShopUi stored by DoBilling.
	/// </summary>
	public void OnMessageBilling(string msg) {
		bool isSucc = false;
		if (msg == "1") {
			isSucc = true;
		}
		(callbackClass as CoinsShopUi).BuyCallback(isSucc);
	}

	public AndroidJavaClass CtoJavaString(string str){
		AndroidJavaClass jcs = new AndroidJavaClass("java.util.String");
		jcs.Call("=",new object[]{str});
		return jcs;
	}
}
