/*
 * Each test drives the game with a frame script, one input line per frame, and then checks the
 * game's static state, the saved settings file or the cues printed to the output. Script joins
 * frame arrays in order, Down repeats a Down press, and every key press is followed by an empty
 * frame that releases it. A test that edits a setting writes it into its GameRun's settings file
 * before calling Run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Xunit;

namespace ElementalGame.Tests
{
    public class OptionsTests
    {
        /// <summary>
        /// Presses that take the game from the title into a match with the default setup; the extra
        /// empty frame gives one step a second frame with nothing held.
        /// </summary>
        static readonly string[] ToMatch = { "Enter", "", "Enter", "", "Enter", "", "", "Enter", "" };
        /// <summary>
        /// Four Escape presses, each released on the next frame, back out of the match;
        /// OptionsTests runs these before reading the saved settings.
        /// </summary>
        static readonly string[] ToExit = { "Escape", "", "Escape", "", "Escape", "", "Escape", "" };

        static string[] Script(params string[][] parts)
        {
            List<string> frames = new List<string>();
            foreach (string[] part in parts) frames.AddRange(part);
            return frames.ToArray();
        }

        /// <summary>
        /// Down(3) gives six frames: Down, empty, Down, empty, Down, empty.
        /// </summary>
        static string[] Down(int times)
        {
            List<string> frames = new List<string>();
            for (int i = 0; i < times; i++) frames.AddRange(new[] { "Down", "" });
            return frames.ToArray();
        }

        [Fact]
        public void PauseMusicOffPausesLevelMusicAndIsSaved()
        {
            // Enter, seven Downs, then Right and Enter change the music option from inside the
            // match, as the asserts below check.
            string[] musicOff = Script(new[] { "Enter", "" }, Down(7), new[] { "Right", "", "Enter", "" });
            // The three empty frames at the end let the change take effect before the input runs
            // out.
            new GameRun().Run(Script(ToMatch, musicOff, new[] { "*3" }));

            Assert.Equal(ElementalGame.GameState.GAME_MODE, ElementalGame.gameState);
            Assert.False(ElementalGame.music);
            // The level's cues sit in Audio's private static list, so reflection reads them; the
            // first one is the level song.
            List<Cue> music = (List<Cue>)typeof(Audio).GetField("music", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Assert.Equal("EarthTheme", music[0].Name);
            Assert.True(music[0].IsPaused);

            // A fresh run makes the same change and then backs out with ToExit, which leaves the
            // choice written to the settings file.
            GameRun run = new GameRun().Run(Script(ToMatch, musicOff, ToExit));
            Assert.Contains("<MusicEnabled value=\"No\" />", File.ReadAllText(run.SettingsFile));

            // Started with music off, the level song was never played: switching music on plays it.
            run = new GameRun();
            // Replace changes nothing if the file does not hold the Yes value, and the asserts
            // below would then fail.
            File.WriteAllText(run.SettingsFile, File.ReadAllText(run.SettingsFile).Replace("<MusicEnabled value=\"Yes\"", "<MusicEnabled value=\"No\""));
            // Left instead of Right turns the option back on.
            run.Run(Script(ToMatch, new[] { "Enter", "" }, Down(7), new[] { "Left", "", "Enter", "", "*3" }));
            Assert.True(ElementalGame.music);
            Assert.EndsWith("cue EarthTheme\n", run.Output);
            Assert.True(((List<Cue>)typeof(Audio).GetField("music", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))[0].IsPlaying);
        }

        [Fact]
        public void SecondShadowMapAloneGetsItsLightView()
        {
            GameRun run = new GameRun();
            File.WriteAllText(run.SettingsFile, File.ReadAllText(run.SettingsFile).Replace("<EnableShadowMap1 value=\"Yes\"", "<EnableShadowMap1 value=\"No\""));
            // Zeroed after the GameRun constructor, which reruns static initializers, so only
            // values set during this run can pass the asserts: a view matrix has M44 1, and a zero
            // matrix has M11 0.
            Renderer.lightView2 = Renderer.lightProj = new Matrix();
            run.Run(Script(ToMatch, new[] { "*3" }));

            Assert.False(ElementalGame.enableShadowMap1);
            Assert.Equal(1f, Renderer.lightView2.M44);
            Assert.NotEqual(0f, Renderer.lightProj.M11);
        }

        [Fact]
        public void SoundEffectsOffSilencesMenuSounds()
        {
            // Down(8) reaches the item one past the music option; the final Down after Escape adds
            // no cue, so the output still ends with the two cues printed before it.
            GameRun run = new GameRun().Run(Script(ToMatch, new[] { "Enter", "" }, Down(8), new[] { "Right", "", "Enter", "", "Escape", "", "Down", "" }));

            Assert.False(ElementalGame.soundFX);
            Assert.Equal(ElementalGame.GameState.LEVEL_SETUP, ElementalGame.gameState);
            Assert.EndsWith("cue menuClose\ncue Theme4\n", run.Output);
        }

        [Fact]
        public void SingleLightSourceSurvivesRestartAndResume()
        {
            GameRun run = new GameRun();
            File.WriteAllText(run.SettingsFile, File.ReadAllText(run.SettingsFile).Replace("<SingleLightSource value=\"No\"", "<SingleLightSource value=\"Yes\""));
            run.Run(Script(ToMatch, new[] { "Enter", "", "Enter", "" }, ToExit));

            // Run with a settings file that starts at Yes, the pause menu must show one light
            // source, and the setting must still be Yes once ToExit has backed out.
            Assert.Equal("1", StartTests.Option(ElementalGame.menuSystem.pauseScreen.GetPlayerPauseMenu(), "Light Sources"));
            Assert.True(ElementalGame.singleLightSource);
            Assert.Contains("<SingleLightSource value=\"Yes\" />", File.ReadAllText(run.SettingsFile));
        }

        [Fact]
        public void SecondPadJoinsChoosesAndPauses()
        {
            // Pad2 on its own line connects pad 2, which stays connected from then on. Each later
            // frame lists only Pad2 to release the button pressed before it. The first Pad2.Start
            // ends the two-player setup and the second pauses the match.
            GameRun run = new GameRun().Run("Enter", "", "Pad2", "Enter", "", "Enter", "", "", "Enter", "",
                "Pad2.DPadRight", "Pad2", "Pad2.Start", "Pad2", "Pad2.Start", "Pad2");

            Assert.Equal(2, ElementalGame.TOTAL_PLAYERS);
            Assert.Equal(2, ElementalGame.viewportList.Count);
            // The two views are stacked: the second starts at row 512, is 512 rows high and spans
            // the full 1280-pixel width.
            Assert.Equal(512, ElementalGame.viewportList[1].Y);
            Assert.Equal(1280, ElementalGame.viewportList[1].Width);
            Assert.Equal(512, run.Flow.objectLibrary.humans[1].HUD.parentViewport.Height);
            Assert.Equal(GameController.ControllerType.XBOX_ONLY, run.Flow.objectLibrary.humans[1].playerController.playerControllerType);
            Assert.Equal(ElementalGame.GameState.GAME_PAUSE, ElementalGame.gameState);
            Assert.Equal(1, ElementalGame.playerThatPaused);
        }

        [Fact]
        public void F12AndRightStickToggleFpsDisplay()
        {
            new GameRun().Run("F12", "");
            Assert.False(ElementalGame.enableFPSDisplay);

            // The second frame lists only the pad, so the stick button counts as released there.
            new GameRun().Run("Pad1.RightStick", "Pad1");
            Assert.False(ElementalGame.enableFPSDisplay);
        }

        [Fact]
        public void DeviceWithoutShader3ShowsSorryScreen()
        {
            // Environment variables outlive a run and every test shares one process, so finally
            // clears the variable even when the run throws.
            Environment.SetEnvironmentVariable("XNA_PIXEL_SHADER", "PS_2_0");
            try
            {
                // Thirty empty frames go by before Enter and Escape are pressed.
                new GameRun().Run("*30", "Enter", "", "Escape", "");
            }
            finally
            {
                Environment.SetEnvironmentVariable("XNA_PIXEL_SHADER", null);
            }

            Assert.Equal(ElementalGame.GameState.NOT_SUPPORTED, ElementalGame.gameState);
        }
    }
}
