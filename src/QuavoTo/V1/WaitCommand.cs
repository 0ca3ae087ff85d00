/*
 * Holds one wait step: WaitForInput selects waiting for input, and otherwise Time gives the
 * duration in seconds.
 */
namespace QuavoTo.V1
{
    // wait(秒) / wait_input
    public class WaitCommand : CommandV1
    {
        public bool WaitForInput;
        public float Time;

        public override string ToString()
        {
            return "ID : " + Id + " " + (WaitForInput ? "WAIT INPUT" : "WAIT : " + Time);
        }
    }
}
