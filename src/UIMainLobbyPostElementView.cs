/*
 * Shows one mailbox post as a row and lets the player claim the items attached to it.
 * UpdatePostView must run first: it loads the child components, stores the callback, fetches the
 * post by index and fills the row. While the object is enabled, UpdateLimitTime then reruns every
 * second to refresh the countdown. Clicking receive asks the user model to grant the post's items,
 * reports the result in an alert and then runs the stored callback.
 */
using System;
using System.Text;
using thelab.mvc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIMainLobbyPostElementView : View<MainLobbyApplication>
{
    #region 필드
    /// <summary>
    /// Set by each UpdatePostView call and run at the end of every receive click, whether or not
    /// the claim succeeded.
    /// </summary>
    private Action OnPostItemReceive;

    private Image _iconImage;
    private TextMeshProUGUI _senderText;
    private TextMeshProUGUI _titleText;
    private TextMeshProUGUI _deadLineText;
    private Transform _receiveButtonTransform;

    private int _index;
    /// <summary>
    /// Fetched by index in UpdatePostView; the click handler and the countdown read this stored
    /// reference rather than fetching the post again.
    /// </summary>
    private UserPost _post;
    #endregion

    #region 유니티
    /// <summary>
    /// Each lookup runs only while its field is unset, so calling this before every refresh does at
    /// most one Find per child. The paths must match the prefab's hierarchy, or GetComponent is
    /// called on a missing transform.
    /// </summary>
    private void LoadComponents()
    {
        if (!_iconImage)
        {
            _iconImage = transform.Find("Icon").GetComponent<Image>();
        }

        if (!_senderText)
        {
            _senderText = transform.Find("Texts/Sender").GetComponent<TextMeshProUGUI>();
        }

        if (!_titleText)
        {
            _titleText = transform.Find("Texts/Title").GetComponent<TextMeshProUGUI>();
        }

        if (!_receiveButtonTransform)
        {
            _receiveButtonTransform = transform.Find("Button");
        }

        if (!_deadLineText)
        {
            _deadLineText = transform.Find("Texts/Deadline").GetComponent<TextMeshProUGUI>();
        }
    }

    private void OnEnable()
    {
        // The first tick comes one second after enabling, then one every second. The method is
        // found by its name, so renaming UpdateLimitTime silently stops the countdown.
        InvokeRepeating("UpdateLimitTime", 1, 1);
    }

    private void OnDisable()
    {
        // An invoke outlives a disable, so each enable would add another countdown.
        CancelInvoke("UpdateLimitTime");
    }
    #endregion

    #region 갱신 함수
    public void UpdatePostView(int index, Action itemReceiveCallback)
    {
        LoadComponents();
        OnPostItemReceive = itemReceiveCallback;
        _index = index;
        _post = app.model.User.GetPost(index);
        // The icon and the receive button appear only for a post that has at least one package and
        // has not been claimed yet; a null or empty package array hides both.
        var itemPackageEnable = (null != _post.itemPackages) && (_post.itemPackages.Length > 0) && (_post.isReceived == false);
        _iconImage.gameObject.SetActive(itemPackageEnable);
        _senderText.text = _post.senderName;
        _titleText.text = _post.title;
        _receiveButtonTransform.gameObject.SetActive(itemPackageEnable);
        // Fills the deadline at once instead of waiting for the first repeating tick.
        UpdateLimitTime();
    }

    /// <summary>
    /// Needs _post and _deadLineText, both set up by UpdatePostView.
    /// </summary>
    public void UpdateLimitTime()
    {
        var limit = _post.expireTime - System.DateTime.Now;
        // A post whose expiry has passed while shown has no time left, not a negative one.
        if (limit < TimeSpan.Zero)
        {
            limit = TimeSpan.Zero;
        }
        // Under a day it shows hours and minutes: with 5 h 7 min left it passes 5 and "7", since
        // D1 pads to only one digit and adds no leading zero. From one day on it passes the
        // fractional TotalDays, for example 1.5.
        if (limit.TotalDays < 1)
        {
            _deadLineText.text = OMTUtility.GetGameStringFormat(105000138, limit.Hours, limit.Minutes.ToString("D1"));
        }
        else
        {
            _deadLineText.text = OMTUtility.GetGameStringFormat(105000139, limit.TotalDays);
        }
    }
    #endregion

    #region 이벤트 핸들러
    public void OnClickPostElementReceive()
    {
        // The claim goes through the user model by index, and only its boolean result decides
        // which alert is shown.
        if (app.model.User.GetPostItem(_index))
        {
            var sb = new StringBuilder();
            for (int i = 0; i < _post.itemPackages.Length; i++)
            {
                // Special types get their label from the switch below. A type with no case adds no
                // label but still gets its quantity line.
                if (_post.itemPackages[i].ItemType != ItemPackage.SpecialItemType.NormalItem)
                {
                    switch (_post.itemPackages[i].ItemType)
                    {
                        case ItemPackage.SpecialItemType.Exp:
                            sb.Append(OMTUtility.GetGameString(100010003));
                            break;
                        case ItemPackage.SpecialItemType.Gem:
                            sb.Append(OMTUtility.GetGameString(100010005));
                            break;
                        case ItemPackage.SpecialItemType.Relic:
                            sb.Append(OMTUtility.GetGameString(100010037));
                            break;
                        case ItemPackage.SpecialItemType.VipLevel:
                            sb.Append(OMTUtility.GetGameString(100010039));
                            break;
                        case ItemPackage.SpecialItemType.Ship:
                            sb.Append("배");
                            break;
                    }

                    sb.AppendLine(" " + OMTUtility.GetGameStringFormat(100010038, _post.itemPackages[i].quantity));
                }
                else
                {
                    // Integer division keeps only the digits above the eighth, and these pick the
                    // lookup table. For example, 412345678 / 100000000 = 4 goes to the pets; 8 and
                    // 11 to 13 go to the costumes; anything else goes to the items.
                    var itemType = _post.itemPackages[i].itemId / 100000000;
                    if (itemType == 4)
                    {
                        sb.Append(app.model.GameData.GetPet(_post.itemPackages[i].itemId).name);
                    }
                    else if (itemType == 8 || itemType == 11 || itemType == 12 || itemType == 13)
                    {
                        sb.Append(app.model.GameData.GetCostume(_post.itemPackages[i].itemId).Name);
                    }
                    else
                    {
                        sb.Append(app.model.GameData.GetItem(_post.itemPackages[i].itemId).Name);
                    }
                    sb.AppendLine(" " + OMTUtility.GetGameStringFormat(100010038, _post.itemPackages[i].quantity));
                }
            }
            OMTUtility.ShowAlertWindow(OMTUtility.GetGameString(105000178), sb.ToString());
        }
        else
        {
            OMTUtility.ShowAlertWindow(OMTUtility.GetGameString(105000179), OMTUtility.GetGameString(105000180));
        }
        // Runs after either alert.
        OnPostItemReceive();
    }
    #endregion
}
