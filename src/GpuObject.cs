/*
 * Mirrors a list of Mass bodies into a fixed set of GpuVariable slots and copies the values back.
 * ConvertToVariables numbers each body and pushes every slot with its value range. RetrieveValues
 * unscales the slots and writes them back into the Mass fields, so adding a body retrieves first
 * and converts after. The variables list must hold at least ten entries before either call, and
 * each slot's properties must have one entry per mass.
 */
using System.Collections.Generic;

namespace ElementalGame
{
    public class GpuObject
    {
        
        /// <summary>
        /// Slot order is fixed: 0 force, 1 acceleration, 2 velocity, 3 rotation, 4 last position, 5
        /// current position, 8 scale, 9 mass; slots 6 and 7 are pushed but not read back.
        /// </summary>
        public List<GpuVariable> variables = new List<GpuVariable>();
        public List<Mass> masses = new List<Mass>();
        public int Count;

        public GpuObject()
        {
        }

        public void AddVariable(GpuVariable variable)
        {
            variables.Add(variable);
        }

        public void AddMass(Mass mass)
        {
            masses.Add(mass);
        }

        /// <summary>
        /// Pulls current values back first so existing bodies keep their latest state when every
        /// slot is rebuilt for the new count.
        /// </summary>
        public void AddNewMass(Mass mass)
        {
            RetrieveValues();
            masses.Add(mass);
            ConvertToVariables();
        }

        /// <summary>
        /// Pulls current values back first, then removes only the first matching entry and
        /// renumbers, so every body after it shifts down one index.
        /// </summary>
        public void RemoveMass(Mass mass)
        {
            RetrieveValues();
            masses.Remove(mass);
            ConvertToVariables();
        }

        public void ConvertToVariables()
        {
            Count = masses.Count;
            for (int x = 0; x < masses.Count; x++) {
                // Index x becomes a coordinate on a 128-wide grid scaled by 1/127: x = 130 gives
                // column 2 and row 1, so (2/127, 1/127).
                masses[x].gameObjectPointer.objectValues.Tangent = new Microsoft.Xna.Framework.Vector4(x % 128 / 127f,(x / 128) / 127f, 0, 0);
            }

            variables[0].SetTexData(-Terrain.collisionMapSize, Terrain.collisionMapSize);
            variables[1].SetTexData(-Terrain.collisionMapSize, Terrain.collisionMapSize);
            variables[2].SetTexData(-Terrain.collisionMapSize, Terrain.collisionMapSize);
            // Rotation uses a fixed range of -100 to 100 and slots 7 to 9 use 0 to 100; the rest
            // span the terrain collision map in both directions.
            variables[3].SetTexData(-100, 100);
            variables[4].SetTexData(-Terrain.collisionMapSize, Terrain.collisionMapSize);
            variables[5].SetTexData(-Terrain.collisionMapSize, Terrain.collisionMapSize);
            variables[6].SetTexData(-Terrain.collisionMapSize, Terrain.collisionMapSize);
            variables[7].SetTexData(0, 100);
            variables[8].SetTexData(0, 100);
            variables[9].SetTexData(0, 100);
        }

        /// <summary>
        /// return data to gameobject.
        /// </summary>
        public void RetrieveValues()
        {
            variables[0].UnScale();
            variables[1].UnScale();
            variables[2].UnScale();
            variables[3].UnScale();
            variables[4].UnScale();
            variables[5].UnScale();
            variables[8].UnScale();
            variables[9].UnScale();

            for (int x = 0; x < masses.Count; x++)
            {
                masses[x].totalForce = new Microsoft.Xna.Framework.Vector3(variables[0].properties[x].X, variables[0].properties[x].Y, variables[0].properties[x].Z);
                masses[x].acceleration = new Microsoft.Xna.Framework.Vector3(variables[1].properties[x].X, variables[1].properties[x].Y, variables[1].properties[x].Z);
                masses[x].velocity = new Microsoft.Xna.Framework.Vector3(variables[2].properties[x].X, variables[2].properties[x].Y, variables[2].properties[x].Z);
                masses[x].currentRotation = new Microsoft.Xna.Framework.Quaternion(variables[3].properties[x].X, variables[3].properties[x].Y, variables[3].properties[x].Z, variables[3].properties[x].W);
                masses[x].lastPosition = new Microsoft.Xna.Framework.Vector3(variables[4].properties[x].X, variables[4].properties[x].Y, variables[4].properties[x].Z);
                masses[x].currentPosition = new Microsoft.Xna.Framework.Vector3(variables[5].properties[x].X, variables[5].properties[x].Y, variables[5].properties[x].Z);
                masses[x].scale = variables[8].properties[x].X;
                masses[x].mass = variables[9].properties[x].X;
            }
        }
    }
}
