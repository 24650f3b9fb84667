/// <summary>
/// Silent voice player: plays nothing and returns -1 for every voice.
/// </summary>
public class ChasePlayerAudioNop : IChasePlayerAudio
{
    public int PlayVoice(string voiceId) => -1;
}
