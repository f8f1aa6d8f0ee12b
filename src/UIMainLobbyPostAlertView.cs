/*
 * Shows the post alert badge whenever either the normal or the guild post category has unchecked
 * posts. Awake evaluates the badge once and then follows the shared alert event until the object
 * is destroyed.
 */
using UnityEngine;

/// <summary>
/// 메인 로비 우편 알림 View
/// </summary>
public class UIMainLobbyPostAlertView : thelab.mvc.View<MainLobbyApplication>, IAlertUpdateHandler
{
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
        
        // Normal posts checked but guild posts unchecked still turns the badge on.
        if (!User.Instance.IsCheckedUserPosts(UserPost.Category.Normal) ||
            !User.Instance.IsCheckedUserPosts(UserPost.Category.Guild))
        {
            IsAlertOn = true;
        }
    }
    
    void Awake()
    {
        UpdateAlert();
        
        app.view.OnAlertUpdate += UpdateAlert;
    }
    
    void OnDestroy()
    {
        app.view.OnAlertUpdate -= UpdateAlert;
    }
}
