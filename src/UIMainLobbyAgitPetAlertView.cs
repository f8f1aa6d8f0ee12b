using UnityEngine;

/// <summary>
/// 메인 로비 펫 알림 View
/// </summary>
public class UIMainLobbyAgitPetAlertView : thelab.mvc.View<MainLobbyApplication>, IAlertUpdateHandler
{
    /// <summary>
    /// The badge's visibility is its only state.
    /// </summary>
    public bool IsAlertOn
    {
        get { return gameObject.activeSelf; }
        set { gameObject.SetActive(value); }
    }

    void Awake()
    {
        app.view.OnAlertUpdate += UpdateAlert;
    }
    
    void OnDestroy()
    {
        app.view.OnAlertUpdate -= UpdateAlert;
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
        // The badge shows when pets have changed or any pet can level up.
        IsAlertOn = User.Instance.IsChangedUserPets() || 
                    User.Instance.IsCanLevelUpPets();
    }
}
