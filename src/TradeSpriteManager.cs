/*
 * Loads and caches sprites for trade items, keyed by item ID, plus character icon sprites keyed by
 * "characterId_role". AllLoadSprite runs LoadSprite for each ID in turn. Each load uses the ID's
 * category to pick an asset path from master data, waits for the load operator and stores the
 * result in m_SpritePool. GetSprite and GetSpritetoItemId only read that shared dictionary, so
 * they can only return sprites for IDs loaded beforehand. Every load operator is kept in m_Assets
 * and released together in OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using ChaseGame;
using UnityEngine;
using UnityEngine.UI;

public class TradeSpriteManager : MonoBehaviour
{
  /// <summary>
  /// SpriteをInspectorから登録する場合に利用する構造体
  /// </summary>
  [System.Serializable]
  struct DirectSpritePool
  {
    /// <summary>
    /// Matched by exact string equality against the requested ID in LoadSprite, and only for the
    /// BATTLE_MODE_SKIN and SIGN categories.
    /// </summary>
    public string ItemId;
    public Sprite ItemSprite;
  }
  /// <summary>
  /// If several entries share an ItemId, the first match wins, because later additions for the same
  /// key are skipped.
  /// </summary>
  [SerializeField] List<DirectSpritePool> m_DirectSpritePools;

  /// <summary>
  /// PrefabとSpriteの紐付けを行うクラス
  /// </summary>
  private readonly ItemIconPool m_itemIconPool = new ItemIconPool();

  /// <summary>
  /// ロード済みのアセット 任意のタイミングで開放できる
  /// </summary>
  private List<ContentsAssetLoadOperator<Sprite>> m_Assets = new List<ContentsAssetLoadOperator<Sprite>>();

  /// <summary>
  /// Starts false and is set false again at the start of AllLoadSprite. It becomes true only after
  /// every item's load coroutine has finished, so it stays false if that coroutine is stopped
  /// partway.
  /// </summary>
  bool m_IsLoaded;
  public bool IsLoaded
  {
    get
    {
      return m_IsLoaded;
    }
  }

  /// <summary>
  /// アイテムのIDからスプライトを取得する
  /// ※AllLoadSprite()でロードしたもののみ取得可能
  /// </summary>
  public Sprite GetSprite(string itemId)
  {
    // Unlike GetIconSprite, a missing ID here gives null with a warning instead of an exception.
    if (m_SpritePool.ContainsKey(itemId))
    {
      return m_SpritePool[itemId];
    }
    Debug.LogWarning("TradeSpriteManager:don't have sprite");
    return null;
  }

  /// <summary>
  /// アイテムのIDからアイコンになるスプライトを取得する
  /// エモートを除く着せ替え、武器対応
  /// </summary>
  public Sprite GetSpritetoItemId(string itemId)
  {
    // The icon key is built the same way as iconName in LoadSprite, from the first entry of
    // equipCharacterList only. For example, character 5 with role HITO gives the key "5_HITO".
    ItemCategory itemCategory = BaseID.GetCategory(itemId);
    MasterDataManager masterData = MasterDataManager.LoadMasterData();
    switch (itemCategory)
    {
      case ItemCategory.HEAD:
        var head = masterData.CharaHeadAcc.FindById(itemId);
        var headEquip = masterData.CharaHeadAccEquip.Find(head.seriesId);
        return GetIconSprite(headEquip.equipCharacterList[0], headEquip.hitoOni);
      case ItemCategory.UPPER:
        var body = masterData.CharaBody.FindById(itemId);
        var bodyEquip = masterData.CharaBodyEquip.Find(body.seriesId);
        return GetIconSprite(bodyEquip.equipCharacterList[0], bodyEquip.hitoOni);
      case ItemCategory.FOOT:
        var foot = masterData.CharaFoot.FindById(itemId);
        var footEquip = masterData.CharaFootEquip.Find(foot.seriesId);
        return GetIconSprite(footEquip.equipCharacterList[0], footEquip.hitoOni);
      case ItemCategory.OTHERS:
        var others = masterData.CharaOthers.FindById(itemId);
        var othersEquip = masterData.CharaOthersEquip.Find(others.seriesId);
        return GetIconSprite(othersEquip.equipCharacterList[0], othersEquip.hitoOni);
      case ItemCategory.CHARA_WEAPON:
        var weapon = masterData.CharaWeapon.FindById(itemId);
        var weaponEquip = masterData.CharaWeaponEquip.Find(weapon.seriesId);
        return GetIconSprite(weaponEquip.equipCharacterList[0], CharaEquipRole.ONI); // 武器には鬼アイコンを反映
      default:
        break;
    }
    // ABILITY_CARD, EMOTE, SIGN and BATTLE_MODE_SKIN items, and any other category, reach this
    // line and return null.
    return null;
  }

  /// <summary>
  /// キャラIDとロールから、
  /// そのキャラのアイコンのスプライトを返す
  /// </summary>
  Sprite GetIconSprite(int characterId, CharaEquipRole role)
  {
    // The indexer throws KeyNotFoundException when no icon for this character and role was loaded,
    // so LoadSprite must first have run for an item of that series.
    return m_SpritePool[characterId.ToString() + "_" + role.ToString()];
  }

  /// <summary>
  /// スプライトのリストからスプライトをロードする
  /// </summary>
  public IEnumerator AllLoadSprite(List<string> itemIdList)
  {
    m_IsLoaded = false;
    foreach (string itemId in itemIdList)
    {
      // Items load one at a time, so each item's load sees every dictionary entry added by earlier
      // items.
      yield return LoadSprite(itemId);
    }
    m_IsLoaded = true;
    yield break;
  }


  /// <summary>
  /// スプライトをItemIdから取得する。
  /// </summary>
  IEnumerator LoadSprite(string itemId)
  {
    // Spriteをロードする処理。
    // ロードが終わると resource へセットされる

    var category = BaseID.GetCategory(itemId);
    var masterData = MasterDataManager.LoadMasterData();
    // Stays empty except in the HEAD, UPPER, FOOT, OTHERS and CHARA_WEAPON cases. An empty value
    // later ends the coroutine before the icon step.
    string iconPath = "";
    string iconName = "";
    ContentsAssetLoadOperator<Sprite> spriteResult;

    switch (category)
    {
      case ItemCategory.HEAD:
        // 頭
        var head = masterData.CharaHeadAcc.FindById(itemId);
        spriteResult =
          ContentsAssetLoader.LoadUIAsset<Sprite>("DressUp", "Textures/DressIcon/Head/" + head.prefabHint + ".png");
        m_Assets.Add(spriteResult);

        var headEquip = masterData.CharaHeadAccEquip.Find(head.seriesId);
        iconPath = CreateCharaIconPath(headEquip.equipCharacterList[0], headEquip.hitoOni);
        iconName = headEquip.equipCharacterList[0].ToString() + "_" + headEquip.hitoOni.ToString();
        break;
      case ItemCategory.UPPER:
        // 体
        var body = masterData.CharaBody.FindById(itemId);
        spriteResult =
          ContentsAssetLoader.LoadUIAsset<Sprite>("DressUp", "Textures/DressIcon/Body/" + body.prefabHint + ".png");
        m_Assets.Add(spriteResult);

        var bodyEquip = masterData.CharaBodyEquip.Find(body.seriesId);
        iconPath = CreateCharaIconPath(bodyEquip.equipCharacterList[0], bodyEquip.hitoOni);
        iconName = bodyEquip.equipCharacterList[0].ToString() + "_" + bodyEquip.hitoOni.ToString();
        break;
      case ItemCategory.FOOT:
        // 足
        var foot = masterData.CharaFoot.FindById(itemId);
        spriteResult =
          ContentsAssetLoader.LoadUIAsset<Sprite>("DressUp", "Textures/DressIcon/Foot/" + foot.prefabHint + ".png");
        m_Assets.Add(spriteResult);

        var footEquip = masterData.CharaFootEquip.Find(foot.seriesId);
        iconPath = CreateCharaIconPath(footEquip.equipCharacterList[0], footEquip.hitoOni);
        iconName = footEquip.equipCharacterList[0].ToString() + "_" + footEquip.hitoOni.ToString();
        break;
      case ItemCategory.OTHERS:
        // その他
        var others = masterData.CharaOthers.FindById(itemId);
        spriteResult =
          ContentsAssetLoader.LoadUIAsset<Sprite>("DressUp", "Textures/DressIcon/Others/" + others.prefabHint + ".png");
        m_Assets.Add(spriteResult);

        var othersEquip = masterData.CharaOthersEquip.Find(others.seriesId);
        iconPath = CreateCharaIconPath(othersEquip.equipCharacterList[0], othersEquip.hitoOni);
        iconName = othersEquip.equipCharacterList[0].ToString() + "_" + othersEquip.hitoOni.ToString();
        break;
      case ItemCategory.CHARA_WEAPON:
        // 武器
        var weapon = masterData.CharaWeapon.FindById(itemId);
        spriteResult =
          ContentsAssetLoader.LoadUIAsset<Sprite>("DressUp", "Textures/DressIcon/Weapon/" + weapon.prefabHint + ".png");
        m_Assets.Add(spriteResult);

        var weaponEquip = masterData.CharaWeaponEquip.Find(weapon.seriesId);
        iconPath = CreateCharaIconPath(weaponEquip.equipCharacterList[0], CharaEquipRole.ONI);
        iconName = weaponEquip.equipCharacterList[0].ToString() + "_" + CharaEquipRole.ONI.ToString();
        break;
      case ItemCategory.ABILITY_CARD:
        // Every ability card gets its own dictionary entry for the same generic image, and each
        // call creates and keeps a new load operator.
        spriteResult = ContentsAssetLoader.LoadUIAsset<Sprite>("GenericIcon", "ui_generic_icon_ability.png");
        m_Assets.Add(spriteResult);
        yield return spriteResult;
        if (!m_SpritePool.ContainsKey(itemId))
        {
          m_SpritePool.Add(itemId, spriteResult.resource);
        }
        yield break;
      case ItemCategory.EMOTE:
        // The ID part returned by BaseID.GetItemId must parse as an int, otherwise int.Parse
        // throws FormatException.
        var emote = masterData.Emote.GetEmoteData(int.Parse(BaseID.GetItemId(itemId)));
        spriteResult =
          ContentsAssetLoader.LoadUIAsset<Sprite>("Emote", emote.icon_path + ".png");
        m_Assets.Add(spriteResult);
        break;
      case ItemCategory.BATTLE_MODE_SKIN:
      case ItemCategory.SIGN:
        // No asset is loaded here, so nothing is added to m_Assets. An ID with no matching
        // Inspector entry gets no sprite at all.
        foreach (var item in m_DirectSpritePools)
        {
          if (item.ItemId == itemId)
          {
            if (!m_SpritePool.ContainsKey(itemId))
            {
              m_SpritePool.Add(itemId, item.ItemSprite);
            }

          }
        }
        yield break;
      default:
        yield break;
    }

    // ロード待ち
    yield return spriteResult;

    // For a repeated ID the first sprite is kept. This call's operator was still added to
    // m_Assets, so it is released in OnDestroy as well.
    if (!m_SpritePool.ContainsKey(itemId))
    {
      m_SpritePool.Add(itemId, spriteResult.resource);
    }

    // Emote items end here, because no icon path is set for them.
    if (string.IsNullOrEmpty(iconPath))
    {
      yield break;
    }

    // 既にロード済みのアイコンはスキップ、衣装のみここに来る可能性がある
    if (m_SpritePool.ContainsKey(iconName))
    {
      yield break;
    }

    // アイコン専用画像
    ContentsAssetLoadOperator<Sprite> iconResult = null;
    // The icon is requested from the "Shop" group, while the item textures above come from
    // "DressUp", even though both paths start with Textures/DressIcon.
    iconResult = ContentsAssetLoader.LoadUIAsset<Sprite>("Shop", iconPath);
    yield return iconResult;
    // The ContainsKey check happens before the yield, so this Add relies on no other load of the
    // same iconName finishing during the wait. The sequential loop in AllLoadSprite ensures that.
    m_SpritePool.Add(iconName, iconResult.resource);
    m_Assets.Add(iconResult);
  }

  /// <summary>
  ///　キャラidとロールからアイコンパスを取得する
  /// </summary>
  private string CreateCharaIconPath(int id, CharaEquipRole role)
  {
    // 全てのキャラに装備可能な場合は、 id を all 固定。
    string idStr = id == 0 ? "all" : id.ToString("d3");

    // The ID is zero-padded to three digits, and ID 0 becomes "all". For example, ID 0 with HITO
    // gives "Textures/DressIcon/button_dress_hito_icon_all.png", and ID 7 with COMMON gives
    // "Textures/DressIcon/button_dress_icon_007.png". NONE or any other role logs an error and
    // leaves roleName empty, giving "button_dressicon_007.png".
    string roleName = "";
    switch (role)
    {
      case CharaEquipRole.NONE:
        Debug.LogError("Not Find Role!!");
        break;
      case CharaEquipRole.HITO:
        roleName = "_hito_";
        break;
      case CharaEquipRole.ONI:
        roleName = "_oni_";
        break;
      case CharaEquipRole.COMMON:
        roleName = "_";
        break;
      default:
        Debug.LogError("Not Find Role!!");
        break;
    }
    return "Textures/DressIcon/button_dress" + roleName + "icon_" + idStr + ".png";
  }

  // スプライトの辞書
  Dictionary<string, Sprite> m_SpritePool = new Dictionary<string, Sprite>();

  /// <summary>
  /// 終了時に全てのロード済みアセットを開放する
  /// </summary>
  void OnDestroy()
  {
    // Only the load operators are released; m_SpritePool is not cleared, so its sprites should not
    // be used after this object is destroyed.
    foreach (var asset in m_Assets)
    {
      asset.Release();
    }
  }
}
