/*
 * Holds an ordered list of menu elements (buttons, options, value sliders, labels, random image
 * displays and image scrollers), tracks which one is active, and draws them top to bottom. Callers
 * build a menu through the Add methods, whose call order fixes each element's index.
 * NextMenuElement and PreviousMenuElement then move activeElementIndex, skipping hidden elements
 * and labels. Draw walks the same list, stacking visible entries vertically and choosing by
 * element type what to render beside or below each title. Lookups hand back the stored element
 * objects themselves, so changes made through them show on the next Draw.
 */
using System;
using System.Collections.Generic;

using ZalleLor;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace ElementalGame
{
    public class GameMenu
    {
        /// <summary>
        /// Kept when the menu is built with the constructor that takes only a position.
        /// </summary>
        private string title = "Untitled Menu";

        private List<GameMenuElement> menuElements = new List<GameMenuElement>();

        private Vector2 position = new Vector2();

        /// <summary>
        /// Starts at 0 even if element 0 is a label or hidden; only the navigation methods move it
        /// past such elements. With an empty list, GetActiveMenuElement throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private int activeElementIndex = 0;

        private bool drawMenuTitle = true;

        /// <summary>
        /// Slider size in pixels; unlike images, it is not scaled to the window size.
        /// </summary>
        private const int SLIDER_WIDTH = 100;
        private const int SLIDER_HEIGHT = 15;

        /// <summary>
        /// Shared by every menu and stretched for both the slider track and its fill, so it must be
        /// assigned before any menu holding a value input is drawn.
        /// </summary>
        public static Texture2D sliderBackground;

        public GameMenu(float x, float y)
        {
            position.X = x;
            position.Y = y;
        }

        public void SetDrawMenuTitle(bool draw)
        {
            drawMenuTitle = draw;
        }

        public GameMenu(String title, float x, float y)
        {
            this.title = title;
            position.X = x;
            position.Y = y;
        }

        public void SetTitle(String title)
        {
            this.title = title;
        }

        public void SetPosition(float x, float y)
        {
            position.X = x;
            position.Y = y;
        }

        /// <summary>
        /// Each visible-flag overload adds through the plain overload and then hides the last list
        /// entry, which is the element just added.
        /// </summary>
        public void AddMenuButton(Boolean visible, String title)
        {
            AddMenuButton(title);
            if (visible==false)
                menuElements[menuElements.Count - 1].Hide();
        }

        public void AddMenuButton(String title)
        {
            menuElements.Add(new GameMenuButton(title));
        }

        public void AddMenuOption(Boolean visible, String title, params String[] options)
        {
            AddMenuOption(title, options);
            if (visible==false)
                menuElements[menuElements.Count - 1].Hide();
        }

        /// <summary>
        /// Options are added in the order given; passing none yields an option element with no
        /// choices.
        /// </summary>
        public void AddMenuOption(String title, params String[] options)
        {
            GameMenuOption newMenuOption = new GameMenuOption(title);

            foreach (String s in options)
            {
                newMenuOption.AddOption(s);
            }

            menuElements.Add(newMenuOption);
        }

        public void AddRandomImageDisplay(String title, params Texture2D[] images)
        {
            GameMenuRandomImageDisplay newMenu = new GameMenuRandomImageDisplay(title);

            foreach (Texture2D image in images)
            {
                newMenu.AddImage(image);
            }

            menuElements.Add(newMenu);
        }

        /// <summary>
        /// optionNumber is an element index in this menu, not an index into the options; the cast
        /// throws InvalidCastException if that element is not a GameMenuOption.
        /// </summary>
        public void SetMenuOption(List<String> optionList, int optionNumber)
        {
            GameMenuOption menuOption = (GameMenuOption)menuElements[optionNumber];
            menuOption.SetOption(optionList);
        }

        public void AddValueInput(Boolean visible, String title, int minValue, int maxValue, int defaultValue, int increment)
        {
            AddValueInput(title, minValue, maxValue, defaultValue, increment);

            if (visible==false)
                menuElements[menuElements.Count - 1].Hide();
        }

        /// <summary>
        /// The range, default and step are passed on unchanged; no check is made here that minValue
        /// is below maxValue or that the default lies between them.
        /// </summary>
        public void AddValueInput(String title, int minValue, int maxValue, int defaultValue, int increment)
        {
            GameMenuValueInput newInput = new GameMenuValueInput(title, minValue, maxValue, defaultValue, increment);
            menuElements.Add(newInput);
        }

        public void AddImageScroller(String title, int numVisible)
        {
            GameMenuImageScroller scroller = new GameMenuImageScroller(title, numVisible);
            menuElements.Add(scroller);
        }

        public void AddLabel(String title)
        {
           GameMenuLabel newLabel = new GameMenuLabel(title);
           menuElements.Add(newLabel);
        }

        /// <summary>
        /// Moves up, recursing past hidden elements and labels; a hidden element or label at index
        /// 0 bounces forward instead. If every element is hidden or a label, the recursion never
        /// settles.
        /// </summary>
        public void PreviousMenuElement()
        {
            // At index 0 the decrement and clamp leave the index at 0, and the checks below then
            // run on element 0.
            activeElementIndex--;

            // Check we haven't passed the first element
            if (activeElementIndex < 0)
                activeElementIndex = 0;
            
            // If this element is hidden, keep scrolling
            if (!GetActiveMenuElement().isVisible())
            {
                // Recursion keeps stepping back until a visible element is found; at index 0 it
                // steps forward to the first visible element below it.
                if (activeElementIndex == 0)
                    NextMenuElement();
                else
                    PreviousMenuElement();
            }

            // Check for the top list item is a title, and skip it
            if (GetActiveMenuElement().GetElementType() == MenuElementType.LABEL)
            {
                // Example: with elements [Label, Option, Value] and index 1 active, stepping back
                // lands on the label at 0, so NextMenuElement moves forward again and the index
                // ends at 1.
                if (activeElementIndex == 0)
                {
                    NextMenuElement();
                }
                else
                    PreviousMenuElement();
            }
        }

        /// <summary>
        /// Moves down with the same skipping rules as PreviousMenuElement, clamping at the last
        /// element and bouncing back from a trailing hidden element or label.
        /// </summary>
        public void NextMenuElement()
        {
            // On the last element the increment and clamp leave the index unchanged, and the
            // checks below run on that element again.
            activeElementIndex++;

            // Check we haven't passed the end of the list
            if (activeElementIndex >= menuElements.Count)
                activeElementIndex = menuElements.Count - 1;

            // If this element is hidden, keep scrolling
            if (!GetActiveMenuElement().isVisible())
            {
                // A hidden last element sends the search backwards, so the index settles on the
                // nearest selectable element above it.
                if (activeElementIndex == menuElements.Count - 1)
                    PreviousMenuElement();
                else
                    NextMenuElement();
            }

            // Skip the title if on the last list item
            if (GetActiveMenuElement().GetElementType() == MenuElementType.LABEL)
            {
                // Example: with elements [Option, Value, Label] and index 1 active, stepping
                // forward reaches the trailing label at 2, so PreviousMenuElement moves back and
                // the index ends at 1.
                if (activeElementIndex == menuElements.Count - 1)
                {
                    PreviousMenuElement();
                }
                else
                    NextMenuElement();
            }

        }

        public String GetTitle() 
        {
            return title;
        }

        public GameMenuElement GetActiveMenuElement()
        {
            return menuElements[activeElementIndex];
        }

        public int GetActiveIndex()
        {
            return activeElementIndex;
        }

        public GameMenuElement GetMenuElement(int index)
        {
            return menuElements[index];
        }

        public GameMenuElement GetMenuElement(String title)
        {
            foreach (GameMenuElement menuElement in menuElements)
            {
                if (menuElement.GetTitle() == title)
                    return menuElement;
            }

            // When no title matches, a fresh blank GameMenuElement is returned rather than null;
            // with duplicate titles the first match wins.
            return new GameMenuElement();
        }

        public GameMenuElement GetMenuElement(String title, int fromIndex)
        {
            // The search starts at fromIndex inclusive, letting callers reach a later element that
            // shares a title; a fromIndex at or past Count returns a blank element, and a negative
            // one throws.
            for (int count=fromIndex; count<menuElements.Count; count++)
            {
                if (menuElements[count].GetTitle() == title)
                    return menuElements[count];
            }

            return new GameMenuElement();
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // The running vertical position, starting at the menu's Y.
            float drawY = position.Y;
            int width = 0;
            // Factors that map a 1280 by 1024 layout onto the current window; only image sizes and
            // image spacing use them, not text or sliders.
            float scalex = ElementalGame.GAME_WINDOW_WIDTH / 1280f;
            float scaley = ElementalGame.GAME_WINDOW_HEIGHT / 1024f;

            if (drawMenuTitle)
            {
                TextWriter.Ogilvie24.Draw(position.X, position.Y, title,
                Alignment.Left,
                Color.White,
                spriteBatch);

                // Each visible element adds another 20 before it is drawn, so the first element
                // sits 40 below position.Y with the title shown and 20 below without it.
                drawY += 20;
            }

            for (int count = 0; count < menuElements.Count; count++)
            {
                // Hidden elements are neither drawn nor given any vertical space.
                if (menuElements[count].isVisible())
                {
                    drawY += 20;

                    // Draw the menu text
                    if (count == activeElementIndex)
                        TextWriter.MeadBold16.Draw(position.X, drawY,
                        menuElements[count].GetTitle(),
                        Alignment.Left,
                        Color.Red,
                        spriteBatch);
                    else
                        TextWriter.MeadBold16.Draw(position.X, drawY,
                        menuElements[count].GetTitle(),
                        Alignment.Left,
                        Color.White,
                        spriteBatch);

                    // Calculate width of drawn text

                    width = TextWriter.MeadBold16.TextWidth(menuElements[count].GetTitle()) + 10;

                    // Draw the appropriate menu element
                    if (menuElements[count].GetElementType() == MenuElementType.OPTION)
                    {
                        // Option elements show their current choice 10 pixels to the right of the
                        // title text.
                        GameMenuOption menu = (GameMenuOption)menuElements[count];

                        TextWriter.MeadBold16.Draw(position.X + width, drawY, menu.GetActiveOption(),
                        Alignment.Left,
                        Color.White,
                        spriteBatch);
                    }
                    else if (menuElements[count].GetElementType() == MenuElementType.VALUE)
                    {
                        // The red fill is SLIDER_WIDTH times GetValueRatio, so a ratio of 0.3
                        // gives 30 of the 100 track pixels; the number is then drawn in black, 50
                        // pixels into the slider and 3 pixels higher.
                        GameMenuValueInput menu = (GameMenuValueInput)menuElements[count];

                        // Draw the slider background

                        spriteBatch.Draw(sliderBackground,
                            new Rectangle( (int)position.X + width, (int)drawY + 5, SLIDER_WIDTH, SLIDER_HEIGHT),
                            Color.White);

                        //Draw slider value

                        spriteBatch.Draw(sliderBackground,
                            new Rectangle((int)position.X + width, (int)drawY + 5, (int)((SLIDER_WIDTH) * menu.GetValueRatio()), SLIDER_HEIGHT),
                            Color.Red);

                        // Draw value number
                        TextWriter.MeadBold16.Draw(position.X + width + 50, drawY - 3, "" + menu.GetValue(), Alignment.Left, Color.Black, spriteBatch);

                    }
                    else if (menuElements[count].GetElementType() == MenuElementType.IMAGE_DISPLAY)
                    {
                        GameMenuRandomImageDisplay menu = (GameMenuRandomImageDisplay)menuElements[count];

                        Texture2D image = menu.GetCurrentTexture();

                        // If there is no current texture, nothing is drawn and no extra vertical
                        // space is added.
                        if (image != null)
                        {
                            // Draw regularly sized image

                            spriteBatch.Draw(image,
                                new Rectangle((int)position.X, (int)drawY,
                                    (int)(image.Width * menu.GetScaleX() * scalex), (int)(image.Height * menu.GetScaleY()* scaley)),
                                Color.White);
                            // The advance uses the raw image height plus 50, scaled only by scaley
                            // and not by the element's own scale: a 200 pixel image at scaley 0.5
                            // moves drawY down 125.
                            drawY += (image.Height+50)* scaley;
                        }
                    }

                    else if (menuElements[count].GetElementType() == MenuElementType.IMAGE_SCROLL)
                    {
                        GameMenuImageScroller menu = (GameMenuImageScroller)menuElements[count];

                        int numItems = menu.GetNumItems();
                        int maxVisible = menu.GetMaxItemsVisible();
                        int activeIndex = menu.GetActiveIndex();

                        drawY += 8;

                        // With more items than fit, drawing starts at the active index and shows
                        // up to maxVisible items; otherwise it starts at 0. For example, 6 items,
                        // 4 visible and active index 3 give indices 3, 4 and 5, and the break
                        // stops the loop at 6.
                        for (int imageCount = (maxVisible < numItems ? activeIndex : 0);
                            imageCount < (maxVisible < numItems ? activeIndex + maxVisible : maxVisible);
                            imageCount++)
                        {
                            if (imageCount >= numItems)
                                break;

                            GameMenuImageScroller.ImageScrollItem image = menu.GetItemAt(imageCount);

                            // The active item is drawn with its on image and every other item with
                            // its off image.
                            if (menu.GetActiveIndex() == imageCount)
                            {
                                spriteBatch.Draw(image.onImage,
                                    new Rectangle((int)position.X, (int)drawY,
                                        (int)(image.onImage.Width * menu.GetScaleX() * scalex), (int)(image.onImage.Height * menu.GetScaleY()* scaley)),
                                    Color.White);

                            }
                            else
                            {
                                spriteBatch.Draw(image.offImage,
                                    new Rectangle((int)position.X, (int)drawY,
                                        (int)(image.offImage.Width * menu.GetScaleX() * scalex), (int)(image.offImage.Height * menu.GetScaleY()* scaley)),
                                    Color.White);
                            }
                            // Spacing always follows the on image's height, even when the off
                            // image was the one drawn.
                            drawY += (image.onImage.Height+65) * scaley;
                        }
                    }

                }
            }
        }
    }
}
