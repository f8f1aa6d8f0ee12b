/*
 * Shows a tooltip panel that is built from a preloaded asset picked by `direction`, fitted inside
 * this rect with inset offsets, and filled with a game string looked up by `textId`. With type A,
 * the tooltip is built in Start and stays shown, because Update returns straight away. With other
 * types, it is built the first time the `ButtonView` on the same object reports a hold over 0.5
 * and is hidden once hold falls below 0.01. The inset fields are read only when the tooltip is
 * built, so set them before that.
 */
using UnityEngine;
using thelab.mvc;
using UnityEngine.UI;

public class UIToolTipView : View {

	public enum Type
	{
		A,
		B
	}

	public enum Direction
	{
		Left,
		Right
	}



	[SerializeField]
	string[] _formatParameter;

	public Type type;

	public Direction direction;

	public bool YInverted;

	public ulong textId;

	public float left;
	public float right;
	public float top;
	public float bottom;

	bool _activated;

	RectTransform _rectTransform;

	GameObject _prefab;

	ButtonView _buttonView;

	void Awake()
	{
		LoadComponents();
	}

	// Use this for initialization
	void Start () {
		if (type == Type.A)
		{
			Initialize();
			_activated = true;
		}
	}

	// Update is called once per frame
	void Update () {
		if (type == Type.A)
		{
			return;
		}

		// The gap between 0.5 and 0.01 keeps the tooltip visible as hold falls, until it is almost
		// zero.
		if (_buttonView.hold > 0.5f)
		{
			if (_prefab == null)
			{
				Initialize();
			}
			_activated = true;

			_prefab.SetActive(true);
		}

		// _activated is only true once _prefab exists, which keeps this SetActive off a null prefab.
		if (_buttonView.hold < 0.01f && _activated)
		{
			_prefab.SetActive(false);
			_activated = false;
		}
	}

	void LoadComponents()
	{
		_rectTransform = transform as RectTransform;
		_buttonView = transform.GetComponent<ButtonView>();
		_activated = false;
	}

	void Initialize()
	{
		// The enum's integer picks the asset, so Left loads "UI/Common/ToolTip_0" and Right loads
		// "ToolTip_1".
		GameObject original = LorsaRio.AssetBundles.CRAssetBundleManager.LoadAssetPreloaded<GameObject>("UI/Common/ToolTip_" + ((int)direction).ToString());
		_prefab = Instantiate (original, transform);
		_prefab.transform.localScale = Vector3.one;
		_prefab.transform.localPosition = Vector3.zero;
		var rect = _prefab.transform.GetComponent<RectTransform> ();
		// Each edge moves inward from the anchors, so left=10 and right=10 make the tooltip 20
		// units narrower than this rect.
		rect.offsetMin = new Vector2 (left, bottom);
		rect.offsetMax = new Vector2 (-right, -top);
		Text text = _prefab.transform.Find ("Text").GetComponent<Text> ();
		// A null parameter array gives the plain string, and any array goes through the formatted
		// lookup.
		if (_formatParameter == null)
		{ 
			text.text = OMTUtility.GetGameString (textId, null);
		}
		else
		{
			text.text = OMTUtility.GetGameStringFormat (textId, _formatParameter);
		}

		// A y scale of -1 flips the edge art vertically when YInverted is set.
		_prefab.transform.Find ("Edge").localScale = new Vector3 (1f, YInverted == false ? 1 : -1, 1f);
		_prefab.transform.Find ("Edge_Glow").localScale = new Vector3 (1f, YInverted == false ? 1 : -1, 1f);

		// The reparenting comes after local placement, and SetParent keeps world position, so the
		// tooltip stays where it was fitted.
		if (type == Type.B)
		{
			GameObject canvas = GameObject.Find("UI Canvas");
			_prefab.transform.SetParent(canvas.transform);
		}
	}

	/// <summary>
	/// This only stores values, so a tooltip that is already built keeps its old insets.
	/// </summary>
	public void SetRectOffset(float left, float right, float top, float bottom)
	{
		this.left = left;
		this.right = right;
		this.top = top;
		this.bottom = bottom;
	}

	#region Gizmos
	/// <summary>
	/// Raises the draw gizmos selected event.
	/// </summary>
	void OnDrawGizmosSelected() {
		if (_rectTransform == null) {
			_rectTransform = transform as RectTransform;
		}

		Gizmos.color = Color.cyan;
		var pos = new Vector3[4];
		_rectTransform.GetWorldCorners (pos);

		// GetWorldCorners fills bottom-left, top-left, top-right, bottom-right in that order, and
		// each corner moves inward by the same insets as offsetMin/offsetMax, scaled to world
		// units.
		for (int i = 0; i < pos.Length; ++i) {
			switch (i) {
			case 0:
				pos [i].x += left * transform.lossyScale.x;
				pos [i].y += bottom * transform.lossyScale.y;
				break;
			case 1:
				pos [i].x += left * transform.lossyScale.x;
				pos [i].y -= top * transform.lossyScale.y;
				break;
			case 2:
				pos [i].x -= right * transform.lossyScale.x;
				pos [i].y -= top * transform.lossyScale.y;
				break;
			case 3:
				pos [i].x -= right * transform.lossyScale.x;
				pos [i].y += bottom * transform.lossyScale.y;
				break;
			}

			Gizmos.DrawCube (pos [i], Vector3.one * 0.5f);
		}

		// The last corner links back to the first to close the outline.
		for (int i = 0; i < pos.Length; ++i) {
			if (i < pos.Length - 1) {
				Gizmos.DrawLine (pos [i], pos [i + 1]);
			} else {
				Gizmos.DrawLine (pos [i], pos [0]);
			}
		}
	}
	#endregion
}
