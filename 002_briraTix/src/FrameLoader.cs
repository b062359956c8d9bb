/*
 * Defers queued actions so they run one per frame from Update on a lazily created singleton
 * component, spreading the work over successive frames.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FrameLoader : MonoBehaviour
{
	private static FrameLoader intance;

	private Queue<Action> actionsQueue = new Queue<Action>();

	private const int MaxActionsPerFrame = 1;

	public static FrameLoader Instance
	{
		get
		{
			if (FrameLoader.intance == null)
			{
				GameObject gameObject = new GameObject("FrameLoader");
				FrameLoader.intance = gameObject.AddComponent<FrameLoader>();
			}
			return FrameLoader.intance;
		}
	}

	public void EnqueueAction(Action p_action)
	{
		this.actionsQueue.Enqueue(p_action);
	}

	private void Update()
	{
		int num = 1;
		for (int i = 0; i < this.actionsQueue.Count; i++)
		{
			Action action = this.actionsQueue.Dequeue();
			if (action != null)
			{
				action();
			}
			num++;
			// num starts at 1 and is already 2 here, so the loop always exits after one action;
			// for example, three queued actions run on three consecutive frames.
			if (num >= 1)
			{
				break;
			}
		}
	}
}
