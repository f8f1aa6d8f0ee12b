/*
 * Animates particles by hand instead of letting the ParticleSystem simulate them. AddParticle
 * records a start, an end and a random duration of 0.7 to 1 second. Every frame, UpdateParticles
 * rebuilds the particle array from those records, places each particle along an exponential
 * ease-in, retires finished ones after calling their callbacks, and passes the array to
 * SetParticles.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class ConsumeParticleEffect : MonoBehaviour
{
	private ParticleSystem _system;
	private ParticleSystem.Particle[] _particles;
	private ParticleSystem.Particle _template;

	private float _overrunDistanceRate = 0.3f;
	private float _startSize = 7f;
	private float _minDuration = 0.7f;
	private float _maxDuration = 1f;

	private List<ParticleInfo> _particleInfos = new List<ParticleInfo>();
	private Queue<ParticleInfo> _deleteQueue = new Queue<ParticleInfo>();

	void Awake()
	{
		_system = GetComponent<ParticleSystem>();
		_particles = new ParticleSystem.Particle[_system.main.maxParticles];
		_template = new ParticleSystem.Particle { startSize = _startSize, startLifetime = 1f };
	}

	void Update()
	{
		UpdateParticles();
	}

	public void AddParticle(Vector3 startPosition, Vector3 endPosition, Color startColor, Action particleCompleteCallback = null)
	{
		// Requests beyond maxParticles live records are dropped, and their callbacks never run.
		if (_particleInfos.Count >= _system.main.maxParticles)
		{
			return;
		}

		// The end is pushed 30% past the target along the path, e.g. a start of 0 and an end of 10
		// becomes 13, which the ease reaches when the duration ends.
		endPosition += (endPosition - startPosition) * _overrunDistanceRate;

		float duration = UnityEngine.Random.Range(_minDuration, _maxDuration);
		_particleInfos.Add(new ParticleInfo(startPosition, endPosition, duration, startColor, particleCompleteCallback));
	}

	public void UpdateParticles()
	{
		if (_particleInfos.Count <= 0)
		{
			return;
		}

		// The array is sized to the live records so SetParticles shows exactly those particles.
		_particles = new ParticleSystem.Particle[_particleInfos.Count];

		for (int i = 0; i < _particleInfos.Count; i++)
		{
			ParticleInfo info = _particleInfos[i];

			_particles[i] = _template;
			_particles[i].remainingLifetime = info.duration - info.t;
			_particles[i].position = info.TweenPosition;
			_particles[i].startColor = info.startColor;

			info.AddTime();

			// Removal waits for the queue so the list is not changed while the loop indexes it.
			if (info.IsTimeOver)
			{
				_deleteQueue.Enqueue(info);
			}
		}

		while (_deleteQueue.Count > 0)
		{
			ParticleInfo finished = _deleteQueue.Dequeue();

			if (finished.OnParticleComplete != null)
			{
				finished.OnParticleComplete();
			}

			_particleInfos.Remove(finished);
		}

		_system.SetParticles(_particles, _particles.Length);
	}
}

class ParticleInfo
{
	public Action OnParticleComplete;
	public Vector3 start;
	public Vector3 end;
	public float t;
	public float duration;
	public Color startColor;

	public ParticleInfo(Vector3 start, Vector3 end, float duration, Color startColor, Action particleCompleteCallback)
	{
		this.start = start;
		this.end = end;
		t = 0f;
		this.duration = duration;
		this.startColor = startColor;
		OnParticleComplete = particleCompleteCallback;
	}

	public float TweenValue
	{
		// The value is 2^(10(t/d - 1)): about 0.001 at t 0, 0.031 at half the duration and 1 at
		// the end, so particles creep and then rush to the end point.
		get { return Mathf.Pow(2f, 10f * (t / duration - 1f)); }
	}

	public Vector3 TweenPosition
	{
		get { return Vector3.Lerp(start, end, TweenValue); }
	}

	public bool IsTimeOver
	{
		get { return t >= duration; }
	}

	public void AddTime()
	{
		t += Time.deltaTime;
	}

	public override string ToString()
	{
		return string.Format("Start : {0}, End : {1}, t : {2}, duration : {3}", start, end, t, duration);
	}
}
