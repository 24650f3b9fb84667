/*
 * Tutorial data access: it exposes the game-main data stores, takes an event hub, receives a
 * UI-loaded signal and runs a role-change cut scene that can be awaited.
 */
using System.Threading.Tasks;
using ChaseGame.Entry;

namespace ChaseGame.Tutorial
{
  public interface IDataAccessTutorial
  {
    IGameMainDataStores GameMainDataStores { get; }
    void SetEventHub(TutorialEventHub eh);
    void LoadedUI();
    Task CutSceneRoleChange();
  }
}
