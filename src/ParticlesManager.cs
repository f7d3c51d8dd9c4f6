using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Utils;

/// <summary>
/// Spawns the game's particle effects from the pool. Each type is the prefab
/// Resources/Particles/&lt;type&gt;. One-shot effects go back to the pool after EffectLifetime
/// seconds; the gift glow loops until its owner recycles it.
/// </summary>
public class ParticlesManager : MonoBehaviourSingleton<ParticlesManager>
{
	public enum EParticleType
	{
		PLAYER_SWEAT,
		PLAYER_RUN,
		PLAYER_JUMP_JUMPROPE,
		PLAYER_PUNCHING_BAG,
		POWERUP_PLAYER_CONSUMING,
		GIFT_OPENED,
		GIFT_GLOW
	}

	private const float EffectLifetime = 2f;

	private Dictionary<EParticleType, ParticleSystem> prefabs = new Dictionary<EParticleType, ParticleSystem>();

	public void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	public ParticleSystem SpawnParticle(EParticleType type, Vector3 position, Quaternion rotation)
	{
		ParticleSystem prefab;
		if (!prefabs.TryGetValue(type, out prefab) || prefab == null)
		{
			prefab = Resources.Load<ParticleSystem>("Particles/" + type);
			prefabs[type] = prefab;
		}
		if (prefab == null)
		{
			DebugLog.Error("[ParticlesManager] no particle prefab for {0}", type);
			return null;
		}

		ParticleSystem particles = ObjectPool.Spawn(prefab, position, rotation);
		if (type != EParticleType.GIFT_GLOW)
		{
			StartCoroutine(RecycleLater(particles));
		}
		return particles;
	}

	private IEnumerator RecycleLater(ParticleSystem particles)
	{
		yield return new WaitForSeconds(EffectLifetime);
		ObjectPool.Recycle(particles);
	}
}
