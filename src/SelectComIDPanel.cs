/*
 * Panel for picking a CPU parameter ID. OnEnable takes the highest id in the master ComParameter
 * list as the upper bound and wires the ±1, ±10, clear and decide buttons; OnDisable removes every
 * listener again. The value is nullable, with null meaning none set. Every change goes through
 * InputComId, which redraws the text in red, and pressing decide turns it blue.
 */
using System.Linq;
using ChaseGame;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SelectComIDPanel : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI comIdText;

    [SerializeField]
    private Button incrementBotton;

    [SerializeField]
    private Button increment10Botton;

    [SerializeField]
    private Button decrementBotton;

    [SerializeField]
    private Button decrement10Botton;

    [SerializeField]
    private Button clearButton;

    [SerializeField]
    private Button decideBotton;

    private int? comId;

    /// <summary>
    /// 入力されたComIdの取得
    /// </summary>
    public int? InputComId
    {
        get => comId;
        private set
        {
            comId = value;
            RenewText();
        }
    }
    /// <summary>
    /// Upper end of the wrap-around range 1 to lastId, replaced in OnEnable.
    /// </summary>
    private int lastId = int.MaxValue;

    private void Awake()
    {
    }

    /// <summary>
    /// Comidの入力確定してデバック試合をスタート時のイベント
    /// </summary>
    public void OnClickEventAddListener(int entryNumber, System.Action<int, int?> action)
    {
        // The callback reads InputComId at click time. OnDisable clears every decide listener,
        // including this one, so it has to be registered again after the panel is re-enabled.
        decideBotton.onClick.AddListener(delegate
        {
            action(entryNumber, InputComId);
        });
    }

    private void OnEnable()
    {
        MasterDataManager instance = MasterDataManager.LoadMasterData();
        // Max throws if the parameter list is empty.
        int max = instance.ComParameter.param.Max((ComParameterParam x) => x.id);
        lastId = max;
        incrementBotton.onClick.AddListener(delegate
        {
            OnChangeId(1);
        });
        increment10Botton.onClick.AddListener(delegate
        {
            OnChangeId(10);
        });
        decrementBotton.onClick.AddListener(delegate
        {
            OnChangeId(-1);
        });
        decrement10Botton.onClick.AddListener(delegate
        {
            OnChangeId(-10);
        });
        decideBotton.onClick.AddListener(OnClickDecideButton);
        clearButton.onClick.AddListener(OnClickClearButton);
    }

    private void OnDisable()
    {
        incrementBotton.onClick.RemoveAllListeners();
        increment10Botton.onClick.RemoveAllListeners();
        decrementBotton.onClick.RemoveAllListeners();
        decrement10Botton.onClick.RemoveAllListeners();
        decideBotton.onClick.RemoveAllListeners();
        clearButton.onClick.RemoveAllListeners();
    }

    /// <summary>
    /// Comidの数値を指定した値分変化
    /// </summary>
    private void OnChangeId(int delta)
    {
        // From no value, any increase starts at 1 and any decrease at lastId; a delta of 0 leaves
        // the value null.
        if (!InputComId.HasValue)
        {
            if (delta > 0)
            {
                InputComId = 1;
            }
            else if (delta < 0)
            {
                InputComId = lastId;
            }
            return;
        }

        InputComId += delta;

        // Out-of-range results wrap to the other end without keeping the remainder. With lastId
        // 120, 115 plus 10 gives 1, and 5 minus 10 gives 120.
        if(InputComId <= 0)
        {
            InputComId = lastId;
        }
        else if(InputComId > lastId)
        {
            InputComId = 1;
        }
    }

    /// <summary>
    /// Comidの入力クリア(nullにする)
    /// </summary>
    private void OnClickClearButton()
    {
        InputComId = null;
    }

    /// <summary>
    /// Comidの入力決定
    /// </summary>
    private void OnClickDecideButton()
    {
        comIdText.color = Color.blue;
    }

    /// <summary>
    /// テキスト部分を再設定
    /// </summary>
    private void RenewText()
    {
        if(!InputComId.HasValue)
        {
            comIdText.text = "設定なし";
        }
        else
        {
            comIdText.text = InputComId.Value.ToString();
        }
        // Red marks a value not yet confirmed; the decide button turns it blue.
        comIdText.color = Color.red;
    }
}
