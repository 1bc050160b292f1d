/*
 * Checks start-up: the title screen with its music, the default window size, and how the settings
 * file is read at launch and written on exit. Each test edits or deletes run.SettingsFile before
 * running, then inspects the file, the output cue log and ElementalGame's static state.
 */
using System.IO;
using Xunit;

namespace ElementalGame.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartsToTitleAndEscapeExitsSavingSettings()
        {
            GameRun run = new GameRun();
            // With the settings file gone, the file written on exit can only contain defaults.
            File.Delete(run.SettingsFile);
            run.Run("", "", "Escape", "*600");

            // The title theme cue must be the first output.
            Assert.StartsWith("cue Theme4", run.Output);
            Assert.Equal(ElementalGame.GameState.EXIT, ElementalGame.gameState);
            Assert.Equal(1280, run.Game.Window.ClientBounds.Width);
            Assert.Equal(1024, run.Game.Window.ClientBounds.Height);
            Assert.Equal(1024, ElementalGame.defaultViewport.Height);
            string saved = File.ReadAllText(run.SettingsFile);
            Assert.Contains("<MusicEnabled value=\"Yes\" />", saved);
            Assert.Contains("<NumberOfTerrainTextures value=\"4\" />", saved);
        }

        [Fact]
        public void EmptyLinesStayOnTitleAndSaveNothing()
        {
            GameRun run = new GameRun();
            File.WriteAllText(run.SettingsFile, "<GameSettings><MusicEnabled value=\"Yes\" /></GameSettings>");
            run.Run("", "*20");

            Assert.Equal(ElementalGame.GameState.TITLE_SCREEN, ElementalGame.gameState);
            // Staying on the title leaves the settings file byte for byte as it was.
            Assert.Equal("<GameSettings><MusicEnabled value=\"Yes\" /></GameSettings>", File.ReadAllText(run.SettingsFile));
        }

        [Fact]
        public void SettingsFileIsReadAtStart()
        {
            GameRun run = new GameRun();
            // Starts from the existing file and flips only music and the second shadow map to
            // "No".
            File.WriteAllText(run.SettingsFile, File.ReadAllText(run.SettingsFile)
                .Replace("<MusicEnabled value=\"Yes\"", "<MusicEnabled value=\"No\"")
                .Replace("<EnableShadowMap2 value=\"Yes\"", "<EnableShadowMap2 value=\"No\""));
            run.Run("");

            Assert.DoesNotContain("cue Theme4", run.Output);
            Assert.False(ElementalGame.music);
            GameMenu pause = ElementalGame.menuSystem.pauseScreen.GetPlayerPauseMenu();
            // The pause menu shows music as "Off" even though the file stores "No".
            Assert.Equal("Off", Option(pause, "Music"));
            Assert.Equal("No", Option(pause, "ShadowMap2"));
        }

        [Fact]
        public void MalformedSettingsFileKeepsDefaults()
        {
            GameRun run = new GameRun();
            // The root element is never closed, so the file fails to parse and defaults such as
            // music on stay in place.
            File.WriteAllText(run.SettingsFile, "<GameSettings><MusicEnabled value=\"No\" />");
            run.Run("");

            Assert.Contains("cue Theme4", run.Output);
            Assert.True(ElementalGame.music);
        }

        internal static string Option(GameMenu menu, string title)
        {
            // The cast fails if the titled element is not a GameMenuOption.
            return ((GameMenuOption)menu.GetMenuElement(title)).GetActiveOption();
        }
    }
}
