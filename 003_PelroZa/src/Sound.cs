using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework.Audio;

namespace PelroZa
{
    public class Sound
    {
        #region Fields
        private AudioEngine AudioEngine = null;
        private WaveBank WaveBank = null;
        private SoundBank SoundBank = null;
        #endregion fields
        #region Public Fields
        /// <summary>
        /// Every cue started through this class is held here until Update drops it once stopped.
        /// </summary>
        public List<Cue> SoundCue;
        #endregion public

        public Sound()
        {
            AudioEngine = new AudioEngine("Content/Audio/PelroZaSoundBank.xgs");
            WaveBank = new WaveBank(AudioEngine, "Content/Audio/Wave Bank.xwb");
            SoundBank = new SoundBank(AudioEngine, "Content/Audio/Sound Bank.xsb");
            SoundCue = new List<Cue>();
        }

        /// <summary>
        /// The loop argument is not read; whether a cue repeats depends on the sound bank.
        /// </summary>
        public void Play(string Name, bool loop)
        {
            Cue cue;
            // GetCue returns a new cue per call, so playing one name twice gives two independent
            // entries.
            cue = SoundBank.GetCue(Name);
            cue.Play();
            SoundCue.Add(cue);
        }

        public void PlaySound(string Name)
        {
            Cue sound;
            sound = SoundBank.GetCue(Name);
            sound.Play();
            SoundCue.Add(sound);
        }

        public void Pause(string name)
        {
            /// Pause any sound that matches the given name.
            foreach (Cue cue in SoundCue)
            {
                if (cue.Name == name)
                {
                    cue.Pause();
                    // Only the first matching cue is paused, unlike Stop which stops every match.
                    break;
                }
            }
        }

        public void Resume(string name)
        {
            /// Resume any sound that matches the given name.
            foreach (Cue cue in SoundCue)
            {
                if (cue.Name == name)
                {
                    cue.Resume();
                    // Only the first matching cue is resumed.
                    break;
                }
            }
        }

        public void Stop(string Name)
        {
            foreach (Cue cue in SoundCue)
            {
                if (cue.Name == Name)
                {
                    cue.Stop(AudioStopOptions.Immediate);
                }
            }
        }

        public void killSoundEffects()
        {
            foreach (Cue cue in SoundCue)
            {
                // Music is told apart purely by "bgm" in the cue name, so sound effect names must
                // not contain it.
                if (!cue.Name.Contains("bgm")) // If it is not music then.
                {
                    cue.Stop(AudioStopOptions.Immediate); // Stop the sound, aka ALL SOUND EFFECTS
                }
            }
        }

        public void killMusic()
        {
            foreach (Cue cue in SoundCue)
            {
                if (cue.Name.Contains("bgm"))
                {
                    cue.Stop(AudioStopOptions.Immediate);
                }
            }
        }

        public void killAll()
        {
            foreach (Cue cue in SoundCue)
            {
                cue.Stop(AudioStopOptions.Immediate);
            }
        }

        public void Update()
        {
            // The audio engine must be updated every frame; afterwards, stopped cues are dropped
            // and disposed so the list does not grow without bound while paused ones are kept to
            // allow Resume.
            AudioEngine.Update();
            // Clean up old sounds.
            SoundCue.RemoveAll(e => { if (e.IsPlaying || e.IsPaused) return false; e.Dispose(); return true; });
        }
    }
}
