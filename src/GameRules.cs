/*
 * Decides, while the game is in GAME_MODE, whether the match has ended, and if so writes the
 * result into the game-over menu and switches the state to GAME_OVER. The menu is used by
 * position: element 0 holds the headline and elements 2 to 5 hold one kill line per player, shown
 * for the first TOTAL_PLAYERS players and hidden for the rest. CheckForRespawn brings dead
 * fighters back at terrain height above their spawn point, on a shared five-second clock in
 * survival and on each fighter's own respawnTimer otherwise. Both methods index humans by player
 * number, so humans must hold at least TOTAL_PLAYERS entries.
 */
using System.Diagnostics;

namespace ElementalGame
{
    public class GameRules
    {
        /// <summary>
        /// Milliseconds between survival-mode bot respawn waves, compared against
        /// survivalRespawnTimer.
        /// </summary>
        private const int SURVIVAL_RESPAWN_TIME = 5000;

        public static int cutSceneIndex = 0;

        /// <summary>
        /// Not created in this class; it must be assigned and started before CheckForRespawn runs
        /// in survival mode, where it is read and restarted each wave.
        /// </summary>
        public Stopwatch survivalRespawnTimer;

        public enum StoryElement
        {
            CUTSCENE,
            LIVEACTION,
        }

        /// <summary>
        /// In story mode CheckForGameOver returns at once unless this is LIVEACTION, and even then
        /// no end condition is tested.
        /// </summary>
        public static StoryElement storyElement = StoryElement.LIVEACTION;

        int currentLevelIndex;

        /// <summary>
        /// Game is over when: last man standing - one human left
        /// </summary>
        public void CheckForGameOver(GameFlow gameFlow, ObjectLibrary objectLibrary, MenuSystem menuSystem, GameFlow.GameType gameType)
        {
            // Starts at the full count and drops by one per dead human; playerWon and botWon are
            // 1-based and keep the last living or qualifying index seen, with -1 meaning none.
            int humansAlive = objectLibrary.humans.Count;
            int playerWon = -1;
            int botWon = -1;
            int survivalKills = 0;

            if (ElementalGame.gameState == ElementalGame.GameState.GAME_MODE)
            {
                if (GameFlow.gameType == GameFlow.GameType.STORY_MODE)
                {
                    if (GameRules.storyElement != StoryElement.LIVEACTION)  // Not live action
                        return;
                }
                else
                {
                    // These branches read the static GameFlow.gameType, while the survival branch
                    // compares the gameType argument, so survival is reached only when the static
                    // value is neither earlier mode and the argument is SURVIVAL.
                    if (GameFlow.gameType == GameFlow.GameType.LAST_MAN_STANDING)
                    {
                        for (int i = 0; i < objectLibrary.humans.Count; i++)
                        {
                            if (!objectLibrary.humans[i].IsAlive())
                                humansAlive--;
                            else
                                playerWon = i + 1;
                        }
                        // Bots are counted only once at most one human remains. Example: 2 humans
                        // and 3 bots, with human 2 dead and 2 bots alive, gives humansAlive 1 and
                        // playerWon 1, and the match continues through the return below.
                        if (humansAlive < 2)
                        {
                            int botsAlive = GameFlow.numberOfBots;
                            // Loops to GameFlow.numberOfBots rather than bots.Count, so bots must
                            // hold at least that many entries.
                            for (int i = 0; i < GameFlow.numberOfBots; i++)
                            {
                                if (!objectLibrary.bots[i].IsAlive())
                                    botsAlive--;
                                else
                                    botWon = i + 1;
                            }

                            if (humansAlive == 1)
                            {
                                // A lone player with no bots would otherwise win at once, so this
                                // case never ends the match here.
                                if (XML.SystemSettings.TOTAL_PLAYERS == 1 && GameFlow.numberOfBots == 0)
                                    return;
                                if (botsAlive == 0)
                                {
                                    ElementalGame.menuSystem.gameOverScreen.GetMenu().GetMenuElement(0).SetTitle("Player " + playerWon + " Wins!");
                                    // This path sets and shows kill lines only for existing
                                    // players and leaves the other lines as they were.
                                    for (int i = 0; i < XML.SystemSettings.TOTAL_PLAYERS; i++)
                                    {
                                        ElementalGame.menuSystem.gameOverScreen.GetMenu().GetMenuElement(i + 2).SetTitle("Player " + (i + 1) + " Kills = " + objectLibrary.humans[i].kills);
                                        ElementalGame.menuSystem.gameOverScreen.GetMenu().GetMenuElement(i + 2).Show();
                                    }
                                }
                                else // Game is not yet over.
                                    return;
                            }
                            else if (humansAlive == 0)
                            {
                                // Two or more bots still alive win together. With no bots and
                                // several players dead at once, the headline keeps its previous
                                // text but the state still becomes GAME_OVER below.
                                if (botsAlive == 1) // Bot Won
                                    ElementalGame.menuSystem.gameOverScreen.GetMenu().GetMenuElement(0).SetTitle("Bot#" + botWon + " Wins!");
                                else if (botsAlive == 0 && objectLibrary.bots.Count > 0) // Even where at 0
                                    ElementalGame.menuSystem.gameOverScreen.GetMenu().GetMenuElement(0).SetTitle("Everybody dies!");
                                else if (XML.SystemSettings.TOTAL_PLAYERS == 1)  // Killed yourself, so there is no win... but how did that even happen?
                                    ElementalGame.menuSystem.gameOverScreen.GetMenu().GetMenuElement(0).SetTitle("Congratulations! You Killed Yourself!");
                                else if (botsAlive > 1)
                                    ElementalGame.menuSystem.gameOverScreen.GetMenu().GetMenuElement(0).SetTitle("Bots Win!");

                                for (int i = 0; i < XML.SystemSettings.MAX_HUMANS; i++)
                                {
                                    if (i < XML.SystemSettings.TOTAL_PLAYERS)
                                    {
                                        ElementalGame.menuSystem.gameOverScreen.GetMenu().GetMenuElement(i + 2).SetTitle("Player " + (i + 1) + " Kills = " + objectLibrary.humans[i].kills);
                                        ElementalGame.menuSystem.gameOverScreen.GetMenu().GetMenuElement(i + 2).Show();
                                    }
                                    else
                                        ElementalGame.menuSystem.gameOverScreen.GetMenu().GetMenuElement(i + 2).Hide();
                                }
                            }
                            ElementalGame.gameState = ElementalGame.GameState.GAME_OVER;
                            return;
                        }
                    }
                    else if (GameFlow.gameType == GameFlow.GameType.POINT_DEATHMATCH)
                    {
                        // Each loop keeps the highest index that reached
                        // GameFlow.maxNumberOfKills, so among several qualifying humans the later
                        // player number is reported.
                        for (int i = 0; i < objectLibrary.humans.Count; i++)
                        {
                            if (objectLibrary.humans[i].kills >= GameFlow.maxNumberOfKills)
                            {
                                playerWon = i + 1;
                            }
                        }
                        for (int i = 0; i < objectLibrary.bots.Count; i++)
                        {
                            if (objectLibrary.bots[i].kills >= GameFlow.maxNumberOfKills)
                            {
                                botWon = i + 1;
                            }
                        }
                        // Humans are checked before bots, so a human at the limit wins even if a
                        // bot reached it in the same check; with neither at the limit nothing
                        // changes and the match goes on.
                        if (playerWon > 0)
                        {
                            ElementalGame.menuSystem.gameOverScreen.GetMenu().GetMenuElement(0).SetTitle("Player " + playerWon + " Wins!");
                            for (int i = 0; i < XML.SystemSettings.MAX_HUMANS; i++)
                            {
                                if (i < XML.SystemSettings.TOTAL_PLAYERS)
                                {
                                    ElementalGame.menuSystem.gameOverScreen.GetMenu().GetMenuElement(i + 2).SetTitle("Player " + (i + 1) + " Kills = " + objectLibrary.humans[i].kills);
                                    ElementalGame.menuSystem.gameOverScreen.GetMenu().GetMenuElement(i + 2).Show();
                                }
                                else
                                    ElementalGame.menuSystem.gameOverScreen.GetMenu().GetMenuElement(i + 2).Hide();
                            }
                            ElementalGame.gameState = ElementalGame.GameState.GAME_OVER;
                            return;
                        }
                        else if (botWon > 0)
                        {
                            ElementalGame.menuSystem.gameOverScreen.GetMenu().GetMenuElement(0).SetTitle("Bot " + botWon + " Wins!");
                            for (int i = 0; i < XML.SystemSettings.MAX_HUMANS; i++)
                            {
                                if (i < XML.SystemSettings.TOTAL_PLAYERS)
                                {
                                    ElementalGame.menuSystem.gameOverScreen.GetMenu().GetMenuElement(i + 2).SetTitle("Player " + (i + 1) + " Kills = " + objectLibrary.humans[i].kills);
                                    ElementalGame.menuSystem.gameOverScreen.GetMenu().GetMenuElement(i + 2).Show();
                                }
                                else
                                    ElementalGame.menuSystem.gameOverScreen.GetMenu().GetMenuElement(i + 2).Hide();
                            }
                            ElementalGame.gameState = ElementalGame.GameState.GAME_OVER;
                            return;
                        }
                    }
                    else if (gameType == GameFlow.GameType.SURVIVAL)
                    {
                        // Any living human ends the check at once, so survival ends only after
                        // every human is dead.
                        for (int i = 0; i < objectLibrary.humans.Count; i++)
                        {
                            if (objectLibrary.humans[i].IsAlive())
                                return;
                            else if (objectLibrary.humans[i].kills >= survivalKills)
                            {
                                // Reached through >=, so ties go to the later player: kills 3, 5,
                                // 5 give playerWon 3 and survivalKills 5.
                                playerWon = i + 1;
                                survivalKills = objectLibrary.humans[i].kills;
                            }
                        }
                        // With every human on zero kills the headline mocks the result and all
                        // four kill lines are hidden.
                        if (survivalKills == 0)
                        {
                            ElementalGame.menuSystem.gameOverScreen.GetMenu().GetMenuElement(0).SetTitle("Zero kills? Are you kidding me?!");
                            for (int i = 0; i < XML.SystemSettings.MAX_HUMANS; i++)
                                ElementalGame.menuSystem.gameOverScreen.GetMenu().GetMenuElement(i + 2).Hide();
                        }
                        else
                        {
                            ElementalGame.menuSystem.gameOverScreen.GetMenu().GetMenuElement(0).SetTitle("Player " + playerWon + " Wins!");
                            for (int i = 0; i < XML.SystemSettings.MAX_HUMANS; i++)
                            {
                                if (i < XML.SystemSettings.TOTAL_PLAYERS)
                                {
                                    ElementalGame.menuSystem.gameOverScreen.GetMenu().GetMenuElement(i + 2).SetTitle("Player " + (i + 1) + " Kills = " + objectLibrary.humans[i].kills);
                                    ElementalGame.menuSystem.gameOverScreen.GetMenu().GetMenuElement(i + 2).Show();
                                }
                                else
                                    ElementalGame.menuSystem.gameOverScreen.GetMenu().GetMenuElement(i + 2).Hide();
                            }
                        }
                        ElementalGame.gameState = ElementalGame.GameState.GAME_OVER;
                    }
                }
            }
        }

        public void CheckForRespawn(ObjectLibrary objectLibrary, GameFlow.GameType gameType)
        {
            if (gameType == GameFlow.GameType.SURVIVAL)
            {
                // All eligible bots respawn together once per wave; humans never respawn in
                // survival.
                if (survivalRespawnTimer.ElapsedMilliseconds > SURVIVAL_RESPAWN_TIME)
                {
                    for (int i = 0; i < objectLibrary.bots.Count; i++)
                    {
                        // Fighters whose killedBy is -1 are skipped even when dead.
                        if (!objectLibrary.bots[i].IsAlive() && objectLibrary.bots[i].killedBy != -1)
                        {
                            // Spawn X and Z are divided by Terrain.terrainScaleFactor before the
                            // height lookup, and spawnHeight is set ahead of SpawnPlayer in every
                            // branch.
                            objectLibrary.bots[i].spawnHeight = objectLibrary.terrain.GetTerrainHeight(objectLibrary.bots[i].spawnPosition.X / Terrain.terrainScaleFactor, objectLibrary.bots[i].spawnPosition.Z / Terrain.terrainScaleFactor);
                            objectLibrary.bots[i].SpawnPlayer();
                        }
                    }
                    // Reset stops the Stopwatch, so Start is needed to time the next wave; the
                    // timer restarts even when no bot was dead.
                    survivalRespawnTimer.Reset();
                    survivalRespawnTimer.Start();
                }
            }
            else if (gameType == GameFlow.GameType.POINT_DEATHMATCH)
            {
                for (int i = 0; i < objectLibrary.humans.Count; i++)
                {
                    // Each fighter waits on its own respawnTimer for
                    // XML.PlayerSettings.RESPAWN_DELAY milliseconds, so fighters come back one by
                    // one rather than in waves.
                    if (!objectLibrary.humans[i].IsAlive() && objectLibrary.humans[i].killedBy != -1 && objectLibrary.humans[i].respawnTimer.ElapsedMilliseconds >= XML.PlayerSettings.RESPAWN_DELAY && gameType == GameFlow.GameType.POINT_DEATHMATCH)
                    {
                        objectLibrary.humans[i].spawnHeight = objectLibrary.terrain.GetTerrainHeight(objectLibrary.humans[i].spawnPosition.X / Terrain.terrainScaleFactor, objectLibrary.humans[i].spawnPosition.Z / Terrain.terrainScaleFactor);
                        objectLibrary.humans[i].SpawnPlayer();
                    }
                }
                for (int i = 0; i < objectLibrary.bots.Count; i++)
                {
                    if (!objectLibrary.bots[i].IsAlive() && objectLibrary.bots[i].killedBy != -1 && objectLibrary.bots[i].respawnTimer.ElapsedMilliseconds >= XML.PlayerSettings.RESPAWN_DELAY && gameType == GameFlow.GameType.POINT_DEATHMATCH)
                    {
                        objectLibrary.bots[i].spawnHeight = objectLibrary.terrain.GetTerrainHeight(objectLibrary.bots[i].spawnPosition.X / Terrain.terrainScaleFactor, objectLibrary.bots[i].spawnPosition.Z / Terrain.terrainScaleFactor);
                        objectLibrary.bots[i].SpawnPlayer();
                    }
                }
            }
            else if (gameType == GameFlow.GameType.STORY_MODE)
            {
                // Story mode respawns only humans; bots stay dead.
                for (int i = 0; i < objectLibrary.humans.Count; i++)
                {
                    if (!objectLibrary.humans[i].IsAlive() && objectLibrary.humans[i].killedBy != -1 && objectLibrary.humans[i].respawnTimer.ElapsedMilliseconds >= XML.PlayerSettings.RESPAWN_DELAY)
                    {
                        objectLibrary.humans[i].spawnHeight = objectLibrary.terrain.GetTerrainHeight(objectLibrary.humans[i].spawnPosition.X / Terrain.terrainScaleFactor, objectLibrary.humans[i].spawnPosition.Z / Terrain.terrainScaleFactor);
                        objectLibrary.humans[i].SpawnPlayer();
                    }
                }
            }
        }
    }
}
