using UnityEngine;

// Another player's voice, heard from that player's object.
public class ChasePlayerAudioOtherPlayer : IChasePlayerAudio
{
    public UJKAudio.SLOT slot;
    public int charaId;
    public GameObject target;

    public int PlayVoice(string voiceId) => target == null ? -1 : UJKAudio.PlayCharaVox(slot, charaId, voiceId);
}
