using System;
using System.Linq;

using Xunit;

namespace PelroZa.Tests
{
    public class SoundBankTests
    {
        /// <summary>
        /// Every cue name the game passes to Sound.Play / Sound.PlaySound; explo1..3 are built from
        /// "explo" plus 1..3.
        /// </summary>
        private static readonly string[] Cues =
        {
            "intermission_bgm", "menu_bgm", "ingame_bgm", "levelclear_bgm",
            "Menu_Enter", "Menu_Back", "Menu_Select", "MenuFadeIn", "MenuFadeOut", "menu_swish",
            "result_swish", "result_counter", "highscore_found", "level_start_swish", "shooter_die",
            "mama_die", "game_over", "portal_open", "portal_close", "portal_destroy", "enemy spawn",
            "ammobox", "really recover", "really knockdown", "mama hit", "fire", "super fire",
            "gunclick", "jump", "shell", "recycle", "sweep", "gnugg", "switch_char_son",
            "switch_char_mama", "laugh1", "laugh2", "laugh3", "laugh4", "explo1", "explo2", "explo3",
        };

        [Fact]
        public void ShippedSoundBankHasEveryCueTheGamePlays()
        {
            // Opens Content/Audio/*.xgs, *.xwb and *.xsb from the output folder as the game does.
            var sound = new Sound();

            // SoundBank.GetCue throws ArgumentException for a name the bank lacks.
            var missing = Cues.Where(name =>
            {
                try { sound.PlaySound(name); return false; }
                catch (ArgumentException) { return true; }
            }).ToList();

            Assert.Empty(missing);
            sound.killAll();
        }
    }
}
