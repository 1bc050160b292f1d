using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using System.Xml;

namespace ElementalGame
{
    public interface GameObjectInterface
    {
        Mass mass { get; set; }

        Model model { get; set; }
        
        Effect effect { get; set; }

        BasicEffect basicEffect { get; set; }

        Matrix matrix { get; set; }

        List<Texture2D> textureList { get; set; }

        string objectModelName { get; set; }

        bool isCollectable { get; set; }

        bool isKey { get; set; }


        /// <summary>
        /// Load function parses XmlNode and sets object data.
        /// </summary>
        /// <param name="node">The XmlNode used to parse data.</param>
        /// 
        void Load(XmlNode node);

        /// <summary>
        /// Update function references ObjectLibrary and update any
        /// tasks this specific object should preform.
        /// </summary>
        /// <param name="objectLibrary">
        /// ObjectLibrary can remove or add objects respectfully.
        /// </param>
        void Update(ref ObjectLibrary objectLibrary, float dt);

        void DrawShadow(ModelManager modelManager);

        void Draw(ModelManager modelManager);
    }
}
