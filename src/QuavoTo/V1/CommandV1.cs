using UnityEngine;

namespace QuavoTo.V1
{
    // コマンドクラス
    public class CommandV1 : Command
    {
    }
}
