/*
 * Disposable tutorial object wired with one common tutorial event.
 */
using UnityEngine;
using UnityEngine.UI;

public interface ITutorialObject : System.IDisposable
{
  void SetEvent(ChaseGame.Tutorial.TutorialCommonEvent tutorialEvent);

}
