using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopTopBarTests : GameTest
{

    /// <summary>The coin shop: its controller, the list content, the pack prefab, the flying coin and
    /// the "buy failed" text prefab, beside a top bar.</summary>
    internal static CoinsShopUi BuildCoinShop()
    {
        TopUiManager top = BuildTopBar();
        GameObject item = Host.NewPrefab("coinsItem");
        Obj("txtTicket", item.transform).AddComponent<Text>();
        Obj("txtDesc", item.transform).AddComponent<Text>();
        Obj("txtBuy", Obj("btnBuy", item.transform).transform).AddComponent<Text>();
        Obj("imgTicket", item.transform).AddComponent<Image>();
        Obj("imgCutOff", item.transform);
        item.AddComponent<CoinsShopItem>();
        GameObject coin = Host.NewPrefab("imgAward");
        coin.AddComponent<Image>();
        GameObject fail = Host.NewPrefab("txtBuyFail");
        fail.AddComponent<Text>();
        Host.RegisterAsset("prefeb/UI/txtBuyFail", fail);

        CoinsShopUi shop = new GameObject("CoinShopUiController").AddComponent<CoinsShopUi>();
        shop.content = Obj("content", shop.transform);
        shop.cvsCoinsShop = new GameObject("cvsCoinsShop", typeof(RectTransform));
        shop.coinsItem = item;
        shop.imgAwardModel = coin;
        shop.palTopUi = top.GetComponent<Image>();
        return shop;
    }

    static Transform Pack(CoinsShopUi shop, int i) => shop.content.transform.GetChild(i);
    static string Text(Transform t, string path) => t.Find(path).GetComponent<Text>().text;
    static string ShownGold(CoinsShopUi shop) => Text(shop.palTopUi.transform, "btnGold/txtGold");

    [Fact]
    public void J12_CoinShop()
    {
        CoinsShopUi shop = null;
        StartGame(() => shop = BuildCoinShop());
        Host.Frame();

        // Without the SDK the store's answer is the packs at "t$" + their price.
        Assert.Equal(5, shop.content.transform.childCount);
        Transform pack = Pack(shop, 1);
        Assert.Equal("X 1200", Text(pack, "txtTicket"));
        Assert.Equal("A bag of coins", Text(pack, "txtDesc"));
        Assert.Equal("t$1.99", Text(pack, "btnBuy/txtBuy"));
        Assert.Equal(new[] { true, false, true, false, false },
            Enumerable.Range(0, 5).Select(i => Pack(shop, i).Find("imgCutOff").gameObject.activeSelf));

        Host.Frame();
        // Bought: the coins, a flight of coins that clears away, the bar's gold after it, the track.
        Assert.DoesNotContain("CallAndroid track:onUmengEvent", Host.LogMessages);
        pack.GetComponent<CoinsShopItem>().ClickBuy();
        Assert.Equal(1200, GameDataManager.gold);
        Assert.Contains("CallAndroid track:onUmengEvent", Host.LogMessages);
        Host.Frames(5);
        Assert.True(shop.cvsCoinsShop.transform.childCount > 0);
        Assert.Equal("0", ShownGold(shop));
        Host.Frames(90);
        Assert.Equal(0, shop.cvsCoinsShop.transform.childCount);
        Assert.Equal("1200", ShownGold(shop));

        // Reward video: without the SDK the reward is paid at once.
        shop.ClickAdvForGold();
        Host.Frames(90);
        Assert.Equal("1250", ShownGold(shop));
    }

    [Fact]
    public void CoinShop_OnADevice_ListsTheStorePricesAndWaitsForThePayment()
    {
        Host.Platform = RuntimePlatform.Android;
        CoinsShopUi shop = null;
        StartGame(() => shop = BuildCoinShop());
        Host.Frame();
        GameSDKManager sdk = GameSDKManager.s_instance;
        Host.Frames(10);
        Assert.Equal(0, shop.content.transform.childCount);

        // The store's answer: each product id with its local price.
        sdk.OnMessageProducts("{" + string.Join(",", Enumerable.Range(0, 5).Select(i =>
            "\"" + RechargeDataManager.GetRechargeData(i).productid + "\":{\"price\":\"EUR " + i + "\"}")) + "}");
        Host.Frames(2);
        Assert.Equal("EUR 3", Text(Pack(shop, 3), "btnBuy/txtBuy"));

        // A second click while the payment is open asks nothing; an unpaid answer shows the failure text.
        CoinsShopItem item = Pack(shop, 1).GetComponent<CoinsShopItem>();
        item.ClickBuy();
        item.ClickBuy();
        Host.Frame();
        Assert.Single(Host.AndroidCalls, c => c.Method == "onIAPEvent" && ((string)c.Args[0]).Contains("coins_1200"));
        sdk.OnMessageBilling("0");
        Assert.Equal(0, GameDataManager.gold);
        Assert.True(shop.txtBuyFail != null && shop.txtBuyFail.transform.parent == shop.transform);
        Host.Frames(150);
        Assert.True(shop.txtBuyFail == null);

        // Then a new buy may start; paid, it gives the coins and tracks the purchase on the device.
        item.ClickBuy();
        sdk.OnMessageBilling("1");
        Assert.Equal(1200, GameDataManager.gold);
        Assert.Contains(Host.AndroidCalls, c => c.Method == "onUmengEvent" && (string)c.Args[0] == "[\"9\",\"1\",\"\",\"\",\"1.99\",\"1200\"]");
    }

    [Fact]
    public void J13_TopBar()
    {
        PlayerPrefs.SetInt("GameGold", 250);
        PlayerPrefs.SetInt("GameTicket", 2);
        TopUiManager top = null;
        StartGame(() => top = BuildTopBar());
        Host.Frame();
        Host.RegisterScene("RechargeShop", () => top = BuildTopBar());
        Host.RegisterScene("EquipShop", () => top = BuildTopBar());

        Assert.Equal("250", top.txtGold.text);
        Assert.Equal("2", Text(top.btnTicket.transform, "txtTicket"));

        // The coin panel slides down under its mask and back up.
        Transform panel = top.palCoinShop.transform;
        top.ClickCoinShop();
        Host.Frames(40);
        Assert.True(top.palMask.activeSelf);
        Assert.Equal(0f, panel.localPosition.y, 3);
        top.ClickCloseCoinShop();
        Host.Frames(40);
        Assert.False(top.palMask.activeSelf);
        Assert.Equal(800f, panel.localPosition.y, 3);

        // Signed in without the SDK, first with Facebook, then Google: the name, and no picture (the
        // player has no picture address).
        Assert.Equal("", top.txtName.text);
        top.ClickFacebookEnd();
        Host.Frames(3);
        Assert.Equal("LocalArcher", top.txtName.text);
        top.ClickGooglePlusEnd();
        Host.Frames(3);
        Assert.Equal("LocalArcher", top.txtName.text);
        Assert.Null(top.imgHead.sprite);

        // The SDK's answer for the own board entry brings a picture address: the next bar loads it,
        // and the one after shows it without loading it again.
        using PictureServer server = new PictureServer();
        GameSDKManager.s_instance.OnMessageUpdateSelfGGPLB("{\"data\":{\"user\":{\"id\":\"g1\",\"name\":\"Robin\"},\"headUri\":\"" + server.Url + "\",\"score\":0,\"rank\":0}}");
        top.GotoRechargeShop();
        Host.Frames(3);
        Assert.Equal("Robin", top.txtName.text);
        Assert.Equal(2, top.imgHead.sprite.texture.width);
        top.GotoEquipShop();
        Host.Frames(2);
        Assert.Equal(3, top.imgHead.sprite.texture.height);
        Assert.Equal(1, server.Requests);
    }

    /// <summary>Serves a 2x3 PNG picture on the loopback address and counts the requests.</summary>
    sealed class PictureServer : IDisposable
    {
        static readonly byte[] png = { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13,
            (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 0, 2, 0, 0, 0, 3, 8, 6, 0, 0, 0 };
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        int requests;
        public int Requests => requests;
        public string Url { get; }

        public PictureServer()
        {
            listener.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/head.png";
            Task.Run(Serve);
        }

        async Task Serve()
        {
            try
            {
                while (true)
                {
                    using TcpClient client = await listener.AcceptTcpClientAsync();
                    NetworkStream stream = client.GetStream();
                    byte[] buffer = new byte[4096];
                    string request = "";
                    while (!request.Contains("\r\n\r\n"))
                    {
                        int n = await stream.ReadAsync(buffer, 0, buffer.Length);
                        if (n == 0) break;
                        request += Encoding.ASCII.GetString(buffer, 0, n);
                    }
                    Interlocked.Increment(ref requests);
                    byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: image/png\r\nContent-Length: " + png.Length + "\r\nConnection: close\r\n\r\n");
                    await stream.WriteAsync(head, 0, head.Length);
                    await stream.WriteAsync(png, 0, png.Length);
                }
            }
            catch (Exception) { } // stopped
        }

        public void Dispose() => listener.Stop();
    }
}
