using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace ElementalGame.Tests
{
    public class PlayTests
    {
        // From the title to GAME_MODE on the Earth level, with the given keys pressed in game setup:
        // player 1 alone on keyboard and mouse.
        private static string[] Match(string[] gameSetup, params string[] play)
        {
            return new[] { "Enter", "" }.Concat(gameSetup).Concat(new[] { "Enter", "", "Enter", "", "", "Enter", "" }).Concat(play).ToArray();
        }

        // The same with pads 1 and 2 joined: player 1 keeps keyboard and mouse, player 2 picks on pad 2.
        private static string[] TwoPlayerMatch(string[] gameSetup, params string[] play)
        {
            return new[] { "Pad1 Pad2 Enter", "" }.Concat(gameSetup).Concat(new[] { "Enter", "", "Enter", "", "", "Enter", "", "Pad2.Start", "" }).Concat(play).ToArray();
        }

        // A copy of the data with pieces of the Earth level replaced: each text, then its replacement.
        internal static GameRun WithEarth(params string[] fromTo)
        {
            GameRun run = new GameRun();
            string earth = Path.Combine(run.Folder, "_xml", "Earth.xml");
            string text = File.ReadAllText(earth);
            for (int i = 0; i < fromTo.Length; i += 2) text = text.Replace(fromTo[i], fromTo[i + 1]);
            File.WriteAllText(earth, text);
            return run;
        }

        // Player 2 starts right in front of player 1, who starts at (0.25, 0.25) facing the centre.
        private static GameRun WithPlayer2InFront()
        {
            return WithEarth("<human id=\"1\" startx=\"0.75\" startz=\"0.25\" />", "<human id=\"1\" startx=\"0.2927\" startz=\"0.2901\" />");
        }

        // Up raises the particle mass to its cap; three shots of the mouse kill player 2.
        private static readonly string[] ChargeAndShoot = { "*100 Up", "*80 MouseLeft", "*5" };

        private static string HudKills(Human human)
        {
            IList texts = (IList)typeof(HeadsUpDisplay).GetField("textDisplays", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(human.HUD);
            object kills = texts[human.hudKillsIndex];
            return (string)kills.GetType().GetField("text").GetValue(kills);
        }

        private static GameMenuElement GameOverLine(int index)
        {
            return ElementalGame.menuSystem.gameOverScreen.GetMenu().GetMenuElement(index);
        }

        // A match on the Earth level once player 1 has dropped from the spawn point onto the terrain.
        private static GameRun Play(params string[] frames)
        {
            return new GameRun().Run(Match(new string[0], new[] { "*30" }.Concat(frames).ToArray()));
        }

        private static object Field(object target, string name)
        {
            return target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }

        /// <summary>
        /// A public field of the HUD image whose index the human keeps in the field indexField.
        /// </summary>
        private static object HudImage(Human human, string indexField, string imageField)
        {
            object image = ((IList)Field(human.HUD, "imageDisplays"))[(int)Field(human, indexField)];
            return image.GetType().GetField(imageField).GetValue(image);
        }

        [Fact]
        public void WalkLookAndJumpOnTheTerrain()
        {
            GameRun still = Play();
            // The mass pool is shared between runs, so the resting values are copied out.
            Mass mass = still.Flow.objectLibrary.humans[0].mass;
            Vector3 rest = mass.currentPosition, facing = mass.normalVector, right = mass.perpVector;
            float[,] ground = still.Flow.objectLibrary.terrain.collisionHeightData;
            Assert.InRange(rest.Y - ground[(int)rest.X, (int)rest.Z], 10f, 20f);

            GameRun run = Play("*30 W", "Mouse=740,412", "Space", "*10");
            Mass moved = run.Flow.objectLibrary.humans[0].mass;
            Vector3 step = moved.currentPosition - rest;
            float forward = Vector3.Dot(step, facing);
            Assert.True(forward > 10 && Math.Abs(Vector3.Dot(step, right)) < forward / 4, "W walks along the facing: " + step);
            // 100 pixels right and up of the centre turn 0.5 rad right and pitch 0.5 rad up.
            Assert.Equal(Math.Sin(0.5), moved.normalVector.Y, 3);
            Assert.Equal(0.5, Math.Atan2(Vector3.Dot(moved.normalVector, right), Vector3.Dot(moved.normalVector, facing)), 3);
            Assert.True(moved.velocity.Y > 0 && moved.currentPosition.Y - ground[(int)moved.currentPosition.X, (int)moved.currentPosition.Z] > Player.DEFAULT_PLAYER_HEIGHT / 2,
                "Space lifts the player off the terrain: " + moved.currentPosition);
        }

        [Fact]
        public void ElementAndParticleValuesShowOnHud()
        {
            Human human = Play("F3", "", "F2", "", "D3", "*7", "Up", "*7", "Right", "*7").Flow.objectLibrary.humans[0];

            Assert.Equal(11, human.particleMassValue);
            Assert.Equal(6, human.particleThermalValue);
            foreach (string image in new[] { "hudWaterLit", "hudEarthDark", "hudAirDark" })
                Assert.True((bool)HudImage(human, image, "draw"), image);
            foreach (string image in new[] { "hudWaterDark", "hudEarthLit", "hudAirLit" })
                Assert.False((bool)HudImage(human, image, "draw"), image);
            Texture2D side = (Texture2D)Field(human, "borderTexture_side"), top = (Texture2D)Field(human, "borderTexture_top");
            Assert.Equal(new Vector2(side.Width + 16 + 6, human.HUD.parentViewport.Height - 25 - (top.Height + 11)),
                (Vector2)HudImage(human, "hudDPadRetical", "position"));
        }

        [Theory]
        [InlineData("MouseLeft", 1)]
        [InlineData("MouseRight", -1)]
        public void TerrainModChangesHeightWhereThePlayerLooks(string button, int sign)
        {
            GameRun run = Play("LeftShift", "", "Mouse=640,600", "*10 " + button);
            Human human = run.Flow.objectLibrary.humans[0];
            Terrain terrain = run.Flow.objectLibrary.terrain;

            Assert.True(human.terrainModEnabled);
            int x = (int)human.lookAtPoint.X, z = (int)human.lookAtPoint.Z;
            float height = terrain.vertices[z + x * Terrain.vertexMapSize].Position.Y;
            Assert.Equal(sign, Math.Sign(height - ((float[,])Field(terrain, "vertexHeightData"))[x, z]));
            Assert.Equal(height, terrain.collisionHeightData[x * Terrain.terrainScaleFactor, z * Terrain.terrainScaleFactor]);
        }

        [Fact]
        public void TerrainModOnTheLastRowLeavesNoVertexWithoutANormal()
        {
            // A look-at point on the map's last row, as a player at the edge gets, with radius 0.
            Terrain terrain = Play().Flow.objectLibrary.terrain;
            int last = Terrain.vertexMapSize - 1;
            terrain.ModifyTerrain(1, new Vector3(last, 0, 64), 0);

            for (int x = last - 1; x <= last; x++)
                Assert.Equal(1f, terrain.vertices[64 + x * Terrain.vertexMapSize].Normal.Length(), 3);
        }

        [Fact]
        public void PadRumbleFromTerrainModificationWearsOffToNothing()
        {
            // Player 1 also holds pad 1. Each frame of the full trigger in terrain mode adds a full
            // pulse on the right motor, more than the motor's cap once they overlap.
            GameRun run = new GameRun().Run("Pad1 Enter", "", "Enter", "", "Enter", "", "", "Enter", "", "*30", "LeftShift", "", "*10 Pad1.RightTrigger=1", "*12");

            Human human = run.Flow.objectLibrary.humans[0];
            Assert.Equal(GameController.ControllerType.PC_AND_XBOX, human.playerController.playerControllerType);
            Assert.True(human.terrainModEnabled);
            Assert.Equal(0f, human.rightRumbleAmount);
        }

        [Fact]
        public void EarthShotsFromPlayerOneKillBotAndCreditTheKill()
        {
            // Human 0 starts at (256, 256) facing the map centre; bot 0 drops in on that line. The
            // bot then wanders at random, so it has health for two hits of the heaviest particle.
            GameRun run = WithEarth("<bot id=\"0\" startx=\"0.5\" startz=\"0.125\" />", "<bot id=\"0\" startx=\"0.3\" startz=\"0.3\" />");
            AI.AI_MAX_HEALTH = 50;
            // Last man standing with one bot, then the heaviest particle and fire.
            run.Run("Enter", "", "Down", "", "Down", "", "Right", "", "Up", "", "Up", "", "Right", "", "Right", "",
                "Enter", "", "Enter", "", "", "Enter", "", "*90 F1 D3", "*240 MouseLeft");

            ObjectLibrary library = run.Flow.objectLibrary;
            Assert.Equal(Particle.ParticleType.Earth, library.particle.particleType);
            Assert.Equal(0, library.particle.ownerID);
            Assert.Equal(0f, library.bots[0].health);
            Assert.Equal(0, library.bots[0].killedBy);
            Assert.Equal(1, library.humans[0].kills);
        }

        [Fact]
        public void ShotsPastTheEndOfTheMassPoolDoNotStopTheMatch()
        {
            // The pool is cut to what the level takes plus two masses, then player 1 fires five shots.
            Play();
            int levelMasses = ObjectLibrary.darkMatterIterator;
            GameRun run = new GameRun();
            ObjectLibrary.darkMatter = null;
            ObjectLibrary.darkMatterCount = levelMasses + 2;
            try
            {
                run.Run(Match(new string[0], "*30", "*150 MouseLeft"));

                Assert.Equal(ElementalGame.GameState.GAME_MODE, ElementalGame.gameState);
                Assert.Equal(levelMasses + 2, ObjectLibrary.darkMatter.Count);
            }
            finally
            {
                // The pool outlives a run; the next one builds it again at full size.
                ObjectLibrary.darkMatter = null;
            }
        }

        [Fact]
        public void WaterShieldTurnsWaterParticleIntoMana()
        {
            // Player 2 (pad 2) stands behind player 1 on the line to the map centre and shoots
            // one heavy water particle into player 1's water shield.
            GameRun run = WithEarth("<human id=\"0\" startx=\"0.25\" startz=\"0.25\" />", "<human id=\"0\" startx=\"0.375\" startz=\"0.375\" />",
                "<human id=\"1\" startx=\"0.75\" startz=\"0.25\" />", "<human id=\"1\" startx=\"0.3\" startz=\"0.3\" />");
            run.Run("Pad1 Pad2", "Enter", "", "Enter", "", "Enter", "", "", "", "Enter", "", "Pad2.Start", "",
                "F2 Pad2.X", "*120 MouseRight Pad2.DPadUp", "*180 MouseRight", "MouseRight Pad2.RightTrigger=1", "*20 MouseRight");

            // The shield alone costs 0.1 a frame, so without the 37.5 mana of the particle player 1
            // would be near 80 here.
            Human player = run.Flow.objectLibrary.humans[0];
            Assert.Equal(Particle.ParticleType.Water, run.Flow.objectLibrary.particle.particleType);
            Assert.Equal(1, run.Flow.objectLibrary.particle.ownerID);
            Assert.Equal(Player.ShieldType.WATER_SHIELD, player.activeShield);
            Assert.Equal(100f, player.health);
            Assert.True(player.manna > 95, "manna " + player.manna);
        }

        [Fact]
        public void BotSeesChasesAndHitsHuman()
        {
            // One bot of intelligence 9 drops in behind player 1, who stands still, facing past him.
            GameRun run = WithEarth("<bot id=\"0\" startx=\"0.5\" startz=\"0.125\" />", "<bot id=\"0\" startx=\"0.1\" startz=\"0.1\" />")
                .Run(Match(new[] { "Down", "", "Down", "", "Right", "", "Down", "", "Right", "" }, "*420"));

            ObjectLibrary library = run.Flow.objectLibrary;
            Assert.Equal(9, library.bots[0].intelligence);
            Assert.True((library.bots[0].mass.currentPosition - library.humans[0].mass.currentPosition).Length() < 150);
            Assert.True(library.humans[0].health < 100);
            Assert.Equal(ElementalGame.GameState.GAME_MODE, ElementalGame.gameState);
            // The bot, drawn last in player 1's view, lights its model with its bump map.
            Assert.Same(library.bots[0].textureList[1], library.bots[0].effect.Parameters["bumpTexture1"].Value);
        }

        [Fact]
        public void KilledPlayerRespawnsInDeathmatchAndTheKillShowsOnTheHud()
        {
            // Max kills 2, so the match goes on after the first kill.
            GameRun run = WithPlayer2InFront().Run(TwoPlayerMatch(new[] { "Down", "", "Right", "" }, ChargeAndShoot));

            Human killer = run.Flow.objectLibrary.humans[0];
            Human killed = run.Flow.objectLibrary.humans[1];
            Assert.Equal(1, killer.kills);
            Assert.Equal("Kills: 1", HudKills(killer));
            Assert.True(killed.IsAlive());
            Assert.Equal(-1, killed.killedBy);
            Assert.Equal(ElementalGame.GameState.GAME_MODE, ElementalGame.gameState);
        }

        [Fact]
        public void DeathmatchEndsAtMaxKillsAndEscapeGoesToTitle()
        {
            // Max kills 1 and one bot. After the match: Escape to the title, a new Start, back to
            // the title, and Escape exits.
            WithPlayer2InFront().Run(TwoPlayerMatch(new[] { "Down", "", "Down", "", "Right", "" },
                ChargeAndShoot.Concat(new[] { "Escape", "", "Enter", "", "Escape", "", "Escape", "" }).ToArray()));

            Assert.Equal("Player 1 Wins!", GameOverLine(0).GetTitle());
            Assert.Equal("Player 1 Kills = 1", GameOverLine(2).GetTitle());
            Assert.Equal("Player 2 Kills = 0", GameOverLine(3).GetTitle());
            Assert.False(GameOverLine(4).isVisible());
            Assert.Equal(ElementalGame.GameState.EXIT, ElementalGame.gameState);
        }

        [Fact]
        public void LastManStandingEndsWhenOneHumanIsLeftAndEnterGoesToGameSetup()
        {
            WithPlayer2InFront().Run(TwoPlayerMatch(new[] { "Right", "", "Right", "" }, ChargeAndShoot.Concat(new[] { "Enter", "" }).ToArray()));

            Assert.Equal(GameFlow.GameType.LAST_MAN_STANDING, GameFlow.gameType);
            Assert.Equal("Player 1 Wins!", GameOverLine(0).GetTitle());
            Assert.Equal("Player 2 Kills = 0", GameOverLine(3).GetTitle());
            Assert.Equal(ElementalGame.GameState.GAME_SETUP, ElementalGame.gameState);
        }

        [Fact]
        public void LastManStandingNamesTheBotsWhenEveryHumanDiesFirst()
        {
            // Two bots; crushing gravity kills both players as they land, while the bots, which
            // drop from higher up, still fall.
            GameRun run = WithEarth("gravity=\"-400.0\"", "gravity=\"-2400000.0\"")
                .Run(TwoPlayerMatch(new[] { "Right", "", "Right", "", "Down", "", "Right", "", "Right", "" }, "*20"));

            Assert.Equal(2, run.Flow.objectLibrary.bots.Count);
            Assert.Equal(ElementalGame.GameState.GAME_OVER, ElementalGame.gameState);
            Assert.Equal("Bots Win!", GameOverLine(0).GetTitle());
        }

        [Fact]
        public void SurvivalEndsWhenEveryHumanIsDead()
        {
            // Crushing gravity: player 1 dies landing from his spawn height.
            GameRun run = WithEarth("gravity=\"-400.0\"", "gravity=\"-2400000.0\"").Run(Match(new[] { "Right", "" }, "*20"));

            Assert.False(run.Flow.objectLibrary.humans[0].IsAlive());
            Assert.Equal(ElementalGame.GameState.GAME_OVER, ElementalGame.gameState);
            Assert.Equal("Zero kills? Are you kidding me?!", GameOverLine(0).GetTitle());
        }

        [Fact]
        public void SurvivalBringsTheBotsBackAsAWaveWhilePlayerOneLives()
        {
            // Bots of 1 health die landing from 500 units up, each a death credited to itself, about
            // 100 frames in; player 1 lands unhurt from 50 units.
            GameRun run = new GameRun();
            AI.AI_MAX_HEALTH = 1;
            run.Run(Match(new[] { "Right", "" }, "*130"));

            ObjectLibrary library = run.Flow.objectLibrary;
            Assert.Equal(5, library.bots.Count);
            Assert.All(library.bots, bot => Assert.True(bot.IsAlive() && bot.mass.currentPosition.Y - bot.spawnTerrainHeight > 200, "the bot falls again"));
            Assert.Equal(100f, library.humans[0].health);
            Assert.Equal(ElementalGame.GameState.GAME_MODE, ElementalGame.gameState);
        }

        [Fact]
        public void EscapeDuringMatchQuitsToLevelSetup()
        {
            GameRun run = new GameRun().Run(Match(new string[0], "*10", "Escape", "", "*5"));

            Assert.Equal(ElementalGame.GameState.LEVEL_SETUP, ElementalGame.gameState);
            Assert.EndsWith("cue wrongButton\ncue Theme4\n", run.Output);
        }
    }
}
