/*
 * Drives the game's menu states end to end through the shared engine. A test registers a new state
 * in Engine.mStateMap and switches to it inside EngineFixture.Do, feeds named actions through
 * EngineFixture.Press, then waits with FramesUntil, Reaches or Frames until the current state, or
 * a screen's State field read by name, shows the expected step. Engine.LevelDetails,
 * StateBuy.ExitGame and the state map are static and outlive a test, so tests reset the fields
 * they check before driving a screen. MainMenuList and PlayerSelect build fresh screens so that
 * earlier presses and choices don't carry over.
 */
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace PelroZa.Tests
{
    /// <summary>
    /// The menu screens as the running game joins them: states entered by name, actions pressed
    /// through InputManager, frames stepped.
    /// </summary>
    public class MenuFlowTests
    {
        /// <summary>A new main menu on its list, driven by pad one.</summary>
        static StateMainMenu MainMenuList()
        {
            // Assigned inside the lambda, so the returned reference is the very instance
            // registered under "MainMenu".
            StateMainMenu menu = null;
            EngineFixture.Do(() =>
            {
                // A new instance replaces any main menu an earlier test left, so its State starts
                // from the beginning.
                Engine.mStateMap["MainMenu"] = menu = new StateMainMenu();
                Engine.ChangeState("MainMenu");
            });
            // MenuBack from the list goes back to "Splash", so accept here moves from the splash
            // to the list; State is compared as text because Field hands back an object.
            EngineFixture.Press("MenuAccept");
            Assert.True(EngineFixture.FramesUntil(() => EngineFixture.Field(menu, "State").ToString() == "Main"));
            return menu;
        }

        [Fact]
        public void StartPlaysLogoAndIntroThenOpensTheMainMenu()
        {
            EngineFixture.Do(() => { Engine.mStateMap["Intro"] = new StateIntro(); Engine.ChangeState("Intro"); });
            // Untouched, the logo and intro run by themselves into the main menu; 900 is the limit
            // handed to Reaches.
            Assert.True(EngineFixture.Reaches<StateMainMenu>(900));

            // Start skips the whole sequence; accept ends the logo, then leaves the intro.
            EngineFixture.Do(() => { Engine.mStateMap["Intro"] = new StateIntro(); Engine.ChangeState("Intro"); });
            EngineFixture.Press("Start");
            // Checked with no frames stepped, so Start must switch states within its own press.
            Assert.IsType<StateMainMenu>(EngineFixture.Current);

            EngineFixture.Do(() => { Engine.mStateMap["Intro"] = new StateIntro(); Engine.ChangeState("Intro"); });
            EngineFixture.Press("MenuAccept");
            // The first accept ends the logo, so the intro screen's State turns to "Intro" within
            // the 60 given to FramesUntil.
            Assert.True(EngineFixture.FramesUntil(() => EngineFixture.Field(Engine.GetCurrentState(), "State").ToString() == "Intro", 60));
            EngineFixture.Press("MenuAccept");
            Assert.IsType<StateMainMenu>(EngineFixture.Current);
        }

        [Fact]
        public void MainMenuEntriesOpenTheirScreens()
        {
            // Entry 1..4 by pressing down from the first; entry 5 by wrapping up from it.
            string[][] presses = { new string[0], new[] { "MenuDown" }, new[] { "MenuDown", "MenuDown" },
                new[] { "MenuDown", "MenuDown", "MenuDown" }, new[] { "MenuUp" } };
            // screens[i] pairs with presses[i]; the fifth entry is reached by MenuUp wrapping from
            // the first entry to the last.
            System.Type[] screens = { typeof(StateStoryMode), typeof(StatePlayerSelect), typeof(StateHighscore),
                typeof(StateCredits), typeof(StateBuy) };
            for (int i = 0; i < presses.Length; i++)
            {
                // Reset on every pass, so the assertion after the loop reflects only the quit
                // entry.
                StateBuy.ExitGame = false;
                MainMenuList();
                foreach (string press in presses[i])
                    EngineFixture.Press(press);
                EngineFixture.Press("MenuAccept");
                Assert.True(EngineFixture.FramesUntil(() => Engine.GetCurrentState().GetType() == screens[i]), screens[i].Name);
                // The story entry must leave SurvivalMode false and the second entry must set it;
                // later entries aren't checked.
                if (i < 2)
                    Assert.Equal(i == 1, Engine.LevelDetails.SurvivalMode);
            }
            // In trial mode, quit opens the buy screen set to end the game.
            Assert.True(StateBuy.ExitGame);
        }

        [Fact]
        public void MainMenuBackReturnsToTheSplashAndBuyOpensTheBuyScreen()
        {
            StateMainMenu menu = MainMenuList();
            EngineFixture.Press("MenuBack");
            // Back stays in the same StateMainMenu instance and only moves its State to "Splash".
            Assert.True(EngineFixture.FramesUntil(() => EngineFixture.Field(menu, "State").ToString() == "Splash"));

            MainMenuList();
            EngineFixture.Press("Buy");
            Assert.True(EngineFixture.Reaches<StateBuy>());
        }

        [Fact]
        public void StoryPickerSetsTheLevelAndOpensPlayerSelect()
        {
            EngineFixture.Do(() => { Engine.mStateMap["StoryMode"] = new StateStoryMode(); Engine.ChangeState("StoryMode"); });
            // Down, down, right, accept must leave LevelToLoad at 8 with survival off; the player
            // select opens within the accept press itself.
            EngineFixture.Press("MenuDown");
            EngineFixture.Press("MenuDown");
            EngineFixture.Press("MenuRight");
            EngineFixture.Press("MenuAccept");
            Assert.IsType<StatePlayerSelect>(EngineFixture.Current);
            Assert.Equal(8, Engine.LevelDetails.LevelToLoad);
            Assert.False(Engine.LevelDetails.SurvivalMode);

            EngineFixture.Change("StoryMode");
            // Back from the picker returns to the main menu within the press.
            EngineFixture.Press("MenuBack");
            Assert.IsType<StateMainMenu>(EngineFixture.Current);
        }

        /// <summary>A new player select for the story or survival mode, pad one starting.</summary>
        static void PlayerSelect(bool survival)
        {
            EngineFixture.Do(() =>
            {
                // All role and join flags are cleared so choices made by an earlier call don't
                // carry over.
                Engine.PlayerStartIndex = PlayerIndex.One;
                Engine.LevelDetails.SurvivalMode = survival;
                Engine.LevelDetails.shooterChosen = Engine.LevelDetails.cleanerChosen = false;
                Engine.LevelDetails.SecondaryChosen = false;
                Engine.mStateMap["PlayerSelect"] = new StatePlayerSelect();
                Engine.ChangeState("PlayerSelect");
            });
        }

        [Fact]
        public void PlayerSelectSetsRolesAndPlayersThenGoesOn()
        {
            // Alone, swapped to Mama: the signed-in profile plays the cleaner; story goes to the intro.
            PlayerSelect(false);
            // One player, MenuRight swaps the role, so only cleanerChosen is set.
            EngineFixture.Press("MenuRight");
            EngineFixture.Press("MenuAccept");
            Assert.True(EngineFixture.Reaches<StateStoryIntro>());
            Assert.True(Engine.LevelDetails.cleanerChosen && !Engine.LevelDetails.shooterChosen);
            // A signed-in pad one gives its gamertag as Player1Name and is not a guest.
            Assert.Equal(Gamer.SignedInGamers[PlayerIndex.One].Gamertag, Engine.LevelDetails.Player1Name);
            Assert.False(Engine.LevelDetails.Player1IsGuest);

            // A second pad joins with Start as a guest and plays the son; survival goes to the guide.
            PlayerSelect(true);
            // Start on pad two joins it; cleanerIndex 1 then puts the cleaner on the second
            // player, named "Player 2" as a guest.
            EngineFixture.Press("Start", PlayerIndex.Two);
            EngineFixture.Press("MenuAccept");
            Assert.True(EngineFixture.Reaches<StateControlGuide>());
            Assert.True(Engine.LevelDetails.shooterChosen && Engine.LevelDetails.cleanerChosen);
            Assert.Equal(1, Engine.LevelDetails.cleanerIndex);
            Assert.Equal("Player 2", Engine.LevelDetails.Player2Name);
            Assert.True(Engine.LevelDetails.Player2IsGuest);

            // It leaves with Back; then the hardcore panel opens, and confirming plays both roles.
            PlayerSelect(true);
            EngineFixture.Press("Start", PlayerIndex.Two);
            // Back from the joined pad must clear SecondaryChosen before the hardcore panel is
            // opened.
            EngineFixture.Press("MenuBack", PlayerIndex.Two);
            Assert.False(Engine.LevelDetails.SecondaryChosen);
            EngineFixture.Press("HardcoreMenu");
            EngineFixture.Press("MenuAccept");
            // Confirming the hardcore panel goes straight into StateIngame and sets HardcoreMode.
            Assert.True(EngineFixture.Reaches<StateIngame>());
            Assert.True(Engine.LevelDetails.HardcoreMode);
            // Leaves the running level so later steps and tests start from the main menu.
            EngineFixture.Change("MainMenu");

            PlayerSelect(false);
            EngineFixture.Press("MenuBack");
            Assert.True(EngineFixture.Reaches<StateMainMenu>());

            // Back while the transition into the game runs changes nothing.
            PlayerSelect(true);
            EngineFixture.Press("MenuAccept");
            // Back comes right after accept, while the change into the game is under way.
            EngineFixture.Press("MenuBack");
            Assert.True(EngineFixture.Reaches<StateControlGuide>());
            EngineFixture.Frames(10);
            // Ten further frames must not undo the change.
            Assert.IsType<StateControlGuide>(EngineFixture.Current);
        }

        [Fact]
        public void KeyHeldOverAScreenChangeIsNoNewPress()
        {
            MainMenuList();
            EngineFixture.Press("MenuDown");
            // The keys MonoGame reports as down; no window events reach them in the tests.
            List<Keys> down = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            try
            {
                // Enter stays down from the main menu list through the change to player select.
                EngineFixture.Do(() => down.Add(Keys.Enter));
                Assert.True(EngineFixture.Reaches<StatePlayerSelect>());
                // Sixty frames with Enter still held must not count as a new accept on player
                // select.
                EngineFixture.Frames(60);
                Assert.IsType<StatePlayerSelect>(EngineFixture.Current);
            }
            finally
            {
                // Releasing Enter and stepping one frame lets the release register before any
                // later test.
                EngineFixture.Do(() => down.Remove(Keys.Enter));
                EngineFixture.Frames(1);
            }
        }

        [Fact]
        public void StoryIntroScenesLeadToTheControlGuideAndTheGame()
        {
            // HardcoreMode is cleared first because an earlier test sets it.
            EngineFixture.Do(() => { Engine.LevelDetails.HardcoreMode = false; Engine.mStateMap["StoryIntro"] = new StateStoryIntro(); Engine.ChangeState("StoryIntro"); });
            EngineFixture.Press("MenuAccept");
            // Accept only moves between intro scenes; Start skips them all to the control guide.
            Assert.IsType<StateStoryIntro>(EngineFixture.Current);
            EngineFixture.Press("Start");
            Assert.True(EngineFixture.Reaches<StateControlGuide>());

            // A known story level is set so the guide's accept loads level 1 into StateIngame.
            EngineFixture.Do(() => { Engine.LevelDetails.SurvivalMode = false; Engine.LevelDetails.LevelToLoad = 1; });
            EngineFixture.Press("MenuAccept");
            Assert.IsType<StateIngame>(EngineFixture.Current);
            EngineFixture.Change("MainMenu");
        }

        [Fact]
        public void BuyScreenBuysNothingAndReturnsToTheMenu()
        {
            StateBuy.ExitGame = false;
            EngineFixture.Change("BuyScreen");
            EngineFixture.Press("Buy");
            EngineFixture.Frames(10);
            // Ten frames after Buy the game is still in trial mode.
            Assert.True(Guide.IsTrialMode);
            EngineFixture.Press("MenuBack");
            Assert.True(EngineFixture.Reaches<StateMainMenu>());
        }

        [Fact]
        public void CreditsReturnToTheMainMenu()
        {
            // Each of the three actions must leave the credits for the main menu.
            foreach (string action in new[] { "MenuAccept", "Start", "MenuBack" })
            {
                EngineFixture.Change("Credits");
                EngineFixture.Press(action);
                Assert.True(EngineFixture.Reaches<StateMainMenu>(), action);
            }
        }

        [Fact]
        public void F1TogglesTheTvSafeOverlayAndF2StopsTheMusic()
        {
            EngineFixture.Change("MainMenu");
            bool before = false;
            // The flag is read inside Do, and toggled twice below so it ends as it was found.
            EngineFixture.Do(() => before = Debug.GetFlag("TVSafe"));
            EngineFixture.Press("ToggleTVSafe");
            EngineFixture.Do(() => Assert.NotEqual(before, Debug.GetFlag("TVSafe")));
            EngineFixture.Press("ToggleTVSafe");

            // Some cue whose name contains "bgm" must be playing before TurnOffMusic and none
            // afterwards.
            EngineFixture.Do(() => Assert.Contains(Engine.Sound.SoundCue, c => c.Name.Contains("bgm") && c.IsPlaying));
            EngineFixture.Press("TurnOffMusic");
            EngineFixture.Do(() => Assert.DoesNotContain(Engine.Sound.SoundCue, c => c.Name.Contains("bgm") && c.IsPlaying));
        }
    }
}
