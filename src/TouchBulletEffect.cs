/*
 * Plays the child particle bursts at the touch point projected onto the z=0 plane, throttled in
 * real time, and can recolor all of the bursts.
 */
using UnityEngine;

public class TouchBulletEffect : MonoBehaviour
{
	[SerializeField] private ParticleSystem[] _particleSystems;

	private float _lastPlayTime;

	private void Reset()
	{
		_particleSystems = GetComponentsInChildren<ParticleSystem>();
	}

	private void Awake()
	{
		foreach (var p in _particleSystems)
		{
			p.gameObject.SetActive(false);
		}
	}

	public void PlayBulletEffect()
	{
		// Calls within 0.075 seconds of the last play are ignored; using real time keeps this
		// throttle unaffected by time scale.
		if (Time.realtimeSinceStartup < _lastPlayTime + 0.075f)
		{
			return;
		}
		var ray = Camera.main.ScreenPointToRay( Input.mousePosition );
		Plane hPlane = new Plane(Vector3.forward, Vector3.zero);
		float distance = 0; 
		hPlane.Raycast(ray, out distance);
		this.transform.position = ray.GetPoint(distance);    
		foreach (var p in _particleSystems)
		{
			if (!p.gameObject.activeSelf)
			{
				p.gameObject.SetActive(true);
			}
			p.Play();
		}
		_lastPlayTime = Time.realtimeSinceStartup;
	}

	public void SetBulletColor(Color color)
	{
		for (int i = 0; i < _particleSystems.Length; i++)
		{
			var sys = _particleSystems[i];
			var main = sys.main;
			// Only RGB is taken from the given color; each system keeps its own start alpha.
			var alpha = main.startColor.color.a;
			main.startColor = new ParticleSystem.MinMaxGradient(new Color(color.r, color.g, color.b, alpha));
		}
	}
}
