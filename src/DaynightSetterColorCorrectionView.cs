/*
 * On each enable, turns the sibling ColorCorrectionCurves effect on by day and off by night, as
 * the game view reports.
 */
using thelab.mvc;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

[RequireComponent(typeof(ColorCorrectionCurves))]
public class DaynightSetterColorCorrectionView : View
{
	private ColorCorrectionCurves _colorCorrection;

	void OnEnable()
	{
		if (_colorCorrection == null)
		{
			_colorCorrection = GetComponent<ColorCorrectionCurves>();
		}

		GameView gameView = app.view as GameView;
		_colorCorrection.enabled = gameView.IsDay;
	}
}
