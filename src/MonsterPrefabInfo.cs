/*
 * A Unity component that exposes a prefab's monster race, set in the Inspector, read-only from
 * code and Child by default.
 */
using UnityEngine;

public class MonsterPrefabInfo : MonoBehaviour
{
	[SerializeField]
	private MonsterPrefabRace _monsterRace = MonsterPrefabRace.Child;

    public enum MonsterPrefabRace
    {
        Male,
        Female,
        Child,
        Juggernaut,
        Dog,
        Helicopter
    }

    public MonsterPrefabRace MonsterRace
    {
        get { return _monsterRace; }
    }
}
