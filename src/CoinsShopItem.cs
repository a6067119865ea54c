/*
 * Fills one coin-shop entry from the RechargeData at its index: coin count, description, price
 * label and icon loaded from Resources. Clicking buy plays a sound and passes the product id and
 * index to the CoinsShopUi found by name at Start. SetCoinIdx must run before SetItemContent or
 * ClickBuy, since both read index.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoinsShopItem : MonoBehaviour {
	public CoinsShopUi coinsShopUi;
	private int index;
	// Use this for initialization
	void Start () {
		coinsShopUi = GameObject.Find ("CoinShopUiController").GetComponent<CoinsShopUi> ();
	}


	public void delete()
	{
		Destroy (this.gameObject);
	}


	public void SetCoinIdx(int coinIdx)
	{
		index = coinIdx;
	}

	public void SetItemContent()
	{
		RechargeData rechargeData=RechargeDataManager.GetRechargeData (index);
		Text txtCoin0 = transform.Find ("txtTicket").GetComponent<Text>();
		txtCoin0.text = "X "+rechargeData.coins.ToString ();

		Text txtDesc = transform.Find ("txtDesc").GetComponent<Text>();
		txtDesc.text = rechargeData.desc;

		Text priceTxt = transform.Find ("btnBuy").Find("txtBuy").GetComponent<Text>();
		priceTxt.text = rechargeData.price;		        

		string path = "UISprite/shop/"+rechargeData.coinPath;
		Image imgCoin = transform.Find ("imgTicket").GetComponent<Image>();
		imgCoin.overrideSprite = Resources.Load (path, typeof(Sprite)) as Sprite ;

		GameObject cutOffObj=transform.Find ("imgCutOff").gameObject;

		// The divider is hidden on odd indexes and on the last item; with 5 items, indexes 1, 3
		// and 4 lose it.
		if (index % 2 == 1||index==RechargeDataManager.GetRechargetDatasCount()-1) {
			cutOffObj.SetActive (false);
		}

	}





	//点击购买按钮
	public void ClickBuy()
	{
		MusicManager.PlaySound("sound/GetCoin");
		RechargeData rechargeData=RechargeDataManager.GetRechargeData (index);
		coinsShopUi.StartBuyProduct (rechargeData.productid, index);
	}
}
