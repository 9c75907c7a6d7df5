// Stand-in for UnityEngine.MonoBehaviour and coroutines (Unity engine): StartCoroutine/StopCoroutine, Coroutine, WaitForSeconds.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, onEnabled;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) return null;
			if (go == null || !go.Live || destroyed)
			{
				Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
				return null;
			}
			var co = new Coroutine(this, routine);
			Engine.coroutines.Add(co);
			Engine.Step(co);
			return co;
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (var co in Engine.coroutines) if (co.routine == routine && co.owner == this) co.done = true;
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null && routine.owner == this) routine.done = true; }
		public void StopAllCoroutines() => Engine.StopCoroutines(this);

		internal override void ResetCopy(GameObject owner)
		{
			base.ResetCopy(owner);
			awoken = started = onEnabled = false;
		}
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal bool done;
		internal Coroutine waitingFor, parent;
		internal int readyFrame;
		internal double readyTime;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }
	}

	public class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
}
