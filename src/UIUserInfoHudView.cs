/*
 * Caches the HUD's child widgets in Awake and fills them from the `User` singleton on Start.
 * UpdateHud can be called again to refresh name, chapter, currencies and portrait. SetHp drives
 * the HP gauge and text and shows a skull when hp reaches zero. The HP bar, HP text, portrait and
 * skull are optional and null-checked, while the name, chapter, gem, exp and relic texts must
 * exist.
 */
using thelab.mvc;
using UnityEngine;
using UnityEngine.UI;

public class UIUserInfoHudView : View
{
    public Image PortraitUI { get; private set; }
    public TMPro.TextMeshProUGUI UserNameUI { get; private set; }
    public TMPro.TextMeshProUGUI ChapterUI { get; private set; }
    public TMPro.TextMeshProUGUI GemTextUI { get; private set; } 
    public TMPro.TextMeshProUGUI ExpTextUI { get; private set; }
    public TMPro.TextMeshProUGUI RelicTextUI { get; private set; }
    public Image SkullUI { get; private set; }

    bool _isPanelExpanded;
    bool _isTweening;

    UIElementGauge _hpGauge;
    TMPro.TextMeshProUGUI _textHp;

    void Awake()
    {
        var transformHpBar = transform.Find("UIHpBar");
        if (transformHpBar != null)
        {
            _hpGauge = transformHpBar.GetComponent<UIElementGauge>();
        }

        var transformTextHp = transform.Find ("TextHp");
        if (transformTextHp != null)
        {
            _textHp = transformTextHp.GetComponent<TMPro.TextMeshProUGUI>();
        }

        var transformPortrait = transform.Find ("ImagePortrait");
        if (transformPortrait != null)
        {
            PortraitUI = transformPortrait.GetComponent<Image>();
        }

      
        var skullPortrait = transform.Find ("ImagePortrait/Skull");
        // The skull starts hidden until SetHp reports hp at or below zero.
        if (skullPortrait)
        {
            SkullUI = skullPortrait.GetComponent<Image> ();
            SkullUI.gameObject.SetActive (false);
        }
            
        // These child paths are not null-checked, so each one must be present under this object.
        UserNameUI = transform.Find ("UserNameGroup/TextUserName").GetComponent<TMPro.TextMeshProUGUI>();
        ChapterUI = transform.Find ("UserNameGroup/TextChapter").GetComponent<TMPro.TextMeshProUGUI>();
    
        GemTextUI = transform.Find ("UIGem/Text").GetComponent<TMPro.TextMeshProUGUI>();
        ExpTextUI = transform.Find ("UIExp/Text").GetComponent<TMPro.TextMeshProUGUI>();
        RelicTextUI = transform.Find ("UIRelic/Text").GetComponent<TMPro.TextMeshProUGUI>();
    }

    private void Start()
    {
        UpdateHud();
    }

    public void UpdateHud()
    {
        User user = User.Instance;

        if (PortraitUI) 
            PortraitUI.sprite = LorsaRio.AssetBundles.CRAssetBundleManager.LoadAssetPreloaded<Sprite> ("UI/Portrait/portrait_body" + user.BodyId);

        UserNameUI.text = user.UserName;
        ExpTextUI.text = DoubleToString.ToSuffixString(user.Exp, 2);
        // The "0" format prints the gem count with no decimal places.
        GemTextUI.text = user.Gem.ToString("0");
        RelicTextUI.text = DoubleToString.ToSuffixString(user.Relic, 2);

        SetChapter(user.Act, user.Chapter, user.Level);
    }

    public void SetChapter(int act, int chapter, int levelStep)
    {
        // String 101000000 is used as the format, and act, chapter and levelStep fill placeholders
        // 0, 1 and 2.
        ChapterUI.text = string.Format (GameData.Instance.GetString (101000000, null), act, chapter.ToString(), levelStep);	
    }

    public void SetHp(double hp, double maxHp, bool animate = true)
    {
        // If either HP widget is missing, nothing is updated, including the skull.
        if (_textHp == null || _hpGauge == null)
        {
            return;
        }
    
        _hpGauge.CurrentValue = hp;
        _hpGauge.MaxValue = maxHp;
        _hpGauge.UpdateGauge(animate);
        // For hp 45.6 and maxHp 100, this shows "46 / 100".
        _textHp.text = string.Format ("{0} / {1}", hp.ToString ("0"), maxHp.ToString ("0"));

        if (SkullUI) {
            // This runs on every call, so the skull hides again once hp goes above zero.
            SkullUI.gameObject.SetActive (hp <= 0);
        }
    }

}
