/*
 * Plain data for level elements. Every kind shares the fields of Element and is gathered into
 * per-kind lists. A Snippet wraps one such group, and Snippets looks it up by name.
 */
using System.Collections.Generic;

namespace logic.level {

    // one element of level data; pos is relative to its placement, sub is the height (-1, 0, +1)
    public class Element {
        public string name;
        public int lane;
        public int sub;
        /// <summary>
        /// pos and length are unsigned, so an element cannot start before its placement.
        /// </summary>
        public uint pos;
        public uint length;
    }

    public class Hole : Element {
    }

    public class Item : Element {
    }

    public class Obstacle : Element {
    }

    public class Monster : Element {
    }

    public class Equipment : Element {
    }

    public class Elements {
        public List<Hole> holes = new List<Hole>();
        public List<Obstacle> obstacles = new List<Obstacle>();
        public List<Item> items = new List<Item>();
        public List<Monster> monsters = new List<Monster>();
        public List<Equipment> equipments = new List<Equipment>();
    }

    public class Snippet {
        public Elements elements = new Elements();
    }

    public class Snippets : Dictionary<string, Snippet> {
    }

}
