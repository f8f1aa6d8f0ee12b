/*
 * Each frame, copies the chosen color channels from targetImage onto this object's Image and keeps
 * its own values for the unchecked channels; targetImage must be set before the first Update.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class UIImageColorTracer : MonoBehaviour
{
    public Image targetImage;
    public bool r;
    public bool g;
    public bool b;
    public bool a;
    
    private Image _image;

    private void Awake()
    {
        _image = GetComponent<Image>();
    }

    private void Update()
    {
        _image.color = new Color(r ? targetImage.color.r : _image.color.r,
                                g ? targetImage.color.g: _image.color.g,
                                b ? targetImage.color.b : _image.color.b,
                                a ? targetImage.color.a : _image.color.a);
    }

}
