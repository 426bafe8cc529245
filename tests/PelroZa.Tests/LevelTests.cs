/*
 * Plays levels built from the shipped files on the shared engine thread. Play enters Ingame with
 * both players as guests, so no run is recorded. Unless the shooter is chosen, both characters are
 * run by their AI. Tests push a level along by calling its members directly: hits, resets, the
 * role switch and the pause flag. They then step frames until a state or flag appears, within
 * generous limits. Each test ends by going to the main menu, either directly or by pressing accept
 * through the results.
 */
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace PelroZa.Tests
{
    /// <summary>
    /// Levels built from the shipped files and played frame by frame; a character nobody chose is
    /// run by its AI.
    /// </summary>
    public class LevelTests
    {
        static Level Level
        {
            // Read anew on every use, so after a restart or a state change it gives the level now
            // in play.
            get { Level l = null; EngineFixture.Do(() => l = ((StateIngame)Engine.mStateMap["Ingame"]).level); return l; }
        }

        /// <summary>Enters the game with guests, so nothing here is recorded as a highscore.</summary>
        static void Play(int level, bool survival, bool shooterChosen = false)
        {
            EngineFixture.Do(() =>
            {
                LevelDetails d = Engine.LevelDetails;
                d.SurvivalMode = survival;
                d.HardcoreMode = false;
                d.LevelToLoad = level;
                d.shooterChosen = shooterChosen;
                d.cleanerChosen = false;
                d.shooterIndex = 0;
                d.Player1IsGuest = d.Player2IsGuest = true;
                // Clears a pause flag that an earlier test may have left set.
                d.Paused = false;
                Engine.PlayerStartIndex = PlayerIndex.One;
                Engine.ChangeState("Ingame");
            });
        }

        /// <summary>Presses accept every half second until the state is reached.</summary>
        static bool AcceptUntil<T>(int presses = 40) where T : State
        {
            for (int i = 0; i < presses; i++)
            {
                // Each round waits up to 30 frames, half a second at 60 frames per second, before
                // pressing accept again.
                if (EngineFixture.Reaches<T>(30))
                    return true;
                EngineFixture.Press("MenuAccept");
            }
            return false;
        }

        [Fact]
        public void StoryLevelEndsWhenItsWavesAreClearedAndGoesOnToTheNext()
        {
            Play(1, false);
            // Each second every enemy out is shot down, so the waves end whatever the AI does.
            int frame = 0;
            Assert.True(EngineFixture.FramesUntil(() =>
            {
                // Once every 60 frames, each living enemy takes a Nuke hit. The 9000-frame limit
                // is 150 seconds.
                if (++frame % 60 == 0)
                    foreach (Enemy e in Level.EnemyManager.Enemies.Where(e => e.IsAlive).ToList())
                        e.RegisterHit(BulletType.Nuke, 1);
                return Engine.GetCurrentState() is StateResult;
            }, 9000), "level 1 was not cleared");
            Assert.False(Engine.LevelDetails.GameOver);
            Assert.True(Level.LevelClear);
            Assert.True(Level.enemiesKilled > 0);

            Assert.True(AcceptUntil<StateIngame>());
            // Accepting through the results starts level 2.
            Assert.Equal(2, Engine.LevelDetails.LevelToLoad);
            EngineFixture.Change("MainMenu");
        }

        [Fact]
        public void DebrisTakenIntoARelayDropsOntoTheRecycleStation()
        {
            Play(5, false);
            // 240 frames let the level run for four seconds before the test starts.
            EngineFixture.Frames(240);
            int before = Level.recycleList[0].collectedStuff;
            // Resets the debris at index maxShells to start at (60, 13 * 48 + 8), moving left at
            // 200 pixels per second.
            EngineFixture.Do(() => Level.debrisList[Level.maxShells].Reset(new Vector2(60, 13 * 48 + 8), new Vector2(-200, 0),
                new Animation("Sprites/Trash/debris1", 8)));
            Assert.True(EngineFixture.FramesUntil(() => Level.recycleList[0].collectedStuff > before, 300), "the debris did not reach the station");
            EngineFixture.Change("MainMenu");
        }

        [Fact]
        public void SwitchHandsTheLonePlayerTheOtherCharacter()
        {
            Play(1, false, shooterChosen: true);
            EngineFixture.Frames(240);
            // One frame carries out the switch, which swaps the playable role both in the level
            // and in LevelDetails.
            EngineFixture.Do(() => Level.SwitchActive = true);
            EngineFixture.Frames(1);
            Assert.True(Level.Cleaner.Playable && !Level.Player.Playable);
            Assert.True(Engine.LevelDetails.cleanerChosen && !Engine.LevelDetails.shooterChosen);
            // Switching again gives the shooter back.
            EngineFixture.Do(() => Level.SwitchActive = true);
            EngineFixture.Frames(1);
            Assert.True(Level.Player.Playable && !Level.Cleaner.Playable);
            EngineFixture.Change("MainMenu");
        }

        [Fact]
        public void CleanerLosingHerLifeEndsTheGame()
        {
            Play(2, false);
            Enemy enemy = null;
            Assert.True(EngineFixture.FramesUntil(() => (enemy = Level.EnemyManager.Enemies.FirstOrDefault(e => e.IsAlive)) != null, 3000));
            // Starting from 20, one hit leaves 10, which does not end the game.
            EngineFixture.Do(() => { Level.Cleaner.Life = 20; Level.OnCleanerHit(enemy); });
            Assert.Equal(10, Level.Cleaner.Life);
            Assert.False(Engine.LevelDetails.GameOver);

            // Sixty frames pass before the second hit.
            EngineFixture.Frames(60);
            EngineFixture.Do(() => Level.OnCleanerHit(enemy));
            // The second hit takes the life from 10 to 0, and the game is over within five frames.
            Assert.True(EngineFixture.FramesUntil(() => Engine.LevelDetails.GameOver, 5));
            Assert.True(EngineFixture.Reaches<StateResult>(600));
            Assert.True(AcceptUntil<StateMainMenu>());
        }

        [Fact]
        public void BossDeathOnLevelTenPlaysTheOutroAndTheResults()
        {
            Play(10, false);
            EnemyBoss boss = null;
            // Waits up to 600 frames for the boss to appear alive.
            Assert.True(EngineFixture.FramesUntil(() => (boss = Level.EnemyManager.Enemies.OfType<EnemyBoss>().FirstOrDefault(e => e.IsAlive)) != null, 600));
            // Bomb hits until the boss has no life left.
            EngineFixture.Do(() => { while (boss.Life > 0) boss.RegisterHit(BulletType.Bomb, 1); });

            // StateWin is the outro, reached within 1200 frames.
            Assert.True(EngineFixture.Reaches<StateWin>(1200), "no outro after the boss died");
            Assert.False(Engine.LevelDetails.GameOver);
            Assert.True(AcceptUntil<StateResult>());
            Assert.True(AcceptUntil<StateMainMenu>());
        }

        [Fact]
        public void OutroSkippedToTheResultsTakesNoMoreInput()
        {
            EngineFixture.Do(() =>
            {
                LevelDetails d = Engine.LevelDetails;
                d.GameOver = false;
                d.LevelToLoad = 10;
                d.Player1IsGuest = d.Player2IsGuest = true;
                Engine.PlayerStartIndex = PlayerIndex.One;
            });
            EngineFixture.Change("WinningScreen");
            // Kept so its scene counter can be checked after leaving it.
            State outro = EngineFixture.Current;
            // Back skips the outro.
            EngineFixture.Press("MenuBack");
            Assert.True(EngineFixture.Reaches<StateResult>());
            EngineFixture.Press("MenuAccept");
            // Accept on the results did not move the outro on: it is still on scene 0.
            Assert.Equal(0, (int)EngineFixture.Field(outro, "CurrentScene"));
            Assert.True(AcceptUntil<StateMainMenu>());
        }

        [Fact]
        public void NonLoopingAnimationHasPlayedOnceAtItsLastFrame()
        {
            EngineFixture.Do(() =>
            {
                Engine.LevelDetails.Paused = false;
                Animation animation = new Animation("Sprites/Effects/explo", 6) { mLoop = false, visible = false };
                AnimationPlayer general = new AnimationPlayer(), boss = new AnimationPlayer();
                general.PlayAnimation(animation);
                boss.PlayAnimation(animation);
                // Ten draws of 0.1 seconds each, with each player using its own Draw overload.
                for (int i = 0; i < 10; i++)
                {
                    general.Draw(0.1f, Engine.mSpriteBatch, Vector2.Zero, SpriteEffects.None);
                    boss.Draw(0.1f, Engine.mSpriteBatch, Vector2.Zero, SpriteEffects.None, 1, Vector2.Zero, 0);
                }
                Assert.True(general.playedOnce);
                Assert.True(boss.playedOnce);
            });
        }

        [Fact]
        public void SurvivalLevelsEscalateOnTheSurvivalMap()
        {
            Play(1, true);
            // The survival step counter is private, so it is read through reflection.
            FieldInfo current = typeof(Level).GetField("CurrentSurvivalLevel", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.True(Level.SurvivalLevels.Count > 1);
            // Survival must reach step 2 within 9000 frames.
            Assert.True(EngineFixture.FramesUntil(() => (int)current.GetValue(Level) >= 2, 9000), "survival did not step up");
            // A survival run never counts as cleared.
            Assert.False(Level.LevelClear);
            EngineFixture.Change("MainMenu");
        }

        [Fact]
        public void PausedGameResumesRestartsShowsControlsAndExits()
        {
            Play(1, false, shooterChosen: true);
            EngineFixture.Frames(200);

            // A pad of a chosen role that disconnects pauses the game.
            FieldInfo connected = typeof(InputManager).GetField("controllerConnected", BindingFlags.NonPublic | BindingFlags.Static);
            // Pad one's flag in the static array is set directly.
            EngineFixture.Do(() => ((bool[])connected.GetValue(null))[0] = true);
            Assert.True(EngineFixture.Reaches<StatePause>(5));

            // The first pause entry resumes the game.
            EngineFixture.Press("MenuAccept");
            Assert.True(EngineFixture.Reaches<StateIngame>(60));

            // The global bindings take input again in the resumed game.
            bool tvSafe = false;
            EngineFixture.Do(() => tvSafe = Debug.GetFlag("TVSafe"));
            EngineFixture.Press("ToggleTVSafe");
            // Each toggle flips the flag; the second toggle puts it back.
            EngineFixture.Do(() => Assert.NotEqual(tvSafe, Debug.GetFlag("TVSafe")));
            EngineFixture.Press("ToggleTVSafe");

            // Used to tell a restart apart, since a restart lowers the time.
            float before = Level.timeInGame;
            EngineFixture.Do(() => Engine.LevelDetails.Paused = true);
            Assert.True(EngineFixture.Reaches<StatePause>(5));
            // The second entry restarts the level.
            EngineFixture.Press("MenuDown");
            EngineFixture.Press("MenuAccept");
            Assert.True(EngineFixture.FramesUntil(() => Engine.GetCurrentState() is StateIngame && Level.timeInGame < before, 120), "no restart");

            EngineFixture.Do(() => Engine.LevelDetails.Paused = true);
            Assert.True(EngineFixture.Reaches<StatePause>(5));
            // The third entry shows the controls.
            EngineFixture.Press("MenuDown");
            EngineFixture.Press("MenuDown");
            EngineFixture.Press("MenuAccept");
            Assert.Equal(true, typeof(StatePause).GetField("DrawControls", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(EngineFixture.Current));
            // Start while the controls are shown keeps the pause screen.
            EngineFixture.Press("Start");
            Assert.IsType<StatePause>(EngineFixture.Current);
            // One more step down from the controls entry reaches the exit, which goes to the main
            // menu.
            EngineFixture.Press("MenuDown");
            EngineFixture.Press("MenuAccept");
            Assert.True(EngineFixture.Reaches<StateMainMenu>(60));
        }
    }
}
