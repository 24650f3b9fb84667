/*
 * Holds the display data for one battle player: entry number, UI slot id, character id, name,
 * title, two skill names and the unit's Transform. The constructor fixes the entry number, UI id
 * and Transform, and the setters fill in the rest afterwards. Dispose only drops the Transform
 * reference.
 */
using ChaseGame;

/// <summary>
/// 外だし用のプレゼンター
/// 外部から情報を吸い出す役割
/// </summary>
public class GameMasterPresenterUI : IBattlePlayerForUI
{
    // メンバ
    private int _entryNumber = int.MinValue;
    /// <summary>
    /// Slot index into the data store's presenter array: 0 for the client, small numbers for
    /// friends and higher ones for enemies.
    /// </summary>
    private int _uiId;
    private int characterId = 1;
    private string playerName = string.Empty;
    /// <summary>
    /// This field initializer runs on every construction, so master data must be loaded before any
    /// instance is created. Title id 1 stays in place until SetPlayerTitle is called.
    /// </summary>
    private ShogoParam playerTitle = MasterDataManager.GetInstance().Shogo.GetShogoData(1);
    private string _skill1Name = string.Empty;
    private string _skill2Name = string.Empty;
    private UnityEngine.Transform _transform;

    
    // プロパティ
    public int EntryNumber { get { return _entryNumber; } }
    public int UIId { get { return _uiId; } }
    public int CharacterId { get { return characterId; } }
    public string PlayerName { get { return playerName; } }
    public ShogoParam PlayerTitle { get { return playerTitle; } }
    public string Skill1 { get { return _skill1Name; } }
    public string Skill2 { get { return _skill2Name; } }
    public UnityEngine.Transform Transform { get { return _transform; } }

    /// <param name="en">CPU番号</param>
    public GameMasterPresenterUI(int en, int uiId, UnityEngine.Transform t)
    {
        _entryNumber = en;
        _uiId = uiId;
        _transform = t;
    }

    public void Dispose()
    {
        // Only the Transform is released. Name, title and skills keep their values.
        _transform = null;
    }

    public void SetCharacterId(int id)
    {
        characterId = id;
    }

    public void SetPlayerName(string pn)
    {
        playerName = pn;
    }

    public void SetPlayerTitle(int titleID)
    {
        // Replaces the title with the master data lookup for titleID. What an unknown id gives
        // depends on GetShogoData.
        playerTitle = MasterDataManager.GetInstance().Shogo.GetShogoData(titleID);
    }

    public void SetSkill(string skill1Name, string skill2Name)
    {
        _skill1Name = skill1Name;
        _skill2Name = skill2Name;
    }
}
