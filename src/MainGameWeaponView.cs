/*
 * View bound to MainGameApplication that exposes a muzzle-effect event listener taking a shot
 * number.
 */
using UnityEngine;

public class MainGameWeaponView : thelab.mvc.View<MainGameApplication>
{
	//=========================================================================
	// Event Listeners
	//=========================================================================
	public void OnMuzzleEffect(int shotNum)
	{
	}
}
