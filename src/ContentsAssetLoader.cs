/*
 * Loads assets synchronously through Resources.Load and hands back an operator on which Complete
 * has already been called with the result. The typed helpers only build a Resources path from
 * their arguments and pass it on as the key, while Load and LoadItemModelAsset use the key's own
 * text.
 */
using UnityEngine;

public class ContentsAssetLoader
{
    /// <summary>
    /// NORMAL, Default and DEFAULT share Normal's value; Normal01 takes the next one.
    /// </summary>
    public enum CharaSpriteVariation
    {
        Normal,
        NORMAL = Normal,
        Default = Normal,
        DEFAULT = Normal,
        Normal01,
        Normal02,
        Hito,
        Oni,
        MiniCap,
        LEADER,
        WIN,
    }

    public static ContentsAssetLoader Instance { get; } = new ContentsAssetLoader();

    public ContentsAssetLoadOperator<T> Load<T>(object key) where T : Object => LoadAssetsByKey<T>(key);

    public static ContentsAssetLoadOperator<T> LoadAssetsByKey<T>(object key) where T : Object
    {
        var op = new ContentsAssetLoadOperator<T>(key);
        op.Complete(Resources.Load<T>(key?.ToString() ?? ""));
        return op;
    }

    public static ContentsAssetLoadOperator<T> LoadSystemAsset<T>(string path) where T : Object => LoadAssetsByKey<T>("System/" + path);

    /// <summary>
    /// LoadUIAsset("Menu", "Icon") looks up "UI/Menu/Icon".
    /// </summary>
    public static ContentsAssetLoadOperator<T> LoadUIAsset<T>(string category, string path) where T : Object => LoadAssetsByKey<T>($"UI/{category}/{path}");

    public static ContentsAssetLoadOperator<T> LoadItemModelAsset<T>(object key) where T : Object => LoadAssetsByKey<T>(key);

    public static ContentsAssetLoadOperator<CharacterImageDataset> LoadCharaImageDataset(int charaId, CharaSpriteVariation variation, string suffix = "")
    {
        // Character 7, variation Hito, no suffix: "CharaImage/007_Hito".
        return LoadAssetsByKey<CharacterImageDataset>($"CharaImage/{charaId:D3}_{variation}{suffix}");
    }

    public static ContentsAssetLoadOperator<Sprite> LoadSkillIcon(object skillId) => LoadAssetsByKey<Sprite>($"SkillIcon/{skillId}");

    public static ContentsAssetLoadOperator<Sprite> LoadMatchingRankIcon(object rank) => LoadAssetsByKey<Sprite>($"MatchingRank/{rank}");

    public static ContentsAssetLoadOperator<Sprite> LoadTowerImage(int towerId) => LoadAssetsByKey<Sprite>($"Tower/{towerId}");

    public static ContentsAssetLoadOperator<Sprite> LoadTowerWakuImage(int towerId) => LoadAssetsByKey<Sprite>($"TowerWaku/{towerId}");
}
