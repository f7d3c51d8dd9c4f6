// Stand-in for the Unity engine: Coroutine, WaitForSeconds, WaitForFixedUpdate, AsyncOperation, ResourceRequest.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Coroutine
	{
		internal readonly MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal string methodName;
		internal int readyFrame;
		internal Func<bool> wait;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			stack.Push(routine);
		}
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForFixedUpdate
	{
	}

	// Finishes at the start of the frame after the one it was made in.
	public class AsyncOperation
	{
		internal readonly int startFrame;
		private readonly Action finish;

		public bool isDone { get; private set; }

		internal AsyncOperation(Action finish)
		{
			this.finish = finish;
			startFrame = World.frame;
			World.operations.Add(this);
		}

		internal void Finish()
		{
			finish?.Invoke();
			isDone = true;
		}
	}

	public class ResourceRequest : AsyncOperation
	{
		private readonly string path;
		private readonly Type type;
		private bool loaded;
		private Object loadedAsset;

		internal ResourceRequest(string path, Type type) : base(null)
		{
			this.path = path;
			this.type = type;
		}

		// Reading it before the request is done loads the asset at once, as in Unity.
		public Object asset
		{
			get
			{
				if (!loaded)
				{
					loadedAsset = Resources.Load(path, type);
					loaded = true;
				}
				return loadedAsset;
			}
		}
	}
}
