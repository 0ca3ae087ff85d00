namespace QuavoTo
{
    // スクリプトの 1 コマンド。Id は 1 始まりの位置 (セーブの再開位置)
    public class Command
    {
        public int Id { get; set; }

        public virtual void Execute(CommandEngine engine)
        {
        }
    }
}
