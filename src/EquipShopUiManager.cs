/*
 * Drives the equipment shop for two groups, bows and arrows, tracking the selected group, the
 * shown equipment id and that id's position in the group's list. RestEquipGrpInfo switches group
 * and resets to the currently worn item. SetErulerObj swaps the model under rtCamera, ShowEquip
 * rebuilds the property rows, and ShowEquipBuy sets the action button and eventType. The buy
 * button then either wears owned equipment or spends gold on new equipment, and the prev/next
 * buttons cycle through the group with wrap-around. An About panel slides in and out with tweens.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

using DG.Tweening;

public class EquipShopUiManager : MonoBehaviour {

	public GameObject palPropItem;

	public Text txtName;
	private List<GameObject> propItemList = new List<GameObject>();
	public GameObject palProp;

	public Button btnBuy;
	public Image palTop;

	public GameObject rtCamera;
	public GameObject imgSelect;
	public GameObject btnBow;
	public GameObject btnArrow;

	public Image imgAbout;
	public Text txtDesc;

	public Button btnPrev;
	public Button btnNext;

	private GameObject erulerObj;

	private int equipId;
	private EquipType equipType;

	private int eventType;//1:穿装备事件,0购买装备事件

	/// <summary>
	/// Position of equipId in equipsByTypeGrp, or -1 if IndexOf finds no match; from -1,
	/// ClickNextBtn moves to 0 and ClickPrevBtn to the last entry.
	/// </summary>
	private int index;
	private List<int> equipsByTypeGrp;

	public Image palMask;

	private Vector3 initAboutPos;


	// Use this for initialization
	void Start () {

		UIBaseManager.UiInit ();

		// Captured before any tween moves the panel, so ClickCloseAbout can return it to this y.
		initAboutPos = imgAbout.transform.localPosition;

		// Group info must be set before ShowEquip, which reads equipId.
		RestEquipGrpInfo (EquipType.bow);

		ShowEquip ();

	}
	
	// Update is called once per frame
	void Update () {

		// Escape hides the mask panel before handing navigation back to UIBaseManager.
		if (Input.GetKeyDown(KeyCode.Escape)) {

			palMask.gameObject.SetActive(false);

			UIBaseManager.EspaseProc();

		}

	}

	void SetErulerObj() {

		// The previous stage object is hidden and its model children destroyed, so only one model
		// shows at a time.
		if (erulerObj) {
			
			erulerObj.SetActive(false);
			
			GameObject animate = erulerObj.transform.Find ("Animater").gameObject;
			
			for (int i = 0; i < animate.transform.childCount; i++) {
				
				Destroy (animate.transform.GetChild (i).gameObject);
				
			}
			
		}

		EquipData ed = EquipDataManager.GetEquipData (equipId);

		if (equipType == EquipType.bow) {

			erulerObj = rtCamera.transform.Find("ErulerBow").gameObject;

			GameObject animater = erulerObj.transform.Find("Animater").gameObject;

			GameObject gmoEquip = ResourceManager.CreateEquip(ed.fileName);

			gmoEquip.transform.SetParent(animater.transform,false);

			gmoEquip.transform.localPosition = Vector3.zero;
			
		} else if(equipType == EquipType.arrow) {

			erulerObj = rtCamera.transform.Find("ErulerArrow").gameObject;
			
			GameObject animater = erulerObj.transform.Find("Animater").gameObject;
			
			GameObject gmoEquip = ResourceManager.CreateEquip(ed.fileName);

			gmoEquip.transform.SetParent(animater.transform,false);

			gmoEquip.transform.localPosition = Vector3.zero;
			
		}

		// Both stages scale uniformly by the item's shopScale.
		erulerObj.transform.localScale = new Vector3(ed.shopScale,ed.shopScale,ed.shopScale);
		erulerObj.SetActive (true);

	}

	void RestEquipGrpInfo(EquipType type) {

		equipType = type;

		Vector3 selectPos = imgSelect.transform.position;
		if(type == EquipType.arrow) {
			
			selectPos.x = btnArrow.transform.position.x;

			imgSelect.transform.Find("Text").GetComponent<Text>().text = "Arrow";
			
		}else {
			
			selectPos.x = btnBow.transform.position.x;

			imgSelect.transform.Find("Text").GetComponent<Text>().text = "Bow";
			
		}
		
		imgSelect.transform.position = selectPos;
		
		equipId = EquipDataManager.GetCurEquipId(equipType);

		equipsByTypeGrp = EquipDataManager.GetEquipsByGrpType (equipType);

		index = equipsByTypeGrp.IndexOf (equipId);

		SetErulerObj();

	}

	void ShowEquip() {

		for (int i = 0; i < propItemList.Count; i++) {

			Destroy(propItemList[i]);

		}

		propItemList.Clear ();

		EquipData ed = EquipDataManager.GetEquipData (equipId);

		txtName.text = ed.name;

		propItemList = new List<GameObject> ();

		for (int i = 0; i < ed.levelDataList.Count; i++) {

			//创建属性item
			int propType = ed.levelDataList [i].propType;

			GameObject gmo = Instantiate(palPropItem);
			gmo.transform.SetParent(palProp.transform,false);

			propItemList.Add(gmo);

			PropTypeData ptd = EquipDataManager.GetPropTypeData(propType);

			Text txtName = gmo.transform.Find("txtPropItem").GetComponent<Text>();
			txtName.text = ptd.name;

			Slider sld = gmo.transform.Find("sldPropItem").GetComponent<Slider>();
			// Fill is the current level over the number of levels of that property type. The float
			// cast keeps this from being integer division: level 2 of 5 gives 0.4 instead of 0.
			sld.value = (float)ed.levelDataList[i].level / ptd.levelDataList.Count;

			//设置进度，当前级别
			gmo.transform.Find("txtPercent").GetComponent<Text>().text = "level" + ed.levelDataList[i].level;

		}

		txtDesc.text = ed.desc;

		ShowEquipBuy ();

	}

	void ShowEquipBuy() {

		EquipData ed = EquipDataManager.GetEquipData (equipId);

		GameObject txtEqup = btnBuy.transform.Find ("txtHasEquip").gameObject;
		GameObject imgGold = btnBuy.transform.Find ("imgGold").gameObject;
		GameObject txtGold = btnBuy.transform.Find ("txtPrice").gameObject;
		GameObject imgWare = btnBuy.transform.Find ("imgEquiping").gameObject;

		// Three states: owned and worn (disabled, EQUIPPED), owned but not worn (EQUIP, enabled,
		// eventType 1), or not owned (price shown, eventType 0).
		if (EquipDataManager.IsOwnedEquip(equipId)) {

			eventType = 1;

			txtEqup.SetActive(true);
			imgGold.SetActive(false);
			txtGold.SetActive(false);

			if(EquipDataManager.GetCurEquipId(equipType) == equipId) {

				string path = "UISprite/EquipShop/archery_bottun_10c";
				btnBuy.GetComponent<Image>().overrideSprite = Resources.Load (path, typeof(Sprite)) as Sprite;

				imgWare.SetActive(true);

				txtEqup.GetComponent<Text>().text = "EQUIPPED";

				btnBuy.interactable = false;

			}else {

				string path = "UISprite/EquipShop/archery_bottun_10b";
				btnBuy.GetComponent<Image>().overrideSprite = Resources.Load (path, typeof(Sprite)) as Sprite;

				imgWare.SetActive(false);
				
				txtEqup.GetComponent<Text>().text = "EQUIP";
				btnBuy.interactable = true;

			}

		}else {

			eventType = 0;

			txtEqup.SetActive(false);
			imgGold.SetActive(true);
			txtGold.SetActive(true);
			imgWare.SetActive(false);
			
			txtGold.GetComponent<Text>().text = ed.price.ToString();

			string path = "UISprite/EquipShop/archery_bottun_10";
			btnBuy.GetComponent<Image>().overrideSprite = Resources.Load (path, typeof(Sprite)) as Sprite;

			// With 90 gold and a price of 100, the button is disabled and the price turns red;
			// gold equal to the price is enough.
			if(GameDataManager.gold >= ed.price) {

				btnBuy.interactable = true;

				txtGold.GetComponent<Text>().color = Color.white;


			}else {
				
				btnBuy.interactable = false;

				txtGold.GetComponent<Text>().color = Color.red;
				
			}

		}

	}

	public void ClickBowBtn() {

		MusicManager.PlaySound ("sound/UiButton");

		// Reselecting the active group returns early, keeping the shown item instead of jumping
		// back to the worn one.
		if (equipType == EquipType.bow) {

			return;

		}

		RestEquipGrpInfo (EquipType.bow);

		ShowEquip ();

	}

	public void ClickArrowBtn() {

		MusicManager.PlaySound ("sound/UiButton");

		if (equipType == EquipType.arrow) {

			return;

		}

		RestEquipGrpInfo (EquipType.arrow);

		ShowEquip ();

	}

	void DressEquip() {

		EquipDataManager.SetCurEquipId (equipType, equipId);

		// Refreshing shows the disabled EQUIPPED state once GetCurEquipId returns this id.
		ShowEquipBuy ();

	}

	void BuyEquip() {

		EquipData ed = EquipDataManager.GetEquipData (equipId);

		// ChangeGold's result gates the purchase; when it returns false, nothing is granted and
		// the screen is unchanged.
		if ( GameDataManager.ChangeGold (-ed.price) ) {

			MusicManager.PlaySound ("sound/GetEquip");

			EquipDataManager.ObtainEquip (equipId);
			
			// Once ObtainEquip records ownership, the button switches to the EQUIP state and the
			// next click wears the item.
			ShowEquipBuy ();
			
			palTop.GetComponent<TopUiManager>().ReflushGold();

			//友盟跟踪
			UmengTrack.Track(UmengTrack.TRACK_ID.BuyItem,1,ed.umengID,string.Empty,ed.price,0f);
			
		}

	}

	public void ClickBuyBtn() {

		MusicManager.PlaySound ("sound/UiButton");

		// eventType was set by the last ShowEquipBuy, so the click acts on the state the button
		// currently shows.
		if (eventType == 1) {

			DressEquip();

		}else {
			
			BuyEquip();
			
		}

	}

	public void ClickBuyBtnDown() {

		// Disabled buttons keep their sprite; only an interactable button shows the pressed look.
		if (!btnBuy.interactable) {
			
			return;
			
		}

		string path = "UISprite/EquipShop/archery_bottun_11";
		btnBuy.GetComponent<Image> ().overrideSprite = Resources.Load (path, typeof(Sprite)) as Sprite;

	}

	public void ClickBuyBtnUp() {

		if (!btnBuy.interactable) {
			
			return;
			
		}

		// Restores the idle sprite that matches the button's current mode.
		if (eventType == 1) {

			string path = "UISprite/EquipShop/archery_bottun_10b";
			btnBuy.GetComponent<Image> ().overrideSprite = Resources.Load (path, typeof(Sprite)) as Sprite;

		} else {

			string path = "UISprite/EquipShop/archery_bottun_10";
			btnBuy.GetComponent<Image> ().overrideSprite = Resources.Load (path, typeof(Sprite)) as Sprite;
			
		}
		
	}

	public void ClickPrevDown() {
		
		UIBaseManager.ChangeBtnStatus (btnPrev, string.Empty, string.Empty, "UISprite/EquipShop/archery_bottun_13b");
		
	}
	
	public void ClickPrevUp() {
		
		UIBaseManager.ChangeBtnStatus (btnPrev, string.Empty,string.Empty, "UISprite/EquipShop/archery_bottun_13");
		
	}
	
	public void ClickNextDown() {
		
		UIBaseManager.ChangeBtnStatus (btnNext, "UISprite/EquipShop/archery_bottun_13b", string.Empty, string.Empty);
		
	}
	
	public void ClickNextUp() {
		
		UIBaseManager.ChangeBtnStatus (btnNext, "UISprite/EquipShop/archery_bottun_13", string.Empty, string.Empty);
		
	}

	public void ClickPrevBtn() {
		
		MusicManager.PlaySound ("sound/UiButton");

		index--;

		// Wraps to the last entry when stepping back from the first.
		if (index < 0) {

			index = equipsByTypeGrp.Count - 1;

		 }

		equipId = equipsByTypeGrp [index];

		SetErulerObj ();

		ShowEquip ();

	}

	public void ClickNextBtn() {
		
		MusicManager.PlaySound ("sound/UiButton");

		index++;
		
		// Wraps to the first entry after the last.
		if (index >= equipsByTypeGrp.Count) {
			
			index = 0;
			
		}
		
		equipId = equipsByTypeGrp [index];
		
		SetErulerObj ();
		
		ShowEquip ();

	}

	public void ClickBackBtn() {

		MusicManager.PlaySound ("sound/UiButton");

		UIBaseManager.BackAndRemove ();

	}

	public void ClickBtnAbout() {

		MusicManager.PlaySound ("sound/UiButton");
		
		Tween tween = imgAbout.GetComponent<Image> ().rectTransform.DOLocalMoveY (0, 0.5f);

		// SetUpdate(true) lets the slide run even while Time.timeScale is zero or changed.
		tween.SetUpdate(true);
		
		tween.SetEase(Ease.OutBack);

	}

	public void ClickCloseAbout() {

		MusicManager.PlaySound ("sound/UiButton");

		// Slides back to the y stored in Start; InBack eases out of view where OutBack eased in.
		Tween tween = imgAbout.GetComponent<Image> ().rectTransform.DOLocalMoveY (initAboutPos.y, 0.5f);
		
		tween.SetUpdate(true);
		
		tween.SetEase(Ease.InBack);

	}

}
