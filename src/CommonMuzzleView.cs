/*
 * Hides its muzzle flash _lifetime seconds after each enable; for the William class, Awake also
 * retextures every child mesh with the colour chosen for the current weapon.
 */
using UnityEngine;
using thelab.mvc;

public class CommonMuzzleView : View {

	public float _lifetime = 0.06f;
	private float _clearTime;
    public User.ClassType classType;
    private int _color;
    private float _scale;
    private int _weaponType;

    private void Awake()
	{
		Initialize ();
	}
    
	public void Initialize()
	{
        if(classType == User.ClassType.William)
        {
            // Outside MainGameView, _weaponType stays 0 when the colour is looked up.
            if (app.view.GetType() == typeof(MainGameView))
            {
                _weaponType = (int)GameData.Instance.GetMainGameEquippedWeapon().Type;
            }
            GameData.Instance.GetWilliamEffectAttribute(_weaponType ,out _color, out _scale);

            for (int i = 0; i < transform.childCount; i++)
            {
                MeshRenderer mr = transform.GetChild(i).GetComponent<MeshRenderer>();
                // Each texture is found by child name plus the colour in three digits, e.g. colour
                // 7 gives _007.
                Texture t = Resources.Load<Texture>("Effect/Textures/William/Muzzle/" +  transform.GetChild(i).name + "_" + _color.ToString("000"));
                mr.material.SetTexture("_MainTex", t);
            }
        }
	}

	void OnEnable()
	{
		_clearTime = Time.time + _lifetime;
	}
	
	void Update () {
		if( _clearTime <= Time.time)
		{
			gameObject.SetActive (false);
		}
	}
}
