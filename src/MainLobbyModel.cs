using System.Collections.Generic;
using thelab.mvc;
using UnityEngine;
using UnityEngine.Events;


/// <summary>
/// Lobby state. The static fields keep their values across scene loads, so they are used to pass
/// results back into the lobby.
/// </summary>
public class MainLobbyModel : GameModel<MainLobbyApplication>
{
	/// <summary>
	/// 마지막에 했던 스테이지의 이름
	/// </summary>
	public static string LastSceneName = "";

	/// <summary>
	/// 마지막에 플레이했던 스테이지의 획득한 경험치
	/// </summary>
	public static double LastSceneEarnedExp = 0.0;

	/// <summary>
	/// Set to true after the first-entry messages have been shown in MainLobbyView.Start, so they
	/// appear once per process.
	/// </summary>
	public static bool FirstEnter = false;


	/// <summary>
	/// Stack of back actions. A panel pushes one in OnEnable and pops it in OnDisable, so the top
	/// entry always belongs to the panel most recently opened.
	/// </summary>
	public System.Collections.Generic.Stack<UnityEngine.Events.UnityAction> ExitFunctionStack;


	public string NoticeContent { get; set; }

    /// <summary>
    /// 획득하지 않은 해당 레어도 의상 ID 리스트
    /// </summary>
    /// <param name="rarity"></param>
    /// <returns></returns>
    public List<ulong> GetNotOwnedCostumeList(Costume.RarityType rarity)
    {
        List<ulong> retValue = new List<ulong>();
        List<ulong> idList = app.model.GameData.CostumeIdList;
        for (int i = 0; i < idList.Count; ++i)
        {
            Costume costume = app.model.GameData.Costumes[idList[i]];
            // A level of 0 is what counts as not owned here.
            if (costume.Rarity == rarity && costume.Level == 0)
            {
                retValue.Add(costume.Id);
            }
        }
        return retValue;
    }

	private void Awake()
	{
		// Shares the stack held by GameData and clears it, so back actions left over from an
		// earlier scene cannot run in the lobby.
		ExitFunctionStack = global::GameData.Instance.ExitFunctionStack;
		ExitFunctionStack.Clear();
	}
}
