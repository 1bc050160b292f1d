/*
 * Keeps a list of model records, each with three models, a texture and a bump texture, looked up
 * by a name stored in subTypeName. LoadGame must run first, because it creates the list that every
 * lookup and add walks; calling it again discards earlier records. AddNewModel assigns one effect
 * to every mesh part of all three models before storing the record. CheckIfWeHaveANewModel lets
 * callers avoid duplicates, since AddNewModel does not check for them itself.
 */
using System;
using System.Collections.Generic;

using System.Xml;


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace ElementalGame
{
    public class ModelManager
    {
        /// <summary>
        /// Null until LoadGame runs, so the lookup and add methods throw NullReferenceException if
        /// called before it.
        /// </summary>
        private List<ModelInfo> modelInfoList;
        /// <summary>
        /// Scratch field reused by each AddNewModel call; afterwards it holds the most recently
        /// added record.
        /// </summary>
        private ModelInfo newModelInfo;

        public ModelManager() { }

        public void LoadGame(GraphicsDeviceManager graphics, ContentManager content)
        {
            modelInfoList = new List<ModelInfo>();
        }

        public void LoadLevel(GraphicsDeviceManager graphics, ContentManager content, bool loadAllContent)
        {
            
        }

        /// <summary>
        /// return the model info that is associated with this model name
        /// </summary>
        /// <param name="modelName"></param>
        public ModelInfo GetModelInfo(String modelName)
        {
            // Linear search by exact name; if duplicates were added, the earliest one is returned.
            foreach (ModelInfo mInfo in modelInfoList)
            {
                if (mInfo.subTypeName == modelName)
                    return mInfo;
            }

            // An unknown name yields a freshly constructed ModelInfo rather than null.
            return new ModelInfo();
        }

        public void LoadXML(ContentManager content, XmlNode node)
        {
        }
        /// <summary>
        /// Checks to see if the model we are given is already loaded into the modelInfo
        /// </summary>
        /// <param name="newModelName"></param>
        /// <returns></returns>
        public bool CheckIfWeHaveANewModel( String newModelName )
        {
            // Returns false as soon as any stored record has the same name, and true only when
            // none match, including when the list is empty.
            foreach (ModelInfo nowModelInfo in modelInfoList)
            {
                if (nowModelInfo.subTypeName == newModelName)
                    return false;
            }

            return true;
        }
        /// <summary>
        /// Create a new model with multiple meshes, this allows us to create many unique meshes
        /// </summary>
        /// <param name="newModelName"></param>
        /// <param name="newMaxModel"></param>
        /// <param name="newMidModel"></param>
        /// <param name="newMinModel"></param>
        /// <param name="newTexture"></param>
        /// <param name="newBumpTexture"></param>
        /// <param name="newEffect"></param>
        public void AddNewModel(String newModelName, Model newMaxModel, Model newMidModel, Model newMinModel, Texture2D newTexture, Texture2D newBumpTexture, Effect newEffect )
        {
            newModelInfo = new ModelInfo();

            newModelInfo.subTypeName = newModelName;
            newModelInfo.currentTexture = newTexture;
            newModelInfo.bumpTexture = newBumpTexture;
            newModelInfo.maxModel = newMaxModel;
            newModelInfo.midModel = newMidModel;
            newModelInfo.minModel = newMinModel;

            // The same Effect instance is given to every mesh part of all three models, so
            // parameters set on it apply to all of them; none of the three models may be null,
            // since their Meshes are read.
            foreach (ModelMesh mesh in newModelInfo.maxModel.Meshes)
            {
                for (int count = 0; count < mesh.MeshParts.Count; count++)
                {
                    mesh.MeshParts[count].Effect = newEffect;
                }
            }

            foreach (ModelMesh mesh in newModelInfo.midModel.Meshes)
            {
                for (int count = 0; count < mesh.MeshParts.Count; count++)
                {
                    mesh.MeshParts[count].Effect = newEffect;
                }
            }

            foreach (ModelMesh mesh in newModelInfo.minModel.Meshes)
            {
                for (int count = 0; count < mesh.MeshParts.Count; count++)
                {
                    mesh.MeshParts[count].Effect = newEffect;
                }
            }

            // The record is appended even if the name already exists.
            modelInfoList.Add(newModelInfo);
        }
    }
}
