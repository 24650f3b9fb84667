/*
 * Reuses the Halloween item and bingo fields unchanged under a type of its own.
 */
using System.Collections.Generic;

namespace ChaseGame.UserData
{
    public class Event2312ChristmasData : Event2310HalloweenData
    {

    }
}
