/*
 * Reuses Event2307QMAData's stamp count unchanged under a type of its own.
 */
using System.Collections.Generic;

namespace ChaseGame.UserData
{
    public class Event2309TALBETOR2023Data : Event2307QMAData
    {

    }
}
