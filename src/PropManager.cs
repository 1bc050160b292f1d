/*
 * Builds and holds the level's props from an XML node. Each child either places one model at
 * explicit coordinates or scatters props over the terrain wherever a location-map pixel matches a
 * colour key among its children. Each prop takes the next Mass from ObjectLibrary.darkMatter, and
 * its models are registered with the ModelManager. LoadXML fills the list, LoadLevel then loads
 * each prop and enters its mass into the lookup map, and the gravity methods forward to every
 * mass.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Content;
using System.Xml;

namespace ElementalGame
{
    public class PropManager
    {
        public Texture2D bumpMapTexture;
        /// <summary>
        /// Loaded on each LoadXML call and passed to every model registered during it.
        /// </summary>
        private Effect effect;
        /// <summary>
        /// Public list; UnloadGame swaps in a new list, so references to the old one keep the old
        /// props.
        /// </summary>
        public List<Prop> props = new List<Prop>();

        public PropManager()
        {
            props = new List<Prop>();
        }

        public void LoadGame(GraphicsDeviceManager graphics, ContentManager content)
        {
        }

        /// <summary>
        /// Clears the current props before reading, so a second call replaces rather than adds. A
        /// missing attribute makes the Attributes indexer return null and the Value access throw.
        /// </summary>
        public void LoadXML(ContentManager content, ModelManager modelManager, XmlNode node)
        {
            effect = content.Load<Effect>("Shaders/ElementalGPU");
            props.Clear();

            foreach (XmlNode childNode in node.ChildNodes)
            {
                // Only the exact string "object" takes the explicit-position path; any other type
                // value is read as a location-map group.
                string type = childNode.Attributes["type"].Value;
                float x = 0;
                float y = 0;
                float z = 0;

                if (type == "object")
                {
                    // Each prop consumes the next pre-made Mass by advancing the shared iterator,
                    // so darkMatter must hold an entry for every prop created.
                    Prop prop = new Prop(ObjectLibrary.darkMatter[ObjectLibrary.darkMatterIterator++]);
                    // Points the mass back at its prop so code holding only the mass can reach it.
                    prop.mass.gameObjectPointer = prop;
                    prop.propType = type;
                    prop.propSubType = type;
                    x = float.Parse(childNode.Attributes["x"].Value, CultureInfo.InvariantCulture);
                    y = float.Parse(childNode.Attributes["y"].Value, CultureInfo.InvariantCulture);
                    z = float.Parse(childNode.Attributes["z"].Value, CultureInfo.InvariantCulture);
                    // Floats are parsed with the invariant culture so "1.5" reads the same under
                    // any locale.
                    prop.mass.scale = float.Parse(childNode.Attributes["scale"].Value, CultureInfo.InvariantCulture);
                    prop.mass.currentPosition = new Vector3(x, y, z);
                    prop.mass.isMoving = true;
                    // Registered under the key "object" for every such node, without the
                    // CheckIfWeHaveANewModel test used in the map path.
                    modelManager.AddNewModel(prop.propType, content.Load<Model>(childNode.Attributes["model_max"].Value), content.Load<Model>(childNode.Attributes["model_mid"].Value), content.Load<Model>(childNode.Attributes["model_min"].Value), content.Load<Texture2D>(childNode.Attributes["texture"].Value), content.Load<Texture2D>(childNode.Attributes["bumpTexture"].Value), effect);
                    props.Add(prop);
                }
                else
                {

                    // Each pixel of this texture stands for one terrain cell, and its colour
                    // selects which subtype, if any, is placed there.
                    Texture2D locationMap = content.Load<Texture2D>(childNode.Attributes["locationMap"].Value);
                    int size = locationMap.Width * locationMap.Height;
                    Color[] texels = new Color[size];

                    // GetData fills texels row by row, so index i maps to column i % Width and row
                    // i / Width.
                    locationMap.GetData<Color>(texels);

                    Random rand = new Random();

                    for (int i = 0; i < size; ++i)
                    {
                        //If the pixel is not black
                        if (texels[i].R != 0 || texels[i].G != 0|| texels[i].B != 0)
                        {
                            //iterate through our map definition
                            foreach (XmlNode mapNode in childNode)
                            {
                                // The colour keys are re-read for every non-black pixel. A key of
                                // 0,0,0 can never match because black pixels are skipped, and two
                                // keys with the same colour each add a prop on that pixel.
                                int red = int.Parse(mapNode.Attributes["red"].Value);
                                int green = int.Parse(mapNode.Attributes["green"].Value);
                                int blue = int.Parse(mapNode.Attributes["blue"].Value);

                                //if we find a match
                                if (texels[i].R == red && texels[i].G == green && texels[i].B == blue)
                                {
                                    //Create a new tree

                                    Prop prop = new Prop(ObjectLibrary.darkMatter[ObjectLibrary.darkMatterIterator++]);
                                    prop.mass.gameObjectPointer = prop;
                                    prop.propType = type;
                                    prop.propSubType = mapNode.Attributes["subType"].Value;
                                    // Example with a 64-pixel-wide map: i = 130 gives column 2 and
                                    // row 2, so the prop goes to x = z = 2 * terrainScaleFactor at
                                    // height 300.
                                    int indexX = i % locationMap.Width;
                                    int indexZ = i / locationMap.Width;
                                    prop.mass.SetPosition(new Vector3(indexX*Terrain.terrainScaleFactor, 300, indexZ*Terrain.terrainScaleFactor), new Vector3(indexX * Terrain.terrainScaleFactor, 300, (indexZ * Terrain.terrainScaleFactor) - 1));
                                        // Random yaw anywhere in a full turn, 0 to 2π radians.
                                        prop.mass.Rotate(0, (float)(Math.PI * 2 * rand.NextDouble()));
                                    // Scale is drawn from 0 up to maxScale.
                                    prop.mass.scale = (float)(float.Parse(mapNode.Attributes["maxScale"].Value, CultureInfo.InvariantCulture) * rand.NextDouble());
                                    // Mass comes straight from the key, so only scale and rotation
                                    // vary between props of one subtype.
                                    prop.mass.mass = float.Parse(mapNode.Attributes["mass"].Value, CultureInfo.InvariantCulture);
                                    prop.mass.isMoving = true;

                                    // Models and textures for a subtype are loaded only when
                                    // CheckIfWeHaveANewModel returns true for it.
                                    if (modelManager.CheckIfWeHaveANewModel(prop.propSubType))
                                        modelManager.AddNewModel(prop.propSubType, content.Load<Model>(mapNode.Attributes["model_max"].Value), content.Load<Model>(mapNode.Attributes["model_mid"].Value), content.Load<Model>(mapNode.Attributes["model_min"].Value), content.Load<Texture2D>(mapNode.Attributes["texture"].Value), content.Load<Texture2D>(mapNode.Attributes["bumpTexture"].Value), effect);

                                    props.Add(prop);
                                }
                            }

                        }

                    }

                };


            }
        }

        /// <summary>
        /// Works on the list LoadXML filled. Each prop runs its own LoadLevel first, and its mass
        /// is then passed to lookupMap.SetPosition and AddDynamic.
        /// </summary>
        public void LoadLevel(GraphicsDeviceManager graphics, ContentManager content, XmlNode node)
        {
            for (int k = 0; k < props.Count; k++)
            {
                props[k].LoadLevel(graphics, content, node);
                ObjectLibrary.lookupMap.SetPosition(props[k].mass);
                ObjectLibrary.lookupMap.AddDynamic(props[k].mass);
            }

        }
        /// <summary>
        /// Forwards to every prop's mass; RemoveGravity makes the opposite call on the same list.
        /// </summary>
        public void AddGravity()
        {
            foreach (Prop prop in props)
            {
                prop.mass.AddGravity();
            }
        }
        public void RemoveGravity()
        {
            foreach (Prop prop in props)
            {
                prop.mass.RemoveGravity();
            }
        }
        public void Update(ObjectLibrary objectLibrary, float dt)
        {
        }

        public void UnloadLevel()
        {

        }

        /// <summary>
        /// Replaces the list instead of clearing it, so any other holder of the old list keeps its
        /// contents.
        /// </summary>
        public void UnloadGame()
        {
            props = new List<Prop>();
        }

        /// <summary>
        /// Collects props one whole unit away from startPosition along X, Y or Z. Positions are
        /// compared after truncation to int. Each neighbour is searched only in the
        /// objectLibrary.propMap cell its X and Z fall in, that is, each coordinate divided by
        /// terrainScaleFactor.
        /// </summary>
        private List<Prop> GetSurroundingProps(Vector3 startPosition, ObjectLibrary objectLibrary)
        {
            List<Prop> returnProps = new List<Prop>();

            // Any coordinate outside 0 to (vertexMapSize - 1) * terrainScaleFactor, Y included,
            // returns an empty list before propMap is indexed.
            if ((startPosition.X < 0 || startPosition.X > ((Terrain.vertexMapSize - 1) * Terrain.terrainScaleFactor)) ||
                (startPosition.Y < 0 || startPosition.Y > ((Terrain.vertexMapSize - 1) * Terrain.terrainScaleFactor)) ||
                (startPosition.Z < 0 || startPosition.Z > ((Terrain.vertexMapSize - 1) * Terrain.terrainScaleFactor)))
                return returnProps;

            for (int k = (int)(startPosition.X - 1); k <= (int)(startPosition.X + 1); k++)
            {

                if (k >= 0 && k <= ((Terrain.vertexMapSize - 1) * Terrain.terrainScaleFactor))
                {
                    // Skips the start column only when X is whole. Example with X = 5.0: k runs 4,
                    // 5, 6 and 5 is skipped; with X = 5.5 no k equals 5.5, so 4, 5 and 6 are all
                    // searched.
                    if (k != (startPosition.X))
                    {
                        foreach (Prop prop in objectLibrary.propMap[k / Terrain.terrainScaleFactor, (int)startPosition.Z / Terrain.terrainScaleFactor])
                        {
                            if (new Vector3((int)prop.mass.currentPosition.X, (int)prop.mass.currentPosition.Y, (int)prop.mass.currentPosition.Z) == new Vector3(k, (int)startPosition.Y, (int)startPosition.Z))
                                returnProps.Add(prop);
                        }
                       
                    }
              }
            }

            foreach (Prop prop in objectLibrary.propMap[(int)(startPosition.X) / Terrain.terrainScaleFactor, (int)startPosition.Z / Terrain.terrainScaleFactor])
            {
                // Convert.ToInt16 rounds to the nearest integer with ties to even, so a prop
                // counts as one step above or below only when the height difference lies strictly
                // between 0.5 and 1.5.
                if (((int)(prop.mass.currentPosition.X)) == ((int)(startPosition.X)) && Convert.ToInt16(Math.Abs( prop.mass.currentPosition.Y - startPosition.Y )) == 1 && ((int)(prop.mass.currentPosition.Z)) == ((int)(startPosition.Z)))
                    returnProps.Add(prop);
            }

            // Same pattern as the X loop, now stepping Z while keeping the truncated X and Y.
            for (int k = (int)(startPosition.Z - 1); k <= (int)(startPosition.Z + 1); k++)
            {

                if (k >= 0 && k <= ((Terrain.vertexMapSize - 1) * Terrain.terrainScaleFactor))
                {
                    if (k != (startPosition.Z))
                    {
                        foreach (Prop prop in objectLibrary.propMap[(int)(startPosition.X) / Terrain.terrainScaleFactor, k / Terrain.terrainScaleFactor])
                        {
                            if (new Vector3((int)prop.mass.currentPosition.X, (int)prop.mass.currentPosition.Y, (int)prop.mass.currentPosition.Z) == new Vector3((int)startPosition.X, (int)startPosition.Y, k))
                                returnProps.Add(prop);
                        }
                    }
                }

            }

            return returnProps;
        }
        /// <summary>
        /// RGBA factors: 0.7 grey diffuse and 0.1 specular with full alpha. These are static
        /// arrays, so a change made through either is seen by every user.
        /// </summary>
        public static float[] materialDiffuse = { 0.7f, 0.7f, 0.7f, 1.0f };
        public static float[] materialSpecular = { 0.1f, 0.1f, 0.1f, 1.0f };
    }
}
