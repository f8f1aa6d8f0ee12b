/*
 * Fills one row of a ranking list with a highlight, the rank, a name and a value text, and the
 * second overload also sets a chapter number. Both overloads load the child components first, so
 * either one can be the first call on a fresh row.
 */
using thelab.mvc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIMainLobbyRankElementView : View<MainLobbyApplication>
{
    #region 설정 변수
    /// <summary>
    /// Background colour for the highlighted row; every other row gets a fully transparent
    /// background.
    /// </summary>
    public Color pointBackgroundColor;
    #endregion

    #region 필드
    private Image _backgroundImage;
    private TextMeshProUGUI _chapterText;
    private TextMeshProUGUI _rankText;
    private TextMeshProUGUI _nameText;
    private TextMeshProUGUI _levelText;
    #endregion

    #region 유니티
    /// <summary>
    /// Finds each child once by name and keeps that reference for as long as it stays valid.
    /// </summary>
    private void LoadComponents()
    {
        if (!_backgroundImage)
        {
            _backgroundImage = transform.Find("Background").GetComponent<Image>();
        }

        if (!_chapterText)
        {
            _chapterText = transform.Find("Chapter").GetComponent<TextMeshProUGUI>();
        }

        if (!_rankText)
        {
            _rankText = transform.Find("Rank").GetComponent<TextMeshProUGUI>();
        }

        if (!_nameText)
        {
            _nameText = transform.Find("Name").GetComponent<TextMeshProUGUI>();
        }

        if (!_levelText)
        {
            _levelText = transform.Find("Level").GetComponent<TextMeshProUGUI>();
        }
    }
    #endregion

    #region 갱신 함수
    public void UpdateElement(bool isPointed, int rank, string name, string value)
    {
        LoadComponents();
        _backgroundImage.color = isPointed ? pointBackgroundColor : Color.clear;
        _rankText.text = rank.ToString();
        _nameText.text = name;
        _levelText.text = value;
        // Rank 0 is shown as a game string instead of the digit, replacing the text set just
        // above.
        if(0 == rank)
        {
            _rankText.text = OMTUtility.GetGameString(105000211);
        }
    }

    /// <summary>
    /// Works like the four-argument overload but also writes the chapter. The other overload leaves
    /// the chapter text as it was, so a reused row can still show an earlier chapter.
    /// </summary>
    public void UpdateElement(bool isPointed, int rank, string name, int chapter, string value)
    {
        LoadComponents();
        _backgroundImage.color = isPointed ? pointBackgroundColor : Color.clear;
        _chapterText.text = chapter.ToString();
        _rankText.text = rank.ToString();
        _nameText.text = name;
        _levelText.text = value;
        if (0 == rank)
        {
            _rankText.text = OMTUtility.GetGameString(105000211);
        }
    }
    #endregion
}
