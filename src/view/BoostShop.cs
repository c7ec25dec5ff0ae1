/*
 * The boost shop of the stage-selection screen. Boosts are reserved and bought through the stage's
 * logic.BoostShop, which does not exist outside a stage, so this part only holds its platform.
 */
using logic;

namespace view
{
    public class BoostShop
    {
        private Platform _platform;

        public BoostShop(Platform platform)
        {
            _platform = platform;
        }

        public void releaseGameObjects()
        {
            _platform = null;
        }
    }
}
