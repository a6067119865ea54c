/*
 * Runs the challenge leaderboard screen. On start it shows the mission panel when no tickets
 * remain. Otherwise it asks GameSDKManager for the Google Play leaderboard, using the login
 * variant if not yet logged in, while a loading image spins each frame. LoadSucCallback and
 * LoadFailCallback end the loading state. On success the screen fills the top-three podium and one
 * cloned row per further entry, works out the player's rank, gold reward and rise since the saved
 * best, and enables Play. Play spends one ticket, resets challenge and AI data, floats a "-1" and
 * then moves to the Loading scene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class ChallengeRankingManager : MonoBehaviour
{
	public GameObject content;//content
	public GameObject RankingItemModel;

	public Image palMedalsPodium;//三个奖牌组
	public Image palTopRank;//上方排名面板
    public Image palRank;
	public Text txtMyRank;//自己的排名
	public Text imgNoRank;

	public Image palWaitingForRank;//等待
	public Image palMask;//loading
	public Button btnPlay;

	public Text txtNoRank;
	public TopUiManager topUiManager;
	public Canvas cvsGame;
	public GameObject palGotoMission;


	/// <summary>
	/// Set once Play has spent a ticket, so later clicks return at once; only Start clears it.
	/// </summary>
	public bool isPrepareGame = false;
	/// <summary>
	/// While true, Update spins the loading image; the no-ticket path, LoadSucCallback and
	/// LoadFailCallback clear it.
	/// </summary>
	public bool isLoading=true;

	// Use this for initialization
	void Start ()
	{
        isLoading = true; 
        isPrepareGame = false;

		// The mask covers the screen and Play stays disabled until a load callback runs.
		palMask.gameObject.SetActive (true);
		txtNoRank.gameObject.SetActive (false);
		btnPlay.interactable = false;


		// With no tickets the leaderboard is never requested and the mission panel is shown
		// instead, with nothing left loading.
		if (GameDataManager.ticket == 0) {
			palGotoMission.SetActive (true);
			palWaitingForRank.gameObject.SetActive (false);
			palMask.gameObject.SetActive (false);
			isLoading = false;
		} else {
			palGotoMission.SetActive (false);
			palWaitingForRank.gameObject.SetActive (true);

			// The login variant also receives topUiManager along with this manager.
			if (GameSDKManager.s_instance.isGoogleLogin) {
				GameSDKManager.s_instance.BeginLoadGGPLBProc (this);
			} else {
				GameSDKManager.s_instance.BeginLoginLoadGGPLBProc (topUiManager, this);
			}
		}

	}

	void Update()
	{
		// Escape is the Android back key in Unity, so back presses go through UIBaseManager.
		if (Input.GetKeyDown (KeyCode.Escape)) {
			UIBaseManager.EspaseProc ();
		}
        //等待讀取中
        if (isLoading)
        {
            WaitingForLoadingRank();
        }
	}

	//讀取排行榜
	public	void LoadRankItems()
	{
		SetMedalsPodium ();
		// Destroy takes effect at the end of the frame, so childCount does not shrink while this
		// loop clears the old rows.
		for (int i = 0; i < content.transform.childCount; i++) {
			GameObject rankItem = content.transform.GetChild (i).gameObject;
			Destroy (rankItem);
		}
		int rankItemCnt = GameSDKManager.s_instance.GetGGPLBList().Count;
		// Entries 0 to 2 sit on the podium, so rows start at index 3; 10 entries give 7 rows
		// ranked 4 to 10.
		for (int i = 3; i < rankItemCnt; i++) {
			GameObject rankItem = Instantiate (RankingItemModel);
			rankItem.transform.SetParent (content.transform, false);
			SetItemContent (rankItem, i);
		}

		// A rank of 0 or less counts as unranked and shows "????".
		GameSDKManager.s_instance.selfGGPLB.rank = GameSDKManager.s_instance.GetSelfRank ();
		Debug.Log ("your rank is" + GameSDKManager.s_instance.selfGGPLB.rank);

		if (GameSDKManager.s_instance.selfGGPLB.rank > 0) {
			int reward= ChallengeDataManager.CheckRewardGold (GameSDKManager.s_instance.selfGGPLB.rank);
			// Gold is granted and shown only when CheckRewardGold gives a positive amount for this
			// rank.
			if (reward > 0) {
				topUiManager.ChangeGold (reward);
				palRank.transform.Find ("txtAwardGold").GetComponent<Text> ().text = "+"+reward;
			}
				
			txtMyRank.text = "Your rank:" + GameSDKManager.s_instance.selfGGPLB.rank;


			// The rank panel shows only on a new best: a smaller rank than the saved one, or no
			// saved rank yet (0 or less). For example, saved 12 and now 8 shows a rise of 4 and
			// saves 8; with no saved rank the rise text is blank.
			if (GameSDKManager.s_instance.selfGGPLB.rank < ChallengeDataManager.GetGoogleHistRank ()||ChallengeDataManager.GetGoogleHistRank()<=0) {
				palRank.gameObject.SetActive (true);

				if (ChallengeDataManager.GetGoogleHistRank () <= 0) {
					palRank.transform.Find ("txtRiseData").GetComponent<Text> ().text = "";

				} else {
					int rise = ChallengeDataManager.GetGoogleHistRank () - GameSDKManager.s_instance.selfGGPLB.rank;
					palRank.transform.Find ("txtRiseData").GetComponent<Text> ().text = rise.ToString ();
				}


				ChallengeDataManager.SaveGoogleHistRank (GameSDKManager.s_instance.selfGGPLB.rank);
			}

		} else {
			txtMyRank.text = "Your rank:????";			
		}
	}

	/// <summary>
	/// Sets the item content.
	/// </summary>
	/// <param name="item">Item.</param>
	/// <param name="index">Index.</param>
	void SetItemContent(GameObject item,int index)
	{
		// Rows are always filled from the Google Play list.
		LoadItemeFrmGGP (item, index);
	}


	/// <summary>
	/// Loads the itemeF rmGGP.
	/// </summary>
	/// <param name="item">Item.</param>
	/// <param name="index">Index.</param>
	void LoadItemeFrmGGP(GameObject item,int index)
	{
		// index is the zero-based list position, displayed as rank index + 1.
		GooglePlayScoreInfo pglbInfo= GameSDKManager.s_instance.GetGGPLBList()[index] ;		

		item.transform.Find ("txtRank").GetComponent<Text> ().text = (index + 1).ToString();
		item.transform.Find ("txtName").GetComponent<Text> ().text = pglbInfo.name;
		item.transform.Find ("txtResult").GetComponent<Text> ().text= pglbInfo.score.ToString();//result


		string picUrl=pglbInfo.headUri;
		Image headImage = item.transform.Find ("imgHead").GetComponent<Image> ();
		DownloadPicture(picUrl,headImage);
	}
	/// <summary>
	/// Loads the itemeF rmFB.
	/// </summary>
	/// <param name="item">Item.</param>
	/// <param name="index">Index.</param>
	void LoadItemeFrmFB(GameObject item,int index)
	{
		// Fills a row like the Google Play version, but from the Facebook rank list entry at index
		// - 1.
		FacebookUserInfo fbInfo= (FacebookUserInfo)GameSDKManager.s_instance.GetFacebookRankList()[index - 1] ;		

		item.transform.Find ("txtRank").GetComponent<Text> ().text = (index + 1).ToString();
		item.transform.Find ("txtName").GetComponent<Text> ().text = fbInfo.name;
		item.transform.Find ("txtResult").GetComponent<Text> ().text= fbInfo.score.ToString();//result


		string picUrl=fbInfo.imageSource;
		Image headImage = item.transform.Find ("imgHead").GetComponent<Image> ();

		DownloadPicture(picUrl,headImage);
	}

	/// <summary>
	/// Sets the medals podium.
	/// </summary>
	void SetMedalsPodium()
	{
			LoadMedalsPodiumFrmGGP ();
	}

	/// <summary>
	/// Loads the medals podium Frm FB.
	/// </summary>
	void LoadMedalsPodiumFrmFB()
	{
		int fbCnt = GameSDKManager.s_instance.GetFacebookRankList ().Count;

		// An empty list shows the no-rank text, and the podium loop then runs zero times.
		if (fbCnt == 0) {
			txtNoRank.gameObject.SetActive (true);
		}

		int  showCnt=3;

		// At most three places are filled, using children suffixed 1 to showCnt; two entries fill
		// only txtName1 and txtName2.
		if (fbCnt < 3) {
			showCnt = fbCnt;
		}

		for (int id = 1; id <= showCnt; id++) {
			FacebookUserInfo fbInfo= (FacebookUserInfo)GameSDKManager.s_instance.GetFacebookRankList()[id-1] ;

			string txtName = "txtName" + id;
			palMedalsPodium.transform.Find (txtName).GetComponent<Text> ().text = fbInfo.name;		

			string imgHead = "imgHead" + id;
			string picUrl=fbInfo.imageSource;
			Image headImg = palMedalsPodium.transform.Find (imgHead).GetComponent<Image> ();

			DownloadPicture (picUrl, headImg);

			string txtResult= "txtResult" + id;
			palMedalsPodium.transform.Find (txtResult).GetComponent<Text> ().text = fbInfo.score.ToString();
			//result
		}
	}
	/// <summary>
	/// Loads the medals podium Frm GGP.
	/// </summary>
	void LoadMedalsPodiumFrmGGP()
	{
		// Same podium rule as the Facebook version: up to three entries, and the no-rank text when
		// the list is empty.
		int  showCnt=3;
		int ggpCnt =  GameSDKManager.s_instance.GetGGPLBList().Count;

		if (ggpCnt == 0) {
			txtNoRank.gameObject.SetActive (true);
		}

		if (ggpCnt < 3) {
			showCnt = ggpCnt;
		}

		for (int id = 1; id <= showCnt; id++) {
			GooglePlayScoreInfo pgInfo= GameSDKManager.s_instance.GetGGPLBList()[id-1] ;
			string txtName = "txtName" + id;
			palMedalsPodium.transform.Find (txtName).GetComponent<Text> ().text = pgInfo.name;		

			string imgHead = "imgHead" + id;
			string picUrl=pgInfo.headUri;
			Image headImg = palMedalsPodium.transform.Find (imgHead).GetComponent<Image> ();
			DownloadPicture (picUrl, headImg);

			string txtResult= "txtResult" + id;
			palMedalsPodium.transform.Find (txtResult).GetComponent<Text> ().text = pgInfo.score.ToString();
		}
	}



	//牌友点击PLAY
	public void ClickBtnPlay()
	{
		if (isPrepareGame)
			return;
		// gameMode is set to challenge even when no ticket can be spent.
		GameDataManager.gameMode = GameMode.challenge;

		// When ChangeTicket(-1) returns false, only the "Not Enough" text is shown and
		// isPrepareGame stays false.
		if (GameDataManager.ChangeTicket (-1)) {
			isPrepareGame = true;
			ChallengeDataManager.ResetChallengeData ();			
			AIChallegeDataManager.InitAiData ();
            // Invoke finds the method by its name string, so renaming ReflushTicekt stops the
            // delayed ticket refresh without any error.
            Invoke("ReflushTicekt",0.5f);
			showCastTicket ();
		} else {
			showNoneTicket ();
		}
	}

	public void ReflushTicekt()
	{
		topUiManager.ReflushTicket ();

	}

	//点击会进入谷歌计分榜
	public void ClickBtnGoogleRank()
	{

		// The native leaderboard opens only when the SDK is enabled in GameConfig.
		if (GameConfig.isUseSDK) {
			GameSDKManager.s_instance.GoogleLB ();
		}
	}

	//查看所有的排行榜
	public void LoadRanklist()
	{
	}

	/// <summary>
	/// Inits the rank list.
	/// </summary>
	public void InitRankList()
	{
	}
	/// <summary>
	/// Clicks the load ranklist.
	/// </summary>
	public void ClickLoadRanklist()
	{
		GameSDKManager.s_instance.BeginGetFBRankProc (this);
	}


	//考据 url：图片的网路路径
	public void DownloadPicture(string url,Image headImage)
	{
		StartCoroutine(GETTexture(url,headImage));
	}
	IEnumerator GETTexture(string picURL,Image headImage)
	{
		// On a download error only a log line is written. On success the whole texture becomes a
		// centre-pivot sprite. A null or destroyed Image, such as a row removed meanwhile, is
		// skipped.
		WWW wwwTexture = new WWW (picURL);
		yield return wwwTexture;
		if (wwwTexture.error !=null) {
			Debug.Log("error :"+wwwTexture.error );
		}
		else
		{
			 Texture2D tex = wwwTexture.texture;
			if (tex == null || headImage==null)
            {
                Debug.Log("error : load head image failed");
                yield break;
            }
			headImage.sprite = Sprite.Create (tex, new Rect (0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            yield break;
        }
         
        yield break;
    }



	//点击了返回
	public void ClickBackBtn()
	{


		MusicManager.PlaySound("sound/UiButton");
		UIBaseManager.BackAndRemove();
	}

	//点击了装备
	public void ClickEquipShopBtn()
	{
		UIBaseManager.PushAndGoto ("EquipShop");
	}

    public void WaitingForLoadingRank()
    { 
		// Turns imgLoding around the centre of imgLoadingBtm by 360 degrees times the frame time,
		// one full turn per second.
		GameObject stencil = palWaitingForRank.transform.Find ("imgLoadingBtm").gameObject;
		GameObject rotImg = stencil.transform.Find ("imgLoding").gameObject;

        rotImg.transform.RotateAround(stencil.transform.position, Vector3.forward * -1, 360 * Time.deltaTime);
    }

    //讀取完成
    public void LoadSucCallback()
    {
        // Hides the mask and waiting panel and enables Play before building the podium and rows.
        palMask.gameObject.SetActive (false);
        isLoading = false;
		palWaitingForRank.gameObject.SetActive (false);
		btnPlay.interactable = true;
        LoadRankItems();
    }

    public void LoadFailCallback()
    {
		palMask.gameObject.SetActive (false);
        isLoading = false;

		// On failure the spinner is hidden, the prompt shows the failure text, and Play stays
		// disabled.
		Image loadingImg=palWaitingForRank.transform.Find ("imgLoadingBtm").GetComponent<Image>();
		loadingImg.gameObject.SetActive (false);

		Text loadText=palWaitingForRank.transform.Find ("txtPrompt").GetComponent<Text>();
        loadText.text = "Loading Rankings Failed, Please back and enjoy other mode.";
		btnPlay.interactable = false;
    }

	/// <summary>
	/// Showps the award gold.
	/// </summary>
	/// <param name="initPos">Init position.</param>
	public void showAwardGoldt(Vector3 initPos)
	{
		StartCoroutine (showAwardGoldProcess (initPos));
	}

	IEnumerator showAwardGoldProcess(Vector3 initPos)
	{
		// Waits one frame, floats the btmTicket image up by 50 and removes it after 1.5 s.
		yield return null;
		Image btmTicket = UIBaseManager.ImageArrMoveUp ("btmTicket", transform,50f,true,new Vector3(0,0,0));
		StartCoroutine (RemoveGmoDelay (btmTicket.gameObject, 1.5f));
	}


	/// <summary>
	/// Shows the cast ticket.
	/// </summary>

	public void showCastTicket()
	{
		StartCoroutine (ShowCastTicketProcess ());
	}

	IEnumerator ShowCastTicketProcess()
	{

		// Waits one frame and floats "-1" on the game canvas; after 1.5 s the text is destroyed
		// and the Loading scene is loaded.
		yield return null;
		Text txtPoints= UIBaseManager.TextArrMoveUp("txtCastTicket",cvsGame.transform,-50f,"-1",false,default(Vector3));

		StartCoroutine(RemoveGmoAndGotoLoadingDelay(txtPoints.gameObject,1.5f,true));
	}
	/// <summary>
	/// Shows the new ticket.
	/// </summary>

	public void showNoneTicket()
	{
		StartCoroutine (ShowNoneTicketProcess ());
	}

	IEnumerator ShowNoneTicketProcess()
	{

		yield return null;
		// Floats "Not Enough" on the top rank panel and removes it after 1.5 s without leaving the
		// screen.
		Text txtPoints= UIBaseManager.TextArrMoveUp("txtCastTicket",palTopRank.transform,-75f,"Not Enough",false,default(Vector3));

		StartCoroutine (RemoveGmoAndGotoLoadingDelay (txtPoints.gameObject, 1.5f,false));
	}

	IEnumerator RemoveGmoAndGotoLoadingDelay(GameObject gmo,float delaytime,bool isGoGame=true)
	{
		yield return new WaitForSeconds (delaytime);
		Destroy (gmo);
		// With isGoGame false, only the floating object is removed.
		if(isGoGame)
		SceneOperator.GotoScene ("Loading");

	}

	IEnumerator RemoveGmoDelay(GameObject gmo,float delaytime)
	{
		yield return new WaitForSeconds (delaytime);
		Destroy (gmo);
	}
}
