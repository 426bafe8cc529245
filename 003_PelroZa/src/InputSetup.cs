/*
 * Builds the table that binds named actions to keyboard keys and gamepad buttons. GetInputMapping
 * clears two static dictionaries, registers every action, then converts them into a flat list: one
 * InputMapping per key and one per single button flag, each holding every action name bound to
 * that input. Each call rebuilds the table from scratch, so repeated calls give the same result
 * rather than collecting duplicates.
 */
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;

namespace PelroZa
{
    static class InputSetup
    {
        static Dictionary<Keys, List<string>> keyboardMapping = new Dictionary<Keys, List<string>>();
        static Dictionary<Buttons, List<string>> gamePadMapping = new Dictionary<Buttons, List<string>>();

        public static List<InputMapping> GetInputMapping()
        {
            keyboardMapping.Clear();
            gamePadMapping.Clear();

            // Buttons joined with | are split into single flags, so DPadUp and LeftThumbstickUp
            // each carry MenuUp.
            Add("MenuUp", new Keys[] { Keys.Up }, Buttons.DPadUp | Buttons.LeftThumbstickUp);
            Add("MenuDown", new Keys[] { Keys.Down }, Buttons.DPadDown | Buttons.LeftThumbstickDown);
            Add("MenuRight", new Keys[] { Keys.Right }, Buttons.DPadRight | Buttons.LeftThumbstickRight);
            Add("MenuLeft", new Keys[] { Keys.Left }, Buttons.DPadLeft | Buttons.LeftThumbstickLeft);
            // One input can carry several actions: Space carries MenuAccept and JumpShooter, Enter
            // carries MenuAccept and Start, and Buttons.A carries MenuAccept and JumpShooter.
            Add("MenuAccept", new Keys[] { Keys.Space, Keys.Enter }, Buttons.A);
            Add("MenuBack", new Keys[] { Keys.Back, Keys.Escape}, Buttons.B | Buttons.Back);

            
            Add("Start", new Keys[] { Keys.Enter }, Buttons.Start);
            
            
            
            Add("JumpShooter", new Keys[] { Keys.Space }, Buttons.A);

            Add("Buy", new Keys[] { Keys.B }, Buttons.Y);
            // Buttons.Y is shared by Buy and HardcoreMenu.
            Add("HardcoreMenu", new Keys[] { Keys.H }, Buttons.Y);

            // These actions have keys only and no gamepad binding.
            Add("ToggleTVSafe", new Keys[] { Keys.F1 });
            Add("TurnOffMusic", new Keys[] { Keys.F2 });

            return Convert();
        }

        static List<InputMapping> Convert()
        {
            List<InputMapping> mapping = new List<InputMapping>();

            // Keyboard entries come first, then gamepad entries, each in dictionary enumeration
            // order.
            foreach (var item in keyboardMapping)
            {
                InputMapping input = new InputMapping(item.Key, item.Value.ToArray());
                mapping.Add(input);
            }

            foreach (var item in gamePadMapping)
            {
                InputMapping input = new InputMapping(item.Key, item.Value.ToArray());
                mapping.Add(input);
            }

            return mapping;
        }

        static void Add(string name, Keys[] keys, Buttons buttons)
        {
            Add(name, keys);
            Add(name, buttons);
        }

        static void Add(string name, Keys[] keys)
        {
            List<string> actions;

            // Names are not de-duplicated, so listing a key twice adds the action to that key
            // twice.
            foreach (var key in keys)
            {
                if (keyboardMapping.TryGetValue(key, out actions))
                {
                    actions.Add(name);
                }
                else
                {
                    actions = new List<string>();
                    actions.Add(name);
                    keyboardMapping.Add(key, actions);
                }
            }
        }

        static void Add(string name, Buttons buttons)
        {
            // Every one of the 32 bits is tested, so each set flag becomes its own dictionary key,
            // and an empty Buttons value adds nothing.
            for (int i = 0; i < 32; i++)
            {
                Buttons input = (Buttons)(1 << i);
                if ((buttons & input) != 0)
                {
                    List<string> actions;

                    if (gamePadMapping.TryGetValue(input, out actions))
                    {
                        actions.Add(name);
                    }
                    else
                    {
                        actions = new List<string>();
                        actions.Add(name);
                        gamePadMapping.Add(input, actions);
                    }
                }
            }
        }
    }
}
