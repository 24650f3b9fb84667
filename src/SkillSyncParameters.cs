/*
 * Sends EnkiCursedRate as one byte: it is clamped to 0..1 and scaled to 0..255, so 0.25 becomes
 * 64, which reads back as about 0.251.
 */
using UnityEngine;

public class SkillSyncParameters
{
    public float EnkiCursedRate { get; set; }

    public byte SerializeEnkiCursedRate() => (byte)Mathf.RoundToInt(Mathf.Clamp01(EnkiCursedRate) * 255f);
    public void DeserializeEnkiCursedRate(byte val) => EnkiCursedRate = val / 255f;
}
