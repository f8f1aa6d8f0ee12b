/*
 * Opens a web address when the user clicks a link tag in the TextMeshPro text on this object.
 * Awake caches the text component and picks the camera that TMP hit-testing needs, based on the
 * parent canvas. OnPointerClick finds the link under the pointer and first checks three built-in
 * ids that have fixed addresses. Any other id is looked up in the inspector-filled additionalLinks
 * array.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

/// TextMeshProText 컴포넌트를 가진 GameObject에 부착하여, TMPro의 Link 처리를 가능하게 합니다.
/// 인스펙터에서 위 컴포넌트를 할당하고, <link=""></link> 태그를 사용하여 links를 정의합니다.
[RequireComponent(typeof(TextMeshProUGUI))]
public class CRTextMeshProLinkHandler : MonoBehaviour, IPointerClickHandler
{

    /// <summary>
    /// Fallback pairs of id and address, checked in array order; the first entry whose id matches
    /// wins, so later duplicates are never reached.
    /// </summary>
    public UrlLink[] additionalLinks;

    private TextMeshProUGUI _tmproComponent;
    private Canvas _canvas;
    private Camera _camera;


    private void Awake()
    {
        _tmproComponent = GetComponent<TextMeshProUGUI>();
        // Needs a Canvas on this object or an ancestor, since its render mode is read at once.
        _canvas = gameObject.GetComponentInParent<Canvas>();
        if (_canvas.renderMode == RenderMode.ScreenSpaceOverlay)
        {
            // A Screen Space Overlay canvas is hit-tested without a camera, so null is passed to
            // TMP.
            _camera = null;
        }
        else
        {
            _camera = _canvas.worldCamera;
        }

    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Returns an index into textInfo.linkInfo for the link under the pointer, or -1 when the
        // pointer is over no link, in which case the click does nothing.
        int linkTaggedCharIndex = TMP_TextUtilities.FindIntersectingLink(_tmproComponent, Input.mousePosition, _camera);
        if (linkTaggedCharIndex != -1)
        {
            TMP_LinkInfo linkInfo = _tmproComponent.textInfo.linkInfo[linkTaggedCharIndex];
            switch (linkInfo.GetLinkID())
            {
                case "facebook":
                    Application.OpenURL("https://www.facebook.com/examplestudio/");
                    break;
                case "youtube":
                    Application.OpenURL("https://www.youtube.com/user/examplestudio");
                    break;
                case "navercafe":
                    Application.OpenURL("http://cafe.naver.com/examplestudio");
                    break;
                default:
                    // An id that no entry matches opens nothing; the break below leaves only the
                    // foreach, not the switch.
                    foreach (UrlLink link in additionalLinks)
                    {
                        if (linkInfo.GetLinkID() == link.id)
                        {
                            Application.OpenURL(link.url);
                            break;
                        }
                    }
                    break;
            }
        }
    }

    [System.Serializable]
    public struct UrlLink
    {
        public string id;
        public string url;
    }
}
