/*
 * Sets the reward icon and description on a mission-complete panel, then activates the panel so it
 * becomes visible.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIMainLobbyMissionCompletePanel : MonoBehaviour
{
    [SerializeField]
    private Image _rewardIconImage;
    [SerializeField]
    private TextMeshProUGUI _rewardDescriptionText;
    public void ShowPanel(Sprite rewardIcon, string rewardDescription)
    {
        _rewardIconImage.sprite = rewardIcon;
        _rewardDescriptionText.text = rewardDescription;
        gameObject.SetActive(true);
    }
}
