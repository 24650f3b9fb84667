/*
 * Empty disposable stage presenter, plus the chat callback holder that matching receivers share.
 */
using System;

/// <summary>ステージ上でのマッチング／UIview</summary>
public class MatchingMLAPIStagePresenter : IDisposable
{
	public void Dispose()
	{
	}
}

public class MatchingUIEventMlapi: IMatchingUIEvent {
	public Action<int, int> OnChatReceived { get; set;}
}
