using System;
using System.Collections;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

namespace PelroZa
{
    /// <summary>
    /// Manages an arbitrary number of coroutines.
    /// Running and Paused coroutines are stored separately to prevent iteration problems
    /// </summary>
    public class CoroutineManager
	{
        #region Corountine ID         

        /// <summary>
        /// A unique identifier for a coroutine
        /// </summary>
        private class CoroutineID : ICoroutineID, IEquatable<CoroutineID>
        {
            /// <summary>
            /// Constructs a coroutine id from an integer
            /// </summary>
            /// <param name="id"></param>
            public CoroutineID(int id)
            {
                ID = id;
            }

            /// <summary>
            /// The integer ID
            /// </summary>
            public int ID { get; private set; }

            /// <summary>
            /// Determines if this CoroutineID equal the other CoroutineID
            /// </summary>
            /// <param name="other"></param>
            /// <returns></returns>
            public bool Equals(CoroutineID other)
            {
                // Equals is overridden without GetHashCode, so dictionary lookups only match the
                // same CoroutineID instance; the manager always stores and returns that one
                // instance, so callers must keep the handle they were given.
                return ID == other.ID;
            }
        }
        #endregion

        #region Coroutine

        // Represents a currently running coroutine and its state
        private class Coroutine
        {

            #region data

            // True if the coroutine has been started before
            private bool started;

            // The current execution stack of the coroutine
            private Stack<IEnumerator> stack;

            // The current IEnumerator being executed
            private IEnumerator current;

            // User specified method to run when the coroutine end(for whatever reason)
            private CoroutineFinalizer finalizer;

            // The coroutine's ID
            private ICoroutineID id;
            #endregion

            #region constructors

            /// <summary>
            /// Constructs a coroutine from the user specified coroutine and optional finializer
            /// </summary>
            /// <param name="coroutine"></param>
            /// <param name="finalizer"></param>
            public Coroutine( IEnumerator enumerator, CoroutineFinalizer finalizer, ICoroutineID id )
            {
                // not started
                started = false;

                // set the finalizer
                this.finalizer = finalizer;

                // set the ID
                this.id = id;

                // initialize the stack
                stack = new Stack<IEnumerator>();

                // set the current coroutine
                current = enumerator;
            }

            #endregion

            #region core functions

            /// <summary>
            /// Runs the coroutine. Returns true if there is more to execute,
            /// flase otherwise
            /// </summary>
            /// <returns>True if there is more to execute, false otherwise</returns>
            public bool Execute()
            {
                // A coroutine that is still waiting reports true without stepping; only RunCurrent
                // can end it.
                return !ShouldRun() || RunCurrent();
            }

            /// <summary>
            /// Runs the cleanup function for this coroutine if one was found
            /// </summary>
            public void Cleanup()
            {
                // if we have a finalizer and started
                if (finalizer != null && started)
                {
                    // Finalizers run only for coroutines that executed at least once, so one
                    // stopped before its first Tick gets no callback.
                    finalizer(id);
                }
            }
            #endregion

            #region private functions
            /// <summary>
            /// Determines if the coroutine should execute or should be
            /// waiting
            /// </summary>
            /// <returns>True if the coroutine should be executed, false otherwise</returns>
            private bool ShouldRun()
            {
                // If not started, we should run
                if (!started)
                {
                    // The first call runs straight away, before MoveNext has produced any Current
                    // to inspect.
                    started = true;
                    return true;
                }

                // if we are not waiting, we should run
                if (current.Current == null)
                {
                    // A yield of null means "resume next tick".
                    return true;
                }

                // try to cast to a wait for update
                WaitForUpdate wait = current.Current as WaitForUpdate;

                // if we casted properly
                if (wait != null)
                {
                    // update the wait time
                    wait.WaitTime -= Engine.FrameTime;

                    // if the wait time is over, run
                    if (wait.WaitTime <= 0)
                    {
                        // Time overshoot is not carried over: a 0.5 wait with 0.2 frames runs
                        // after three ticks, at -0.1.
                        return true;
                    }
                    // otherwise, dont
                    else
                    {
                        // The WaitForUpdate object is changed in place, so the same instance must
                        // not be yielded twice expecting a fresh wait.
                        return false;
                    }
                }

                // if we dont understand the wait type, run
                return true;
            }

            /// <summary>
            /// This function runs the current state in the coroutine.
            /// If another coroutine is returned, it is made the current
            /// one, pushing the current to the stack.
            /// If the coroutine finished, pop the previous current and
            /// make it the current.
            /// </summary>
            /// <returns>True if the coroutine should continue, false otherwise</returns>
            private bool RunCurrent()
            {
                // move to and execute the next piece of code
                if (current.MoveNext())
                {
                    // try to cast it to a corountine
                    IEnumerator nested = current.Current as IEnumerator;

                    // if we found one
                    if (nested != null)
                    {
                        // push the current onto the stack
                        stack.Push(current);

                        // mae it the current one
                        current = nested;
                    }
                }
                else
                {
                    // if we have something to pop
                    if (stack.Count > 0)
                    {
                        // set the current to it
                        current = stack.Pop();
                    }
                    // otherwise we are done, return
                    else
                    {
                        // The outermost enumerator has ended with nothing left on the stack; the
                        // caller treats this as finished.
                        return false;
                    }
                }

                // there is more to run, return continue
                return true;
            }
            #endregion
        }

        #endregion

        #region data

        // Coroutine to be added this update
        private Dictionary<CoroutineID, Coroutine> newCoroutines;

        // Coroutines currently running this update
        private Dictionary<CoroutineID, Coroutine> coroutines;

        // Paused coroutines
        private Dictionary<CoroutineID, Coroutine> pausedCoroutines;

        // Finished coroutines
        private Dictionary<CoroutineID, Coroutine> finishedCoroutines;

        // The next coroutine ID
        private int nextID;

        #endregion

        #region accessors

        /// <summary>
        /// The number of running coroutines managed. Running
        /// means in the coroutine dictionary, so this excludes
        /// paused and waiting.
        /// </summary>
        public int RunningCount
        {
            get
            {
                return coroutines.Count;
            }
        }

        /// <summary>
        /// The number of paused coroutines
        /// </summary>
        public int PausedCount
        {
            get
            {
                return pausedCoroutines.Count;
            }
        }
        #endregion

        #region constructor

        /// <summary>
        /// Constructs a CoroutineManager
        /// </summary>
        public CoroutineManager()
        {
			// initialize the new coroutine dictionary
			newCoroutines = new Dictionary<CoroutineID, Coroutine>();

			// initialize the coroutines dictionary
			coroutines = new Dictionary<CoroutineID, Coroutine>();

            // initialize the paused coroutine dictionary
            pausedCoroutines = new Dictionary<CoroutineID, Coroutine>();

            // initialzie the finished dictionary
            finishedCoroutines = new Dictionary<CoroutineID, Coroutine>();

            // set the next id to 0
            nextID = 0;
        }
        #endregion

        #region core functions

        /// <summary>
        /// Starts a coroutine with a default null finalizer
        /// </summary>
        /// <param name="coroutine"></param>
        /// <returns></returns>
        public ICoroutineID StartCoroutine(IEnumerator coroutine)
        {
            return StartCoroutine(coroutine, null);
        }

        /// <summary>
        /// Starts a new coroutine with the user specified coroutine and finializer
        /// </summary>
        /// <param name="coroutine">The coroutine to run</param>
        /// <param name="finalizer">A method to run when the coroutine completes</param>
        /// <returns></returns>
        public ICoroutineID StartCoroutine( IEnumerator coroutine, CoroutineFinalizer finalizer )
        {
            // create a new ID
            CoroutineID id = new CoroutineID( nextID++ );

            // create the coroutine object
            newCoroutines.Add(id, new Coroutine(coroutine, finalizer, id));

            // return a reference to the coroutine ID
            return id;
        }

        /// <summary>
        /// Pauses the coroutine with the specified ID
        /// </summary>
        /// <param name="id"></param>
        public void PauseCoroutine( ICoroutineID id )
        {
            // Handles not made by this manager are ignored.
            CoroutineID cid = id as CoroutineID;

            // if the cast failed, leave
            if (cid == null)
            {
                return;
            }

            // look for the coroutine
            Coroutine c;
            // Adding to pausedCoroutines throws if the ID is already there, but a coroutine lives
            // in only one of these dictionaries at a time, so that cannot happen here.
            if (coroutines.TryGetValue(cid, out c))
            {
                // put the paused coroutine in the pausedCoroutine dictionary
                pausedCoroutines.Add(cid, c);

                // remove it from the running coroutine dictionary
                coroutines.Remove(cid);
            }
            // or the new coroutines
            else if( newCoroutines.TryGetValue( cid, out c ) )
            {
                // add it to the paused coroutines
                pausedCoroutines.Add(cid, c);

                // remove it from the new coroutines
                newCoroutines.Remove(cid);
            }
        }

        /// <summary>
        /// Resumes the paused coroutine with the specified ID
        /// </summary>
        /// <param name="id"></param>
        public void ResumeCoroutine( ICoroutineID id )
        {

			// Resumed coroutines go through newCoroutines, so they run again on the next Tick, not
			// partway through the current one.
			CoroutineID cid = id as CoroutineID;

			// if the cast failed, leave
			if (cid == null)
			{
				return;
			}

			// look for a paused coroutine with the ID
			Coroutine c;
            if( cid != null && pausedCoroutines.TryGetValue( cid, out c ))
            {
                // remove it from the paused dict
                pausedCoroutines.Remove(cid);

                // put it in the new dict
                newCoroutines.Add(cid, c);
            }
        }

        /// <summary>
        /// Dereferences a coroutine
        /// </summary>
        /// <param name="id"></param>
        public void StopCoroutine(ICoroutineID id)
        {

			// Stopping only marks the coroutine; removal and cleanup happen in RemoveFinished.
			// This keeps Tick from changing the running dictionary while it iterates over it.
			CoroutineID cid = id as CoroutineID;

			// if the cast failed or the coroutine has
			// already stopped, leave
			if (cid == null || finishedCoroutines.ContainsKey(cid))
			{
				return;
			}

			// look for the running coroutine
			Coroutine c;
            if( coroutines.TryGetValue( cid, out c) )
            {
                finishedCoroutines.Add(cid, c);
            }
            // then look for the pause coroutine
            else if (pausedCoroutines.TryGetValue(cid, out c))
            {
                finishedCoroutines.Add(cid, c);
            }
            // then look for a new coroutine, which must not be moved in by the next Tick
            else if (newCoroutines.TryGetValue(cid, out c))
            {
                newCoroutines.Remove(cid);
                finishedCoroutines.Add(cid, c);
            }
        }

        /// <summary>
        /// Stops all coroutines in all dictionaries
        /// </summary>
        public void StopAllCoroutines()
        {
            // stop the running coroutines
            foreach (KeyValuePair<CoroutineID, Coroutine> c in coroutines)
            {
                // if we havent finshed the coroutine
                if( !finishedCoroutines.ContainsKey(c.Key) )
                {
                    // The check stops Add from throwing for IDs that were already stopped this
                    // tick.
                    finishedCoroutines.Add(c.Key, c.Value);
                }
            }

            // stop the paused coroutines
            foreach (KeyValuePair<CoroutineID, Coroutine> c in pausedCoroutines)
            {
                // if we havent finished the corotuine
                if( !finishedCoroutines.ContainsKey(c.Key) )
                {
                    finishedCoroutines.Add(c.Key, c.Value);
                }
            }

            // remove the new corotuines
            newCoroutines.Clear();
        }

        /// <summary>
        /// Ticks the coroutine manager
        /// </summary>
        public void Tick()
        {
            // move the new coroutines into the running coroutine dictionary
            foreach (KeyValuePair<CoroutineID, Coroutine> c in newCoroutines)
            {
                // A coroutine started during a tick waits in newCoroutines until the next one;
                // adding it to the running dictionary mid-loop would break the enumeration.
                coroutines.Add(c.Key, c.Value);
            }

            // clear out the new coroutines
            newCoroutines.Clear();

            // remove finished coroutines
            RemoveFinished();

            // for all running coroutines
            foreach ( KeyValuePair<CoroutineID, Coroutine> c in coroutines )
            {
                // try to execute it
                if(  !c.Value.Execute() )
                {
                    // if we can't execute it, it is done. Stop it
                    StopCoroutine( c.Key );
                }
            }

            // remove coroutines that finished this update
            RemoveFinished();
        }

        // Removes the finished coroutines from both the
        // running an pause coroutine dictionaries
        private void RemoveFinished()
        {
            // go through the finished coroutines dictionary; a finalizer may stop more, which are
            // gone through in the next pass
            while (finishedCoroutines.Count > 0)
            foreach( KeyValuePair<CoroutineID, Coroutine> c in new List<KeyValuePair<CoroutineID, Coroutine>>(finishedCoroutines) )
            {
                // cleanup
                c.Value.Cleanup();

                // remove it from the running list
                coroutines.Remove( c.Key );

                // remove it from the paused list
                pausedCoroutines.Remove( c.Key );

                // take it off the finished queue
                finishedCoroutines.Remove( c.Key );
            }
        }
        #endregion        
    }
}
