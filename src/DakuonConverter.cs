/*
 * Converts single kana characters between their plain, voiced (dakuten) and semi-voiced
 * (handakuten) forms using two lookup tables, and tests which form a character is in. The ConVert
 * methods map plain to marked and the Revert methods map marked back to plain. A character with no
 * table entry comes back unchanged, so any char can be passed in.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 文字列変換クラス
/// </summary>
public static class DakuonConverter
{    
    /// <summary>
    /// 濁点付き文字列リスト
    /// </summary>
    static IDictionary<char, char> dakuonList = new Dictionary<char, char> {
        {'か', 'が'},
        {'き', 'ぎ'},
        {'く', 'ぐ'},
        {'け', 'げ'},
        {'こ', 'ご'},
        {'さ', 'ざ'},
        {'し', 'じ'},
        {'す', 'ず'},
        {'せ', 'ぜ'},
        {'そ', 'ぞ'},
        {'た', 'だ'},
        {'ち', 'ぢ'},
        {'つ', 'づ'},
        {'て', 'で'},
        {'と', 'ど'},
        {'は', 'ば'},
        {'ひ', 'び'},
        {'ふ', 'ぶ'},
        {'へ', 'べ'},
        {'ほ', 'ぼ'},

        {'ウ', 'ヴ'},
        {'カ', 'ガ'},
        {'キ', 'ギ'},
        {'ク', 'グ'},
        {'ケ', 'ゲ'},
        {'コ', 'ゴ'},
        {'サ', 'ザ'},
        {'シ', 'ジ'},
        {'ス', 'ズ'},
        {'セ', 'ゼ'},
        {'ソ', 'ゾ'},
        {'タ', 'ダ'},
        {'チ', 'ヂ'},
        {'ツ', 'ヅ'},
        {'テ', 'デ'},
        {'ト', 'ド'},
        {'ハ', 'バ'},
        {'ヒ', 'ビ'},
        {'フ', 'ブ'},
        {'ヘ', 'ベ'},
        {'ホ', 'ボ'},
    };

    /// <summary>
    /// Semi-voiced table. Its keys also appear in dakuonList, so 'は' becomes 'ば' through
    /// ConVertDakuon and 'ぱ' through ConVertHalfDakuon.
    /// </summary>
    static IDictionary<char, char> halfDakuonList = new Dictionary<char, char> {
        {'は', 'ぱ'},
        {'ひ', 'ぴ'},
        {'ふ', 'ぷ'},
        {'へ', 'ぺ'},
        {'ほ', 'ぽ'},

        {'ハ', 'パ'},
        {'ヒ', 'ピ'},
        {'フ', 'プ'},
        {'ヘ', 'ペ'},
        {'ホ', 'ポ'},
    };

    /// <summary>
    /// Scans the voiced values one by one: true for 'が' or 'ヴ', false for the plain 'か' and for
    /// 'ぱ'.
    /// </summary>
    public static bool IsDakuon(char text)
    {
        foreach (var value in dakuonList.Values)
        {
            if (value == text)
                return true;
        }
        return false;
    }

    public static bool IsHalfDakuon(char text)
    {
        foreach (var value in halfDakuonList.Values)
        {
            if (value == text)
                return true;
        }
        return false;
    }

    public static char ConVertDakuon(char text)
    {
        foreach (var pair in dakuonList)
        {
            if (pair.Key == text)
                return pair.Value;
        }

        return text;
    }

    public static char ConVertHalfDakuon(char text)
    {
        foreach (var pair in halfDakuonList)
        {
            if (pair.Key == text)
                return pair.Value;
        }

        return text;
    }
    /// <summary>
    /// Tries the voiced table first and falls back to the semi-voiced one. No entry maps a
    /// character to itself, so a changed result means a hit: 'ば' returns 'は' at once, while 'ぱ'
    /// passes through RevertDakuon unchanged and becomes 'は' in RevertHalfDakuon.
    /// </summary>
    public static char RevertAllDakuon(char text)
    {
        var ret = RevertDakuon(text);

        // 濁点を元に戻して、文字が差し変わっていたら半濁点を戻す必要なし。
        if(ret != text)
        {
            return ret;
        }

        return RevertHalfDakuon(text);
    }

    public static char RevertDakuon(char text)
    {
        foreach (var pair in dakuonList)
        {
            if (pair.Value == text)
                return pair.Key;
        }

        return text;
    }

    public static char RevertHalfDakuon(char text)
    {
        foreach (var pair in halfDakuonList)
        {
            if (pair.Value == text)
                return pair.Key;
        }

        return text;
    }
}
