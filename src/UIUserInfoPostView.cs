/*
 * Shows the posts of one category as a scrolling list of rows. Opening the window and switching
 * tabs both rebuild the list through UpdatePostList, which reuses a growing pool of rows, stacks
 * them top-down and sizes the scroll content to fit. Each row gets the same rebuild as its
 * callback, and every rebuild notifies the lobby to update its alerts.
 */
using System.Collections.Generic;
using LorsaRio.AssetBundles;
using thelab.mvc;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 게시물 View: the mailbox window. One tab per post category; each tab lists that category's
/// posts as rows, and a claimed row refreshes the list and the lobby badges.
/// </summary>
public class UIUserInfoPostView : View<MainLobbyApplication>
{
    /// <summary>
    /// Normal by default, so the first opening lists normal posts.
    /// </summary>
    private UserPost.Category _category = UserPost.Category.Normal;
    private RectTransform _contentPanel;
    private readonly List<UIMainLobbyPostElementView> _elementList = new List<UIMainLobbyPostElementView>();

    private void Awake()
    {
        _contentPanel = transform.Find("Window/UIContent/Scroll View/Viewport/Content").GetComponent<RectTransform>();
    }

    private void OnEnable()
    {
        UpdatePostList();
    }

    /// <summary>
    /// Tab toggles ToggleNormal and ToggleGuild; only the toggle turned on switches the list.
    /// </summary>
    public void ChangePostPanel(Object target)
    {
        Toggle toggle = ((ToggleView)target).toggle;
        if (toggle.isOn == false)
        {
            return;
        }
        switch (target.name)
        {
            case "ToggleNormal":
                _category = UserPost.Category.Normal;
                break;
            case "ToggleGuild":
                _category = UserPost.Category.Guild;
                break;
            // An unknown toggle name leaves the category and the list unchanged.
            default:
                return;
        }
        UpdatePostList();
    }

    /// <summary>
    /// Drops expired posts, then lists the open category's posts in order, reusing rows.
    /// </summary>
    private void UpdatePostList()
    {
        User.Instance.UpdatePosts();
        List<UserPost> posts = User.Instance.PostList;

        int count = 0;
        Vector2 cursor = Vector2.zero;
        Vector2 size = Vector2.zero;
        for (int i = 0; i < posts.Count; i++)
        {
            if (posts[i].category != _category)
            {
                continue;
            }
            // The pool only grows; count walks it. With 3 matching posts and 5 pooled rows, rows 0
            // to 2 are filled and rows 3 and 4 are hidden below.
            if (_elementList.Count <= count)
            {
                _elementList.Add(SpawnPostElement());
            }
            UIMainLobbyPostElementView element = _elementList[count++];
            element.gameObject.SetActive(true);

            RectTransform elementTransform = (RectTransform)element.transform;
            elementTransform.anchoredPosition = cursor;
            // Rows are stacked downward by their height. Rows 100 high sit at y 0, -100 and -200,
            // giving a content height of 300.
            cursor.y -= elementTransform.sizeDelta.y;
            size = new Vector2(Mathf.Max(size.x, elementTransform.sizeDelta.x), size.y + elementTransform.sizeDelta.y);

            // Passes i, the index into the full PostList, not the row index.
            element.UpdatePostView(i, UpdatePostList);
        }

        for (int i = count; i < _elementList.Count; i++)
        {
            _elementList[i].gameObject.SetActive(false);
        }
        _contentPanel.sizeDelta = size;

        Notify(MainLobbyEventKey.AlertUpdate);
    }

    private UIMainLobbyPostElementView SpawnPostElement()
    {
        GameObject prefab = CRAssetBundleManager.LoadAssetPreloaded<GameObject>("UI/MainLobby/MenuChild/UIPostElement");
        UIMainLobbyPostElementView element = Instantiate(prefab).GetComponent<UIMainLobbyPostElementView>();
        // SetParent keeps the world transform, so the local position, rotation and scale are reset
        // afterwards.
        element.transform.SetParent(_contentPanel);
        element.transform.localPosition = Vector3.zero;
        element.transform.localEulerAngles = Vector3.zero;
        element.transform.localScale = Vector3.one;
        return element;
    }
}
