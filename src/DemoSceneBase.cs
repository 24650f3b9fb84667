/*
 * Base for demo scenes that report how they ended. Status starts as Running, and SetStatus takes
 * effect only while Running, so the first finishing status sticks and is also stored in
 * result.data under "status".
 */
using UnityEngine;

using System.Collections.Generic;

public class DemoSceneBase : MonoBehaviour
{
    public Status		status				{ get; private set; }
	public Result       result = new Result();

	public QuitRequestReason requestQuit { get; set; }

	public class Result
	{
		public Dictionary<string, object> data = new Dictionary<string, object>();
	}

	public enum Status
	{
		Running,
		Finish,
		FinishQuit,
		GotoGame,
	}

	public enum QuitRequestReason
	{
		None,
		AddCredit,
		ICCardTouch
	}


	public virtual void Init(System.Object d) { }
	protected void SetStatus(Status s)
	{
		if (status != Status.Running)
		{
			return;
		}

		status = s;
		result.data["status"] = s;
	}
}
