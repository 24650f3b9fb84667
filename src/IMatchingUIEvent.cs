/*
 * Matching-screen event: a chat-received callback that takes two integers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ChaseGame;

public interface IMatchingUIEvent
{
    Action<int, int> OnChatReceived { get; set; }
}
