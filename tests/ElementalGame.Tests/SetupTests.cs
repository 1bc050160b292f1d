/*
 * Drives the game with scripted key presses through GameRun and then checks how the game, level
 * and player setup screens ended up. Most assertions read static fields on ElementalGame,
 * GameFlow, Mass, Terrain and ObjectLibrary once the run is over, so each check sees whatever the
 * last Run left there. Level-file behaviour is checked by loading real levels and by using
 * PlayTests.WithEarth to break the Earth level's text.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;
using Xunit;

namespace ElementalGame.Tests
{
    public class SetupTests
    {
        [Fact]
        public void GameSetupFieldsFollowGameTypeAndCommit()
        {
            GameRun run = new GameRun().Run("Enter", "", "Down", "", "Right", "", "Down", "", "Right", "", "Right", "",
                "Down", "", "Left", "", "Up", "", "Up", "", "Up", "", "Right", "", "Right", "", "Enter", "");

            // After commit, the game setup menu still holds the last values and the visibility
            // each field had.
            GameMenu menu = ElementalGame.menuSystem.gameSetup.GetMenu();
            // Last man standing hides the kill limit and difficulty fields and shows the bot
            // count.
            Assert.False(menu.GetMenuElement("Max kills:").isVisible());
            Assert.False(menu.GetMenuElement("Difficulty:").isVisible());
            Assert.True(menu.GetMenuElement("Bots:").isVisible());
            Assert.Equal(GameFlow.GameType.LAST_MAN_STANDING, GameFlow.gameType);
            Assert.Equal(2, GameFlow.maxNumberOfKills);
            Assert.Equal(2, GameFlow.numberOfBots);
            Assert.Equal(7, GameFlow.botIntelligence);
            // A slider's ratio runs from 0 at the field's minimum (1 here) to 1 at its maximum (10).
            Assert.Equal(1 / 9f, ((GameMenuValueInput)menu.GetMenuElement("Max kills:")).GetValueRatio(), 5);
            // Bot intelligence 7 on the same 1 to 10 span gives (7 - 1) / 9 = 6/9, checked to 5
            // decimals.
            Assert.Equal(6 / 9f, ((GameMenuValueInput)menu.GetMenuElement("Bot intelligence:")).GetValueRatio(), 5);
            // Committing the game setup moves on to level setup, with Earth as the first map
            // offered and already loaded into the object library.
            Assert.Equal(ElementalGame.GameState.LEVEL_SETUP, ElementalGame.gameState);
            Assert.Equal("Map: Earth", ElementalGame.menuSystem.levelSetup.GetMapNameLabel().GetTitle());
            Assert.Equal("Rolling green hills scattered with trees.", ElementalGame.menuSystem.levelSetup.GetDescriptionLabel().GetTitle());
            Assert.Equal("Earth", run.Flow.objectLibrary.levelName);
        }

        [Fact]
        public void SurvivalUberMentalLoadsFifteenBots()
        {
            GameRun run = new GameRun().Run("Enter", "", "Right", "", "Down", "", "Right", "", "Right", "", "Enter", "", "Enter", "*3");

            Assert.Equal(GameFlow.GameType.SURVIVAL, GameFlow.gameType);
            Assert.Equal(15, GameFlow.numberOfBots);
            Assert.Equal(ElementalGame.GameState.PLAYER_SETUP, ElementalGame.gameState);
            // The bot list must hold 15 entries, so the bots were actually built and not just
            // counted in GameFlow.
            Assert.Equal(15, run.Flow.objectLibrary.bots.Count);
        }

        [Fact]
        public void LevelChoiceWrapsAndLoadsWaterLevel()
        {
            // Pressing Up from the first map wraps around to Air.
            GameRun run = new GameRun().Run("Enter", "", "Enter", "", "Up", "");
            Assert.Equal("Map: Air", ElementalGame.menuSystem.levelSetup.GetMapNameLabel().GetTitle());
            // Air's gravity is already in force after only browsing to it; Water later gives -350.
            Assert.Equal(-250f, Mass.gravityForce);

            // The level file's numbers are read the same under a locale with a decimal comma.
            run = new GameRun();
            // The culture is saved and restored in finally, so a failed run cannot leave de-DE
            // behind for other tests.
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                run.Run("Enter", "", "Enter", "", "Up", "", "Up", "", "Enter", "", "");
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
            ObjectLibrary library = run.Flow.objectLibrary;
            Assert.Equal(ElementalGame.GameState.PLAYER_SETUP, ElementalGame.gameState);
            Assert.Equal("Water", library.levelName);
            Assert.Equal(0.1f, Terrain.frictionConstant);
            Assert.Equal(1024, Terrain.collisionMapSize);
            // Human start positions come from the Water level file.
            Assert.Equal(128f, library.humans[0].mass.currentPosition.X);
            Assert.Equal(384f, library.humans[0].mass.currentPosition.Z);
            Assert.Equal(896f, library.humans[1].mass.currentPosition.X);
            // The level's theme cue must be the last line of sound output.
            Assert.EndsWith("cue WaterTheme\n", run.Output);
            Assert.Equal(-350f, Mass.gravityForce);
            Assert.Equal(0.0003f, ObjectLibrary.fogDensity);
            // Props placed from the location map get any scale up to maxScale, not whole numbers.
            Assert.Contains(library.propManager.props, prop => prop.propType == "tree" && prop.mass.scale != (int)prop.mass.scale);
        }

        /// <summary>
        /// The first case drops the closing bracket of the level tag, which makes the XML itself
        /// invalid; the second renumbers a human so that loading throws IndexOutOfRangeException.
        /// </summary>
        [Theory]
        [InlineData("<level name=\"Earth\">", "<level name=\"Earth\"", typeof(XmlException))]
        [InlineData("<human id=\"3\"", "<human id=\"7\"", typeof(IndexOutOfRangeException))]
        public void BrokenLevelFileFailsItsLoad(string from, string to, Type error)
        {
            // The error stops the run where the level is read, not in a later frame that finds the
            // level half built.
            GameRun run = PlayTests.WithEarth(from, to);

            // Record.Exception catches whatever the run throws, and IsType requires that exact
            // type, not a subclass.
            Assert.IsType(error, Record.Exception(() => run.Run("Enter", "", "Enter", "", "Enter", "", "", "Enter", "", "*5")));
        }

        [Fact]
        public void SecondCharacterDressesPlayerOneAndMatchStarts()
        {
            // The second character's skin is given a size of its own, so it can be told apart.
            GameRun run = new GameRun();
            // The Earth height map is copied over the second character's skin, so that skin's
            // width differs from the default one's.
            File.Copy(Path.Combine(run.Folder, "_textures", "EarthHeightMap.png"), Path.Combine(run.Folder, "_textures", "patient2_skin.png"), true);
            run.Run("Enter", "", "Enter", "", "Enter", "", "Right", "", "Enter", "");

            Player player = run.Flow.objectLibrary.humans[0];
            // The first texture keeps its 128-wide default skin; the swapped skin is 4 wide.
            Assert.Equal(128, player.textureList[0].Width);
            Assert.Equal(4, player.textureList[1].Width);
            Assert.Equal(ElementalGame.GameState.GAME_MODE, ElementalGame.gameState);
        }

        /// <summary>
        /// Escape goes back exactly one screen, to the screen shown before the last Enter.
        /// </summary>
        [Theory]
        [InlineData(ElementalGame.GameState.TITLE_SCREEN, "Enter", "", "Escape", "")]
        [InlineData(ElementalGame.GameState.GAME_SETUP, "Enter", "", "Enter", "", "Escape", "")]
        [InlineData(ElementalGame.GameState.LEVEL_SETUP, "Enter", "", "Enter", "", "Enter", "", "Escape", "")]
        public void EscapeReturnsToScreenBefore(ElementalGame.GameState expected, params string[] frames)
        {
            new GameRun().Run(frames);

            Assert.Equal(expected, ElementalGame.gameState);
        }
    }
}
