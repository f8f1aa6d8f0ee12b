/*
 * Counts hits landed within comboTolerance seconds of the previous one; Update resets the count to
 * zero once that gap passes, and each add and reset sends a notification.
 */
using UnityEngine;
using thelab.mvc;

public class ComboModel : Model
{
	public float comboTolerance = 0.5f;

	public int Combo { get; private set; }
	public float LastComboTime { get; private set; }

	void Update()
	{
		if (LastComboTime + comboTolerance < Time.time && Combo != 0)
		{
			ResetCombo();
		}
	}

	public void AddCombo()
	{
		++Combo;
		LastComboTime = Time.time;
		Notify("combo@add");
	}

	public void ResetCombo()
	{
		Combo = 0;
		LastComboTime = 0;
		Notify("combo@reset");
	}
}
