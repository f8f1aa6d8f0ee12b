/*
 * Shows seven character stats, filling each text from a localized format string when the view is
 * enabled or UpdateView is called.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIInventoryStatView : thelab.mvc.View
{
    private TextMeshProUGUI _attackPower;
    private TextMeshProUGUI _attackSpeed;
    private TextMeshProUGUI _criticalDamage;
    private TextMeshProUGUI _criticalRate;
    private TextMeshProUGUI _knockBack;
    private TextMeshProUGUI _hp;
    private TextMeshProUGUI _attackRange;

    /// <summary>
    /// Every stat needs a Text child under its named node; a missing one throws on Find's null
    /// result.
    /// </summary>
    private void Awake()
    {
        _attackPower = transform.Find("AttackPower/Text").GetComponent<TextMeshProUGUI>();
        _attackSpeed = transform.Find("AttackSpeed/Text").GetComponent<TextMeshProUGUI>();
        _criticalDamage = transform.Find("CriticalDamage/Text").GetComponent<TextMeshProUGUI>();
        _criticalRate = transform.Find("CriticalRate/Text").GetComponent<TextMeshProUGUI>();
        _knockBack = transform.Find("KnockBack/Text").GetComponent<TextMeshProUGUI>();
        _hp = transform.Find("HP/Text").GetComponent<TextMeshProUGUI>();
        _attackRange = transform.Find("AttackRange/Text").GetComponent<TextMeshProUGUI>();
    }

    void OnEnable()
    {
        UpdateView();
    }

    public void UpdateView()
    {
        // Each of these six stats is shown as its game-data value plus one, so a stored value of 2
        // is displayed as 3.
        _attackPower.text = OMTUtility.GetGameStringFormat(101011001, GameData.Instance.GetStatValue(User.StatType.AttackPower) + 1);
        _attackSpeed.text = OMTUtility.GetGameStringFormat(101011003, GameData.Instance.GetStatValue(User.StatType.AttackSpeed) + 1);
        _criticalDamage.text = OMTUtility.GetGameStringFormat(101011002, GameData.Instance.GetStatValue(User.StatType.CriticalDamage) + 1);
        _criticalRate.text = OMTUtility.GetGameStringFormat(101011004, GameData.Instance.GetStatValue(User.StatType.CriticalRate) + 1);
        _knockBack.text = OMTUtility.GetGameStringFormat(101011005, GameData.Instance.GetStatValue(User.StatType.KnockbackPower) + 1);
        _hp.text = OMTUtility.GetGameStringFormat(101011015, GameData.Instance.GetStatValue(User.StatType.HealthPercent) + 1);

        // Attack range comes directly from a static game-data value, with no offset added.
        _attackRange.text = OMTUtility.GetGameStringFormat(101000022, GameData.AttackRange);
        OMTUtility.GetGameStringFormat(101011015, GameData.Instance.GetStatValue(User.StatType.HealthPercent) + 1);
    }
}
