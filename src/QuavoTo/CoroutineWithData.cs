/*
 * Runs an enumerator as a coroutine on the given `MonoBehaviour`, storing each yielded value in
 * `result`. Callers yield on `Coroutine` and then read the last value; `IsSuccess` holds when that
 * value is null.
 */
using System.Collections;
using UnityEngine;

namespace QuavoTo
{
	public class CoroutineWithData
	{
		IEnumerator _target;

		public object result;

		public Coroutine Coroutine { get; private set; }

		public CoroutineWithData(MonoBehaviour owner_, IEnumerator target_)
		{
			this._target = target_;

			Coroutine = owner_.StartCoroutine(Run());
		}


		public bool IsSuccess
		{
			get { return this.result == null; }//処理が成功したかどうか
		}

		private IEnumerator Run()
		{
			while (this._target.MoveNext())
			{
				this.result = this._target.Current;
				yield return this.result;
			}
		}
	}
}
