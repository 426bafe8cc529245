using System.Collections.Generic;
using Xunit;

namespace PelroZa.Tests
{
    /// <summary>The coroutine manager that runs every transition and timed sequence of the game.</summary>
    public class CoroutineManagerTests
    {
        static IEnumerator<YieldAction> Count(int[] runs)
        {
            while (true)
            {
                runs[0]++;
                yield return null;
            }
        }

        [Fact]
        public void StoppedCoroutinesRunNoMoreEvenWhenAFinalizerStopsAnother()
        {
            CoroutineManager manager = new CoroutineManager();
            int[] runs = { 0 };

            // Stopped before the tick that would move it in: it never runs.
            manager.StopCoroutine(manager.StartCoroutine(Count(runs)));
            manager.Tick();
            Assert.Equal(0, runs[0]);

            // The finalizer of a stopped coroutine stops another running one.
            ICoroutineID other = manager.StartCoroutine(Count(runs));
            ICoroutineID first = manager.StartCoroutine(Count(new int[1]), id => manager.StopCoroutine(other));
            manager.Tick();
            manager.StopCoroutine(first);
            manager.Tick();
            Assert.Equal(0, manager.RunningCount);
            int after = runs[0];
            manager.Tick();
            Assert.Equal(after, runs[0]);
        }
    }
}
