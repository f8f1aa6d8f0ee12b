/*
 * Runs the main lobby scene. It turns UI notification events into panel switches, changes to the
 * local User and GameData state, and matching server calls made through AwsManager.InvokeLambda.
 * Nearly every event enters through OnNotification, whose string switch routes to the Show/Hide
 * helpers, the stat and pet purchase logic, costume and VIP rewards, and the settings handlers.
 * The overlay panels share one screen, so most Show methods first deactivate the other panels and
 * then call UpdateUI to redraw the HUD, the alerts, the visible inventory or shop, and the VIP
 * button. Pet buying and levelling and costume levelling change local currency only after the
 * server replies. Equipping, mission rewards, VIP rewards and gift boxes change local state
 * without waiting for the reply.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using UnityEngine.Advertisements;
using TMPro;
using LorsaRio.AssetBundles;
using LorsaRio.Utility;
using LorsaRio.Utility.Extensions;
using thelab.mvc;
using Facebook.Unity;

/// <summary>
/// Controller of the lobby's MVC set; the inherited app gives it app.model for data and app.view
/// for the panels it toggles.
/// </summary>
public class MainLobbyController : GameController<MainLobbyApplication>
{
	/// <summary>
	/// Runs once when the lobby loads. Shop deliveries are applied to User before UpdateUI draws
	/// the HUD. LastSceneName is read in the switch and cleared only at the end, so the exp summary
	/// is not shown again on the next entry.
	/// </summary>
	void Start()
	{
		Screen.sleepTimeout = SleepTimeout.SystemSetting;

		User.Instance.UpdateUserShopPackageDeliver();
		UpdateUI();

		// Adds one to the TutorialClear mission count on every lobby start; whether repeats count
		// is decided inside AddMissionCount.
		GameData.Instance.AddMissionCount(MissionType.TutorialClear, 1);
		
		// LastSceneName holds the scene that led here. Coming back from MainGameMode shows the
		// run's earned exp. Any other value, null included, recounts the user's costumes instead.
		switch (MainLobbyModel.LastSceneName)
		{
			case "MainGameMode":
				{
					OMTUtility.ShowAlertWindow(
						OMTUtility.GetGameString(101000007ul),
						OMTUtility.GetGameString(101000008ul)
						+ OMTUtility.GetGameStringFormat(100010041ul,
						OMTUtility.GetColorHexCode(OMTUtility.UISceneColor, true),
						MainLobbyModel.LastSceneEarnedExp.ToSuffixString(2)));

					// Reset so the same exp is not reported again on a later visit that did not go
					// through a game run.
					MainLobbyModel.LastSceneEarnedExp = 0.0;
				}
				break;
			default:
				{
					User.Instance.CalculateUserCostumeCount();
				}
				break;
		}

		// The notice is fetched and shown only when no tutorial is running. Passing false lets the
		// window honour a "don't show for a day" choice.
		if (false == app.view.tutorialView.IsDoingTutorial)
		{
			StartCoroutine(ShowNotice(false));
		}

		MainLobbyModel.LastSceneName = null;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	/// <summary>
	/// Polls the back key every frame. On Android the hardware back button arrives as
	/// KeyCode.Escape.
	/// </summary>
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// ExitFunctionStack holds close actions for open windows, and only the top one runs.
			// Peek leaves the entry on the stack, and this method never pops it.
			if (app.model.ExitFunctionStack.Count != 0)
			{
				UnityAction exitFunc = app.model.ExitFunctionStack.Peek();
				exitFunc();
			}
			else
			{
				// When no window is open, asks for confirmation and quits only if the confirm
				// action, QuitGame, is chosen.
				OMTUtility.ShowAlertWindow(
					OMTUtility.GetGameString(105000167ul),
					OMTUtility.GetGameString(105000168ul),
					QuitGame);
			}
		}
	}

	void QuitGame()
	{
		Application.Quit();
	}

	/// <summary>
	/// The keyboard's text is the user's only once the user is done typing.
	/// </summary>
	IEnumerator CopyKeyboardText(TouchScreenKeyboard keyboard, TextMeshProUGUI target)
	{
		// The wait is checked once per frame. Afterwards the label holds the typed text, and the
		// coupon.confirm case later reads it from there.
		yield return new WaitUntil(() => keyboard.done);
		target.text = keyboard.text;
	}

	/// <summary>
	/// Fetches the notice text at most once and caches it in app.model.NoticeContent, so later
	/// calls reuse it without a request. An empty notice URL ends the coroutine with no window. A
	/// failed or non-200 request leaves the cache empty, but the window is still shown with that
	/// content.
	/// </summary>
	IEnumerator ShowNotice(bool ignoreDontShowForDay)
	{
		if (string.IsNullOrEmpty(app.model.NoticeContent))
		{
			var noticeUrl = AwsManager.Instance.NoticeURL;

			if (string.IsNullOrEmpty(noticeUrl)) { yield break; }
			// Ensures a trailing slash before the file name is appended. For example, the base
			// "notices" with LocaleCode "en" becomes "notices/notice_en.txt".
			if (noticeUrl[noticeUrl.Length - 1] != '/') { noticeUrl += '/'; }

			noticeUrl += "notice_" + OMTUtility.LocaleCode + ".txt";

			// The using block disposes the request once its text has been copied into the model.
			using (UnityWebRequest www = UnityWebRequest.Get(noticeUrl))
			{
				// Yielding the send operation suspends the coroutine until the request completes.
				yield return www.Send();

				// isError covers transport failures only. HTTP failures still arrive as a response
				// code, so a separate 200 check follows.
				if (www.isError)
				{
					Debug.Log("NOTICE : " + www.error);
				}
				else if (200 != www.responseCode)
				{
					Debug.LogError("http response : " + www.responseCode);
				}
				else
				{
					app.model.NoticeContent = www.downloadHandler.text;
				}
			}
		}

		UINoticeWindow.Show(app.model.NoticeContent, ignoreDontShowForDay);
	}

	/// <summary>
	/// Entry point for every UI event. Event names follow "area.element@action". p_target is the
	/// sending view, and p_data carries event-specific arguments that are cast by position, so each
	/// sender must pass exactly the types its case unboxes.
	/// </summary>
	public override void OnNotification(string p_event, UnityEngine.Object p_target, params object[] p_data)
	{
		// The base handler runs first, before the lobby's own routing.
		base.OnNotification(p_event, p_target, p_data);

		switch (p_event)
		{
			case "lobby.backbutton@click":
			{
				ReturnToMainLobby(true);
			}
			break;
			case "lobby.enterbutton.endless@click" :
			{
				ShowEnterEndlessConfirm();
			}
			break;
			case "lobby.petlobby.button@click" :
			{
				ShowPetLobby();
			}
			break;
			case "lobby.missionbutton@click" :
			{
				ShowMissionPanel();
			}
			break;
			case "lobby.mission.exitbutton@click" :
			{
				HideMissionPanel();
			}
			break;
			case "lobby.mission.toggle@change" :
			{
				OnMissionToggleChanged(p_target);
			}
			break;
			// The main and lobby growth elements share one handler, so both names fall through to
			// the same case.
			case "main.element.require@click" :
			case "lobby.element.require@click" :
			{
				// p_data[0] must be a boxed EventType and p_data[1] a boxed RequireType; a
				// different type throws on unboxing.
				OnRequireSlotClick(p_target as UIMainLobbyGrowthElement, (UIMainLobbyGrowthElement.EventType)p_data[0], (UIMainLobbyGrowthElement.RequireType)p_data[1]);
			}
			break;
			case "lobby.pet.element@click" :
			{
				app.view.petLobby.SelectPetElement((ulong)p_data[0]);	
			}
			break;
			case "lobby.pet.toggle@change" :
			{
				app.view.petLobby.OnPetPanelToggleChanged(p_target);
			}
			break;
			case "lobby.pet.info.toggle@change" :
			{
				app.view.petLobby.OnPetInfoToggleChanged(p_target);
			}
			break;
			case "lobby.pet.slot@click" :
			{
				app.view.petLobby.OnPetEventClick((UIMainLobbyPetInfoView.EventType)p_data[0]);
			}
			break;
			case "lobby.pet.buy" :
			{
				OnBuyPet((Pet)p_data[0]);
			}
			break;
			case "lobby.pet.levelup" :
			{
				OnLevelUpPet((Pet)p_data[0]);
			}
			break;
			case "lobby.pet.eqiup" :
			{
				// A pet's type indexes EquippedPetArray, so each type holds one pet id. The local
				// slot changes at once, and the empty callback leaves it as it is whatever the
				// server replies.
				User.Instance.EquippedPetArray[(int)(p_data[0] as Pet).type] = (p_data[0] as Pet).petId;
				// Ids are sent as ten-digit zero-padded strings, so 123 becomes "0000000123". The
				// doubled braces are literal braces in string.Format.
				AwsManager.Instance.InvokeLambda("EquipWithPet", string.Format("{{\"AccountId\":\"{0}\", \"Type\":\"{1}\", \"Id\":\"{2}\"}}", AwsManager.Instance.UserID, (int)(p_data[0] as Pet).type, (p_data[0] as Pet).petId.ToString("0000000000")), () => { return; });
				app.view.petLobby.UpdatePanel();
				app.view.InventoryView.UpdateView();
			}
			break;
			case "lobby.pet.clear" :
			{
				// Clearing writes 0 into the type's slot and sends the Id "0" to the same server
				// function used for equipping.
				User.Instance.EquippedPetArray[(int)(p_data[0] as Pet).type] = 0;
				AwsManager.Instance.InvokeLambda("EquipWithPet", string.Format("{{\"AccountId\":\"{0}\", \"Type\":\"{1}\", \"Id\":\"{2}\"}}", AwsManager.Instance.UserID, (int)(p_data[0] as Pet).type, "0"), () => { return; });
				app.view.petLobby.UpdatePanel();
				app.view.InventoryView.UpdateView();
			}
			break;
			case "lobby.pet.update" :
			{
				app.view.petLobby.UpdatePanel();
				app.view.InventoryView.UpdateView();
			}
			break;
			case "lobby.album.button@click" :
			{
				ShowAlbumLobby();
			}
			break;
			case "lobby.costume.toggle@change" :
			{
				app.view.albumLobby.OnCostumePanelToggleChanged(p_target);
			}
			break;
			case "lobby.costume.element@click" :
			{
				app.view.albumLobby.SelectCostumeElement((ulong)p_data[0]);
			}
			break;
			case "lobby.costume.event" :
			{
				EquipCostume((ulong)p_data[0]);
			}
			break;
			case "lobby.costume.levelup" :
			{
				OnLevelUpCostume(p_data[0] as Costume);
			}
			break;
			case "lobby.vip.button@click" :
			{
				// Opens the VIP panel over the background wall, drawn for the user's current VIP
				// level.
				app.view.BackgroundWall.gameObject.SetActive(true);
				app.view.vipPanelView.gameObject.SetActive(true);
				app.view.vipPanelView.UpdateVipPanel(User.Instance.VipLevel);
			}
			break;
			case "lobby.vip.exitbutton@click" :
			{
				app.view.BackgroundWall.gameObject.SetActive(false);
				app.view.vipPanelView.gameObject.SetActive(false);
			}
			break;
			case "lobby.vip.reward.daily@click" :
			{
				OnVipDailyReward((int)p_data[0]);
			}
			break;
			case "lobby.vip.point.buy@click":
			{
				// Closes all other panels before the shop opens; ShowShopPanel also calls
				// ReturnToMainLobby on its own.
				ReturnToMainLobby();
				ShowShopPanel();
			}
			break;
			case "lobby.vip.reward.rateup@click" :
			{
				OnVipRateUpRewards((int)p_data[0]);
			}
			break;
			case "lobby.inventory.button@click" :
			{
				ShowInventoryPanel();
			}
			break;
			case "lobby.inventory.toggle@change" :
			{
				app.view.InventoryView.OnPanelToggleChanged(p_target);
			}
			break;
			case "lobby.inventory.costume.element@click" :
			{
				app.view.InventoryView.EquipCostume((ulong)p_data[0]);
			}
			break;
			case "lobby.inventory.pet.element@click" :
			{
				// p_data[1] chooses between clearing and equipping the pet id in p_data[0].
				if ((bool)p_data[1])
				{
					app.view.InventoryView.ClearPet((ulong)p_data[0]);
				}
				else
				{
					app.view.InventoryView.EquipPet((ulong)p_data[0]);
				}
			}
			break;
			case "lobby.inventory.normal.element@click" :
			{
				// The method group becomes a System.Action so the item can refresh the inventory
				// after its click handling.
				System.Action productClickAction = app.view.InventoryView.UpdateView;
				Item item = GameData.Instance.GetItem((ulong)p_data[0]);
				item.ElementClick(productClickAction);
			}
			break;
			case "lobby.giftpanel.button@click" :
			{
				ShowGiftPanel();
			}
			break;
			case "lobby.shop.button@click" :
			{
				ShowShopPanel();
			}
			break;
			case "lobby.ads.button@click" :
			{
				ShowAdsPanel();
			}
			break;
			case "lobby.menu.button@click" :
			{
				ShowMenuPanel();
			}
			break;
			case "lobby.menu.exit.button@click" :
			{
				ShowMenuExit();
			}
			break;
			case "menu.attendance.button@click" :
			{
			}
			break;
			case "menu.coupon.button@click" :
			{
				app.view.menuPanelView.ShowSubMenuWindow("CouponWindow");
			}
			break;
			case "coupon.input.button@click":
			{
				// Opens the on-screen keyboard and copies its text into the coupon window's label
				// when typing ends. The label is found by a fixed hierarchy path that includes the
				// "(Clone)" suffix of the instantiated window. If any name on the path changes,
				// Find returns null and GetComponent throws.
				TouchScreenKeyboard touchScreenKeyboard = TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.Default, false, false, false);
				StartCoroutine(CopyKeyboardText(touchScreenKeyboard, app.view.transform.Find("UI Canvas/MainLobby/UIMenuPanel/SubWindow/CouponWindow(Clone)/Window/InputButton/Text").GetComponent<TextMeshProUGUI>()));
			}
			break;
			case "coupon.confirm.button@click" :
			{
				// Reads the label that CopyKeyboardText filled, using the same hierarchy path.
				string input = app.view.transform.Find("UI Canvas/MainLobby/UIMenuPanel/SubWindow/CouponWindow(Clone)/Window/InputButton/Text").GetComponent<TextMeshProUGUI>().text;
				print(input);
			}
			break;
			case "menu.post.button@click" :
			{
				app.view.menuPanelView.ShowSubMenuWindow("PostWindow");
			}
			break;
			case "post.recive.button@click":
			{
				print("우편 확인!");
			}
			break;
			case "post.toggle@change" :
			{
				app.view.PostView.ChangePostPanel(p_target);
			}
			break;
			case "menu.guide.button@click" :
			{
				app.view.menuPanelView.ShowSubMenuWindow("GuideWindow");
			}
			break;
			case "menu.ranking.button@click" : 
			{
				app.view.menuPanelView.ShowSubMenuWindow("RankWindow");
			}
			break;
			case "menu.story.button@click" :
			{
				app.view.menuPanelView.ShowSubMenuWindow("StoryWindow");
			}
			break;
			case "menu.creater.button@click" :
			{
				app.view.menuPanelView.ShowSubMenuWindow("CreatorsWindow");
			}
			break;
			case "menu.setting.button@click" :
			{
				app.view.menuPanelView.ShowSubMenuWindow("SettingWindow");
			}
			break;
			case "menu.notice.button@click" :
			{
				// true shows the notice even if the user chose to hide it for the day, because
				// here it was requested from the menu.
				StartCoroutine(ShowNotice(true));
			}
			break;
			case "settings.bgmvolume@change":
			{
				var sliderView = p_target as thelab.mvc.SliderView;
				// The slider value is scaled by 0.01 before it is saved and broadcast; for
				// example, 75 becomes 0.75.
				float bgmVolume = sliderView.slider.value * 0.01f;

				PlayerPrefs.SetFloat("BgmVolume", bgmVolume);
				Notify("option.volume.bgm@change", bgmVolume);
			}
			break;
			case "settings.sfxvolume@change" :
			{
				var sliderView = p_target as thelab.mvc.SliderView;
				float sfxVolume = sliderView.slider.value * 0.01f;

				PlayerPrefs.SetFloat("SfxVolume", sfxVolume);
				Notify("option.volume.sfx@change", sfxVolume);
			}
			break;
			case "settings.vibration@change":
			{
				// OnChangeSettingsToggle saves the choice and returns it, and the returned bool is
				// broadcast to listeners.
				Notify("option.vibration@change", OnChangeSettingsToggle(p_target as thelab.mvc.ToggleView, "Vibration"));
			}
			break;
			case "settings.push@change":
			{
				Notify("option.push@change", OnChangeSettingsToggle(p_target as thelab.mvc.ToggleView, "PushNotification"));
			}
			break;
			case "settings.preventsleep@change":
			{
				Notify("option.sleep@change", OnChangeSettingsToggle(p_target as thelab.mvc.ToggleView, "PreventSleep"));
			}
			break;
			case "settings.environment@change" :
			{
				var toggleView = p_target as thelab.mvc.ToggleView;
				// Only the toggle being switched on acts. Events from a toggle turning off are
				// ignored, so one switch produces one broadcast.
				if (true == toggleView.toggle.isOn)
				{
					Notify("option.environment@change", OnChangeEnvironmentToggle(p_target as thelab.mvc.ToggleView));
				}
			}
			break;
			case "settings.googleplay@click" :
			{
				// The settings view is taken from the sub window currently shown. The message
				// depends on whether the current login is a guest. The first button runs the
				// login, and the second has a null action, so it only closes the window.
				var settingsView = app.view.menuPanelView.SubWindowChild.GetComponent<UIMainLobbyMenuSettingsView>();
				string systemMessage =
					(GameData.CurrentLoginMode != GameData.LoginMode.Guest) ?
					OMTUtility.GetGameString(105000214ul) :
					OMTUtility.GetGameString(105000199ul);
				UIAlertWindow.Show(OMTUtility.GetGameString(105000198ul), systemMessage, new string[] { GameData.StringsWithoutAssetBundle[1900030014], GameData.StringsWithoutAssetBundle[1900030015] }, new UnityAction[] { settingsView.OnGooglePlayLogin, null });
			}
			break;
			case "settings.facebook@click" :
			{
				// Same pattern as the Google Play case, except the first button starts the
				// Facebook login.
				var settingsView = app.view.menuPanelView.SubWindowChild.GetComponent<UIMainLobbyMenuSettingsView>();
				string systemMessage =
					(GameData.CurrentLoginMode != GameData.LoginMode.Guest) ?
					OMTUtility.GetGameString(105000215ul) :
					OMTUtility.GetGameString(105000213ul);
				UIAlertWindow.Show(OMTUtility.GetGameString(105000212ul), systemMessage, new string[] { GameData.StringsWithoutAssetBundle[1900030014], GameData.StringsWithoutAssetBundle[1900030015] }, new UnityAction[] { settingsView.StartFacebookLogin, null });
			}
			break;
			case "lobby.personalagit.button@click" :
			{
				ShowAgitPanel();
			}
			break;
			case "lobby.personalagit.exit.button@click" :
			{
				HideAgitPanel();
			}
			break;
			case "lobby.alert.update":
			{
				app.view.OnAlertUpdate();
			}
			break;
			case "lobby.loadingPanel@show" :
			{
				app.view.ShowLoadingPanel();
			}
			break;
			case "lobby.loadingPanel@hide" :
			{
				app.view.HideLoadingPanel();
			}
			break;
		}
	}

	/// <summary>
	/// Redraws everything that shows user values. The HUD is always redrawn and the alert delegate
	/// runs when anything is subscribed. The inventory and shop are rebuilt only while active in
	/// the hierarchy, so hidden panels are skipped.
	/// </summary>
	public override void UpdateUI()
	{
		app.view.HUDView.UpdateHud();

		// OnAlertUpdate is a delegate that may have no subscribers; calling it while null would
		// throw.
		if (app.view.OnAlertUpdate != null)
		{
			app.view.OnAlertUpdate();
		}

		if (true == app.view.InventoryView.gameObject.activeInHierarchy)
		{
			app.view.InventoryView.UpdateView();
		}

		if (true == app.view.ShopPanel.gameObject.activeInHierarchy)
		{
			app.view.ShopPanel.UpdateShopPanel();
		}

		VipButtonUpdate();
	}

	/// <summary>
	/// Shows the pet lobby as the only overlay. The background wall covers the lobby, the other
	/// panels are deactivated, and the pet lobby's selection is cleared before the UI redraw.
	/// </summary>
	public void ShowPetLobby()
	{
		app.view.BackgroundWall.gameObject.SetActive(true);
		app.view.missionPanelView.gameObject.SetActive(false);
		app.view.albumLobby.gameObject.SetActive(false);
		app.view.petLobby.gameObject.SetActive(true);
		app.view.InventoryView.gameObject.SetActive(false);

		app.view.petLobby.ClearPetLobby();
		// The agit stays active behind the overlay, but its buttons are hidden while the pet lobby
		// is open.
		app.view.AgitView.SetButtonActive(false);

		UpdateUI();
	}

	/// <summary>
	/// Same pattern as ShowPetLobby for the album, clearing the costume selection instead.
	/// </summary>
	public void ShowAlbumLobby()
	{
		app.view.BackgroundWall.gameObject.SetActive(true);
		app.view.missionPanelView.gameObject.SetActive(false);
		app.view.petLobby.gameObject.SetActive(false);
		app.view.InventoryView.gameObject.SetActive(false);
		app.view.albumLobby.gameObject.SetActive(true);

		app.view.albumLobby.ClearCostumeLobby();
		app.view.AgitView.SetButtonActive(false);

		UpdateUI();
	}

	/// <summary>
	/// Hides every overlay panel. When returnToAgit is true and the agit is already active, the
	/// agit stays open with its buttons and pet animators restored. Otherwise the agit and the
	/// background wall are hidden too, leaving the bare lobby.
	/// </summary>
	public void ReturnToMainLobby(bool returnToAgit = false)
	{
		app.view.missionPanelView.gameObject.SetActive(false);
		app.view.vipPanelView.gameObject.SetActive(false);
		app.view.petLobby.gameObject.SetActive(false);
		app.view.InventoryView.gameObject.SetActive(false);
		app.view.albumLobby.gameObject.SetActive(false);
		app.view.GiftPanel.gameObject.SetActive(false);
		app.view.ShopPanel.gameObject.SetActive(false);
		app.view.AdsPanel.gameObject.SetActive(false);

		// Either condition failing takes the bare-lobby path; for example, the back button with
		// the agit closed still hides the wall.
		if (false == returnToAgit || false == app.view.AgitView.gameObject.activeSelf)
		{
			app.view.AgitView.gameObject.SetActive(false);
			app.view.BackgroundWall.gameObject.SetActive(false);
		}
		else
		{
			app.view.AgitView.SetButtonActive(true);
			app.view.AgitView.SetEquippedPetAnimators();
		}

		UpdateUI();
	}

	/// <summary>
	/// Closes only the album, pet lobby and inventory, and restores the agit. It leaves the
	/// background wall active and does not call UpdateUI.
	/// </summary>
	public void ReturnToAgit()
	{
		app.view.albumLobby.gameObject.SetActive(false);
		app.view.petLobby.gameObject.SetActive(false);
		app.view.InventoryView.gameObject.SetActive(false);

		app.view.AgitView.SetButtonActive(true);
		app.view.AgitView.SetEquippedPetAnimators();
	}

	/// <summary>
	/// Thin wrappers that forward to OMTUtility.ShowAlertWindow. One overload takes yes and no
	/// actions, the other a single close action.
	/// </summary>
	public void ShowConfirmWindow(string title, string content, UnityAction yesAction, UnityAction noAction)
	{
		OMTUtility.ShowAlertWindow(title, content, yesAction, noAction);
	}

	public void ShowConfirmWindow(string title, string content, UnityAction closeAction)
	{
		OMTUtility.ShowAlertWindow(title, content, closeAction);
	}

	/// <summary>
	/// Shows a confirmation in which yes runs EnterMainGameMode and no has a null action, so it
	/// only closes.
	/// </summary>
	public void ShowEnterEndlessConfirm()
	{
		ShowConfirmWindow(
			OMTUtility.GetGameStringFormat(105000019ul, OMTUtility.GetGameString(105000011ul)),
			OMTUtility.GetGameStringFormat(105000020ul, OMTUtility.GetGameString(105000011ul)),
			EnterMainGameMode,
			null);
	}

	void EnterMainGameMode()
	{
		// Does nothing when MainGameMode is already the active scene, so it is never loaded twice.
		if (SceneManager.GetActiveScene().name == "MainGameMode")
		{
			return;
		}

		LoadingManager.LoadSceneWithLoading("MainGameMode");
	}

	/// <summary>
	/// Shows the mission panel over the background wall and hides the pet lobby and album. It does
	/// not call UpdateUI.
	/// </summary>
	public void ShowMissionPanel()
	{
		app.view.missionPanelView.gameObject.SetActive(true);
		app.view.BackgroundWall.gameObject.SetActive(true);
		app.view.petLobby.gameObject.SetActive(false);
		app.view.albumLobby.gameObject.SetActive(false);
	}

	public void HideMissionPanel()
	{
		app.view.missionPanelView.gameObject.SetActive(false);
		app.view.BackgroundWall.gameObject.SetActive(false);

		app.view.missionPanelView.gameObject.SetActive(false);
		app.view.petLobby.gameObject.SetActive(false);
		app.view.albumLobby.gameObject.SetActive(false);
	}

	/// <summary>
	/// Toggle changes fire for both the toggle turning on and the one turning off. Only the one
	/// turning on switches the panel, chosen by its object name; an unknown name does nothing.
	/// </summary>
	public void OnMissionToggleChanged(UnityEngine.Object target)
	{
		Toggle toggle = ((thelab.mvc.ToggleView)target).toggle;

		if (false == toggle.isOn)
		{
			return;
		}

		switch (target.name)
		{
			case "ToggleDaily" :
			{
				app.view.missionPanelView.ChangeMissionPanel(UIMainLobbyMissionPanelView.MissionPanelType.Daily);
			}
			break;
			case "ToggleWeekly" :
			{
				app.view.missionPanelView.ChangeMissionPanel(UIMainLobbyMissionPanelView.MissionPanelType.Weekly);
			}
			break;
			case "ToggleMonthly" :
			{
				app.view.missionPanelView.ChangeMissionPanel(UIMainLobbyMissionPanelView.MissionPanelType.Monthly);
			}
			break;
			case "ToggleTutorial" :
			{
				app.view.missionPanelView.ChangeMissionPanel(UIMainLobbyMissionPanelView.MissionPanelType.Tutorial);
			}
			break;
		}
	}

	/// <summary>
	/// Routes a growth element click by its event type. Link and Reward go to the mission helpers,
	/// and Complete does nothing. LevelUp and Buy act only for Stat elements whose stat exists; the
	/// other element types are no-ops.
	/// </summary>
	public void OnRequireSlotClick(UIMainLobbyGrowthElement element, UIMainLobbyGrowthElement.EventType eventType, UIMainLobbyGrowthElement.RequireType requireType)
	{
		print("OnRequireSlotClick :: " + element.name + " :: " + eventType + " :: " + element.Type);

		switch (eventType)
		{
			case UIMainLobbyGrowthElement.EventType.Link:
			{
				LinkMission(element);
			}
			break;
			case UIMainLobbyGrowthElement.EventType.Complete:
			{
			}
			break;
			case UIMainLobbyGrowthElement.EventType.Reward:
			{
				RewardMission(element);
			}
			break;
			case UIMainLobbyGrowthElement.EventType.LevelUp:
			{
				switch (element.Type)
				{
					case UIMainLobbyGrowthElement.ElementType.Quest: break;
					case UIMainLobbyGrowthElement.ElementType.Weapon: break;
					case UIMainLobbyGrowthElement.ElementType.Pet: break;
					case UIMainLobbyGrowthElement.ElementType.Stat:
					{
						var stat = GameData.Instance.GetStat(element.ElementId);
						if (stat == null) { return; }

						LevelUpStat(element, stat);
					}
					break;
				}
			}
			break;
			case UIMainLobbyGrowthElement.EventType.Buy:
			{
				switch (element.Type)
				{
					case UIMainLobbyGrowthElement.ElementType.Quest: break;
					case UIMainLobbyGrowthElement.ElementType.Weapon: break;
					case UIMainLobbyGrowthElement.ElementType.Pet: break;
					case UIMainLobbyGrowthElement.ElementType.Stat:
					{
						var stat = GameData.Instance.GetStat(element.ElementId);
						if (stat == null) { return; }

						BuyStat(element, stat);
					}
					break;
				}
			}
			break;
		}
	}

	/// <summary>
	/// First purchase of a stat. It proceeds only at level 0 and when CanBuy holds. Cost is
	/// subtracted from the currency that matches costType, with all three Exp variants drawing on
	/// Exp; any other cost type deducts nothing. The stat is then set to level 1 and the enclosing
	/// stat panel redrawn.
	/// </summary>
	public void BuyStat(UIMainLobbyGrowthElement element, Stat stat)
	{ 
		if (stat.Level > 0)
		{
			return;
		}

		if (false == stat.CanBuy)
		{
			return;
		}

		switch (stat.costType)
		{
			case Stat.CostType.Exp:
			case Stat.CostType.ExpPowTwo:
			case Stat.CostType.ExpPowFour:
			{
				// expType
				User.Instance.Exp = User.Instance.Exp - stat.Cost;
			}
			break;
			case Stat.CostType.Gem:
			{
				// cost is gem
				User.Instance.Gem = User.Instance.Gem - stat.Cost;
			}
			break;
			case Stat.CostType.Relic:
			{
				// cost is relic
				User.Instance.Relic = User.Instance.Relic - stat.Cost;
			}
			break;
		}

		User.Instance.SetStatLevel(stat.Id, 1);
		// GetComponentInParent requires the element to sit under a UIMainLobbyStatPanelView;
		// otherwise the result is null and UpdatePanel throws.
		element.GetComponentInParent<UIMainLobbyStatPanelView>().UpdatePanel();
	}

	/// <summary>
	/// Raises an owned stat by one level. It needs level 1 or higher, CanBuy and a level below
	/// LevelLimit. For example, Level 4 with LevelLimit 5 rises to 5, and at Level 5 the limit
	/// check returns. Currency is deducted the same way as in BuyStat.
	/// </summary>
	public void LevelUpStat(UIMainLobbyGrowthElement element, Stat stat)
	{
		if (stat.Level <= 0)
		{
			return;
		}

		if (false == stat.CanBuy)
		{
			return;
		}

		if (false == (stat.Level < stat.LevelLimit))
		{
			//max level
			return;
		}

		switch (stat.costType)
		{
			case Stat.CostType.Exp:
			case Stat.CostType.ExpPowTwo :
			case Stat.CostType.ExpPowFour:
			{
				// expType
				User.Instance.Exp = User.Instance.Exp - stat.Cost;
			}
			break;
			case Stat.CostType.Gem :
			{
				// cost is gem
				User.Instance.Gem = User.Instance.Gem - stat.Cost;
			}
			break;
			case Stat.CostType.Relic :
			{
				// cost is relic
				User.Instance.Relic = User.Instance.Relic - stat.Cost;
			}
			break;
		}

		// stat.Cost was read above, before the level changed, so the price charged is the one
		// reported at the current level.
		User.Instance.SetStatLevel(stat.Id, stat.Level + 1);
		element.GetComponentInParent<UIMainLobbyStatPanelView>().UpdatePanel();
	}

	/// <summary>
	/// Sends the user to where the mission can be done. An Endless status asks to enter the game
	/// mode, and a GiftBox status closes the missions and opens the gift panel. Null and any other
	/// status do nothing. GetMission is assumed to return a mission here.
	/// </summary>
	void LinkMission(UIMainLobbyGrowthElement element)
	{
		IMission mission = null;
		mission = GameData.Instance.GetMission(element.ElementId);

		switch (mission.GetExecutionStatus())
		{
			case ExecutionStatus.Null:
			{
				return;
			}
			case ExecutionStatus.Endless:
			{
				ShowEnterEndlessConfirm();
			}
			break;
			case ExecutionStatus.GiftBox:
			{
				HideMissionPanel();
				ShowGiftPanel();
			}
			break;
		}
	}

	/// <summary>
	/// Grants the mission reward locally, reports it to the server with an empty callback, and
	/// redraws the mission panel. It then builds an icon and a message for the completion panel.
	/// </summary>
	void RewardMission(UIMainLobbyGrowthElement element)
	{
		IMission mission = null;
		mission = GameData.Instance.GetMission(element.ElementId);
		mission.MissionReward();

		AwsManager.Instance.InvokeLambda("OnRewardMission", string.Format("{{\"AccountId\":\"{0}\", \"Id\":\"{1}\"}}", AwsManager.Instance.UserID, element.ElementId.ToString("0000000000")), () => { return; });
		app.view.missionPanelView.UpdatePanel();

		string info = string.Empty;

		Sprite rewardSprite = null;
		double rewardAmount = 0;

		// Daily, weekly and monthly missions compute their reward through GetReward; any other
		// mission uses its RewardAmount as it stands.
		if (mission is DailyMission)
		{
			rewardAmount = (mission as DailyMission).GetReward();
		}
		else if (mission is WeeklyMission)
		{
			rewardAmount = (mission as WeeklyMission).GetReward();
		}
		else if (mission is MonthlyMission)
		{
			rewardAmount = (mission as MonthlyMission).GetReward();
		}
		else
		{
			rewardAmount = mission.RewardAmount;
		}

		switch (mission.RewardType)
		{
			case RewardType.Gem:
			{
				rewardSprite = CRAssetBundleManager.LoadAssetPreloaded<Sprite>("UI/Icon/icon_gem");
				info = OMTUtility.GetGameStringFormat(105000194ul, OMTUtility.GetGameString(100010075ul), rewardAmount);
			}
			break;
			case RewardType.Relic:
			{
				rewardSprite = CRAssetBundleManager.LoadAssetPreloaded<Sprite>("UI/Icon/icon_relic");
				// Relic amounts are floored for display; for example, 12.7 shows as 12.
				info = OMTUtility.GetGameStringFormat(105000194ul, OMTUtility.GetGameString(100010037ul), Math.Floor(rewardAmount));
			}
			break;
			case RewardType.Pet:
			{
				// For pet rewards the icon is named by the ten-digit RewardAmount, and
				// rewardAmount cast to ulong serves as the pet id for the name lookup.
				rewardSprite = LorsaRio.AssetBundles.CRAssetBundleManager.LoadAssetPreloaded<Sprite>(
					"UI/Icon/" + mission.RewardAmount.ToString("D10"));
				var pet = app.model.GameData.GetPet((ulong)rewardAmount);
				info = OMTUtility.GetGameStringFormat(105000195ul, pet.name);
			}
			break;
			case RewardType.ForceMetal:
			{
				rewardSprite = LorsaRio.AssetBundles.CRAssetBundleManager.LoadAssetPreloaded<Sprite>(
					"UI/Icon/1600000002");
				info = OMTUtility.GetGameStringFormat(105000194ul, app.model.GameData.GetItem(1600000002).Name, rewardAmount);
			}
			break;
			case RewardType.InchantForceMetal:
			{
				rewardSprite = LorsaRio.AssetBundles.CRAssetBundleManager.LoadAssetPreloaded<Sprite>(
					"UI/Icon/1600000003");
				info = OMTUtility.GetGameStringFormat(105000194ul, app.model.GameData.GetItem(1600000003).Name, rewardAmount);
			}
			break;
			case RewardType.GraetFoceMetal:
			{
				rewardSprite = LorsaRio.AssetBundles.CRAssetBundleManager.LoadAssetPreloaded<Sprite>(
					"UI/Icon/1600000004");
				info = OMTUtility.GetGameStringFormat(105000194ul, app.model.GameData.GetItem(1600000004).Name, rewardAmount);
			}
			break;
		}

		print(mission.RewardType + " :: " + mission.RewardAmount + " :: " + rewardAmount + " :: " + info);

		// If RewardType matched no case, the panel receives a null sprite and empty text.
		app.view.missionPanelView.completeInfoPanel.ShowPanel(rewardSprite, info);
	}

	/// <summary>
	/// CanLevelup also serves as the buy check. When it fails, pet-coin pets get a plain alert, and
	/// other pets get an alert whose action opens the shop. Otherwise a loading panel covers the UI
	/// until the server replies.
	/// </summary>
	void OnBuyPet(Pet pet)
	{
		if (false == pet.CanLevelup)
		{
			switch(pet.costType)
			{
				case Pet.CostType.PetCoin:
				{
					OMTUtility.ShowAlertWindow(string.Empty, OMTUtility.GetGameString(105000217ul), null);
				}
				break;
				default:
				{
					OMTUtility.ShowAlertWindow(string.Empty, OMTUtility.GetGameString(105000169ul), PaymentPopUp);
				}
				break;
			}

			return;
		}

		Notify("lobby.loadingPanel@show");

		AwsManager.Instance.InvokeLambda("CreateUserPet",
		string.Format("{{\"AccountId\":\"{0}\", \"Id\":\"{1}\"}}", AwsManager.Instance.UserID, pet.petId.ToString("0000000000")),
		(response) =>
		{
			Notify("lobby.loadingPanel@hide");

			// Only the reply "1" deducts the gem or pet-coin cost and sets level 1; any other
			// reply shows a failure alert. Both paths then refresh the pet panel and the UI.
			switch (response)
			{
				case "1":
				{
					if (pet.costType == Pet.CostType.Gem)
					{
						User.Instance.Gem -= pet.Cost;
					}
					else if (pet.costType == Pet.CostType.PetCoin)
					{
						User.Instance.SubQuantityOfItem(Item.PetCoinId, (int)pet.Cost);
					}

					User.Instance.SetPetLevel(pet.petId, 1);
					OMTUtility.ShowAlertWindow(string.Empty, OMTUtility.GetGameString(105000170ul));
				}
				break;
				default:
				{
					OMTUtility.ShowAlertWindow(string.Empty, OMTUtility.GetGameString(105000201ul));
				}
				break;
			}

			app.view.petLobby.UpdatePanel();
			UpdateUI();
		});
	}

	/// <summary>
	/// Same flow as OnBuyPet, but the server function is LevelupUserPet and success sets the level
	/// to the current level plus one.
	/// </summary>
	void OnLevelUpPet(Pet pet)
	{
		if (false == pet.CanLevelup)
		{
			switch (pet.costType)
			{
				case Pet.CostType.PetCoin:
					{
						OMTUtility.ShowAlertWindow(string.Empty, OMTUtility.GetGameString(105000217ul), null, null);
					}
					break;
				default:
					{
						OMTUtility.ShowAlertWindow(string.Empty, OMTUtility.GetGameString(105000169ul), PaymentPopUp);
					}
					break;
			}

			return;
		}

		Notify("lobby.loadingPanel@show");

		AwsManager.Instance.InvokeLambda("LevelupUserPet",
		string.Format("{{\"AccountId\":\"{0}\", \"Id\":\"{1}\"}}", AwsManager.Instance.UserID, pet.petId.ToString("0000000000")),
		(response) =>
		{
			Notify("lobby.loadingPanel@hide");

			switch (response)
			{
				case "1":
					{
						if (pet.costType == Pet.CostType.Gem)
						{
							User.Instance.Gem -= pet.Cost;
						}
						else if (pet.costType == Pet.CostType.PetCoin)
						{
							User.Instance.SubQuantityOfItem(Item.PetCoinId, (int)pet.Cost);
						}

						User.Instance.SetPetLevel(pet.petId, pet.Level + 1);
						OMTUtility.ShowAlertWindow(string.Empty, OMTUtility.GetGameString(105000171ul));
					}
					break;
				default:
					{
						OMTUtility.ShowAlertWindow(string.Empty, OMTUtility.GetGameString(105000201ul));
					}
					break;
			}

			app.view.petLobby.UpdatePanel();
			UpdateUI();
		});
	}

	/// <summary>
	/// The costume slot comes from the first two digits of the zero-padded id. For example,
	/// 1300000005 starts with "13" and fills slot 0, and 800000001 pads to "0800000001" and fills
	/// slot 1. Any other prefix keeps the default slot 0.
	/// </summary>
	public void EquipCostume(ulong id)
	{
		int typeIndex = 0;

		switch (id.ToString("0000000000").Substring(0, 2))
		{
			case "08":
				typeIndex = 1;
				break;
			case "11":
				typeIndex = 3;
				break;
			case "12":
				typeIndex = 2;
				break;
			case "13":
				typeIndex = 0;
				break;
		}

		// The server call's callback is empty. The local slot is written right after it is sent,
		// and the character, album and inventory views are redrawn from that local state.
		AwsManager.Instance.InvokeLambda("EquipWithCostume", string.Format("{{\"AccountId\":\"{0}\", \"Id\":\"{1}\"}}", AwsManager.Instance.UserID, id.ToString("0000000000")), () => { return; });
		User.Instance.EquippedCostumeIds[typeIndex] = id;

		app.view.characterSelectView.UpdateCurrentPage();
		app.view.albumLobby.UpdatePanel();
		app.view.InventoryView.UpdateView();
	}

	/// <summary>
	/// Levels up an owned costume; a costume the user does not own returns at once. Time.timeScale
	/// is set to 0 and a loading panel is shown until the callback restores both. The replies "-1",
	/// "-2" and "-3" map to alerts. Any other non-empty reply is JSON applied to userCostume, and
	/// an empty reply counts as a failure.
	/// </summary>
	void OnLevelUpCostume(Costume costume)
	{
		var userCostume = User.Instance.GetUserCostume(costume.Id);

		if (null == userCostume)
		{
			return;
		}

		// Read before the request, so the gem decision below reflects the state at the time of the
		// click.
		bool extraQuantityMode = (userCostume.extraQuantity > 0);

		app.view.ShowLoadingPanel();
		Time.timeScale = 0;

		AwsManager.Instance.InvokeLambda("LevelupUserCostume",
			string.Format("{{\"AccountId\":\"{0}\", \"Id\":\"{1}\"}}", AwsManager.Instance.UserID, costume.Id.ToString("0000000000")),
			(string result) =>
			{
				app.view.HideLoadingPanel();
				Time.timeScale = 1;

				if (false == string.IsNullOrEmpty(result))
				{
					switch (result)
					{
						case "-1":
						{
							OMTUtility.ShowAlertWindow(string.Empty, OMTUtility.GetGameString(105000201ul), null, null);
						}
						break;
						case "-2":
						{
							OMTUtility.ShowAlertWindow(string.Empty, OMTUtility.GetGameString(105000169ul), PaymentPopUp);
						}
						break;
						case "-3":
						{
							OMTUtility.ShowAlertWindow(string.Empty, OMTUtility.GetGameString(105000202ul));
						}
						break;
						default:
						{
							if (userCostume.UpdateFromLambdaJson(result))
							{
								// With extraQuantity above zero, no gems are taken locally.
								// Otherwise costume.Price is deducted, or the shop prompt is shown
								// when the user's gems fall short.
								if (false == extraQuantityMode)
								{
									if (User.Instance.Gem < costume.Price)
									{
										OMTUtility.ShowAlertWindow(string.Empty, OMTUtility.GetGameString(105000169ul), PaymentPopUp);
										return;
									}
									else
									{
										User.Instance.Gem -= costume.Price;
									}
								}

								OMTUtility.ShowAlertWindow(string.Empty, OMTUtility.GetGameString(105000171ul));
								app.view.albumLobby.UpdatePanel();
							}
							else
							{
								OMTUtility.ShowAlertWindow(string.Empty, OMTUtility.GetGameString(105000201ul), null, null);
							}
						}
						break;
					}
				}
				else
				{
					OMTUtility.ShowAlertWindow(string.Empty, OMTUtility.GetGameString(105000201ul), null, null);
				}
			});
	}

	/// <summary>
	/// Used as the alert action whenever currency is short. It closes the panels, opens the shop
	/// and refreshes the VIP button.
	/// </summary>
	void PaymentPopUp()
	{
		ReturnToMainLobby();
		ShowShopPanel();
		VipButtonUpdate();
	}

	void ShowMenuPanel()
	{
		app.view.BackgroundWall.gameObject.SetActive(true);
		app.view.menuPanelView.gameObject.SetActive(true);
	}

	void ShowMenuExit()
	{
		app.view.menuPanelView.OnClickBackButton();
	}

	/// <summary>
	/// Each setting has an On toggle and an Off toggle, told apart by object name. Only the toggle
	/// turning on writes PlayerPrefs, storing 1 or 0. A toggle turning off, or a name with neither
	/// word, returns false and saves nothing. For example, "VibrationOn" switched on saves 1 and
	/// returns true.
	/// </summary>
	bool OnChangeSettingsToggle(thelab.mvc.ToggleView toggleView, string prefsKey)
	{
		bool on;
		if (toggleView.name.Contains("On") && toggleView.toggle.isOn)
		{
			PlayerPrefs.SetInt(prefsKey, 1);
			on = true;
		}
		else if (toggleView.name.Contains("Off") && toggleView.toggle.isOn)
		{
			PlayerPrefs.SetInt(prefsKey, 0);
			on = false;
		}
		else
		{
			on = false;
		}

		return on;
	}

	EnvironmentEffectSelector.GameEnvironmentState OnChangeEnvironmentToggle(thelab.mvc.ToggleView toggleView)
	{
		// The toggle's sibling index is cast to the environment enum, so the toggles must be
		// ordered like the enum; the third child gives value 2.
		int index = toggleView.transform.GetSiblingIndex();
		return EnvironmentEffectSelector.SetEnvironment((EnvironmentEffectSelector.GameEnvironmentState)index, true);
	}

	/// <summary>
	/// A null reward means nothing was received, and then no message or mission count is produced.
	/// Otherwise the message names the reward, either a special type or the item's name, followed
	/// by its quantity. The Attendance mission count goes up by one.
	/// </summary>
	public void ReceiveAttendanceReward(int index)
	{
		var reward = app.model.User.ReceiveAttendanceReward(index);

		if (null != reward)
		{
			StringBuilder systemMessageBuilder = new StringBuilder();

			if (reward.itemPackage.ItemType != ItemPackage.SpecialItemType.NormalItem)
			{
				switch (reward.itemPackage.ItemType)
				{
					case ItemPackage.SpecialItemType.Exp:
					{
						systemMessageBuilder.Append(OMTUtility.GetGameString(100010003ul));
					}
					break;
					case ItemPackage.SpecialItemType.Gem:
					{
						systemMessageBuilder.Append(OMTUtility.GetGameString(100010005ul));
					}
					break;
					case ItemPackage.SpecialItemType.Relic:
					{
						systemMessageBuilder.Append(OMTUtility.GetGameString(100010037ul));
					}
					break;
					case ItemPackage.SpecialItemType.VipLevel:
					{
						systemMessageBuilder.Append(OMTUtility.GetGameString(100010039ul));
					}
					break;
					case ItemPackage.SpecialItemType.Ship:
					{
						systemMessageBuilder.Append("배");
					}
					break;
				}

				systemMessageBuilder.AppendLine(" " + OMTUtility.GetGameStringFormat(100010038ul, reward.itemPackage.quantity));
			}
			else
			{
				systemMessageBuilder.Append(app.model.GameData.GetItem(reward.itemPackage.itemId).Name);
				systemMessageBuilder.AppendLine(" " + OMTUtility.GetGameStringFormat(100010038ul, reward.itemPackage.quantity));
			}

			GameData.Instance.AddMissionCount(MissionType.Attendance, 1);

			systemMessageBuilder.Append(OMTUtility.GetGameString(105000181ul));

			OMTUtility.ShowAlertWindow(
				OMTUtility.GetGameString(105000004ul),
				systemMessageBuilder.ToString());
		}
	}

	/// <summary>
	/// VIP level 0 leaves the button text empty; higher levels show the number.
	/// </summary>
	public void VipButtonUpdate()
	{
		string vipButtonText = string.Empty;
		if (User.Instance.VipLevel > 0)
		{
			vipButtonText = User.Instance.VipLevel.ToString();
		}
		app.view.VipButtonText.text = vipButtonText;
	}

	/// <summary>
	/// Grants the one-time reward for a VIP level, tracked in IsVipRateUpRewards. LevelUpReward key
	/// 0 adds gems, key 1 adds relics and key 2 adds ship items. The server is called before the
	/// local grant, with an empty callback.
	/// </summary>
	void OnVipRateUpRewards(int rate)
	{
		if (User.Instance.IsVipRateUpRewards[rate])
		{
			return;
		}

		AwsManager.Instance.InvokeLambda("OnVipRankUpReward", string.Format("{{\"AccountId\":\"{0}\", \"Level\":\"{1}\"}}", AwsManager.Instance.UserID, rate), () => { return; });
		var vipInfo = GameData.Instance.VipInfos[rate];
		if (vipInfo.LevelUpReward.ContainsKey(0))
		{
			User.Instance.Gem += vipInfo.LevelUpReward[0];
		}
		if (vipInfo.LevelUpReward.ContainsKey(1))
		{
			User.Instance.Relic += vipInfo.LevelUpReward[1];
		}
		if (vipInfo.LevelUpReward.ContainsKey(2))
		{
			ulong myShipId = 1400000001;
			// Integer division sets the ship grade. Rates 0 to 5 keep 1400000001 (grade -1 or 0),
			// 6 to 8 give 1400000002, and 9 to 11 give 1400000003.
			var grade = (rate / 3) - 1;
			if (0 <= grade)
			{
				myShipId += (ulong)grade;
			}
			User.Instance.AddQuantityOfItem(myShipId, (int)vipInfo.LevelUpReward[2]);
		}

		User.Instance.IsVipRateUpRewards[rate] = true;
		app.view.vipPanelView.UpdateVipPanel(rate);
	}

	/// <summary>
	/// Grants the daily VIP ship reward once, guarded by IsVipDailyReward. The ship id depends on
	/// the level passed in: below 5, 5 to 8, or 9 and above. The quantity comes from that level's
	/// DailyReward, while the panel is redrawn for the user's stored VIP level.
	/// </summary>
	void OnVipDailyReward(int vipLevel)
	{
		if (User.Instance.IsVipDailyReward)
		{
			return;
		}

		ulong myShipId = 0;
		if (vipLevel < 5)
		{
			myShipId = 1400000005;
		}
		else if (vipLevel < 9)
		{
			myShipId = 1400000006;
		}
		else
		{
			myShipId = 1400000007;
		}

		User.Instance.AddQuantityOfItem(myShipId, GameData.Instance.VipInfos[vipLevel].DailyReward);
		User.Instance.IsVipDailyReward = true;
		app.view.vipPanelView.UpdateVipPanel(User.Instance.VipLevel);

		// The server is told after the local grant, using the same ship id and quantity, and its
		// reply is ignored.
		AwsManager.Instance.InvokeLambda("OnVipDailyReward", string.Format("{{\"AccountId\":\"{0}\", \"Id\":\"{1}\", \"Quantity\":\"{2}\"}}", AwsManager.Instance.UserID, myShipId, GameData.Instance.VipInfos[vipLevel].DailyReward), () => { return; });
	}

	/// <summary>
	/// Same overlay pattern as ShowPetLobby, with the inventory as the visible panel and the agit
	/// buttons hidden.
	/// </summary>
	public void ShowInventoryPanel()
	{
		app.view.BackgroundWall.gameObject.SetActive(true);
		app.view.missionPanelView.gameObject.SetActive(false);
		app.view.albumLobby.gameObject.SetActive(false);
		app.view.petLobby.gameObject.SetActive(false);
		app.view.InventoryView.gameObject.SetActive(true);

		app.view.AgitView.SetButtonActive(false);

		UpdateUI();
	}

	/// <summary>
	/// Opens the agit as the main overlay. Environment effects are turned off while it is shown,
	/// and the other panels are closed before the agit's buttons and pet animators are set up.
	/// </summary>
	private void ShowAgitPanel()
	{
		app.view.EnvironmentEffectTransform.gameObject.SetActive(false);
		app.view.BackgroundWall.gameObject.SetActive(true);
		app.view.missionPanelView.gameObject.SetActive(false);
		app.view.albumLobby.gameObject.SetActive(false);
		app.view.petLobby.gameObject.SetActive(false);
		app.view.InventoryView.gameObject.SetActive(false);

		app.view.AgitView.gameObject.SetActive(true);
		app.view.AgitView.SetButtonActive(true);
		app.view.AgitView.SetEquippedPetAnimators();

		UpdateUI();
	}

	/// <summary>
	/// Undoes ShowAgitPanel by restoring environment effects and hiding the wall. It also closes
	/// the shop and gift panels, which may have been opened from inside the agit.
	/// </summary>
	private void HideAgitPanel()
	{
		app.view.EnvironmentEffectTransform.gameObject.SetActive(true);
		app.view.BackgroundWall.gameObject.SetActive(false);
		app.view.missionPanelView.gameObject.SetActive(false);
		app.view.albumLobby.gameObject.SetActive(false);
		app.view.petLobby.gameObject.SetActive(false);
		app.view.InventoryView.gameObject.SetActive(false);

		app.view.AgitView.gameObject.SetActive(false);
		app.view.ShopPanel.gameObject.SetActive(false);
		app.view.GiftPanel.gameObject.SetActive(false);

		UpdateUI();
	}

	/// <summary>
	/// Like HideAgitPanel, but it leaves the shop and gift panels in their current state.
	/// </summary>
	private void HideGuildAgitPanel()
	{
		app.view.EnvironmentEffectTransform.gameObject.SetActive(true);
		app.view.BackgroundWall.gameObject.SetActive(false);
		app.view.missionPanelView.gameObject.SetActive(false);
		app.view.albumLobby.gameObject.SetActive(false);
		app.view.petLobby.gameObject.SetActive(false);
		app.view.InventoryView.gameObject.SetActive(false);

		app.view.AgitView.gameObject.SetActive(false);
		UpdateUI();
	}

	/// <summary>
	/// Resets to the bare lobby and then shows the gift panel over the background wall.
	/// </summary>
	public void ShowGiftPanel()
	{
		ReturnToMainLobby();
		app.view.BackgroundWall.gameObject.SetActive(true);
		app.view.GiftPanel.gameObject.SetActive(true);
	}

	/// <summary>
	/// Opens a gift box of the given index once enough costume coins of that index are held. The
	/// coins are subtracted locally before the request, and the reply only decides whether a
	/// costume is added.
	/// </summary>
	public void ShowGiftBox(int index)
	{
		int currentAmount = 0;
		currentAmount = app.model.User.GetQuantityOfItem(Item.CostumeCoinIds[index]);

		if (currentAmount < GameData.GiftboxRequireCoins[index])
		{
			return;
		}

		app.model.User.SubQuantityOfItem(Item.CostumeCoinIds[index], GameData.GiftboxRequireCoins[index]);

		AwsManager.Instance.InvokeLambda("OpenGiftBox", string.Format("{{\"AccountId\":\"{0}\", \"Rarity\":\"{1}\"}}", AwsManager.Instance.UserID, index.ToString()), (r) =>
		{
			if (r == "-1")
			{
				UIAlertWindow.Show(string.Empty, OMTUtility.GetGameString(105000201ul));
			}
			else
			{
				// Strips the surrounding double quotes from the JSON string reply, so a reply of
				// "\"0012\"" parses to 12.
				string costumeIdText = Regex.Replace(r, "\"(.*)\\\"", "$1");
				ulong openedCostumeId = costumeIdText.ToUnsignedLong();

				app.model.User.AddUserCostume(openedCostumeId);

				app.view.GiftPanel.UpdatePanel();
				app.view.GiftPanel.ShowOpenEffect(openedCostumeId);
			}
		});
		// Runs right after the request is sent, so the panel shows the coin deduction before the
		// reply arrives.
		app.view.GiftPanel.UpdatePanel();
	}

	/// <summary>
	/// Resets to the bare lobby and opens the shop on page 0 each time.
	/// </summary>
	public void ShowShopPanel()
	{
		ReturnToMainLobby();
		app.view.BackgroundWall.gameObject.SetActive(true);
		app.view.ShopPanel.gameObject.SetActive(true);
		app.view.ShopPanel.ChangePage(0);
}

	/// <summary>
	/// PurchaseShopItem's result picks the alert. -1 shows a plain alert, while -2 and -3 offer the
	/// shop through PaymentPopUp; any other result shows nothing. The UI is refreshed in every
	/// case.
	/// </summary>
	public void OnPurchasedShopPackageItem(ulong id)
	{
		switch (app.PurchaseShopItem(id,app.view.IapView))
		{
			case -1 :
			{
				OMTUtility.ShowAlertWindow(OMTUtility.GetGameString(105000172ul), OMTUtility.GetGameString(105000175ul));
			}
			break;
			case -2 :
			{
				OMTUtility.ShowAlertWindow(OMTUtility.GetGameString(105000172ul), OMTUtility.GetGameString(105000175ul), PaymentPopUp);
			}
			break;
			case -3:
			{
				OMTUtility.ShowAlertWindow(OMTUtility.GetGameString(105000172ul), OMTUtility.GetGameString(105000218ul), PaymentPopUp);
			}
			break;
		}
		UpdateUI();
	}

	/// <summary>
	/// Resets to the bare lobby and then shows the ads panel over the background wall.
	/// </summary>
	public void ShowAdsPanel()
	{
		ReturnToMainLobby();
		app.view.BackgroundWall.gameObject.SetActive(true);
		app.view.AdsPanel.gameObject.SetActive(true);
	}
}
