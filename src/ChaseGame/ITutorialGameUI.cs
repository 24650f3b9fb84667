/*
 * Disposable tutorial UI contract, wired with one UI event and one common event.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame
{
  namespace Tutorial
  {
    public interface ITutorialGameUI : global::System.IDisposable
    {
      void SetEvent(TutorialUIEvent uEvent, TutorialCommonEvent cmnEvent);
    }
  }
}
