/*
 * A stage holds its config; a module bundles its config, snippets and placements.
 */
namespace logic.level {

    public class Level {
        public StageConfig config = new StageConfig();
    }

    public class Module {
        public ModuleConfig config = new ModuleConfig();
        public Snippets snippets = new Snippets();
        public Placements placements = new Placements();
    }

}
