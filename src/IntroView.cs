/*
 * Gives the controller access to the loading view and the two panels. Reset fills the panels from
 * fixed child paths, and OnGUI draws a version line across the top of the screen.
 */
using UnityEngine;
using thelab.mvc;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using TMPro;
using DG.Tweening;
using LorsaRio.AssetBundles;
using UnityEngine.UI;

public class IntroView : View<IntroApplication>
{
    private IntroAssetLoadingView _loadingView;
    public IntroAssetLoadingView LoadingView
    {
        // Stores the result of Assert in _loadingView on every access.
        get {  return _loadingView = Assert(_loadingView); }
    }

    public Transform SelectLoginPanel;
    public Transform PolicyPanel;

    private void Reset()
    {
        SelectLoginPanel = transform.Find("Canvas/SelectLogin");
        PolicyPanel = transform.Find("Canvas/PolicyPanel");
    }

    private void OnGUI()
    {
        GUI.skin.label.alignment = TextAnchor.MiddleRight;
        GUI.skin.label.fontSize = 30;
        // Draws right-aligned: the app version, then "-" if the social local user is authenticated
        // or "_" if not. A second line holds the elapsed download time once the download has
        // completed.
        GUI.Label(new Rect(Vector2.zero, new Vector2(Screen.width, 100)), Application.version.ToString() + ((Social.localUser.authenticated) ? "-" : "_") + "\n" + ((app.model.assetBundleDownloadComplete == false) ? string.Empty : app.model.elapsedDownloadTime.ToString()));       
    }
}
