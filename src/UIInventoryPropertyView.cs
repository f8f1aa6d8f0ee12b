/*
 * Shows the user's exp, gem and relic totals and refreshes them whenever the view is enabled.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIInventoryPropertyView : thelab.mvc.View
{
    public TextMeshProUGUI expValue;
    public TextMeshProUGUI gemValue;
    public TextMeshProUGUI relicValue;

    private void Awake()
    {
        expValue = transform.Find("UIExp/Text").GetComponent<TextMeshProUGUI>();
        gemValue = transform.Find("UIGem/Text").GetComponent<TextMeshProUGUI>();
        relicValue = transform.Find("UIRelic/Text").GetComponent<TextMeshProUGUI>();
    }

    void OnEnable()
    {
        UpdateView();
    }

    public void UpdateView()
    {
        expValue.text = DoubleToString.ToSuffixString(User.Instance.Exp, 2);
        // The "0" format rounds gem and relic to whole numbers.
        gemValue.text = User.Instance.Gem.ToString("0");
        relicValue.text = User.Instance.Relic.ToString("0");
    }
}
