/*
 * Builds the title screen: the village background, which waits for the first touch, and the
 * "AnotherTerrestrial" music.
 */
using logic;

namespace view
{
    public class OpeningViewParent : ViewParent
    {
        public void initialize(Opening opening)
        {
            new VillageBackgroundView(this, opening);
            new BGM(this, opening).initialize("AnotherTerrestrial", true);
        }
    }
}
