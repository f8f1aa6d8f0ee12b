/*
 * Shows the event-stage entry button only on the main stage when an event is running, and keeps
 * its progress text and disabled cover in step with the elite kill count. Start refreshes it once,
 * and UpdateButtonState is public so the state can be refreshed again. Entering asks for
 * confirmation while game time is paused.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

public class UIMainGameEventButtonView : thelab.mvc.View<MainGameApplication>
{
	[SerializeField]
	private Transform _disabledCover;

	private TextMeshProUGUI _conditionText;

	private void Reset()
	{
		_disabledCover = transform.Find("DisabledCover");
	}

	private void Awake()
	{
		_conditionText = Find<TextMeshProUGUI>("ConditionText");
	}

	private void Start()
	{
		UpdateButtonState();
	}

	public void UpdateButtonState()
	{
		// The button is visible only when the model reports the main stage and the event code is
		// anything but "normal". A hidden button returns early, leaving its text and cover as they
		// were.
		gameObject.SetActive(app.model.IsMainStage && GameData.EventCode != "normal");
		if (!gameObject.activeSelf) return;
		_conditionText.text = OMTUtility.GetGameStringFormat(100010025, app.model.EliteMonsterKillCount, MainGameModel.RequireEliteKillEventStage);
		// The cover stays on until the kill count reaches the requirement. For example, 2 kills of
		// 3 keeps it shown, and 3 of 3 removes it.
		_disabledCover.gameObject.SetActive(app.model.EliteMonsterKillCount < MainGameModel.RequireEliteKillEventStage);
	}

	public void EnterEventStage()
	{
        // Time stays frozen while the alert is open. Cancel sets timeScale back to 1, and confirm
        // hands control to the controller's EnterEventStage.
        Time.timeScale = 0;
        OMTUtility.ShowAlertWindow(OMTUtility.GetGameStringFormat(105000019, OMTUtility.GetGameString(100010169)), OMTUtility.GetGameStringFormat(105000020, OMTUtility.GetGameString(100010169)), app.controller.EnterEventStage, () => Time.timeScale = 1);
    }
}
