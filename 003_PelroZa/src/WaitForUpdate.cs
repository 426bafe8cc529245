/*
 * A YieldAction that carries only a wait time, zero when built without one.
 */
namespace PelroZa
{
    public class WaitForUpdate : YieldAction
    {
        public WaitForUpdate()
            : this(0f)
        {
        }

        public WaitForUpdate(float waitTime)
        {
            WaitTime = waitTime;
        }

        public float WaitTime { get; set; }
    }
}
