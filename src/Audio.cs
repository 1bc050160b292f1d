/*
 * Wraps an XACT audio engine, wave bank and sound bank behind static calls. It plays one-shot
 * effects by cue name, gated by the sound-effects setting, and keeps one tracked music cue that
 * follows the music setting. Initialize must run before anything else, since the banks and cue
 * lists are created there. Update must be called each frame so setting changes take effect and the
 * engine is updated. Walking and terrain sounds are rate-limited with stopwatches.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using ZalleLor;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using System.Diagnostics;

using ElementalGame;

namespace ElementalGame
{
    public static class Audio
    {
        private static AudioEngine audioEngine;
        private static WaveBank waveBank;
        internal static SoundBank soundBank;
        private static XmlNode orchestration;
        private static Stopwatch metranome;
        private static List<Cue> music;
        private static List<Cue> effects;
        /// <summary>
        /// Whether the tracked music is meant to be audible. Update compares it with
        /// ElementalGame.music to detect a toggle, so it pauses or resumes once per change rather
        /// than every frame.
        /// </summary>
        private static bool musicPlaying = true;


        private static Stopwatch walkingSoundTimer = new Stopwatch();
        private static Stopwatch terrainModSoundTimer = new Stopwatch();

        public static void Initialize()
        {
            audioEngine = new AudioEngine(@"_audio/Elemental.xgs");
            waveBank = new WaveBank(audioEngine, @"_audio/" + "Wave Bank" + ".xwb");
            soundBank = new SoundBank(audioEngine, @"_audio/" + "Sound Bank" + ".xsb");

            if (orchestration != null)
                orchestration.RemoveAll();
            metranome = new Stopwatch();
            metranome.Start();

            // Running Initialize again creates fresh lists, so cues tracked before are dropped
            // from the lists without being stopped.
            music = new List<Cue>();
            effects = new List<Cue>();

            Audio.walkingSoundTimer = Stopwatch.StartNew();
            Audio.terrainModSoundTimer = Stopwatch.StartNew();
        }

        /// <summary>
        /// The flag is set inside the loops, so with no tracked cues it never changes and the same
        /// branch is tried again each frame with nothing to do. audioEngine.Update runs on every
        /// call either way.
        /// </summary>
        public static void Update()
        {
            if (ElementalGame.music == true && musicPlaying == false)
            {
                for (int i = 0; i < music.Count; i++)
                {
                    // A cue that was never started has nothing to resume, so it is played.
                    if (music[i].IsPaused)
                        music[i].Resume();
                    else
                        music[i].Play();
                    musicPlaying = true;
                }
            }
            else if (ElementalGame.music == false && musicPlaying == true)
            {
                for (int i = 0; i < music.Count; i++)
                {
                    music[i].Pause();
                    musicPlaying = false;
                }
            }
            audioEngine.Update();
        }

        public static void LoadGame()
        {
        }

        /// <summary>
        /// Acts only on a node named music, whose background attribute names the level song. A
        /// missing attribute throws before PlayLevelSong runs, and the error is swallowed, so the
        /// current song keeps playing.
        /// </summary>
        public static void LoadXML(XmlNode musicNode)
        {
            orchestration = musicNode;

            if (orchestration.Name == "music")
            {
                try
                {
                    PlayLevelSong(orchestration.Attributes["background"].Value);
                }
                catch
                {
                }
            }
        }

        public static void LoadRandom()
        {
        }

        public static void LoadSong()
        {
        }

        /// <summary>
        /// The cue is not kept, so it cannot be paused or stopped later.
        /// </summary>
        public static void PlayCue(String cueName)
        {
            if (ElementalGame.soundFX == true)
                soundBank.PlayCue(cueName);
        }

        public static Cue GetCue(string levelMusic)
        {
            return soundBank.GetCue(levelMusic);
        }

        /// <summary>
        /// Stops and drops every current cue before starting a new one, so only one song is
        /// tracked. The cue is stored even when music is off, so Update can start it later.
        /// </summary>
        public static void PlayLevelSong(String songName)
        {
            for (int i = 0; i < music.Count; i++)
            {
                music[i].Stop(AudioStopOptions.AsAuthored);
            }
            music.Clear();
            Cue cue = soundBank.GetCue(songName);
            // musicPlaying is true even when the music setting is off. The next Update sees the
            // mismatch and pauses the cue, which was never started, so switching music on later
            // plays it.
            musicPlaying = true;
            music.Add(cue);
            if (ElementalGame.music)
                cue.Play();
        }

        /// <summary>
        /// Same steps as PlayLevelSong, with the fixed cue Theme4.
        /// </summary>
        public static void PlayTitleSong()
        {
            for (int i = 0; i < music.Count; i++)
            {
                music[i].Stop(AudioStopOptions.AsAuthored);
            }
            music.Clear();
            Cue cue = soundBank.GetCue("Theme4");
            musicPlaying = true;
            music.Add(cue);
            if (ElementalGame.music)
                cue.Play();
        }

        private static void startInstrument(int cueNumber)
        {
        }

        private static void stopInstrument(int cueNumber)
        {
        }

        public static void playCue(String cueName)
        {
        }

        public static void stopCue(String cueName)
        {
        }

        /// <summary>
        /// Menu feedback sounds. Each goes through PlayCue, so they are silent when sound effects
        /// are off.
        /// </summary>
        public static void MenuStart()
        {
            PlayCue("menuClose");
        }

        public static void MenuBack()
        {
            PlayCue("wrongButton");
        }

        public static void MenuUp()
        {
            PlayCue("Tin");
        }

        public static void MenuDown()
        {
            PlayCue("Tin");
        }

        public static void MenuLeft()
        {
            PlayCue("wrongButton");
        }

        public static void MenuRight()
        {
            PlayCue("wrongButton");
        }

        public static void MenuPlayerShuffleRight()
        {
            PlayCue("MenuFolderShuffleRight");
        }

        public static void MenuPlayerShuffleLeft()
        {
            PlayCue("MenuFolderShuffleRight");
        }

        public static void MenuDPad()
        {
            PlayCue("Tin");
        }

        public static void Attack(Particle.ParticleType partType)
        {
            if (partType == Particle.ParticleType.Air)
            {
                return;
            }
            else if (partType == Particle.ParticleType.Water)
            {
                return;
            }
        }

        public static void Jump()
        {
            PlayCue("Jump");
        }

        public static void SmackDownHit()
        {
            PlayCue("Hit");
        }

        /// <summary>
        /// Plays at most one walking cue per 100 ms however often it is called. A call at 60 ms is
        /// ignored; one at 120 ms plays and restarts the timer.
        /// </summary>
        public static void Walking()
        {
            if (Audio.walkingSoundTimer.ElapsedMilliseconds > 100)
            {
                PlayCue("Walking");
                Audio.walkingSoundTimer = Stopwatch.StartNew();
            }
        }

        /// <summary>
        /// Same throttle with a 900 ms gap, for terrain modification sounds.
        /// </summary>
        public static void TerrainMod()
        {
            if (Audio.terrainModSoundTimer.ElapsedMilliseconds > 900)
            {
                PlayCue("TerrainMod");
                Audio.terrainModSoundTimer = Stopwatch.StartNew();
            }
        }
    }
}
