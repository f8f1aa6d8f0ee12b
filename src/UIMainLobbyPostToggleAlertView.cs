using UnityEngine;

/// <summary>
/// 메인 로비 우편 상단 버튼 알림 View
/// </summary>
public class UIMainLobbyPostToggleAlertView : thelab.mvc.View<MainLobbyApplication>, IAlertUpdateHandler
{
    /// <summary>
    /// Set in the inspector to choose which mail category this tab badge watches.
    /// </summary>
    public UserPost.Category Category;

    public bool IsAlertOn
    {
        get { return gameObject.activeSelf; }
        set { gameObject.SetActive(value); }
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
        IsAlertOn = false;
        
        // The badge is on while this category has anything unchecked.
        if (!User.Instance.IsCheckedUserPosts(Category))
        {
            IsAlertOn = true;
        }
    }

    void Awake()
    {
        // Updates once at once so the badge is right before the first alert event.
        UpdateAlert();
        
        app.view.OnAlertUpdate += UpdateAlert;
    }

    void OnDestroy()
    {
        app.view.OnAlertUpdate -= UpdateAlert;
    }
}
