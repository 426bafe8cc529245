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
            Cue Sound;
            // GetCue returns a new cue per call, so playing one name twice gives two independent
            // entries.
            Sound = SoundBank.GetCue(Name);
            Sound.Play();
            SoundCue.Add(Sound);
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
            foreach (Cue i in SoundCue)
            {
                if (i.Name == name)
                {
                    i.Pause();
                    // Only the first matching cue is paused, unlike Stop which stops every match.
                    break;
                }
            }
        }

        public void Resume(string name)
        {
            /// Resume any sound that matches the given name.
            foreach (Cue i in SoundCue)
            {
                if (i.Name == name)
                {
                    i.Resume();
                    // Only the first matching cue is resumed.
                    break;
                }
            }
        }

        public void Stop(string Name)
        {
            foreach (Cue i in SoundCue)
            {
                if (i.Name == Name)
                {
                    i.Stop(AudioStopOptions.Immediate);
                }
            }
        }

        public void killSoundEffects()
        {
            foreach (Cue i in SoundCue)
            {
                // Music is told apart purely by "bgm" in the cue name, so sound effect names must
                // not contain it.
                if (!i.Name.Contains("bgm")) // If it is not music then.
                {
                    i.Stop(AudioStopOptions.Immediate); // Stop the sound, aka ALL SOUND EFFECTS
                }
            }
        }

        public void killMusic()
        {
            foreach (Cue i in SoundCue)
            {
                if (i.Name.Contains("bgm"))
                {
                    i.Stop(AudioStopOptions.Immediate);
                }
            }
        }

        public void killAll()
        {
            foreach (Cue i in SoundCue)
            {
                i.Stop(AudioStopOptions.Immediate);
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
