using System.Collections.Generic;

namespace logic.level {

    public class Placement {
    }

    // elements placed once at the module's start
    public class BasicPlacement : Placement {
        public Elements elements = new Elements();
    }

    // a named snippet placed at each offset in poses
    public class SnippetPlacement : Placement {
        public string name;
        public HashSet<uint> poses = new HashSet<uint>();
    }

    public class Placements : List<Placement> {
    }

}
