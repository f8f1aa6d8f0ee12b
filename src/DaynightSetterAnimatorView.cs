/*
 * On each enable, loads the animator controller named Background_ plus this object's scene name
 * from the preloaded art/animators bundle, then sets its IsDay bool from the game view.
 */
using thelab.mvc;
using UnityEngine;
using LorsaRio.AssetBundles;

[RequireComponent(typeof(Animator))]
public class DaynightSetterAnimatorView : View
{

	private Animator _animator;

	void OnEnable()
	{
		if (_animator == null)
		{
			_animator = GetComponent<Animator>();
		}

		_animator.runtimeAnimatorController = CRAssetBundleManager.LoadAssetPreloaded<RuntimeAnimatorController>("art/animators", string.Format("Background_{0}", gameObject.scene.name));

		GameView gameView = app.view as GameView;
		_animator.SetBool("IsDay", gameView.IsDay);
	}
}
