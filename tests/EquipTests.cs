/*
 * Tests the equipment shop screen and the JSON parsers behind the gear and level data.
 * BuildShopScene creates the shop's panels, row prefab, preview stands and model prefabs. The main
 * test starts the game through Loading, opens EquipShop and drives the shop's click handlers, then
 * checks names, property rows, the buy button, gold and the equipped ids. The other tests call
 * EquipDataManager and JsonUtil directly on text assets registered under Conf paths, so the
 * parsers read the JSON strings written here. GameTest clears the host, PlayerPrefs and statics
 * before each test, so gold starts at 0 and only starter gear is owned.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static MenuSceneKit;

/// <summary>
/// Derives from GameTest, so each test begins like a fresh start of the game, and Dispose fails the
/// test if the host loop caught an exception.
/// </summary>
public class EquipTests : GameTest
{
    /// <summary>
    /// Set only when BuildShopScene runs as the EquipShop scene is built, and null before that.
    /// </summary>
    EquipShopUiManager shop;
    /// <summary>
    /// Kept so the test can read the gold text the shop's top bar shows after a purchase.
    /// </summary>
    TopUiManager top;

    /// <summary>Scene "EquipShop": the shop's panels, row prefab, preview stands and the models it loads.</summary>
    void BuildShopScene()
    {
        // Most panels hang under r, this object's transform, and the test finds their children by
        // name.
        shop = Ui<EquipShopUiManager>("EquipShopUiController");
        Transform r = shop.transform;
        // The row prefab's children must keep the names txtPropItem, sldPropItem and txtPercent,
        // because the test reads each shown row through them.
        GameObject row = Host.NewPrefab("palPropItem");
        Ui<Text>("txtPropItem", row.transform); Ui<Slider>("sldPropItem", row.transform); Ui<Text>("txtPercent", row.transform);
        shop.palPropItem = row;
        shop.palProp = Obj("palProp", r);
        shop.txtName = Ui<Text>("txtName", r); shop.txtDesc = Ui<Text>("txtDesc", r);
        // The buy button carries an Image besides the Button, and its children txtHasEquip,
        // imgGold, txtPrice and imgEquiping are looked up by name.
        shop.btnBuy = Ui<Button>("btnBuy", r); shop.btnBuy.gameObject.AddComponent<Image>();
        Ui<Text>("txtHasEquip", shop.btnBuy.transform); Obj("imgGold", shop.btnBuy.transform);
        Ui<Text>("txtPrice", shop.btnBuy.transform); Obj("imgEquiping", shop.btnBuy.transform);
        // BuildTopBar puts an Image on the bar, and palTop takes that Image while top keeps the
        // TopUiManager.
        shop.palTop = (top = BuildTopBar()).GetComponent<Image>();
        shop.rtCamera = Obj("rtCamera");
        // Each preview stand gets an Animater child; the loaded model is placed under
        // ErulerBow/Animater, as the later checks on its first child show.
        foreach (string stand in new[] { "ErulerBow", "ErulerArrow" }) Obj("Animater", Obj(stand, shop.rtCamera.transform).transform);
        shop.imgSelect = Obj("imgSelect", r); Ui<Text>("Text", shop.imgSelect.transform);
        shop.btnBow = Obj("btnBow", r); shop.btnBow.transform.position = new Vector3(-100, 0, 0);
        shop.btnArrow = Obj("btnArrow", r); shop.btnArrow.transform.position = new Vector3(100, 0, 0);
        shop.imgAbout = Ui<Image>("imgAbout", r);
        shop.btnPrev = Ui<Button>("btnPrev", r); shop.btnNext = Ui<Button>("btnNext", r);
        shop.palMask = Ui<Image>("palMask", r);
        // Each of the six models is registered under "prefeb/game/" plus its name, so its instance
        // shows as, for example, "Bow1(Clone)".
        foreach (string model in new[] { "Bow1", "Bow2", "Bow3", "Arrow1", "Arrow2", "Arrow3" })
            Host.RegisterAsset("prefeb/game/" + model, Host.NewPrefab(model));
    }

    /// <summary>
    /// Finds a child of the buy button by name, such as Buy("txtPrice").
    /// </summary>
    Transform Buy(string child) => shop.btnBuy.transform.Find(child);

    [Fact]
    public void J11_EquipmentShop()
    {
        // StartGame runs Loading until MainMenu opens, then Go opens EquipShop and one frame lets
        // the shop set itself up before the checks.
        StartGame();
        Go("EquipShop", BuildShopScene);
        Host.Frame();

        // The starter bow: its properties as levels, equipped.
        Assert.Equal("Bow", Text(shop.imgSelect.transform, "Text"));
        Assert.Equal("Wooden Bow", shop.txtName.text);
        // One row per property the gear has, taken in child order under palProp.
        Transform[] rows = Enumerable.Range(0, shop.palProp.transform.childCount).Select(shop.palProp.transform.GetChild).ToArray();
        Assert.Equal(new[] { "Strength", "Stability" }, rows.Select(t => Text(t, "txtPropItem")));
        // Properties show as levels, not percentages, and level 3 puts the slider at 0.6.
        Assert.Equal(new[] { "level3", "level1" }, rows.Select(t => Text(t, "txtPercent")));
        Assert.Equal(0.6f, rows[0].Find("sldPropItem").GetComponent<Slider>().value, 3);
        Assert.Equal("EQUIPPED", Text(shop.btnBuy.transform, "txtHasEquip"));
        Assert.False(shop.btnBuy.interactable);
        Assert.Equal("Bow1(Clone)", shop.rtCamera.transform.Find("ErulerBow/Animater").GetChild(0).name);

        // Previous wraps to the last bow, next wraps back; the price is red while gold is short.
        shop.ClickPrevBtn();
        Assert.Equal("Compound Bow", shop.txtName.text);
        shop.ClickNextBtn(); shop.ClickNextBtn();
        Assert.Equal("Recurve Bow", shop.txtName.text);
        // With 0 gold the 800 price is red and the button is disabled.
        Assert.Equal("800", Text(shop.btnBuy.transform, "txtPrice"));
        Assert.Equal(Color.red, Buy("txtPrice").GetComponent<Text>().color);
        Assert.False(shop.btnBuy.interactable);
        // The preview model changes only after a frame, so Bow2 is checked after Host.Frame.
        Host.Frame();
        Assert.Equal("Bow2(Clone)", shop.rtCamera.transform.Find("ErulerBow/Animater").GetChild(0).name);

        // With gold: buy takes the price and owns it, a second press equips it.
        GameDataManager.ChangeGold(1000);
        shop.ClickPrevBtn(); shop.ClickNextBtn();
        Assert.Equal(Color.white, Buy("txtPrice").GetComponent<Text>().color);
        shop.ClickBuyBtn();
        // 1000 gold less the 800 price leaves 200, and the top bar shows the same amount.
        Assert.Equal(200, GameDataManager.gold);
        Assert.Equal("200", Text(top.btnGold.transform, "txtGold"));
        Assert.True(EquipDataManager.IsOwnedEquip(2));
        Assert.Equal("EQUIP", Text(shop.btnBuy.transform, "txtHasEquip"));
        // Buying only adds ownership, so the bow stays id 1 until the second press equips id 2.
        Assert.Equal(1, EquipDataManager.GetCurEquipId(EquipType.bow));
        shop.ClickBuyBtn();
        Assert.Equal(2, EquipDataManager.GetCurEquipId(EquipType.bow));
        Assert.Equal("EQUIPPED", Text(shop.btnBuy.transform, "txtHasEquip"));

        // The arrow tab shows the current arrow.
        shop.ClickArrowBtn();
        Assert.Equal("Arrow", Text(shop.imgSelect.transform, "Text"));
        Assert.Equal("Wooden Arrow", shop.txtName.text);

        // The game reads the gear: the new bow reaches the farthest target (ShootManager.CheckBowInRange)
        // and is steadier (shooterMovement's dead zone); both survive a restart.
        EquipData bow = EquipDataManager.GetCurEquipData(EquipType.bow);
        // Bow 2 gives strength 50 and stability 60, the values the game reads from the equipped
        // bow.
        Assert.Equal(50f, EquipDataManager.GetEquipPropData(bow, PropType.strength));
        Assert.Equal(60f, EquipDataManager.GetEquipPropData(bow, PropType.stability));
        // Restart keeps PlayerPrefs but resets statics, so the equipped id, ownership and gold
        // checked next come back from saved data.
        Restart();
        StartGame();
        Assert.Equal(2, EquipDataManager.GetCurEquipId(EquipType.bow));
        Assert.True(EquipDataManager.IsOwnedEquip(2));
        Assert.Equal(200, GameDataManager.gold);
    }

    [Fact]
    public void StarterGear_OwnedEquippedAndSaved()
    {
        // Loads the config without starting the game; the starter bow 1 and arrow 4 are equipped
        // and owned, and both saved lists hold [1, 4].
        EquipDataManager.LoadEquipConf();
        Assert.Equal(1, EquipDataManager.GetCurEquipId(EquipType.bow));
        Assert.Equal(4, EquipDataManager.GetCurEquipId(EquipType.arrow));
        Assert.True(EquipDataManager.IsOwnedEquip(1) && EquipDataManager.IsOwnedEquip(4));
        Assert.False(EquipDataManager.IsOwnedEquip(2));
        Assert.Equal(new[] { 1, 4 }, PlayerPrefsX.GetIntArray("PlayerEquipIds1"));
        Assert.Equal(new[] { 1, 4 }, PlayerPrefsX.GetIntList("OwnedEquipIds"));
        // The arrow group lists ids 4, 5 and 6 in that order.
        Assert.Equal(new[] { 4, 5, 6 }, EquipDataManager.GetEquipsByGrpType(EquipType.arrow));
    }

    /// <summary>The effect of the gear's level of a property; a property the gear lacks gives 0.</summary>
    [Theory]
    [InlineData(1, PropType.strength, 40f)]
    [InlineData(1, PropType.windResistance, 0f)]
    public void PropertyValue_ByLevel(int id, PropType type, float effect)
    {
        EquipDataManager.LoadEquipConf();
        // Checked to 4 decimals: bow 1's strength gives 40, and windResistance, which it lacks,
        // gives 0.
        Assert.Equal(effect, EquipDataManager.GetEquipPropData(EquipDataManager.GetEquipData(id), type), 4);
    }

    // ---- JsonUtil ----

    static void Asset(string path, string json) => Host.RegisterAsset(path, new TextAsset(json));

    /// <summary>
    /// The first level sets every field and two targets; the second has only an id and move fields,
    /// with bridleMoveType 0.
    /// </summary>
    const string Levels = @"{""umengID"": ""lv"", ""levs"": [
        {""id"": 4, ""reward"": 7, ""arrowCount"": 6, ""degreeOfDifficulty"": 2.5, ""minWind"": 0.5, ""maxWind"": 1.5, ""distBridle"": 30,
         ""bridleMoveType"": 1, ""bridleMoveRange"": 2, ""bridleMoveCycle"": 8, ""isOverAdvance"": true,
         ""targetData"": [{""type"": 5, ""condData"": 9, ""passData"": 2, ""isNecessary"": 1}, {""type"": 3, ""passData"": 1, ""isNecessary"": 0}]},
        {""id"": 5, ""bridleMoveType"": 0, ""bridleMoveRange"": 2, ""bridleMoveCycle"": 8}]}";

    /// <summary>Level fields of the three level parsers; a stationary target drops range and cycle; missing keys read 0/false.</summary>
    [Theory]
    [InlineData("mission")]
    [InlineData("challenge")]
    [InlineData("olympics")]
    public void ParseLevels(string parser)
    {
        Asset("Conf/Levs", Levels);
        // All three parsers take the same asset and key, so one JSON string checks the fields they
        // share.
        List<GameLevData> levs = parser == "mission" ? JsonUtil.parseMissionDatas("Conf/Levs", "levs")
            : parser == "challenge" ? JsonUtil.parseChallengeDatas("Conf/Levs", "levs") : JsonUtil.parseOlympicsDatas("Conf/Levs", "levs");

        GameLevData a = levs[0], b = levs[1];
        Assert.Equal((4, 7, 6, 2.5f, 0.5f, 1.5f, 30f), (a.id, a.reward, a.arrowCount, a.degreeOfDifficulty, a.minWind, a.maxWind, a.distBridle));
        Assert.Equal((MoveType.line, 2f, 8f, true), (a.bridleMoveType, a.bridleMoveRange, a.bridleMoveCycle, a.isOverAdvance));
        // A stationary target (type 0) reads range and cycle as 0 even though the JSON gives 2 and
        // 8; absent minWind and isOverAdvance read 0 and false.
        Assert.Equal((MoveType.stationary, 0f, 0f, false, 0f), (b.bridleMoveType, b.bridleMoveRange, b.bridleMoveCycle, b.isOverAdvance, b.minWind));
        // The mission and challenge parsers set the first level's umengID to "lv5", and olympics
        // leaves it null.
        Assert.Equal(parser == "olympics" ? null : "lv5", a.umengID);
        // Only the mission parser reads targetData; the others return an empty target list.
        if (parser != "mission") { Assert.Empty(a.gameTargetList); return; }
        // Type 5 becomes AtRing and 3 becomes HitBullEye, isNecessary 1/0 becomes true/false, and
        // a missing condData reads 0.
        Assert.Equal(new[] { (GameTargetType.AtRing, 9, 2, true), (GameTargetType.HitBullEye, 0, 1, false) },
            a.gameTargetList.Select(t => (t.type, t.condData, t.passData, t.isNecessary)));
        Assert.Empty(b.gameTargetList);
    }

    [Fact]
    public void ParseEquipDatas_OddKeysAndOptionalOffsets()
    {
        // The first entry lists its properties under "Propetys" and sets only z of armOffset; the
        // second uses "Properties" and has no offsets.
        Asset("Conf/EquipConf", @"{""EquipDatas"": [
            {""id"": 1, ""equipType"": 1, ""name"": ""B"", ""price"": 9, ""fileName"": ""f"", ""shopScale"": 1.5, ""desc"": ""d"", ""umengID"": ""u"",
             ""Propetys"": [{""type"": 2, ""Effectlev"": 4}], ""arrowOffset"": {""x"": 1, ""y"": 2, ""z"": 3}, ""armOffset"": {""z"": -1}},
            {""id"": 2, ""equipType"": 2, ""Properties"": [{""type"": 3, ""Effectlev"": 1}]}],
            ""newPlayerEquips"": [{""id"": 2}, {""id"": 1}]}");
        EquipConfData conf = JsonUtil.parseEquipDatas();

        EquipData a = conf.equipDataList[0], b = conf.equipDataList[1];
        Assert.Equal((1, EquipType.bow, "B", 9, "f", 1.5f, "d", "u"), (a.id, a.type, a.name, a.price, a.fileName, a.shopScale, a.desc, a.umengID));
        Assert.Equal((2, 4), (a.levelDataList[0].propType, a.levelDataList[0].level));
        Assert.Equal(new Vector3(1, 2, 3), a.arrowOffset);
        // Missing offset axes read 0, so {"z": -1} gives (0, 0, -1).
        Assert.Equal(new Vector3(0, 0, -1), a.armOffset);
        Assert.Equal((EquipType.arrow, Vector3.zero, Vector3.zero), (b.type, b.arrowOffset, b.armOffset));
        Assert.Empty(b.levelDataList);                       // only the spelling "Propetys" is read
        // The starter ids keep the JSON order, 2 then 1.
        Assert.Equal(new[] { 2, 1 }, conf.newPlayerEquipId);
    }

    [Fact]
    public void ParsePropertyCourseAndRechargeDatas()
    {
        // A property type with two levels, two courses (the second without steps) and a single
        // recharge entry.
        Asset("Conf/EquipPropertyConf", @"{""propTypeDatas"": [{""type"": 3, ""name"": ""W"", ""desc"": ""d"",
            ""levelDatas"": [{""level"": 1, ""effectData"": 0.25}, {""level"": 2, ""effectData"": 0.5}]}]}");
        Asset("Conf/GameCourse", @"{""CourseDatas"": [{""id"": 2, ""stepDatas"": [{""step"": 1, ""desc"": ""wind""}]}, {""id"": 3}]}");
        Asset("Conf/RechargeConf", @"{""RechargeDatas"": [{""id"": 1, ""rmb"": 0.99, ""coins"": 500, ""desc"": ""p"", ""coinPath"": ""c"", ""productid"": ""x""}]}");

        // Single also asserts that exactly one property type was parsed.
        PropTypeData p = JsonUtil.parsePropTypeDatas().Single();
        Assert.Equal((3, "W", "d"), (p.type, p.name, p.desc));
        Assert.Equal(new[] { (1, 0.25f), (2, 0.5f) }, p.levelDataList.Select(l => (l.level, l.effectData)));
        List<GameCourseData> courses = JsonUtil.parseCourseDatas();
        Assert.Equal((2, 1, "wind"), (courses[0].id, courses[0].steps[0].step, courses[0].steps[0].desc));
        // A course without stepDatas gets an empty step list, not null.
        Assert.Empty(courses[1].steps);
        RechargeData r = JsonUtil.ParseRechargeDatas().Single();
        Assert.Equal((1, 0.99f, 500, "p", "c", "x"), (r.id, r.rmb, r.coins, r.desc, r.coinPath, r.productid));
    }
}
