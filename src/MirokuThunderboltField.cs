/*
 * A skill area that, while active, keeps a list of Player-tagged colliders inside its trigger and
 * reports each arrival and departure through the two callbacks. Deactivate reports a departure for
 * every collider still listed before clearing the list, so listeners see a matching exit for each
 * entry.
 */
using System;
using System.Collections.Generic;
using ChaseGame;
using UnityEngine;

public class MirokuThunderboltField : MonoBehaviour, ISkillEffectArea
{
	[SerializeField] Collider fieldCollider = default;
	[SerializeField] Animator fieldAnimator = default;
	[SerializeField] List<ParticleSystem> particles = default;

	public ChaseGame.GameConstants.SkillType SkillType { get; private set; } = GameConstants.SkillType.QIN_MIROKULIGHTNING;
	public ChaseGame.GameConstants.AreaEffectType EffectType { get; private set; } = GameConstants.AreaEffectType.Mingdi;
	public Vector3 EffectValues { get; private set; } = new Vector3(-0.15f, 0.40f, 0.0f);

	public Action<ISkillEffectArea, Collider> OnTriggerEnterPlayer { get; set; }
	public Action<ISkillEffectArea, Collider> OnTriggerExitPlayer { get; set; }
	public int Id { get; private set; }
	public int ActivatePlayerEntryNumber { get; private set; }

	public Transform Transform => transform;
    
	public void Activate(int activatePlayerEntryNumber)
	{
		ActivatePlayerEntryNumber = activatePlayerEntryNumber;
		fieldCollider.gameObject.SetActive(true);
		// Clearing the opposite trigger first keeps a pending END from playing after START;
		// Deactivate does the reverse.
		fieldAnimator.ResetTrigger("END");
		fieldAnimator.SetTrigger("START");
		SetEmission(true);
	}

	public void Deactivate()
	{
		fieldCollider.gameObject.SetActive(false);
		fieldAnimator.ResetTrigger("START");
		fieldAnimator.SetTrigger("END");
		DisableEffect();
		SetEmission(false);
		ActivatePlayerEntryNumber = -1;
	}

	public void DisableEffect()
	{
		// Exit callbacks fire for every listed entry before the list is cleared.
		foreach (var other in hitPlayerList)
			OnTriggerExitPlayer?.Invoke(this, other);
		hitPlayerList.Clear();
	}

	List<Collider> hitPlayerList = new List<Collider>();

	public void OnTriggerEnter(Collider other)
	{
		Debug.Log($"{GetType()} OTE {other.name} {other.tag}");
		if (other.tag == "Player")
		{
			Debug.Log($"{GetType()} is Player");
			hitPlayerList.Add(other);
			OnTriggerEnterPlayer?.Invoke(this, other);
		}
	}

	public void OnTriggerExit(Collider other)
	{
		Debug.Log($"{GetType()} OTE {other.name} {other.tag}");
		if (other.tag == "Player")
		{
			// Only colliders recorded on entry produce an exit callback, so exits with no recorded
			// entry, such as after DisableEffect cleared the list, are ignored.
			if (hitPlayerList.Contains(other))
			{
				Debug.Log($"{GetType()} is Player");
				hitPlayerList.Remove(other);
				OnTriggerExitPlayer?.Invoke(this, other);
			}
		}
	}

	private void SetEmission(bool enable)
	{
		foreach (var p in particles)
		{
			if (enable)
				p.Play();
			else
				p.Stop();
		}
	}

}
