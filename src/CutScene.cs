/*
 * Shows a timed slideshow of background images. screens and screenTimeDelays are parallel lists:
 * entry i is an image and how long it stays up, in milliseconds. StartCutScene resets to the first
 * screen. Each Draw call checks the stopwatch and moves on or finishes, and the caller polls
 * IsDone.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Diagnostics;

namespace ElementalGame
{
    public class CutScene : GameScreen
    {
        protected List<Texture2D> screens = new List<Texture2D>();
        protected List<int> screenTimeDelays = new List<int>();
        protected Stopwatch stopWatch = new Stopwatch();
        protected int currentScreenIndex;
        protected int currentTimeDelay;
        protected bool isFinished;        

        List<Line> lines = new List<Line>();

        public CutScene()
        {
            menu = new GameMenu("", 0, 0);
            // The scene XML is loaded at construction time, so the screens are available before
            // StartCutScene is called.
            XML.LoadScene("CutScenes/Scene1.xml");
        }

        public void StartCutScene()
        {
            stopWatch.Reset();
            stopWatch.Start();
            currentScreenIndex = 0;
            // At least one screen must be loaded, or indexing element 0 throws.
            SetBackground(screens[currentScreenIndex]);
            currentTimeDelay = screenTimeDelays[currentScreenIndex];
            isFinished = false;
        }

        public bool IsDone()
        {
            return isFinished;
        }
                
        public void Skip()
        {            
            isFinished = true;            
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // The stopwatch restarts on every switch, so delays apply to each screen separately.
            // For example, delays [3000, 2000] show screen 0 for 3 s, screen 1 for 2 s, then
            // finish.
            if (stopWatch.ElapsedMilliseconds >= currentTimeDelay)
            {
                if (currentScreenIndex == screens.Count - 1)
                {
                    // The last screen stays drawn after finishing; only the flag changes.
                    isFinished = true;
                }
                else
                {
                    currentScreenIndex++;
                    SetBackground(screens[currentScreenIndex]);
                    currentTimeDelay = screenTimeDelays[currentScreenIndex];
                }

                stopWatch.Reset();
                stopWatch.Start();
            }

            base.Draw(spriteBatch);            
        }
    }
}
