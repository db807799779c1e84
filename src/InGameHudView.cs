using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The dungeon HUD: counters of the loot picked up in the current run, each shown on its label as
/// soon as it is set.
/// </summary>
public class InGameHudView : MonoBehaviour
{
    private static InGameHudView _instance;

    public static InGameHudView Instance { get { return _instance; } }

    /// <summary>
    /// Where the loot labels pop while the HUD is shown.
    /// </summary>
    public GameObject PoppingTextZone;

    [SerializeField]
    private Text _rareMysteryBoxesText;
    [SerializeField]
    private Text _commonMysteryBoxesText;
    [SerializeField]
    private Text _coinsText;
    [SerializeField]
    private Text _levelText;
    [SerializeField]
    private Text _xpText;
    [SerializeField]
    private Text _hpLeftText;
    [SerializeField]
    private Text _torchLeftText;
    [SerializeField]
    private Text _specialItemText;

    private int _rareMysteryBoxes, _commonMysteryBoxes, _coins, _hpLeft, _torchLeft;
    private long _level, _xp;

    void Awake()
    {
        _instance = this;
    }

    public int RareMysteryBoxes
    {
        get { return _rareMysteryBoxes; }
        set { _rareMysteryBoxes = value; _rareMysteryBoxesText.text = value.ToString(); }
    }

    public int CommonMysteryBoxes
    {
        get { return _commonMysteryBoxes; }
        set { _commonMysteryBoxes = value; _commonMysteryBoxesText.text = value.ToString(); }
    }

    public int Coins
    {
        get { return _coins; }
        set { _coins = value; _coinsText.text = value.ToString(); }
    }

    public long Level
    {
        get { return _level; }
        set { _level = value; _levelText.text = value.ToString(); }
    }

    public long Xp
    {
        get { return _xp; }
        set { _xp = value; _xpText.text = value.ToString(); }
    }

    public int HpLeft
    {
        get { return _hpLeft; }
        set { _hpLeft = value; _hpLeftText.text = value.ToString(); }
    }

    public int TorchLeft
    {
        get { return _torchLeft; }
        set { _torchLeft = value; _torchLeftText.text = value.ToString(); }
    }

    /// <summary>
    /// The quest item found in this run.
    /// </summary>
    public string SpecialItem { get; private set; }

    public void SetSpecialItem(string itemId)
    {
        SpecialItem = itemId;
        _specialItemText.text = itemId;
    }
}
