/*
 * Runs the coin shop screen. On start it asks the SDK for product data and waits for
 * ProductsCallback to fill it. It then copies each product's local price into RechargeDataManager
 * and builds one CoinsShopItem per recharge entry. StartBuyProduct keeps isBuying set until
 * BuyCallback arrives. A successful purchase or a watched ad adds gold and plays a falling-coin
 * effect, whose tweens and images Update prunes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using DG.Tweening;

using UnityEngine.UI;

using SimpleJSON;

public class CoinsShopUi : MonoBehaviour {

	public GameObject content;

	public GameObject coinsItem;

	public GameObject imgAwardModel;

	public GameObject cvsCoinsShop;

	public Image palTopUi;
	public Text txtBuyFail;

	/// <summary>
	/// Kept index-aligned with listImgAward: RecharSuccess appends to both together, and Update
	/// removes the same index from both.
	/// </summary>
	private List<Tween> listTween;
	private List<GameObject> listImgAward;

	private JSONNode m_pruducts;

	private bool isBuying;

	private int selectIndex;

	// Use this for initialization
	void Awake () {

		isBuying = false;

	}

	// Use this for initialization
	void Start () {

		listTween = new List<Tween> ();
		listImgAward = new List<GameObject> ();

		StartCoroutine ("LoadProducts");

		Debug.Log ("LoadCoinItems ok");

	}
	
	// Update is called once per frame
	void Update () {

		// i only advances when nothing is removed, because RemoveAt shifts the next entry into
		// slot i.
		for (int i = 0; i < listTween.Count; ) {

			if(listTween[i].target == null)
			{

				Destroy(listImgAward[i]);

				listTween.RemoveAt(i);
				listImgAward.RemoveAt(i);

			}
			else
			{
				i++;
			}

		}

	}

	void LoadCoinItems() {

		for (int i = 0; i < content.transform.childCount; i++) {

			GameObject tempChild = content.transform.GetChild (i).gameObject;

			Destroy (tempChild);

		}

		int count = RechargeDataManager.GetRechargetDatasCount ();

		for (int i = 0; i < count; i++) {

			GameObject gmo = Instantiate (coinsItem);
			gmo.transform.SetParent (content.transform, false);

			CoinsShopItem csi = gmo.GetComponent<CoinsShopItem> ();
			csi.SetCoinIdx (i);
			csi.SetItemContent ();

		}

	}

	public void RechargeEvent() {

		StartCoroutine (RecharSuccess ());

	}

	IEnumerator RecharSuccess() {

		int awardImgCount = 30;

		// Half the screen width less a 10-pixel margin, halved in integer math first: a width of
		// 1080 gives 540 - 10 = 530, so coins start anywhere from -530 to 530 on x.
		float posXRange = Screen.width / 2 - 10;

		for (int i = 0; i < awardImgCount; i++) {

			GameObject imgAward = Instantiate (imgAwardModel);

			imgAward.transform.SetParent(cvsCoinsShop.transform,false);

			float initPosX = Random.Range(-posXRange,posXRange);

			imgAward.transform.position = imgAward.transform.position + new Vector3(initPosX,0f,0f);

			float time = Random.Range(0.3f,0.8f);

			Tween tween = imgAward.GetComponent<Image>().rectTransform.DOMoveY(-10,time);
			tween.SetEase(Ease.Linear);

			listTween.Add(tween);
			listImgAward.Add(imgAward);

			// One coin is spawned per frame, so the 30 coins take about 30 frames, and the gold
			// display refreshes only after the last one.
			yield return null;

		}
		palTopUi.GetComponent<TopUiManager> ().ReflushGold ();
	}

	public void ClickBack() {

		MusicManager.PlaySound("sound/UiButton");

		UIBaseManager.BackAndRemove();

	}

	public void ClickAdvForGold() {

		MusicManager.PlaySound("sound/GetCoin");

		if (GameConfig.isUseSDK) {

			if (GameSDKManager.s_instance.CanShowVideo()) {

				GameSDKManager.s_instance.ShowVideo(SDKEventType.viewAdvForGold,this);

			}

		} else {

			AdvForGoldCallback();

		}

	}

	public void AdvForGoldCallback() {

		GameDataManager.ChangeGold ( GameConfig.goldPerAdv );

		StartCoroutine ( RecharSuccess () );

	}

	/// <summary>
	/// result defaults to false, so a call without arguments is handled as a failed purchase.
	/// Either way isBuying is cleared, which ends BuyProduct's wait and allows the next purchase.
	/// </summary>
	public void BuyCallback(bool result = false) {

		if (result) {

			RechargeData rd = RechargeDataManager.GetRechargeData(selectIndex);

			GameDataManager.ChangeGold( rd.coins );
			RechargeEvent();

			UmengTrack.Track(UmengTrack.TRACK_ID.Iap,1,string.Empty,string.Empty,rd.rmb,rd.coins);

		} else {

			txtBuyFail = UIBaseManager.TextFadeIn("txtBuyFail",transform,string.Empty);

			StartCoroutine(RemoveGmoDelay(txtBuyFail.gameObject,2f));

		}

		isBuying = false;

	}

	public void ProductsCallback(string products) {

		m_pruducts = JSON.Parse (products);

	}

	IEnumerator RemoveGmoDelay(GameObject gameObject, float delaytime) {

		yield return new WaitForSeconds(delaytime);

		Destroy (gameObject);

	}

	public void StartBuyProduct(string pid, int index) {

		// isBuying blocks a second purchase until BuyCallback runs, and selectIndex tells
		// BuyCallback which recharge entry to credit.
		if (!isBuying) {

			selectIndex = index;

			isBuying = true;

			StartCoroutine ("BuyProduct", pid);

		}

	}

	IEnumerator BuyProduct(string productid) {

		GameSDKManager.s_instance.DoBilling (productid,this);

		while (isBuying) {

			yield return null;

		}

	}

	IEnumerator LoadProducts() {

		float delay = 0f;

		m_pruducts = null;

		GameSDKManager.s_instance.RequestProducts (this);

		// delay sums frame times, so the wait lasts about 10 seconds of game time; if no products
		// arrive by then, no coin items are built.
		while (delay < 10f) {

			if(m_pruducts != null && m_pruducts.Count > 0) {

				int count = RechargeDataManager.GetRechargetDatasCount();

				for(int i = 0; i < count; i++) {

					RechargeData rTemp = RechargeDataManager.GetRechargeData(i);

					Debug.Log(m_pruducts[rTemp.productid]);

					// Replace strips the double quotes that ToString leaves around the string
					// value.
					string lprice = m_pruducts[rTemp.productid]["price"].ToString().Replace("\"",string.Empty);

					RechargeDataManager.SetRechargetDataLocalPrice(i,lprice);
				}

				LoadCoinItems();

				break;

			}

			delay += Time.deltaTime;

			yield return null;

		}

	}

}
