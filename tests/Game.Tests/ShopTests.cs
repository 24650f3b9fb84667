using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ChaseGame;
using ChaseGame.Shop;
using ChaseGame.UserData;
using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

// Scene content that a scene file would hold: serialized lists of rows, filled in as the editor would.
static class SceneFile
{
    static FieldInfo Field(Type t, string name)
    {
        for (; t != null; t = t.BaseType)
        {
            var f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null) return f;
        }
        throw new MissingFieldException(name);
    }

    // Adds a row to a serialized list; a struct row is given as field name/value pairs.
    public static void Add(object owner, string list, params (string field, object value)[] row)
    {
        var f = Field(owner.GetType(), list);
        var l = (System.Collections.IList)f.GetValue(owner);
        var et = f.FieldType.GetGenericArguments()[0];
        if (row.Length == 1 && row[0].field == null) { l.Add(row[0].value); return; }
        var o = Activator.CreateInstance(et);
        foreach (var (name, value) in row) Field(et, name).SetValue(o, value);
        l.Add(o);
    }

    // A blank child of a blank object, carrying a blank T (the engine's scene content).
    public static T Child<T>(Component under, string path) where T : Component => under.transform.Find(path).gameObject.GetComponent<T>();

    // Points every unset reference of the asset's type under the object at that asset, as the scene file does.
    public static void Asset(GameObject under, object asset)
    {
        foreach (var c in under.GetComponentsInChildren<Component>())
            for (var t = c.GetType(); t != null && t.Assembly != typeof(Component).Assembly; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.FieldType == asset.GetType() && f.GetValue(c) == null) f.SetValue(c, asset);
    }

    // Gives every empty serialized list of that type under the object its rows (prefab instances).
    public static void Rows(GameObject under, Type type, int count)
    {
        foreach (var c in under.GetComponentsInChildren<Component>())
            for (var t = c.GetType(); t != null && t.Assembly != typeof(Component).Assembly; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.FieldType == typeof(List<>).MakeGenericType(type) && f.GetValue(c) is System.Collections.IList l && l.Count == 0)
                        for (int i = 0; i < count; i++) l.Add(Part(c, f.Name + i, type));
    }

    // Gives every empty serialized array or list of scene objects under the object that many rows, and so on into the rows.
    public static void AllRows(GameObject under, Func<string, int> count, int depth = 2)
    {
        foreach (var c in under.GetComponentsInChildren<Component>())
            for (var t = c.GetType(); t != null && t.Assembly != typeof(Component).Assembly; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    var ft = f.FieldType;
                    var et = ft.IsArray ? ft.GetElementType() : ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0] : null;
                    if (et == null || !typeof(UnityEngine.Object).IsAssignableFrom(et) || et.IsAbstract) continue;
                    var old = (System.Collections.IList)f.GetValue(c);
                    if (old != null && old.Count > 0) continue;
                    var rows = Enumerable.Range(0, count(t.Name + "." + f.Name)).Select(i => Row(c, f.Name + i, et, count, depth)).ToList();
                    if (ft.IsArray) { var a = Array.CreateInstance(et, rows.Count); for (int i = 0; i < rows.Count; i++) a.SetValue(rows[i], i); f.SetValue(c, a); }
                    else { var l = (System.Collections.IList)Activator.CreateInstance(ft); foreach (var r in rows) l.Add(r); f.SetValue(c, l); }
                }
    }

    static object Row(Component owner, string name, Type type, Func<string, int> count, int depth)
    {
        if (type == typeof(GameObject)) return Part(owner, name, typeof(Transform)).gameObject;
        if (!typeof(Component).IsAssignableFrom(type))
            return typeof(Resources).GetMethod("Load").MakeGenericMethod(type).Invoke(null, new object[] { "SceneFile/" + name + ++s_serial });
        var part = Part(owner, name, type);
        if (depth > 0) AllRows(part.gameObject, count, depth - 1);
        return part;
    }

    // Gives every unset serialized scene object under the object (deeper than the engine fills) a blank one.
    public static void Deep(GameObject under)
    {
        foreach (var c in under.GetComponentsInChildren<Component>())
            for (var t = c.GetType(); t != null && t.Assembly != typeof(Component).Assembly; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null || f.GetValue(c) != null) continue;
                    if (f.FieldType == typeof(GameObject)) f.SetValue(c, Part(c, f.Name, typeof(Transform)).gameObject);
                    else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract) f.SetValue(c, Part(c, f.Name, f.FieldType));
                }
    }

    static int s_serial;

    // A prefab instance placed under a blank object: a blank T whose own parts are filled.
    public static Component Part(Component under, string name, Type type, params (string field, object value)[] set)
    {
        var c = (Component)typeof(Resources).GetMethod("Load").MakeGenericMethod(type).Invoke(null, new object[] { "SceneFile/" + name + ++s_serial });
        c.gameObject.name = name;
        foreach (var (f, v) in set) Field(type, f).SetValue(c, v);
        c.transform.SetParent(under.transform);
        return c;
    }

    // Sets a serialized value.
    public static void Set(object owner, string field, object value) => Field(owner.GetType(), field).SetValue(owner, value);
}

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
    void Tap(Component under, string path) { SceneFile.Child<Button>(under, path).onClick.Invoke(); Engine.Run(30); }
    void Pick<T>(int slot) where T : ShopMenuBase => Tap(Menu<T>().transform.Find("itemInfos" + slot), "itemButton");
    void Buy() => Tap(shop, "button_buy");
    int Tokens => Possession.GetGear(GameConstants.Gear.ExchangeToken);

    // J8: with tokens in user data, buying the new head piece adds it, records the receipt, takes its price and marks it sold out; back leaves the shop.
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

    // Try-on: the oni-only head shows no preview on the hito model; after the hito/oni switch it is worn by the oni model.
    [Fact]
    public void OniItemTriedOnTheOniModel()
    {
        Open(0);
        var noPreview = SceneFile.Child<Animator>(shop, "noPreviewAnimator");
        Pick<ShopDressMenu>(0);
        Assert.True(noPreview.GetCurrentAnimatorStateInfo(0).IsName("in"));
        Tap(shop, "HitoOniChangeButton");
        Engine.Run(30);
        Pick<ShopDressMenu>(0);
        Assert.True(noPreview.GetCurrentAnimatorStateInfo(0).IsName("out"));
        Assert.Equal(CharaEquipRole.ONI, SceneFile.Child<Shop3dCharacter>(shop, "shop3DCharacter").m_characterRole);
    }
}
