/*
 * Implementers get each command's name and string arguments with the state and engine, return a
 * bool, and report an order number.
 */
using System.Collections.Generic;

namespace QuavoTo.V1
{
    /// <summary>
    /// コマンド処理時に応答させ、シーンのステートマシンに作用する状態を定義する
    /// ※マネージャ的なものに作用させる
    /// </summary>
    public interface CommandResponder
    {
        bool ApplyCommandToState(string name, List<string> args, SceneStateManager.State state, CommandEngine engine);
        void Force(bool playing);
        int GetOrder();
    }
}
