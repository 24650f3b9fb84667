/*
 * Adds nothing to Event2310HalloweenData and reuses its saved fields.
 */
using System.Collections.Generic;

namespace ChaseGame.UserData
{
    public class Event2210HaloweenData : Event2310HalloweenData
    {

    }
}
