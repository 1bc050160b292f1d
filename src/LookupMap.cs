/*
 * Keeps a coarse spatial grid of masses, one cell per terrainScaleFactor units of X and Z, with
 * players in one grid and every other mass in another, plus a list of masses currently moving.
 * UpdateDynamic updates each moving object, drops those that stopped and moves the rest to a new
 * cell when they cross a boundary. The collision and draw queries gather the contents of a square
 * of cells around a mass. Cell removal uses lastPosition and insertion uses currentPosition, so a
 * mass must still hold its previous position when UpdatePosition runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElementalGame
{
    public class LookupMap
    {
        /// <summary>
        /// Cells for masses that are not players; each lookup uses the grid that matches the mass's
        /// objectType.
        /// </summary>
        private LinkedList<Mass>[,] lookupMap;
        /// <summary>
        /// Player cells; queries return only players that are alive.
        /// </summary>
        private LinkedList<Mass>[,] playerMap;
        /// <summary>
        /// One list reused by every GetCollisionObjects call, so each result is replaced by the
        /// next query.
        /// </summary>
        private LinkedList<Mass> returnList;
        /// <summary>
        /// Masses updated each frame; GetDynamicList hands out this very list, so callers see
        /// removals as they happen.
        /// </summary>
        private List<Mass> dynamicList;
        private int mapWidth;
        private int mapHeight;

        /// <summary>
        /// Leaves every grid and list null; only the sized constructor gives a usable map.
        /// </summary>
        public LookupMap() {}


        /// <summary>
        /// Width and height count cells, and every cell starts with an empty list so queries can
        /// read any cell without null checks.
        /// </summary>
        public LookupMap(int width, int height)
        {
            mapWidth = width;
            mapHeight = height;

            lookupMap = new LinkedList<Mass>[mapWidth, mapHeight];

            for (int i = 0; i < mapWidth; i++)
                for (int j = 0; j < mapHeight; j++)
                    lookupMap[i, j] = new LinkedList<Mass>();


            playerMap = new LinkedList<Mass>[mapWidth, mapHeight];

            for (int i = 0; i < mapWidth; i++)
                for (int j = 0; j < mapHeight; j++)
                    playerMap[i, j] = new LinkedList<Mass>();


            returnList = new LinkedList<Mass>();
            dynamicList = new List<Mass>();
        }

        /// <summary>
        /// Moves a mass between cells only when its truncated cell index changes; with a factor of
        /// 8, X moving from 15.9 to 16.1 goes from cell 1 to cell 2. Returns true when it moved.
        /// Indices are not clamped, so the position must lie inside the grid.
        /// </summary>
        public bool UpdatePosition(Mass mass)
        {
            //If the grid cell hasn't changed, don't bother updating position
            if ((int)mass.currentPosition.X / Terrain.terrainScaleFactor != (int)mass.lastPosition.X / Terrain.terrainScaleFactor ||
                (int)mass.currentPosition.Z / Terrain.terrainScaleFactor != (int)mass.lastPosition.Z / Terrain.terrainScaleFactor)
            {
                // The old cell is found from lastPosition, so this must run before lastPosition is
                // advanced.
                RemoveLast(mass);

                switch (mass.objectType)
                {
                    case Mass.ObjectType.PLAYER:
                        Count();
                        playerMap[(int)mass.currentPosition.X / Terrain.terrainScaleFactor, (int)mass.currentPosition.Z / Terrain.terrainScaleFactor].AddLast(mass);
                        break;
                    default:
                        lookupMap[(int)mass.currentPosition.X / Terrain.terrainScaleFactor, (int)mass.currentPosition.Z / Terrain.terrainScaleFactor].AddLast(mass);
                        break;
                }
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Collects masses from a square of cells reaching collisionSearchArea cells on each side,
        /// clamped to the grid. With an area of 1 around cell (0,5), it scans X 0 to 1 and Z 4 to
        /// 6.
        /// </summary>
        public LinkedList<Mass> GetCollisionObjects(Mass mass)
        {
            int startX = (int)mass.currentPosition.X / Terrain.terrainScaleFactor - GameFlow.collisionSearchArea;
            int startZ = (int)mass.currentPosition.Z / Terrain.terrainScaleFactor - GameFlow.collisionSearchArea;
            int endX = (int)mass.currentPosition.X / Terrain.terrainScaleFactor + GameFlow.collisionSearchArea;
            int endZ = (int)mass.currentPosition.Z / Terrain.terrainScaleFactor + GameFlow.collisionSearchArea;

            if (startX < 0)
                startX = 0;
            if (endX >= mapWidth)
                endX = mapWidth - 1;
            if (startZ < 0)
                startZ = 0;
            if (endZ >= mapHeight)
                endZ = mapHeight - 1;

            // Clearing the shared list here is what invalidates any earlier result.
            returnList.Clear();

            for (int x = startX; x <= endX; x++)
            {
                for (int z = startZ; z <= endZ; z++)
                {
                    if (lookupMap[x, z].Count > 0)
                    {
                        foreach (Mass mass2 in lookupMap[x, z])
                        {
                                if (mass2 != null && mass2.gameObjectPointer != null)
                                {
                                    returnList.AddLast(mass2);
                                }
                        }
                    }

                    if (playerMap[x, z].Count > 0)
                    {
                        foreach (Mass player in playerMap[x, z])
                        {
                            if (player != null && player.gameObjectPointer != null)
                            {
                                if (((Player)player.gameObjectPointer).IsAlive()) 
                                {
                                    returnList.AddLast(player);
                                }
                            }
                        }
                    }
                }
            }

            // The queried mass is removed, duplicates included, so it is never tested against
            // itself.
            while (returnList.Contains(mass))
                returnList.Remove(mass);

            return returnList;
        }

        /// <summary>
        /// Uses the same square search as GetCollisionObjects but with drawSearchArea, filling the
        /// caller's list; particles are listed only once hasBeenShot is set.
        /// </summary>
        public void GetDrawObjects(Mass mass, LinkedList<Mass> drawList)
        {
            int startX = (int)mass.currentPosition.X / Terrain.terrainScaleFactor - GameFlow.drawSearchArea;
            int startZ = (int)mass.currentPosition.Z / Terrain.terrainScaleFactor - GameFlow.drawSearchArea;
            int endX = (int)mass.currentPosition.X / Terrain.terrainScaleFactor + GameFlow.drawSearchArea;
            int endZ = (int)mass.currentPosition.Z / Terrain.terrainScaleFactor + GameFlow.drawSearchArea;

            if (startX < 0)
                startX = 0;

            if (endX >= mapWidth)
                endX = mapWidth - 1;

            if (startZ < 0)
                startZ = 0;

            if (endZ >= mapHeight)
                endZ = mapHeight - 1;

            drawList.Clear();            
            
            for (int x = startX; x <= endX; x++)
            {
                for (int z = startZ; z <= endZ; z++)
                {
                    if (lookupMap[x, z].Count > 0)
                    {
                        foreach (Mass mass2 in lookupMap[x, z])
                        {
                            if (mass2 != null && mass2.gameObjectPointer != null)
                            {
                                if (mass2.objectType == Mass.ObjectType.PARTICLE)
                                {
                                    Particle currentParticle = (Particle)mass2.gameObjectPointer;

                                    if(currentParticle.hasBeenShot)
                                        drawList.AddLast(mass2);
                                }
                                else
                                    drawList.AddLast(mass2);
                            }
                        }
                    }

                    if (playerMap[x, z].Count > 0)
                    {
                        foreach (Mass player in playerMap[x, z])
                        {
                            if (player != null && player.gameObjectPointer != null)
                            {
                                if (((Player)player.gameObjectPointer).IsAlive())
                                {
                                    drawList.AddLast(player);
                                }
                            }
                        }
                    }
                }
            }

            while (drawList.Contains(mass))
                drawList.Remove(mass);
        }

        /// <summary>
        /// Totals the entries in the player grid, duplicates included, by scanning every cell.
        /// </summary>
        public int Count()
        {
            int count = 0;

            for (int i = 0; i < mapWidth; i++)
            {
                for (int j = 0; j < mapHeight; j++)
                {
                    if (playerMap[i, j].Count > 0)
                        count += playerMap[i, j].Count;
                }
            }

            return count;
        }

        /// <summary>
        /// Removes every copy of the mass from the cell of its current position.
        /// </summary>
        public void RemoveCurrent(Mass mass)
        {
            switch (mass.objectType)
            {
                case Mass.ObjectType.PLAYER:
                    while (playerMap[(int)mass.currentPosition.X / Terrain.terrainScaleFactor, (int)mass.currentPosition.Z / Terrain.terrainScaleFactor].Contains(mass))
                        playerMap[(int)mass.currentPosition.X / Terrain.terrainScaleFactor, (int)mass.currentPosition.Z / Terrain.terrainScaleFactor].Remove(mass);
                    break;
                default:
                    while (lookupMap[(int)mass.currentPosition.X / Terrain.terrainScaleFactor, (int)mass.currentPosition.Z / Terrain.terrainScaleFactor].Contains(mass))
                        lookupMap[(int)mass.currentPosition.X / Terrain.terrainScaleFactor, (int)mass.currentPosition.Z / Terrain.terrainScaleFactor].Remove(mass);
                    break;
            }
        }

        /// <summary>
        /// Like RemoveCurrent, but for the cell of lastPosition, which is where UpdatePosition
        /// expects the mass to be.
        /// </summary>
        public void RemoveLast(Mass mass)
        {
            switch (mass.objectType)
            {
                case Mass.ObjectType.PLAYER:
                    while (playerMap[(int)mass.lastPosition.X / Terrain.terrainScaleFactor, (int)mass.lastPosition.Z / Terrain.terrainScaleFactor].Contains(mass))
                        playerMap[(int)mass.lastPosition.X / Terrain.terrainScaleFactor, (int)mass.lastPosition.Z / Terrain.terrainScaleFactor].Remove(mass);
                    break;
                default:
                    while (lookupMap[(int)mass.lastPosition.X / Terrain.terrainScaleFactor, (int)mass.lastPosition.Z / Terrain.terrainScaleFactor].Contains(mass))
                        lookupMap[(int)mass.lastPosition.X / Terrain.terrainScaleFactor, (int)mass.lastPosition.Z / Terrain.terrainScaleFactor].Remove(mass);
                    break;
            }
        }

        /// <summary>
        /// Inserts at the lastPosition cell, so a later RemoveLast finds the mass there.
        /// </summary>
        public void SetPosition(Mass mass)
        {
            switch (mass.objectType)
            {
                case Mass.ObjectType.PLAYER:
                    playerMap[(int)mass.lastPosition.X / Terrain.terrainScaleFactor, (int)mass.lastPosition.Z / Terrain.terrainScaleFactor].AddLast(mass);
                    break;
                default:
                    lookupMap[(int)mass.lastPosition.X / Terrain.terrainScaleFactor, (int)mass.lastPosition.Z / Terrain.terrainScaleFactor].AddLast(mass);
                    break;
            }
        }

        /// <summary>
        /// Returns the live non-player cell list, so any change the caller makes alters the grid.
        /// </summary>
        public LinkedList<Mass> GetListXZ(int x, int z)
        {
            return lookupMap[x, z];
        }


        public void AddDynamic(Mass mass)
        {
            if (!dynamicList.Contains(mass))
                dynamicList.Add(mass);
        }

        /// <summary>
        /// Removes all copies, unlike a single List.Remove.
        /// </summary>
        public void RemoveDynamic(Mass mass)
        {
            while(dynamicList.Contains(mass))
                dynamicList.Remove(mass);
        }

        public List<Mass> GetDynamicList()
        {
            return dynamicList;
        }

        /// <summary>
        /// Updates each moving object, then drops it if it stopped or refreshes its cell if not.
        /// The decrement after a removal keeps the mass that shifts into slot i from being skipped:
        /// in [A, B, C], if A stops, i goes to -1 and the loop resumes at 0 with B.
        /// </summary>
        public void UpdateDynamic(ObjectLibrary objectLibrary, float dt)
        {
            for (int i = 0; i < dynamicList.Count; i++)
            {
                dynamicList[i].gameObjectPointer.Update(objectLibrary, dt);
                if (dynamicList[i].isMoving == false)
                {
                    RemoveDynamic(dynamicList[i]);
                    i--;
                }
                else
                {
                    UpdatePosition(dynamicList[i]);
                }
            }
        }

        /// <summary>
        /// No duplicate check is made; GameObjectCollision passes only masses not already in the
        /// list.
        /// </summary>
        public void AddRange(List<Mass> newMasses)
        {
            dynamicList.AddRange(newMasses);
        }

        public bool DynamicContains(Mass mass)
        {
            if (dynamicList.Contains(mass))
                return true;

            return false;
        }
    }
}
