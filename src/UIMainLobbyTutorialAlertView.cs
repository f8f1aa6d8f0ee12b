using UnityEngine;
/// <summary>
/// 메인 로비 튜토리얼 알림 View
/// </summary>

public class UIMainLobbyTutorialAlertView : thelab.mvc.View<MainLobbyApplication>, IAlertUpdateHandler
{
    public TutorialView.TutorialEvent.Type Type;

    public bool IsAlertOn
    {
        get { return gameObject.activeSelf; }
        set { gameObject.SetActive(value); }
    }
    
    /// <summary>
    /// Unlike the other badges, this one does not subscribe to OnAlertUpdate, so it is only updated
    /// when it awakes.
    /// </summary>
    void Awake()
    {
        LoadComponents();
        
        UpdateAlert();
    }

    /// <summary>
    /// 활성화 여부 확인
    /// </summary>
    public void LoadComponents()
    {
    }

    /// <summary>
    /// 알림 업데이트
    /// </summary>
    public void UpdateAlert()
    {
        // Indexed by the Type enum value; the badge is on while that tutorial is not cleared.
        IsAlertOn = !User.Instance.IsTutorialClear[(int)Type];
    }
}
