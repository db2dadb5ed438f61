// Part of the service stand-ins (ads, billing): runs on a later frame the callbacks that an SDK
// would deliver from its own side, from one kept GameObject.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Stubs
{
	public class Later : MonoBehaviour
	{
		private static Later _runner;
		private List<Action> _queue = new List<Action>();

		public static void Run(Action action)
		{
			if (_runner == null)
			{
				GameObject container = new GameObject("ServiceCallbacks");
				DontDestroyOnLoad(container);
				_runner = container.AddComponent<Later>();
			}
			_runner._queue.Add(action);
		}

		void Update()
		{
			List<Action> due = _queue;
			_queue = new List<Action>();
			foreach (Action action in due)
			{
				action();
			}
		}
	}
}
