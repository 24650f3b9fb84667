/// <summary>
/// Plays a voice by string id and returns an int.
/// </summary>
public interface IChasePlayerAudio
{
    int PlayVoice(string voiceId);
}
