/*
 * Defines the data held by menu entries: a base element with a kind tag, a title, a visibility
 * flag and X/Y scale, and subclasses for labels, buttons, random image cycling, clamped numeric
 * input, a clamped list of text choices and a wrap-around image carousel. Every subclass
 * constructor overwrites the base tag with its own kind, so GetElementType tells a base
 * reference's kind without a type check. The classes hold no drawing code. Their navigation
 * methods only move an index or value, so each getter reflects the latest Next/Previous or
 * Increment/Decrement call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

/**************************************************************************
 * GameMenuElement - Base class for a single element for the main menu
**************************************************************************/

namespace ElementalGame
{
    /**
     * GameMenuElement - Base class for various elements of a single GameMenu
     */
    public class GameMenuElement
    {
        /// <summary>
        /// Kind tag read through GetElementType; it stays NONE only for a plain GameMenuElement.
        /// </summary>
        protected MenuElementType type;
        protected string title = "Untitled";
        /// <summary>
        /// Only a flag: Hide and Show change nothing else, so acting on it is left to whatever
        /// draws the element.
        /// </summary>
        protected bool visible = true;
        /// <summary>
        /// Scale factors start at 1 and are only stored; SetScale accepts any value without checks.
        /// </summary>
        protected float scaleX = 1.0f;
        protected float scaleY = 1.0f;

        /// <summary>
        /// C# runs this before every subclass constructor, so each subclass sets its own tag
        /// afterwards and replaces NONE.
        /// </summary>
        public GameMenuElement()
        {
            type = MenuElementType.NONE;
        }

        public MenuElementType GetElementType()
        {
            return type;
        }

        public void SetScale(float scaleX, float scaleY)
        {
            this.scaleX = scaleX;
            this.scaleY = scaleY;
        }

        public float GetScaleX()
        {
            return scaleX;
        }

        public float GetScaleY()
        {
            return scaleY;
        }

        /// <summary>
        /// Replaces the default "Untitled"; the value is stored exactly as passed, null included.
        /// </summary>
        public void SetTitle(string title)
        {
            this.title = title;
        }

        public string GetTitle()
        {
            return title;
        }

        public void Hide()
        {
            visible = false;
        }

        public void Show()
        {
            visible = true;
        }

        public Boolean isVisible()
        {
            return visible;
        }
    }

    /**
     * GameMenuLabel - Used to display labels / description / etc
     */
    public class GameMenuLabel : GameMenuElement
    {
        public GameMenuLabel()
        {
            type = MenuElementType.LABEL;
        }

        public GameMenuLabel(string title)
        {
            type = MenuElementType.LABEL;
            this.title = title;
        }
    }

    /// <summary>
    /// Hands out textures in random order without repeats until each added texture has been picked
    /// once in the round, then starts a new round.
    /// </summary>
    public class GameMenuRandomImageDisplay : GameMenuElement
    {
        /// <summary>
        /// Starts at 0, so before the first RandomIndex call GetCurrentTexture returns the first
        /// added image, or null when none exist.
        /// </summary>
        private int selectedIndex;
        private List<Texture2D> images;
        /// <summary>
        /// Indices already picked this round; RandomIndex clears it once it holds as many entries
        /// as there are images.
        /// </summary>
        private List<int> used;
        private Random rand;

        public GameMenuRandomImageDisplay()
        {
            type = MenuElementType.IMAGE_DISPLAY;
            images = new List<Texture2D>();
            used = new List<int>();
            rand = new Random();
        }

        public GameMenuRandomImageDisplay(string title)
        {
            type = MenuElementType.IMAGE_DISPLAY;
            this.title = title;
            images = new List<Texture2D>();
            used = new List<int>();
            rand = new Random();
        }

        public void AddImage(Texture2D img)
        {
            images.Add(img);
        }

        /// <summary>
        /// Draws indices until one not yet used this round comes up, then records it. Example with
        /// three images and used = {0, 2}: draws repeat until 1 appears, and on the next call
        /// used.Count 3 &gt;= 3 clears the list so any index is allowed again.
        /// </summary>
        public void RandomIndex()
        {
            // Once every image has been used, the cycle starts again; with no images, Next(0)
            // returns 0, which GetCurrentTexture then rejects, and the next call clears it again.
            if (used.Count >= images.Count)
            {
                used.Clear();
            }

            do
            {
                selectedIndex = rand.Next(images.Count);
            } while (used.Contains(selectedIndex));

            used.Add(selectedIndex);
        }

        /// <summary>
        /// The bounds check makes an empty list give null instead of throwing.
        /// </summary>
        public Texture2D GetCurrentTexture()
        {
            if (selectedIndex >= 0 && selectedIndex < images.Count)
            {
                return images[selectedIndex];
            }

            return null;
        }
    }

    /**
     * GameMenuButton
     */
    public class GameMenuButton : GameMenuElement
    {
        public GameMenuButton()
        {
            type = MenuElementType.BUTTON;
        }

        public GameMenuButton(string title)
        {
            this.title = title;
            type = MenuElementType.BUTTON;
        }
    }

    /**
     * GameMenuValueInput
     */
    public class GameMenuValueInput : GameMenuElement
    {
        /// <summary>
        /// Increment and Decrement keep value within [minValue, maxValue], but the constructor
        /// stores defaultValue without clamping.
        /// </summary>
        private int value;
        private int maxValue;
        private int minValue;
        /// <summary>
        /// Cached position of value within the range, recomputed after every change so
        /// GetValueRatio only returns it.
        /// </summary>
        private float valueRatio;
        private int valueIncrement = 1;

        /// <summary>
        /// Leaves min, max and value at 0 and the ratio at 0; a later Increment or Decrement then
        /// computes 0/0 and the ratio becomes NaN.
        /// </summary>
        public GameMenuValueInput()
        {
            type = MenuElementType.VALUE;
        }

        public GameMenuValueInput(String title, int minValue, int maxValue, int defaultValue, int increment)
        {
            this.title = title;
            this.minValue = minValue;
            this.maxValue = maxValue;
            this.value = defaultValue;
            this.valueIncrement = increment;
            // Ratio is the value's place in the range, 0 at minValue and 1 at maxValue; equal min
            // and max give division by zero in float (infinity or NaN).
            this.valueRatio = (float)(this.value - this.minValue) / (float)(this.maxValue - this.minValue);

            type = MenuElementType.VALUE;
        }

        public int GetValue()
        {
            return value;
        }

        public float GetValueRatio()
        {
            return this.valueRatio;
        }

        /// <summary>
        /// Adds the step and clamps at maxValue. Example with min 0, max 10 and step 2: value 9
        /// becomes 11, is clamped to 10, and the ratio becomes 10 / 10 = 1.
        /// </summary>
        public void Increment()
        {
            value += valueIncrement;
            if (value > maxValue)
            {
                value = maxValue;
            }
            this.valueRatio = (float)(this.value - this.minValue) / (float)(this.maxValue - this.minValue);
        }

        /// <summary>
        /// Mirror of Increment: subtracts the step and clamps at minValue. With min 0 and step 2,
        /// value 1 becomes -1, is clamped to 0, and the ratio becomes 0.
        /// </summary>
        public void Decrement()
        {
            value -= valueIncrement;
            if (value < minValue)
            {
                value = minValue;
            }
            this.valueRatio = (float)(this.value - this.minValue) / (float)(this.maxValue - this.minValue);
        }
    }

    /**
     * GameMenuOption
     */
    public class GameMenuOption : GameMenuElement
    {
        /// <summary>
        /// The text choices; activeOptionIndex picks one and is not reset when the list is replaced
        /// or grows.
        /// </summary>
        private List<string> options;
        private int activeOptionIndex;

        public GameMenuOption()
        {
            type = MenuElementType.OPTION;
            options = new List<string>();
        }

        public GameMenuOption(string title)
        {
            this.title = title;
            type = MenuElementType.OPTION;
            options = new List<string>();
        }

        public void AddOption(string option)
        {
            options.Add(option);
        }

        /// <summary>
        /// Keeps the caller's own list object, so later changes the caller makes to it show up
        /// here; the active index stays as it was.
        /// </summary>
        public void SetOption(List<string> optionList)
        {
            options = optionList;
        }

        /// <summary>
        /// No range check is made here; an index outside the list only fails later, when
        /// GetActiveOption reads it.
        /// </summary>
        public void SetCurrentIndex(int index)
        {
            this.activeOptionIndex = index;
        }

        /// <summary>
        /// Stops at the first option instead of wrapping.
        /// </summary>
        public void PreviousOption()
        {
            activeOptionIndex--;

            if (activeOptionIndex < 0)
            {
                activeOptionIndex = 0;
            }
        }

        /// <summary>
        /// Stops at the last option instead of wrapping; with an empty list the index ends at -1.
        /// </summary>
        public void NextOption()
        {
            activeOptionIndex++;
            if (activeOptionIndex >= options.Count)
            {
                activeOptionIndex = options.Count - 1;
            }
        }

        /// <summary>
        /// Indexes the list directly, so an empty list or an out-of-range index throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public String GetActiveOption()
        {
            return options[activeOptionIndex];
        }

        public int GetActiveIndex()
        {
            return activeOptionIndex;
        }
    }

    /**
     * GameMenuImageScroller 
     */
    public class GameMenuImageScroller : GameMenuElement
    {
        /// <summary>
        /// Only stored and returned by GetMaxItemsVisible; it stays 0 when the parameterless
        /// constructor is used.
        /// </summary>
        protected int maxVisibleAtATime;

        /************************************
         * ImageScrollItem
         */
        public struct ImageScrollItem
        {
            /// <summary>
            /// Two textures and a name per entry; as a struct, each item is copied when added and
            /// when returned.
            /// </summary>
            public Texture2D offImage;
            public Texture2D onImage;
            public string name;
        }

        private int activeItemIndex;
        private List<ImageScrollItem> items;

        public GameMenuImageScroller()
        {
            type = MenuElementType.IMAGE_SCROLL;
            items = new List<ImageScrollItem>();
        }

        public GameMenuImageScroller(string title, int numVisible)
        {
            this.maxVisibleAtATime = numVisible;
            this.title = title;

            type = MenuElementType.IMAGE_SCROLL;
            items = new List<ImageScrollItem>();
        }

        /// <summary>
        /// All three fields are assigned before the add, which C# requires for a struct local
        /// created without new.
        /// </summary>
        public void AddNew(string name, Texture2D onImage, Texture2D offImage)
        {
            ImageScrollItem newItem;
            newItem.name = name;
            newItem.onImage = onImage;
            newItem.offImage = offImage;
            items.Add(newItem);
        }

        /// <summary>
        /// Out-of-range indices return a default item whose textures and name are null instead of
        /// throwing.
        /// </summary>
        public ImageScrollItem GetItemAt(int index)
        {
            if (index >= 0 && index < items.Count)
            {
                return items[index];
            }
            else
            {
                return new ImageScrollItem();
            }
        }

        public int GetNumItems()
        {
            return items.Count;
        }

        public int GetMaxItemsVisible()
        {
            return maxVisibleAtATime;
        }

        /// <summary>
        /// Resets the active index along with the list so it cannot point past the new contents.
        /// </summary>
        public void Clear()
        {
            activeItemIndex = 0;
            items.Clear();
        }

        /// <summary>
        /// Wraps to the last item; with no items the index lands on -1.
        /// </summary>
        public void PreviousItem()
        {
            activeItemIndex--;

            if (activeItemIndex < 0)
            {
                activeItemIndex = items.Count - 1;
            }
        }

        /// <summary>
        /// Wraps to the first item. Example with three items: index 2 becomes 3, which is &gt;= 3,
        /// so it resets to 0.
        /// </summary>
        public void NextItem()
        {
            activeItemIndex++;
            if (activeItemIndex >= items.Count)
            {
                activeItemIndex = 0;
            }
        }

        /// <summary>
        /// Unchecked index, so calling this on an empty scroller throws.
        /// </summary>
        public ImageScrollItem GetActiveItem()
        {
            return items[activeItemIndex];
        }

        public int GetActiveIndex()
        {
            return activeItemIndex;
        }

        /// <summary>
        /// Out-of-range indices are ignored and the current selection is kept.
        /// </summary>
        public void SetCurrentIndex(int index)
        {
            if (index >= 0 && index < items.Count)
                this.activeItemIndex = index;
        }
    }
}
