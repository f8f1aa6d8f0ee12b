/*
 * Classifies where a hit lands on a target's vertical bounds. The hit height is turned into a
 * fraction running from the bottom (0) to the top (1), then checked against headshot and nutshot
 * bands. Default puts headshots at 0.8–1 and nutshots at 0.2–0.4.
 */
using UnityEngine;

public struct SpecialshotInfo
{	
	public enum SpecialshotType { NotSpecial , Headshot , Nutshot }
	public static readonly SpecialshotInfo Default = new SpecialshotInfo(1f, 0.8f, 0.4f, 0.2f);
	public float headshotBottom;
	public float headshotTop;
	public float nutshotTop;
	public float nutshotBottom;

	public SpecialshotInfo(float headshotTop, float headshotBottom, float nutshotTop, float nutshotBottom)
	{
		this.headshotTop = headshotTop;
		this.headshotBottom = headshotBottom;
		this.nutshotTop = nutshotTop;
		this.nutshotBottom = nutshotBottom;
	}
	
	public static SpecialshotType SpecialshotHitCast(Vector3 damagePosition, Bounds bounds, SpecialshotInfo shotInfo)
	{
		// Headshot is tested first, so overlapping bands resolve to headshot.
		if(SpecialshotHitCast(SpecialshotType.Headshot, damagePosition, bounds, shotInfo))
			return SpecialshotType.Headshot;
		if(SpecialshotHitCast(SpecialshotType.Nutshot, damagePosition, bounds, shotInfo))
			return SpecialshotType.Nutshot;
		
		return SpecialshotType.NotSpecial;
	}
	
	public static bool SpecialshotHitCast(SpecialshotType type, Vector3 damagePosition, Bounds bounds, SpecialshotInfo shotInfo)
	{		
		float boundMin, boundMax;
		boundMin = bounds.min.y;
		boundMax = bounds.max.y;
		float height = damagePosition.y;
		
		// Example: bounds at y 0 to 2 and a hit at 1.7 give 0.85, a headshot under Default. Flat
		// bounds give NaN or infinity, and neither ever matches a band.
		float srcValue = ( height - boundMin ) / (boundMax - boundMin );	
		if(srcValue > 1f || srcValue < 0f) 
			return false;
		
		switch (type) 
		{
			case SpecialshotType.Headshot:
				return ( shotInfo.headshotBottom <= srcValue && srcValue <= shotInfo.headshotTop );
			case SpecialshotType.Nutshot:
				return ( shotInfo.nutshotBottom <= srcValue && srcValue <= shotInfo.nutshotTop );
			default :
				return false;
		}
	}
}
