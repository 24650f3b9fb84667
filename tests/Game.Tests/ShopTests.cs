using System;
using System.Collections.Generic;
using System.Linq;
using ChaseGame;
using ChaseGame.Shop;
using ChaseGame.UserData;
using GameServer;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class ShopTests
{
    public ShopTests() => Engine.Reset();

    List<string> exits = new List<string>();
    ShopScene shop;
    ShopItemManager items;
    UserPossessionData Possession => XrpcDataManager.Instance.PossessionData;

    // A card player's data as the entry leaves it (new data, tokens granted), the server's system data, then the scene "Shop"
    // under a scene stack root (its menus, slots, tabs and headers are the scene's content).
    void Open(int tokens, Action<UserPossessionData> before = null)
    {
        XrpcServer.Reset();
        ContinueTests.EnterWithCard("E004010000000801");
        XrpcDataManager.Instance.Add("GEAR00000001", tokens);
        before?.Invoke(Possession);
        var root = new GameObject("root").AddComponent<SceneStackBase>();
        root.StartCoroutine(root.co_scene_stack("Shop", null, ud => exits.Add("exit"), () => exits.Add("unloaded")));
        Engine.Run(2);
        shop = UnityEngine.Object.FindObjectOfType<ShopScene>();
        items = UnityEngine.Object.FindObjectOfType<ShopItemManager>();
        Engine.Run(60 * 2);
    }

    T Menu<T>() where T : ShopMenuBase => shop.GetComponentInChildren<T>();
    void Tap(Component under, string path) { CustomizeTests.Child<Button>(under, path).onClick.Invoke(); Engine.Run(30); }
    void Pick<T>(int slot) where T : ShopMenuBase => Tap(Menu<T>().transform.Find("itemInfos" + slot), "itemButton");
    void Buy() => Tap(shop, "button_buy");
    int Tokens => Possession.GetGear(GameConstants.Gear.ExchangeToken);

    // With tokens in user data, buying the new head piece adds it, records the receipt, takes its price and marks it sold out; back leaves the shop.
    [Fact]
    public void BuyingADressItemAddsItAndTakesThePrice()
    {
        Open(100);
        Pick<ShopDressMenu>(0);
        Buy();
        Assert.True(Possession.GetAccessaryPossession("HEAD00000006"));
        Assert.Equal(1, Possession.GetStockCount("HEAD00000006"));
        Assert.Equal(60, Tokens);
        Assert.True(Menu<ShopDressMenu>().head[0].isSoldout);
        Buy();
        Assert.Equal(60, Tokens);
        Tap(shop, "button_back");
        Engine.Run(60 * 2);
        Assert.Equal(new[] { "exit", "unloaded" }, exits);
    }

    // A buy with fewer tokens than the price is refused: nothing added, nothing taken.
    [Fact]
    public void BuyRefusedWhenTokensAreShort()
    {
        Open(39);
        Pick<ShopDressMenu>(0);
        Buy();
        Assert.False(Possession.GetAccessaryPossession("HEAD00000006"));
        Assert.Equal(0, Possession.GetStockCount("HEAD00000006"));
        Assert.Equal(39, Tokens);
    }

    // A skill is sold out once bought up to its stock, and from the start when its level is at max.
    [Fact]
    public void SkillSoldOutByStockAndByMaxLevel()
    {
        Open(500);
        Tap(shop, "shopHeader/SUBSKILL");
        Pick<ShopSkillMenu>(0);
        for (int i = 0; i < 4; i++) Buy();
        Assert.Equal(3, Possession.GetSkillLevel(2));
        Assert.Equal(500 - 3 * 50, Tokens);
        Assert.True(items.GetShopLineup(ShopConstants.SelectMenu.SUBSKILL)[0].isSoldout);

        Engine.Reset();
        Open(500, p => p.IncreaseSkillLevel(2, 10));
        Assert.True(items.GetShopLineup(ShopConstants.SelectMenu.SUBSKILL)[0].isSoldout);
    }

    // The lineup: new items first, each id in the tab its prefix names; id 1 of a kind and ids with no master row are left out.
    [Fact]
    public void LineupByIdPrefixNewItemsFirst()
    {
        Open(0);
        string Ids(ShopConstants.SelectMenu m) => string.Join(" ", items.GetShopLineup(m).Select(i => i.id + (i.isNew ? "*" : "")));
        Assert.Equal("HEAD00000006* HEAD00000005 BODY00000005", Ids(ShopConstants.SelectMenu.DRESS));
        Assert.Equal("SKIL00000002", Ids(ShopConstants.SelectMenu.SUBSKILL));
        Assert.Equal("ABIL00000002", Ids(ShopConstants.SelectMenu.ABILITY));
        Assert.Equal("EMOT00000002", Ids(ShopConstants.SelectMenu.EMOTE));
        Assert.Equal("SHOG00000002", Ids(ShopConstants.SelectMenu.SHOGO));
        Assert.Equal("BGMU00000102", Ids(ShopConstants.SelectMenu.CD));
    }

    // The shop closes by itself after 60 s.
    [Fact]
    public void ShopClosesAfterSixtySeconds()
    {
        Open(0);
        Engine.Run(60 * 55);
        Assert.Empty(exits);
        Engine.Run(60 * 10);
        Assert.Equal(new[] { "exit", "unloaded" }, exits);
    }

    // The emote header shows its caption; a picked emote is played by the shown model; back then leaves the shop.
    [Fact]
    public void PickedEmotePlaysAndBackLeaves()
    {
        Open(0);
        Tap(shop, "shopHeader/EMOTE");
        Assert.True(CustomizeTests.Child<Animator>(shop, "shopCircleText/textAnimator").GetCurrentAnimatorStateInfo(0).IsName("EMOTE"));
        Pick<ShopEmoteMenu>(0);
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<PlayerCharaEmote>(), e => e.playingEmoteId == 2);
        Tap(shop, "button_back");
        Engine.Run(60 * 2);
        Assert.Equal(new[] { "exit", "unloaded" }, exits);
    }

    // Try-on: the oni-only head shows no preview on the hito model; after the hito/oni switch it is worn by the oni model.
    [Fact]
    public void OniItemTriedOnTheOniModel()
    {
        Open(0);
        var noPreview = CustomizeTests.Child<Animator>(shop, "noPreviewAnimator");
        Pick<ShopDressMenu>(0);
        Assert.True(noPreview.GetCurrentAnimatorStateInfo(0).IsName("in"));
        Tap(shop, "HitoOniChangeButton");
        Engine.Run(30);
        Pick<ShopDressMenu>(0);
        Assert.True(noPreview.GetCurrentAnimatorStateInfo(0).IsName("out"));
        Assert.Equal(CharaEquipRole.ONI, CustomizeTests.Child<Shop3dCharacter>(shop, "shop3DCharacter").m_characterRole);
    }
}
