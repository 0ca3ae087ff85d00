using UnityEngine;
using QuavoTo.V1;

namespace QuavoTo
{
	/// <summary>
	/// 1回のプレイのルート ("engine"): 章のマニフェストを持ち、スレッドとキャンバスの親になる
	/// </summary>
	public class CommandEngine : MonoBehaviour
	{
		/// <summary>
		/// スクリプトだけで始めたプレイ (エディタプレビュー) ではマニフェストが無いので、空の V1 のものを置く
		/// </summary>
		public QuavoToManifest Manifest { get; set; } = new QuavoToManifest {
			Engine = new EngineManifest { Version = ((int)QUAVOTO_API_VERSION.V1).ToString() }
		};

		void Awake()
		{
			CanvasResponder.Register();
		}

		void Update()
		{
			CanvasManager.Animate(Time.deltaTime);
		}
	}
}
