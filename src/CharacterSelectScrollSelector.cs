/*
 * Fills the row of character select icons around the centred character, wrapping through the
 * selectable list in both directions. UpdateIconImage maps each slot to a list entry through
 * Repeat, then picks a lock or character sprite and the badge flag.
 */
using System;
using System.Collections.Generic;
using ChaseGame.System;
using UnityEngine;
using ChaseGame;

/// <summary>
/// キャラ選択ボタンをまとめて何のキャラ選択中か、移動可能のキャラはどれかなどを管理する
/// </summary>
public class CharacterSelectScrollSelector : MonoBehaviour
{
    // 遷移可能なキャラ ボタン画像の切り替え
    // PCBから取得している。ロックキャラやレアリティキャラは選択不可
    [SerializeField] private List<CharacterSelectCharacterIcon> icons;  //ボタン画像のリスト

    private List<CharaDataParam> SelectableCharaDataParamList;  //選択可能なボタンのリスト

    public void Awake()
    {
    }

    // スクロールする度に呼ばれる、おそらく四角で囲ったアイコンを書き換えている
    public void UpdateIconImage(int centerCharacterId,CharaDispState displayState, List<int> unlockedCharaIdList, List<CharaDataParam> charaDataParamList = null)
    {
        //引数にリストがあるかどうか判定
        if (charaDataParamList != null)
        {
            // The list passed in is stored and reused by later calls that omit it, so the first
            // call must pass one.
            if (SelectableCharaDataParamList != charaDataParamList)
            {
                SelectableCharaDataParamList = charaDataParamList;
            }
        }

        // アイコンのデータ更新のためにループ
        for (int i = 0; i < icons.Count; i++)
        {
            // Slot i shows entry centerCharacterId - 7 + i wrapped by Repeat, so slot 7 is the
            // centre. With 20 entries and centre 0, slot 0 reads entry 13.
            int charaId = SelectableCharaDataParamList[Repeat(centerCharacterId - 7 + i, SelectableCharaDataParamList.Count)].charaID;
            Sprite sprite = CharaSpriteDataManager.Instance.GetLockCharacterIcon();

            if (charaId != 0)
            {
                sprite = CharaSpriteDataManager.Instance.GetCharacterIconSprite(charaId, displayState);
            }

            // Entries with charaID 0 keep the lock sprite and never get the badge; other entries
            // get it only when their ID is missing from unlockedCharaIdList.
            icons[i].Set(sprite, displayState, charaId != 0 & !unlockedCharaIdList.Contains(charaId));
        }
    }

    /// <summary>
    /// オーバーフローしないリピート処理。マイナスにも対応。
    /// 0,5,10,15,20...-20,-15,-10,-5から渡ってくる場合は5で割ればちゃんとループできる
    /// </summary>
    /// <param name="num">リピートする数値</param>
    /// <param name="max">同じく最大値</param>
    /// <returns>リピート後の数値</returns>
    private int Repeat(int num, int max)
    {
        // Wraps num into 0..max-1 for negative values too: Repeat(-3, 10) gives 10 - 3 = 7,
        // Repeat(-10, 10) gives 0 and Repeat(12, 10) gives 2. max must be positive.
        int result = 0;
        if (num < 0)
        {
            result = System.Math.Abs(num) % max;
            if (result != 0)
            {
                // 絶対値
                result = max - result;
            }
        }
        else
        {
            result = num % max;
        }

        return result;
    }
}
