/*
 * Gives read-only access to a level text assigned in the inspector.
 */
using thelab.mvc;
using TMPro;
using UnityEngine;

public class UILevelupEffectView : View
{
	[SerializeField]
	private TextMeshProUGUI _levelText;

	public TextMeshProUGUI LevelText
	{
		get
		{
			return _levelText;
		}
	}
}
