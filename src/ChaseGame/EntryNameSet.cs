/*
 * Runs the player-name entry screen, where an on-screen kana/Latin keyboard edits a name of up to
 * MaxNameSize characters while a shared entry timer counts down. Start wires up the layout,
 * delete, sound and confirm buttons. CoMain then loops until the timer runs out or a confirm
 * passes the empty-name and taboo-word checks, and it either saves the name or marks the entry as
 * cancelled. Every key edits playerName, and two endless coroutines read it each frame to fill the
 * per-character texts and move the cursor frame. CoOut removes the listeners and waits for the out
 * animations.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

using KAMUNITY.UserDataStorage;
using ChaseGame.UserData;
using System.Globalization;
using static ChaseGame.Entry.KeyboardLayoutAsset;
using KAMUNITY.Salt;
using ChaseGame;

namespace ChaseGame
{
    namespace Entry
    {
        public class EntryNameSet : AEntryPartsBase
        {
            //----------------------------------- Type ----------------------------------------------------------
            const int MaxNameSize = 8;

            /// <summary>
            /// This array is indexed by the integer value of UseKeyLayout, so its order must match
            /// that enum.
            /// </summary>
            [SerializeField]
            private KeyboardLayoutAsset[] layouts = null;
            [SerializeField]
            private List<TextMeshProUGUI> playerNameTexts = null;
            [SerializeField]
            private TextMeshProUGUI title_sub_text = null;

            /// <summary>
            /// Key buttons are matched by index to a layout's keyList. Each one needs a child
            /// TextMeshProUGUI at "button/text".
            /// </summary>
            [SerializeField]
            private Button[] inputbButtons = null;
            [SerializeField]
            private Button hiraganaButton = null;
            [SerializeField]
            private Button katakanaButton = null;
            [SerializeField]
            private Button eigoButton = null;
            [SerializeField]
            private Button KetteiButton = null;
            [SerializeField]
            private Button DeleteButton = null;
            [SerializeField]
            private TaboowordListAsset tabooWords = null;

            /// <summary>
            /// The confirm button sets this, and CoMain clears it again when a check fails. If it
            /// is still true after the loop, the name was accepted.
            /// </summary>
            private bool isFinish;
            string playerName = "";
            /// <summary>
            /// There is one cursor frame per character slot, and CoWakusAnim switches them on and
            /// off.
            /// </summary>
            [SerializeField]
            private Animator[] wakus = null;

            private Coroutine coSplitPlayerName;


            // テキスト定義
            const string setName = "ご希望の<color=#F9FF00>プレーヤー名</color>を入力してください";

            const string err_NoName = "<color=#F9FF00>プレーヤー名</color>が<color=#EE4696>入力</color>されていません";
            const string err_NgWard = "ご希望の<color=#F9FF00>プレーヤー名</color>に<color=#EE4696>使用できない単語</color>が含まれています";
            
            const string successNameSet = "<color=#F9FF00>プレーヤー名</color>を<color=#F9FF00>設定</color>しました";
            const string cancelNameSet = "<color=#F9FF00>入力</color>を<color=#EE4696>キャンセル</color>します";
            //----------------------------------- Function ----------------------------------------------------------

            protected override IEnumerator Start()
            {
                //初期化処理
                SetKeyBoradLayout(UseKeyLayout.Hiragana);
                playerName = "";
                
                //ボタン設定
                //レイアウト変更
                hiraganaButton.onClick.AddListener(delegate { SetKeyBoradLayout(UseKeyLayout.Hiragana); });
                katakanaButton.onClick.AddListener(delegate { SetKeyBoradLayout(UseKeyLayout.Katakana); });
                eigoButton.onClick.AddListener(delegate { SetKeyBoradLayout(UseKeyLayout.Eigo); });
                //消去ボタン
                DeleteButton.onClick.AddListener(delegate { Delete(); });

                // 音設定
                hiraganaButton.onClick.AddListener(delegate { UJKAudio.PlaySfx("SFX_SYS_INPUT2");  });
                // Each of these buttons carries two listeners, one for its action and one for the
                // sound. CoOut removes both with RemoveAllListeners.
                katakanaButton.onClick.AddListener(delegate { UJKAudio.PlaySfx("SFX_SYS_INPUT2"); });
                eigoButton.onClick.AddListener(delegate { UJKAudio.PlaySfx("SFX_SYS_INPUT2");  });
                DeleteButton.onClick.AddListener(delegate { UJKAudio.PlaySfx("SFX_SYS_INPUT2"); });

                //決定ボタン　setname終了フラグセット
                KetteiButton.onClick.AddListener(delegate { isFinish = true; });

                // Returns the base class's Start enumerator, so whatever it runs comes after the
                // wiring above.
                return base.Start();
            }

            protected override IEnumerator CoMain()
            {
                //コルーチンとして名前のテキスト分割
                coSplitPlayerName = StartCoroutine(SplitPlayerNameText());

                if (EntrySceneData.TimerSystem == null) { Debug.LogWarning("Timer Nothing"); }

                title_sub_text.text = setName;
                StartCoroutine("CoWakusAnim");
                // The loop runs while the timer is still going, and also while isFinish is set.
                // This means a confirm is still checked even if the timer ends on the same frame.
                // If the timer runs out with no confirm, the loop exits with isFinish false.
                while (EntrySceneData.TimerSystem.IsFinish == false || isFinish)
                {
                    if (isFinish)
                    {
                        //タイム停止
                        InterractbleButton(false);
                        // Input and the timer are frozen while the name is checked, and both
                        // rejection paths restore them.
                        EntrySceneData.TimerSystem.PauseTimer();

                        //文字数チェック
                        if (playerName.Length == 0)
                        {
                            title_sub_text.text = err_NoName;
                            UJKAudio.PlaySfx("SFX_SYS_CANCEL2");
                            isFinish = false;
                            EntrySceneData.TimerSystem.ResumeTimer();
                            InterractbleButton(true);

                            // continue goes straight back to the loop test without yielding. With
                            // isFinish now false, the loop waits for the next confirm.
                            continue;
                        }

                        //文言チェック
                        bool isSuccess = KAMUNITY.Text.Tabooword.Check(playerName, tabooWords, CompareOptions.IgnoreCase | CompareOptions.IgnoreKanaType | CompareOptions.IgnoreWidth).status == KAMUNITY.Text.Tabooword.CheckStatus.OK;
                        if (isSuccess == false)
                        {
                            title_sub_text.text = err_NgWard;
                            UJKAudio.PlaySfx("SFX_SYS_CANCEL2");
                            isFinish = false;
                            EntrySceneData.TimerSystem.ResumeTimer();
                            InterractbleButton(true);

                            continue;
                        }

                        // Leaves the loop with isFinish still true, which selects the save branch
                        // below.
                        break;
                    }

                    yield return null;
                }
                // The buttons stay disabled from here on, through the 3 s message pause and CoOut.
                InterractbleButton(false);

                if (isFinish)
                {
                    XrpcDataManager.Instance.UserCustomize.SetName(playerName);
                    title_sub_text.text = successNameSet;
                    UJKAudio.PlaySfx("SFX_SYS_INPUT1");
                }
                else
                {
                    // This branch is reached only when the timer ran out with no accepted name,
                    // and BCANSEL records the cancelled entry.
                    EntrySceneData.BreakEntry = EntrySceneData.BREAK_ENTEY.BCANSEL;
                    title_sub_text.text = cancelNameSet;
                    UJKAudio.PlaySfx("SFX_SYS_CANCEL1");
                }

                yield return new WaitForSeconds(3.0f);

            }

            protected override IEnumerator CoOut()
            {
                coSplitPlayerName = null;

                // Clears every listener that Start added, sound listeners included. The key
                // buttons keep the listeners that SetKeyBoradLayout added.
                hiraganaButton.onClick.RemoveAllListeners();
                katakanaButton.onClick.RemoveAllListeners();
                eigoButton.onClick.RemoveAllListeners();
                DeleteButton.onClick.RemoveAllListeners();
                KetteiButton.onClick.RemoveAllListeners();

                if (m_allInOutAnimatior != null)
                {
                    for(int i = 0; i < m_allInOutAnimatior.Length; i++)
                    {
                        m_allInOutAnimatior[i].SetTrigger("out");
                    }

                    // The half-second delay lets the "out" triggers take effect before any state
                    // is read. After that, each animator is waited on in turn until its Base Layer
                    // state is 90% through.
                    yield return new WaitForSeconds(0.5f);

                    for (int i = 0; i < m_allInOutAnimatior.Length; i++)
                    {
                        // アニメーションの流れているレイヤーのインデックスを取得
                        int layerIndex = m_allInOutAnimatior[i].GetLayerIndex("Base Layer");

                        // 現在のステートを取得
                        AnimatorStateInfo state = m_allInOutAnimatior[i].GetCurrentAnimatorStateInfo(layerIndex);
                        while (state.normalizedTime < 0.9f)
                        {
                            yield return null;
                            state = m_allInOutAnimatior[i].GetCurrentAnimatorStateInfo(layerIndex);
                        }
                    }
                }
            }


            /// <summary>
            /// Lights only the frame at the next free slot. With a 3-character name wakus[3] is
            /// active, and with a full 8-character name the last frame, wakus[7], stays lit. Once
            /// isFinish is set, every frame is hidden. The loop has no exit of its own.
            /// </summary>
            IEnumerator CoWakusAnim()
            {
                while (true)
                {
                    foreach (var var in wakus.Select((value, index) => new { value, index }))
                    {
                        if (var.index == playerName.Length ||
                            (var.index == MaxNameSize - 1 && playerName.Length == MaxNameSize))
                        {
                            var.value.gameObject.SetActive(true);
                        }
                        else
                        {
                            var.value.gameObject.SetActive(false);
                        }

                        if (isFinish)
                        {
                            var.value.gameObject.SetActive(false);
                        }
                    }
                    yield return null;
                }
            }

            // キーボードのレイアウト変更
            void SetKeyBoradLayout(UseKeyLayout useKeyLayout)
            {
                // Goes through the chosen layout's keys and rebinds button i to key i. Buttons
                // past keyList.Count keep whatever label, state and listener they had before.
                for (int i = 0; i < layouts[(int)useKeyLayout].keyList.Count; i++)
                {
                    KeyboardLayoutAsset tmpKey = layouts[(int)useKeyLayout];

                    // Clearing the listeners first stops them from piling up when the layout is
                    // switched again and again.
                    inputbButtons[i].onClick.RemoveAllListeners();

                    //テキストを変えて、押したらどんな文字にするかを指定 
                    string setText = tmpKey.keyList[i].parameter;
                    TextMeshProUGUI tex = inputbButtons[i].transform.Find("button/text").GetComponent<TextMeshProUGUI>();
                    tex.text = TextMeshProUtility.ConvertFullWidthChar(setText);
                    TextMeshProUtility.AdjustWidth(tex, 80f);

                    // A disabled key hides its button and gets no listener.
                    if (tmpKey.keyList[i].keyType == KeyType.Disable)
                    {
                        inputbButtons[i].gameObject.SetActive(false);
                    }
                    else
                    {
                        inputbButtons[i].gameObject.SetActive(true);

                        //無名関数内で、変数の値がクリックした瞬間ではなくクリック終了間際に変更されてしまうので、
                        //そんなことないようにtempに格納して対処
                        int tempInt = i;
                        inputbButtons[i].onClick.AddListener(delegate {
                            SetPlayerName(tmpKey.keyList[tempInt]);
                        });
                    }
                }
            }

            /// <summary>
            /// Enable keys add their text to the end of the name, and the three modifier key types
            /// rewrite the last character instead. Any other key type only plays the sound.
            /// </summary>
            void SetPlayerName(KeyboardLayoutAsset.Key key)
            {
                switch (key.keyType)
                {
                    case KeyType.Enable:
                        SetPlayerNameText(key.parameter);
                        break;
                    case KeyType.Dakuon:
                        CheckDakuon();
                        break;
                    case KeyType.HalfDakuon:
                        CheckHalfDakuon();
                        break;
                    case KeyType.CapitalLetter:
                        CheckCapitalLetter();
                        break;
                }

                UJKAudio.PlaySfx("SFX_SYS_INPUT2");
            }


            void SetPlayerNameText(string parameter)
            {
                string strLetter = playerName;

                // At the limit, the name is cut to MaxNameSize - 1 characters before the new text
                // is added, so a new key replaces the last character. For example, "ABCDEFGH" plus
                // "Z" gives "ABCDEFGZ".
                if (strLetter.Length >= MaxNameSize)
                {
                    //制限文字数を超えていたら一文字ずつ文字を逐次カット
                    strLetter = strLetter.Remove(MaxNameSize - 1, strLetter.Length - (MaxNameSize - 1));
                }

                playerName = strLetter + parameter;
            }

            //文字列が濁音または半濁音だったら、濁音・半濁音ではない文字に
            //そうでなかったら半濁音・濁音あり文字に変換
            void CheckDakuon()
            {
                //文字数が０だったら操作を受け付けない
                int strCount = playerName.Length;
                if (strCount == 0) { return; }

                char check = playerName[strCount - 1];
                char result = ' ';

                //すでに濁音がついていた場合、
                if (DakuonConverter.IsDakuon(check))
                {
                    //濁音・半濁音を外す
                    result = DakuonConverter.RevertDakuon(check);
                }
                else 
                {
                    //半濁音がついていた場合、
                    if(DakuonConverter.IsHalfDakuon(check))
                    {
                        //濁音・半濁音を外してから、濁音を当てる
                        check = DakuonConverter.RevertHalfDakuon(check);
                    }
                    //文字を変える
                    result = DakuonConverter.ConVertDakuon(check);
                }

                // Only the final character is replaced. Pressed twice, the key first adds the
                // voiced mark and then removes it, because the second press goes down the IsDakuon
                // branch.
                playerName = playerName.Remove(strCount - 1) + result.ToString();
            }

            //文字列が濁音または半濁音だったら、濁音・半濁音ではない文字に
            //そうでなかったら濁音・半濁音あり文字に変換
            void CheckHalfDakuon()
            {
                //文字数が０だったら操作を受け付けない
                int strCount = playerName.Length;
                if (strCount == 0) { return; }

                char check = playerName[strCount - 1];
                char result = ' ';

                //すでに半濁音がついていた場合、
                if (DakuonConverter.IsHalfDakuon(check))
                {
                    //濁音・半濁音を外す
                    result = DakuonConverter.RevertHalfDakuon(check);
                }
                else
                {
                    //濁音がついていた場合、
                    if (DakuonConverter.IsDakuon(check))
                    {
                        //濁音・半濁音を外してから、半濁音を当てる
                        check = DakuonConverter.RevertDakuon(check);
                    }
                    //文字を変える
                    result = DakuonConverter.ConVertHalfDakuon(check);
                }

                // This mirrors CheckDakuon. A voiced character changes to its half-voiced form,
                // and a second press turns the half-voiced one back to plain.
                playerName = playerName.Remove(strCount - 1) + result.ToString();
            }

            //文末の文字を大文字と小文字を切り替える
            void CheckCapitalLetter()
            {
                //文字数が０だったら操作を受け付けない
                int strCount = playerName.Length;
                if (strCount == 0) { return; }

                char check = playerName[strCount - 1];
                string result = check.ToString();

                // 小文字対象文字チェック
                if (('ａ' <= check) && (check <= 'ｚ'))
                {
                    result = check.ToString().ToUpper();
                }
                // 大文字対象文字チェック
                else if (('Ａ' <= check) && (check <= 'Ｚ'))
                {
                    result = check.ToString().ToLower();
                }

                playerName = playerName.Remove(strCount - 1) + result;
            }

            //決定ボタン押して、次に行くまでの待ち時間はボタンを押せないようにする
            void InterractbleButton(bool isEnabled)
            {
                // Setting the Button component's enabled flag stops it from taking clicks while
                // the name is checked and afterwards.
                foreach (Button var in inputbButtons) { var.enabled = isEnabled; }

                hiraganaButton.enabled = isEnabled;
                katakanaButton.enabled = isEnabled;
                eigoButton.enabled = isEnabled;
                KetteiButton.enabled = isEnabled;
                DeleteButton.enabled = isEnabled;
            }



            void Delete()
            {
                int nameLength = playerName.Length;
                //文字数が１以上の時に操作を受け付ける
                if (nameLength <= 0){return;}

                // Drops the last character; an empty name is left as it is.
                playerName = playerName.Remove(nameLength - 1);

            }

            private IEnumerator SplitPlayerNameText()
            {
                // The coroutine needs exactly MaxNameSize slots. With any other count it ends at
                // once and no slot is ever filled.
                if (playerNameTexts == null || playerNameTexts.Count != MaxNameSize)
                {
                    yield break;
                }

                string name = "";

                //Updateで毎回処理走らせる
                while (true)
                {
                    // Every slot is rewritten each frame. For the name "ABC", slots 0–2 each get
                    // one letter and slots 3–7 are blanked.
                    for (int i = 0; i < playerNameTexts.Count; i++)
                    {
                        name = "";

                        if (i < playerName.Length)
                        {
                            name = playerName[i].ToString();
                        }

                        playerNameTexts[i].text = name;
                    }

                    yield return null;
                }
            }




        }


    }

}
