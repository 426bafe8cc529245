using System;
using Microsoft.Xna.Framework.Input;

namespace PelroZa
{
    /// <summary>
    /// Binds a key, gamepad buttons, or both to one or more action names.
    /// </summary>
    struct InputMapping
    {
        /// <summary>
        /// The action names InputSetup binds, for InputManager.Register.
        /// </summary>
        public const string MenuAccept = "MenuAccept";
        public const string MenuBack = "MenuBack";
        public const string MenuUp = "MenuUp";
        public const string MenuDown = "MenuDown";
        public const string MenuLeft = "MenuLeft";
        public const string MenuRight = "MenuRight";
        public const string Start = "Start";

        /// <summary>
        /// Flags so one mapping can carry both input kinds.
        /// </summary>
        [Flags()]
        enum Mode : int
        {
            Keyboard = 1,
            GamePad = 2
        }

        Keys mKey;
        string[] mNames;
        Buttons mButtons;
        Mode mMappingMode;

        /// <summary>
        /// Constructs a mapping with keyboard mapping.
        /// </summary>
        /// <param name="key">The keyboard mapping.</param>
        /// <param name="names">The names of the actions that the mapping is connected to.</param>
        public InputMapping(Keys key, string[] names)
        {
            mNames = names;
            mKey = key;
            mMappingMode = Mode.Keyboard;
            // Unused side stays zero; check HaveKeyboardMapping and HaveGamePadMapping instead of
            // testing for zero.
            mButtons = Buttons.None;
        }

        /// <summary>
        /// Constructs a mapping with gamepad mapping.
        /// </summary>
        /// <param name="buttons">The gamepad mapping.</param>
        /// <param name="names">The names of the actions that the mapping is connected to.</param>
        public InputMapping(Buttons buttons, string[] names)
        {
            mNames = names;
            mButtons = buttons;
            mMappingMode = Mode.GamePad;
            mKey = Keys.None;
        }

        /// <summary>
        /// Constructs a mapping with both keyboard and gamepad mapping.
        /// </summary>
        /// <param name="key">The keyboard mapping.</param>
        /// <param name="buttons">The gamepad mapping.</param>
        /// <param name="names">The names of the actions that the mapping is connected to.</param>
        public InputMapping(Buttons buttons, Keys key, string[] names)
        {
            mNames = names;
            mKey = key;
            mButtons = buttons;
            // Both bits set, so both Have properties report true.
            mMappingMode = Mode.GamePad | Mode.Keyboard;
        }

        /// <summary>
        /// Determines whether this mapping have a valid settings for the keyboard.
        /// </summary>
        public bool HaveKeyboardMapping
        {
            get
            {
                return (mMappingMode & Mode.Keyboard) != 0;
            }
        }

        /// <summary>
        /// Determines whether this mapping have a valid settings for the gamepad.
        /// </summary>
        public bool HaveGamePadMapping
        {
            get
            {
                return (mMappingMode & Mode.GamePad) != 0;
            }
        }

        /// <summary>
        /// Gets the keyboard key mapped.
        /// </summary>
        public Keys Key
        {
            get
            {
                return mKey;
            }
        }

        /// <summary>
        /// Gets the gamepad button mapped.
        /// </summary>
        public Buttons Buttons
        {
            get
            {
                return mButtons;
            }
        }

        /// <summary>
        /// Gets a list of names this mapping contains.
        /// </summary>
        public string[] Names
        {
            get
            {
                // The array is returned as is, so callers share it with the mapping.
                return mNames;
            }
        }
    }
}
