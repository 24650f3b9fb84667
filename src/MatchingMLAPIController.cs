/*
 * Forwards UI requests for role change, emotes, BGM, the customize page, the mission window and
 * finishing the match to an injected IInputMatchingMLAPI use case. Each Send method does nothing
 * while no use case is assigned, so calls made before UseCase is set, or after Dispose or
 * OnDisable, are dropped.
 */
using UnityEngine;

public class MatchingMLAPIController : MonoBehaviour
{
    private IInputMatchingMLAPI _useCase = null;
    public IInputMatchingMLAPI UseCase
    {
        get => _useCase;
        set => _useCase = value;
    }

    public void SendChangeClientRole()
    {
        if (_useCase != null)
        {
            _useCase.SendChangeClientRole();
        }
    }

    public void SendPlayEmote(int idEmote)
    {
        if (_useCase != null)
        {
            _useCase.SendPlayEmote(idEmote);
        }
    }

    public void SendPlayBGM(int bgm)
    {
        if (_useCase != null)
        {
            _useCase.SendPlayBGM(bgm);
        }
    }

    public void SendOpenCustomizePage()
    {
        if (_useCase != null)
        {
            _useCase.OpenCustomize();
        }
    }

    public void SendOpenMissionWindow()
    {
        if (_useCase != null)
        {
            _useCase.OpenMissionWindow();
        }
    }

    public void SendCloseMissionWindow()
    {
        if (_useCase != null)
        {
            _useCase.CloseMissionWindow();
        }
    }

    public void SendFinishMatching()
    {
        if (_useCase != null)
        {
            _useCase.SendFinishMatching();
        }
    }

    /// <summary>
    /// Disposes the use case and drops the reference; a second call finds null and does nothing.
    /// </summary>
    public void Dispose()
    {
        if (_useCase != null)
        {
            _useCase.Dispose();
            _useCase = null;
        }
    }

    /// <summary>
    /// Clears the reference without calling Dispose on it.
    /// </summary>
    private void OnDisable()
    {
        _useCase = null;
    }
}
