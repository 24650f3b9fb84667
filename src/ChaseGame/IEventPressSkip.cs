/*
 * Exposes one get-and-set flag that records a skip request.
 */
namespace ChaseGame
{
  internal interface IEventPressSkip
  {
    bool IsSkipRequested { get; set; }
  }
}
