/*
 * Shows a ranking window with one row for the local user and ten rows for other ranked players,
 * filled from cached or server data. Awake builds the rows and either reuses cached rank data or
 * asks the server for fresh data. OnLoadRankInfo parses the server reply into _rankerInfo, and
 * UpdatePanel copies _rankerInfo onto the rows. The toggle and page handlers only change
 * _currentCategory or _iCurrentPage and then call UpdatePanel. _rankerInfo slot 0 always belongs
 * to the local user, and slots 1 to 10 belong to the other ranked players.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using thelab.mvc;
using TMPro;
using LorsaRio.AssetBundles;
using System.Text.RegularExpressions;

public class UIMainLobbyRankWindowView : View<MainLobbyApplication>
{
#pragma warning disable
    enum RankCategory
    {
        Level = 0,
    }
#pragma warning restore

    /// <summary>
    /// Each row holds the title string ids for one category, and each column is one title slot.
    /// UpdatePanel picks the row by the category index, and that index comes from the position of
    /// the selected toggle.
    /// </summary>
    private static ulong[,] ItemTitlePreset = new ulong[,]
    {
        {100010112, 105000062, 100010002, 105000156},
        {100010112, 105000062, 100010002, 100010114},
        {100010112, 105000062, 100010002, 100010002},
    };

    // 인원수가 100명 이상일 경우 변경해야하는 값
    private const int ItemTitleCount = 4;

    private RankCategory _currentCategory;
    private int _iCurrentPage;
    private Transform _rankElementGroupTransform;
    private TextMeshProUGUI _controlPanelIndexText;
    private Toggle[] _toggles;
    private UIMainLobbyRankElementView _userInfoElement;
    private UIMainLobbyRankElementView[] _elements;
    private TextMeshProUGUI[] _itemTitles;
    private int _iUserInfoIndex;
    private RankInfo[] _rankerInfo = new RankInfo[11];
    private BotNameInfo _userBotName;
    private List<BotNameInfo> _totalBotNames;
    private JSONObject _rankInfoJsonObj;
    private Transform _loadingPanel;

    void Awake()
    {
        _rankElementGroupTransform = transform.Find("Window/UIContent/RankElementGroup");
        _controlPanelIndexText = transform.Find("Window/UIContent/ControlPanel/Text").GetComponent<TextMeshProUGUI>();
        _controlPanelIndexText.text = $"{_iCurrentPage + 1} / {1}";

        _loadingPanel = transform.Find("Window/UIContent/LoadingPanel");

        

        Transform toggleGroup = transform.Find("Window/ToggleGroupTypeTab");
        _toggles = new Toggle[toggleGroup.childCount];
        for (int i = 0; i < _toggles.Length; ++i)
        {
            _toggles[i] = toggleGroup.GetChild(i).GetComponent<Toggle>();
        }

        Transform titleGroup = transform.Find("Window/UIContent/ItemTitle");
        // Only children that carry a TextMeshProUGUI fill slots, in child order. The ItemTitle
        // group must hold no more than ItemTitleCount such children, and UpdatePanel writes to
        // every slot.
        _itemTitles = new TextMeshProUGUI[ItemTitleCount];
        int j = 0;
        for (int i = 0; i < titleGroup.childCount; ++i)
        {
            var title = titleGroup.GetChild(i).GetComponent<TextMeshProUGUI>();
            if (title != null)
            {
                _itemTitles[j++] = title;
            }
        }

        GameObject prefabObject = CRAssetBundleManager.LoadAssetPreloaded<GameObject>("UI/MainLobby/MenuChild/UIRankElement");
        {
            _elements = new UIMainLobbyRankElementView[10];
            // Starting at -1 makes the local user's row the first child of the group, placed above
            // the ten ranker rows.
            for (int i = -1; i < _elements.Length; ++i)
            {
                GameObject goItem = Instantiate(prefabObject, _rankElementGroupTransform);

                if (i >= 0)
                    _elements[i] = goItem.GetComponent<UIMainLobbyRankElementView>();
                else
                    _userInfoElement = goItem.GetComponent<UIMainLobbyRankElementView>();
            }
        }

        _loadingPanel.gameObject.SetActive(true);
        // Cached data is reused only when its first entry, which is the local user, has the same
        // level the user has now. A level change therefore forces a new request.
        if (!GameData.LoadedRankInfo.IsNullOrEmpty()
            && GameData.LoadedRankInfo[0].level == User.Instance.Level)
        {
            _loadingPanel.gameObject.SetActive(false);

            for(int i = 0; i < GameData.LoadedRankInfo.Length; ++i)
            {
                _rankerInfo[i] = new RankInfo
                {
                    name = GameData.LoadedRankInfo[i].name,
                    ranking = GameData.LoadedRankInfo[i].ranking,
                    level = GameData.LoadedRankInfo[i].level,
                    chapter = GameData.LoadedRankInfo[i].chapter,
                };
            }

            GameData.SavedRankInfo = _rankerInfo;

            app.model.User.Save();

            UpdatePanel();
        }
        else
        {
            // The doubled braces become literal braces, so the payload reads {"AccountId":"<id>",
            // "Level":<level>}. The callback starts a coroutine to parse the reply.
            AwsManager.Instance.InvokeLambda("ShowRankInfo",
                $"{{\"AccountId\":\"{AwsManager.Instance.UserID}\", \"Level\":{User.Instance.Level}}}",
                (r) =>
                {
                    StartCoroutine(OnLoadRankInfo(r));
                });
        }
    }

    public void SortBotNames()
    {
        // Sorts by level from highest to lowest by flipping the sign of CompareTo. Other
        // categories compare as equal, so their order is not defined by this comparer.
        _totalBotNames.Sort((a, b) =>
        {
            int result = 0;
            switch (_currentCategory)
            {
                case RankCategory.Level:
                    result = a.userLevel.CompareTo(b.userLevel) * -1;
                    break;
                default:
                    break;
            }
            return result;
        });

        // Returns -1 when the user's entry is not in the list.
        _iUserInfoIndex = _totalBotNames.FindIndex((a) => { return a.Equals(_userBotName); });
    }

    public string GetElementValueString(BotNameInfo botName)
    {
        switch (_currentCategory)
        {
            case RankCategory.Level:
                return botName.userLevel.ToString();
            default:
                break;
        }

        // Any category other than Level falls through to this placeholder text, in both overloads.
        return "ERROR";
    }

    public string GetElementValueString(RankInfo rankInfo)
    {
        switch (_currentCategory)
        {
            case RankCategory.Level:
                return rankInfo.level.ToString();
            default:
                break;
        }

        return "ERROR";
    }

    public void UpdatePanel()
    {
        for (int i = 0; i < _itemTitles.Length; ++i)
        {
            _itemTitles[i].text = OMTUtility.GetGameString(ItemTitlePreset[(int)_currentCategory, i]);
        }

        // Slot 0 goes to the highlighted user row, which gets true as the first argument. Slot i
        // from 1 to 10 goes to _elements[i - 1].
        for (int i = 0; i < _rankerInfo.Length; ++i)
        {
            if (i == 0)
            {
                _userInfoElement.UpdateElement(true, _rankerInfo[i].ranking,
                    _rankerInfo[i].name, _rankerInfo[i].chapter, GetElementValueString(_rankerInfo[i]));
            }
            else
            {
                _elements[i - 1].UpdateElement(false, _rankerInfo[i].ranking,
                    _rankerInfo[i].name, _rankerInfo[i].chapter, GetElementValueString(_rankerInfo[i]));
            }
        }
    }

    public void OnPageIndexAdded(int add)
    {
        // Clamping to the range 0..0 keeps the page at zero, so the label always reads 1 / 1.
        _iCurrentPage = Mathf.Clamp(_iCurrentPage + add, 0, 0);

        _controlPanelIndexText.text = $"{_iCurrentPage + 1} / {1}";

        UpdatePanel();
    }

    public void OnChangedCategoryToggle()
    {
        // If several toggles are on, the last one wins. If none is on, the category stays as it
        // was.
        for (int i = 0; i < _toggles.Length; ++i)
        {
            if (_toggles[i].isOn)
            {
                _currentCategory = (RankCategory)i;
            }
        }

        UpdatePanel();
    }

    IEnumerator OnLoadRankInfo(string rankInfo)
    {
        _rankInfoJsonObj = new JSONObject(rankInfo);

        // A reply with a single element is treated as a failed fetch. The window then falls back
        // to LoadedRankInfo. With no cache, an alert is shown and the loading panel stays visible,
        // and confirming the alert sends the exit notification.
        if (_rankInfoJsonObj.Count == 1) //받아오지 못하였다면
        {
            if (GameData.LoadedRankInfo == null)
            {
                OMTUtility.ShowAlertWindow(string.Empty, OMTUtility.GetGameString(105020024), () => { Notify("lobby.menu.exit.button@click"); }); //"랭킹을 불러오지 못했습니다.\n기존의 정보를 활용합니다.
            }
            else
            {
                _loadingPanel.gameObject.SetActive(false);
                for (int i = 0; i < GameData.LoadedRankInfo.Length; ++i)
                {
                    _rankerInfo[i] = new RankInfo
                    {
                        name = GameData.LoadedRankInfo[i].name,
                        ranking = GameData.LoadedRankInfo[i].ranking,
                        level = GameData.LoadedRankInfo[i].level,
                        chapter = GameData.LoadedRankInfo[i].chapter,
                    };
                }

                UpdatePanel();
            }

            yield break;
        }

        // Element 0 is a bare number, the user's own ranking, paired with the local name, level
        // and chapter. Each later element is an array of name, level and chapter, and its ranking
        // is its position i.
        for(int i = 0; i < _rankInfoJsonObj.Count; ++i)
        {
            if (i == 0)
                _rankerInfo[i] = new RankInfo
                {
                    name = User.Instance.UserName,
                    ranking = (int)_rankInfoJsonObj[i].n,
                    level = User.Instance.Level,
                    chapter = User.Instance.Chapter,
                };
            else
                _rankerInfo[i] = new RankInfo
                {
                    name = GetUnicodeToString(_rankInfoJsonObj[i][0].str),
                    ranking = i,
                    level = (int)_rankInfoJsonObj[i][1].n,
                    chapter = (int)_rankInfoJsonObj[i][2].n,
                };
        }

        yield return new WaitUntil(() => rankInfo != null);

        // The same array is stored as both the loaded and the saved rank info. The next Awake can
        // then reuse it if the level has not changed.
        GameData.LoadedRankInfo = GameData.SavedRankInfo = _rankerInfo;

        _loadingPanel.gameObject.SetActive(false);
        UpdatePanel();
    }

    private string GetUnicodeToString(string strs)
    {
        Regex reg = new Regex(@"\\u([0-9a-z]{4})", RegexOptions.IgnoreCase);
        strs = reg.Replace(strs, (match) => ((char)int.Parse(match.Groups[1].Value, System.Globalization.NumberStyles.HexNumber)).ToString());
        return strs;
    }
}
