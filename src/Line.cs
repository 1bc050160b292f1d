/*
 * Holds a dialog line's actors, background and timer, all private.
 */
using System.Collections.Generic;

namespace ElementalGame
{
    public class Line
    {
        private List<Actor> actors;
        private Background background;
        private int Timer;        

        public Line()
        {

        }
    }
}
