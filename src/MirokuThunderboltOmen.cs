/*
 * Plays or stops all its omen particle systems together, with no collider or callbacks.
 */
using System.Collections.Generic;
using ChaseGame;
using UnityEngine;

public class MirokuThunderboltOmen : MonoBehaviour
{
	[SerializeField] List<ParticleSystem> omenParticle = default;

	public void Activate()
	{
		SetEmission(true);
	}

	public void Deactivate()
	{
		SetEmission(false);
	}

	private void SetEmission(bool enable)
	{
		foreach (var p in omenParticle)
		{
			if (enable)
				p.Play();
			else
				p.Stop();
		}
	}
}
