/*
 * Turns polled keyboard and gamepad state into named press and release events. A fixed mapping
 * list pairs input names with a key, pad buttons, or both. CheckInput runs once per frame and
 * compares each mapping with the previous frame's state. On a change it calls every listener
 * registered for those names and the matching player. Listeners live in one replaceable instance,
 * so Clear drops them all at once. The mapping list and the controller callbacks are static and
 * survive a Clear. Connection changes per pad go to at most one callback for that pad.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace PelroZa
{
    class InputManager
    {
        /// <summary>
        /// Holds listeners and last-frame device states, and is replaced whole by Clear.
        /// </summary>
        private static InputManager instance;
        private static readonly List<InputMapping> inputMappings;

        private Dictionary<string, List<Listener>> listeners;
        private KeyboardState oldKeyboardState;
        private GamePadState[] oldGamePadStates;
        public static float Deadzone = 0.4f;

        /// <summary>
        /// Last known connection state per pad. It starts true, so a pad absent at startup is
        /// reported as disconnected on the first poll.
        /// </summary>
        private static bool[] controllerConnected;
        /// <summary>
        /// One callback slot per pad. Registering again replaces the previous callback.
        /// </summary>
        private static ControllerDelegate[] controllerCallbacks;

        static InputManager()
        {
            instance = new InputManager();
            inputMappings = InputSetup.GetInputMapping();

            controllerConnected = new bool[4];
            for (int i = 0; i < controllerConnected.Length; i++)
            {
                controllerConnected[i] = true;
            }
            controllerCallbacks = new ControllerDelegate[4];
        }

        private InputManager()
        {
            listeners = new Dictionary<string, List<Listener>>();
            oldKeyboardState = Keyboard.GetState();
            oldGamePadStates = new GamePadState[4];
            oldGamePadStates[0] = GamePad.GetState(PlayerIndex.One);
            oldGamePadStates[1] = GamePad.GetState(PlayerIndex.Two);
            oldGamePadStates[2] = GamePad.GetState(PlayerIndex.Three);
            oldGamePadStates[3] = GamePad.GetState(PlayerIndex.Four);
        }

        public static void Clear()
        {
            // Drops every listener; the new instance also takes fresh keyboard and pad states, so
            // held keys and buttons raise no press event.
            instance = new InputManager();
        }

        public static void Register(string inputName, InputDelegate target, PlayerIndex playerIndex)
        {
            instance.AddListener(inputName, new Listener(target, playerIndex));
        }

        public static void Unregister(string inputName, InputDelegate target)
        {
            // Removes only the first listener with this delegate under the name, whatever its
            // player index.
            instance.RemoveListener(inputName, target);
        }

        public static void RegisterControllerStatus(PlayerIndex playerIndex, ControllerDelegate target)
        {
            controllerCallbacks[(int)playerIndex] = target;
        }

        public static void UnregisterControllerStatus(PlayerIndex playerIndex, ControllerDelegate target)
        {
            // The slot is cleared only when the stored delegate matches, so an older owner cannot
            // remove a newer callback.
            if (controllerCallbacks[(int)playerIndex] == target)
                controllerCallbacks[(int)playerIndex] = null;
        }

        public static void CheckInput()
        {
            // Keyboard
            KeyboardState currentKeyboardState = Keyboard.GetState();

            // GamePads
            GamePadState[] currentGamePadState = new GamePadState[4];
            currentGamePadState[0] = GamePad.GetState(PlayerIndex.One);
            currentGamePadState[1] = GamePad.GetState(PlayerIndex.Two);
            currentGamePadState[2] = GamePad.GetState(PlayerIndex.Three);
            currentGamePadState[3] = GamePad.GetState(PlayerIndex.Four);

            // Check if controllers are connected
            for (int i = 0; i < 4; i++)
            {
                // Only changes are reported. A pad that stays disconnected raises no further
                // calls.
                if (controllerConnected[i] && !currentGamePadState[i].IsConnected)
                {
                    controllerConnected[i] = false;
                    if (controllerCallbacks[i] != null)
                    {
                        // PlayerIndex.One + i turns slot 2 into PlayerIndex.Three.
                        controllerCallbacks[i](PlayerIndex.One + i, false);
                    }
                }
                else if (!controllerConnected[i] && currentGamePadState[i].IsConnected)
                {
                    controllerConnected[i] = true;
                    if (controllerCallbacks[i] != null)
                    {
                        controllerCallbacks[i](PlayerIndex.One + i, true);
                    }
                }
            }
            

            // A listener may call Clear inside this loop, which swaps in a new instance whose
            // saved states were just read. Mappings checked later in the same frame then see no
            // change and raise no events.
            foreach (InputMapping mapping in inputMappings)
            {
                if (mapping.HaveGamePadMapping)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        // Switched-off pads raise no events, but their state is still saved below.
                        if (Engine.GamepadActive[i])
                        {
                            // Gamepad Buttons
                            if (currentGamePadState[i].IsButtonDown(mapping.Buttons) && instance.oldGamePadStates[i].IsButtonUp(mapping.Buttons))
                            {
                                instance.KeyAction(mapping.Names, mapping.Buttons, true, PlayerIndex.One + i);
                            }
                            else
                            {
                                if (currentGamePadState[i].IsButtonUp(mapping.Buttons) && instance.oldGamePadStates[i].IsButtonDown(mapping.Buttons))
                                {
                                    instance.KeyAction(mapping.Names, mapping.Buttons, false, PlayerIndex.One + i);
                                }
                            }
                        }
                    }
                }


                if (mapping.HaveKeyboardMapping)
                {
                    //Keyboard key
                    KeyState keyState = currentKeyboardState[mapping.Key];
                    KeyState oldKeyState = instance.oldKeyboardState[mapping.Key];

                    if (keyState == KeyState.Down && oldKeyState == KeyState.Up)
                    {
                        // Keyboard events always come as player one, so only listeners registered
                        // for PlayerIndex.One hear keys.
                        instance.KeyAction(mapping.Names, mapping.Key, true);
                    }
                    else
                    {
                        if (keyState == KeyState.Up && oldKeyState == KeyState.Down)
                        {
                            instance.KeyAction(mapping.Names, mapping.Key, false);
                        }
                    }
                }
            }

            // Update stuff
            instance.oldKeyboardState = currentKeyboardState;
            instance.oldGamePadStates = currentGamePadState;
        }

        public void KeyAction(string[] names, Buttons buttons, bool pressed, PlayerIndex index)
        {
            KeyAction(names, buttons, Keys.None, index, pressed);
        }

        private void KeyAction(string[] names, Keys key, bool pressed)
        {
            KeyAction(names, Buttons.None, key, PlayerIndex.One, pressed);
        }

        /// <summary>
        /// Calls the listeners of each name whose player index equals the event's. The key or
        /// buttons not involved are passed as Keys.None or Buttons.None.
        /// </summary>
        private void KeyAction(string[] names, Buttons buttons, Keys key, PlayerIndex gamePadIndex, bool pressed)
        {
            foreach (string name in names)
            {
                List<Listener> nameListeners;
                if (listeners.TryGetValue(name, out nameListeners))
                {
                    // A copy is gone through, so a listener may register or unregister meanwhile.
                    foreach (Listener listener in nameListeners.ToArray())
                    {
                        // Listeners for other players are skipped. A listener for player two never
                        // hears keyboard events.
                        if (listener.Index == gamePadIndex)
                        {
                            listener.Target(buttons, gamePadIndex, key, pressed);
                        }

                    }
                }
            }
        }

        private void AddListener(string inputName, Listener newListener)
        {
            List<Listener> nameListeners;
            if (listeners.TryGetValue(inputName, out nameListeners))
            {
                // Duplicates are allowed. A delegate registered twice is called twice per event.
                nameListeners.Add(newListener);
            }
            else
            {
                nameListeners = new List<Listener>();
                nameListeners.Add(newListener);
                listeners[inputName] = nameListeners;
            }
        }

        private void RemoveListener(string inputName, InputDelegate target)
        {
            List<Listener> nameListeners;
            if (listeners.TryGetValue(inputName, out nameListeners))
            {
                for (int i = 0; i < nameListeners.Count; i++)
                {
                    if (nameListeners[i].Target == target)
                    {
                        nameListeners.RemoveAt(i);
                        // Stops at the first match.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Pairs a callback with the player whose input it wants.
        /// </summary>
        private struct Listener
        {
            public InputDelegate Target;
            public PlayerIndex Index;

            public Listener(InputDelegate target, PlayerIndex playerIndex)
            {
                Target = target;
                Index = playerIndex;
            }
        }

    }
}
