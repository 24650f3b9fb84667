/// <summary>
/// Plays the set character's voice in the set slot, returning UJKAudio's result.
/// </summary>
public class ChasePlayerAudioSelfPlayer : IChasePlayerAudio
{
    public UJKAudio.SLOT slot;
    public int charaId;

    public int PlayVoice(string voiceId) => UJKAudio.PlayCharaVox(slot, charaId, voiceId);
}
