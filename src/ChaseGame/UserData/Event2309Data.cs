/*
 * Reuses Event2308Data's fields unchanged under a type of its own.
 */
using System.Collections.Generic;

namespace ChaseGame.UserData
{
    public class Event2309Data : Event2308Data
    {

    }
}
