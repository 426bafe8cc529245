using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using PelroZa;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PelroZa.Tests
{
    /// <summary>
    /// The one Engine of the test run (its state is static), started and stepped on a thread of its
    /// own, since the GL context belongs to the thread that made it.
    /// </summary>
    static class EngineFixture
    {
        static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        static Engine engine;
        static bool started;
        static Thread thread;

        /// <summary>Runs the action on the engine's thread and waits for it.</summary>
        public static void Do(Action action)
        {
            if (!started)
            {
                started = true;
                // The storage stand-in keeps the highscore table under this folder, not the user's.
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", System.IO.Path.Combine(System.IO.Path.GetTempPath(), "pelroza-tests-" + Guid.NewGuid()));
                thread = new Thread(() => { foreach (var a in work.GetConsumingEnumerable()) a(); }) { IsBackground = true };
                thread.Start();
                Run(() => { engine = new Engine(); engine.RunOneFrame(); });
            }
            Run(action);
        }

        static void Run(Action action)
        {
            if (Thread.CurrentThread == thread)
            {
                action();
                return;
            }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                work.Add(() => { try { action(); } catch (Exception e) { error = e; } finally { done.Set(); } });
                done.Wait();
            }
            if (error != null)
                throw new Exception("On the engine thread: " + error.Message, error);
        }

        static readonly MethodInfo update = typeof(Game).GetMethod("Update", BindingFlags.NonPublic | BindingFlags.Instance);
        static readonly MethodInfo draw = typeof(Game).GetMethod("Draw", BindingFlags.NonPublic | BindingFlags.Instance);
        static TimeSpan total;

        /// <summary>
        /// One frame of 1/60 s without waiting for the clock: what Game.Tick does for a frame
        /// (the dispatcher, which hands finished sound voices back, and an update), and a draw
        /// every fourth frame.
        /// </summary>
        static void Step()
        {
            TimeSpan frame = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);
            total += frame;
            GameTime time = new GameTime(total, frame);
            FrameworkDispatcher.Update();
            update.Invoke(engine, new object[] { time });
            if (total.Ticks / frame.Ticks % 4 == 0)
                draw.Invoke(engine, new object[] { time });
        }

        /// <summary>Runs whole frames (update and draw) of the game.</summary>
        public static void Frames(int count)
        {
            Do(() => { for (int i = 0; i < count; i++) Step(); });
        }

        /// <summary>Steps frames until the condition holds; false if it never does.</summary>
        public static bool FramesUntil(Func<bool> condition, int max = 600)
        {
            bool met = false;
            Do(() => { for (int i = 0; i < max && !(met = condition()); i++) Step(); });
            return met;
        }

        /// <summary>
        /// Presses and releases an action the way InputManager raises it for a pad, then lets a
        /// frame run.
        /// </summary>
        public static void Press(string action, PlayerIndex index = PlayerIndex.One)
        {
            Do(() =>
            {
                object input = typeof(InputManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                var key = typeof(InputManager).GetMethod("KeyAction", new[] { typeof(string[]), typeof(Buttons), typeof(bool), typeof(PlayerIndex) });
                key.Invoke(input, new object[] { new[] { action }, Buttons.A, true, index });
                Step();
                input = typeof(InputManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                key.Invoke(input, new object[] { new[] { action }, Buttons.A, false, index });
                Step();
            });
        }

        /// <summary>Steps frames until the game is in a state of type T.</summary>
        public static bool Reaches<T>(int frames = 300) where T : State
        {
            return FramesUntil(() => Engine.GetCurrentState() is T, frames);
        }

        /// <summary>A private field of a game object.</summary>
        public static object Field(object target, string name)
        {
            return target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }

        /// <summary>Enters a state by its registered name, as the game does.</summary>
        public static void Change(string state)
        {
            Do(() => Engine.ChangeState(state));
        }

        public static State Current
        {
            get { State s = null; Do(() => s = Engine.GetCurrentState()); return s; }
        }
    }
}
