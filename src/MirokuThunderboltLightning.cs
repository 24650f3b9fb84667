/*
 * A skill hit area that, while active, enables its collider, plays its particles and a 3D sound
 * effect, and reports each Player-tagged collider entering its trigger through
 * OnTriggerEnterPlayer. It keeps no record of who is inside and raises no exit callback itself, so
 * each entry is reported once as it happens.
 */
using System;
using System.Collections.Generic;
using ChaseGame;
using UnityEngine;

public class MirokuThunderboltLightning : MonoBehaviour, ISkillEffectArea
{
	[SerializeField] Collider lightningCollider = default;
	[SerializeField] List<ParticleSystem> particles = default;

	public ChaseGame.GameConstants.SkillType SkillType { get; private set; } = GameConstants.SkillType.QIN_MIROKULIGHTNING;
	public ChaseGame.GameConstants.AreaEffectType EffectType { get; private set; } = GameConstants.AreaEffectType.Lightning;
	public Vector3 EffectValues { get; private set; } = new Vector3(3.0f, 3.0f, 3.0f);

    public Action<ISkillEffectArea, Collider> OnTriggerEnterPlayer { get; set; }
    public Action<ISkillEffectArea, Collider> OnTriggerExitPlayer { get; set; }
    public int Id { get; private set; }
    public int ActivatePlayerEntryNumber { get; private set; }

    public Transform Transform => transform;
    
	public void Activate(int activatePlaterEntryNumber)
	{
		ActivatePlayerEntryNumber = activatePlaterEntryNumber;
		lightningCollider.gameObject.SetActive(true);
		SetEmission(true);
		OBLAZAAudio.Play3DSfx("SFX_BTL_009_SKILL2", gameObject);
	}

	public void Deactivate()
	{
		lightningCollider.gameObject.SetActive(false);
		SetEmission(false);
        ActivatePlayerEntryNumber = -1;
    }

    public void OnTriggerEnter(Collider other)
    {
        Debug.Log($"{GetType()} OTE {other.name} {other.tag}");
        if (other.tag == "Player")
        {
            Debug.Log($"{GetType()} is Player");
            OnTriggerEnterPlayer?.Invoke(this, other);
        }
    }

	/// <summary>
	/// Plays or stops every listed particle system together; an empty list does nothing.
	/// </summary>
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
