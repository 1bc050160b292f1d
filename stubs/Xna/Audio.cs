// A stand-in for the XNA Framework's XACT audio: the engine and banks keep their file names and
// read nothing; a cue that plays writes "cue NAME" on standard output, the stand-in's speaker.
using System;

namespace Microsoft.Xna.Framework.Audio
{
    public enum AudioStopOptions { AsAuthored, Immediate }

    public class AudioEngine
    {
        public readonly string SettingsFile;
        public AudioEngine(string settingsFile) { SettingsFile = settingsFile; }
        public void Update() { }
    }

    public class WaveBank
    {
        public readonly string FileName;
        public WaveBank(AudioEngine audioEngine, string nonStreamingWaveBankFilename) { FileName = nonStreamingWaveBankFilename; }
    }

    public class SoundBank
    {
        public readonly string FileName;
        public SoundBank(AudioEngine audioEngine, string filename) { FileName = filename; }
        public Cue GetCue(string name) { return new Cue(name); }
        public void PlayCue(string name) { new Cue(name).Play(); }
    }

    public class Cue
    {
        public string Name { get; private set; }
        public bool IsPlaying { get; private set; }
        public bool IsPaused { get; private set; }

        internal Cue(string name) { Name = name; }

        public void Play()
        {
            IsPlaying = true;
            IsPaused = false;
            Console.WriteLine("cue " + Name);
        }
        public void Pause() { if (IsPlaying) IsPaused = true; }
        public void Resume() { IsPaused = false; }
        public void Stop(AudioStopOptions options) { IsPlaying = false; IsPaused = false; }
    }

    public class AudioListener { }
    public class AudioEmitter { }
}
