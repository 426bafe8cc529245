using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace PelroZa.Tests
{
    /// <summary>
    /// Plays each shipped menu animation the way its screen waits on it. A screen that waits for
    /// input (or for IsPaused) needs the animation to pause on a Time="0" tween; a screen that waits
    /// for IsDone with nothing to resume it needs the animation to finish by itself.
    /// </summary>
    public class MenuAnimationTests : IDisposable
    {
        /// <summary>
        /// Hands out textures without a graphics device; nothing is drawn here, and a Sprite only
        /// reads the size.
        /// </summary>
        class NoDeviceContent : ContentManager
        {
            public NoDeviceContent() : base(new GameServiceContainer()) { }

            public override T Load<T>(string assetName)
            {
                object texture = RuntimeHelpers.GetUninitializedObject(typeof(Texture2D));
                GC.SuppressFinalize(texture);
                return (T)texture;
            }
        }

        static readonly Dictionary<string, Texture2D> Cache = (Dictionary<string, Texture2D>)typeof(Texture)
            .GetField("mTextureMap", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        readonly ContentManager previousContent = Engine.mContentManager;
        readonly HashSet<string> previousNames = new HashSet<string>(Cache.Keys);

        public MenuAnimationTests()
        {
            Engine.mContentManager = new NoDeviceContent();
        }

        /// <summary>
        /// The textures made here must not stay cached for a test that draws.
        /// </summary>
        public void Dispose()
        {
            foreach (string name in new List<string>(Cache.Keys))
                if (!previousNames.Contains(name))
                    Cache.Remove(name);
            Engine.mContentManager = previousContent;
        }

        /// <summary>
        /// File and whether its screen needs it to pause (true) or to finish by itself (false).
        /// </summary>
        public static IEnumerable<object[]> Files()
        {
            // The logo before the intro, the main-menu background that is never reset, the
            // highscore banner before Ready, and the level intros before play starts.
            List<string> finishing = new List<string> { "logo", "menu_bg_in", "results_highscore", "level_Survival" };
            List<string> pausing = new List<string> { "intro", "outro1", "outro2", "pause", "results",
                "menu_splash", "menu_main", "menu_pressY", "menu_storymode", "menu_bg_out",
                "menu_playerselect", "menu_playerselect_hardcore", "menu_playerselect_hardcore_menu",
                "menu_playerselect_survival", "menu_playerselect_story", "menu_controls_single",
                "menu_controls_coop", "menu_credits", "menu_highscore", "menu_highscore_refresh",
                "menu_highscore_story", "menu_highscore_survival", "menu_highscore_online",
                "menu_buy", "menu_buy_thanks", "menu_buy_needlive" };
            for (int i = 1; i <= 10; i++)
                finishing.Add("level_" + i);
            for (int i = 1; i <= 11; i++)
                pausing.Add("intro" + i);

            foreach (string file in finishing)
                yield return new object[] { file, false };
            foreach (string file in pausing)
                yield return new object[] { file, true };
        }

        [Theory]
        [MemberData(nameof(Files))]
        public void AnimationLetsItsScreenGoOn(string file, bool pauses)
        {
            MenuAnimationManager animation = new MenuAnimationManager(Path.Combine(Folder(), file));
            Engine.mDt = 1f / 60f;

            // Ten seconds: the longest intro is a few seconds.
            for (int frame = 0; frame < 600 && !animation.IsPaused && !animation.IsDone; frame++)
                animation.Update();

            if (pauses)
                Assert.True(animation.IsPaused, file + " does not pause, its screen waits for input");
            else
                Assert.True(animation.IsDone, file + " does not finish by itself, its screen waits for IsDone");
        }

        static string Folder()
        {
            DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "003_PelroZa")))
                dir = dir.Parent;
            return Path.Combine(dir.FullName, "003_PelroZa", "Content", "MenuAnimations");
        }
    }
}
