/*
 * Builds the stage-selection screen (its interface view holds the popups) and plays "FunnyStory".
 */
using logic;

namespace view
{
    public class SelectStageViewParent : ViewParent
    {
        public void initialize(SelectStage selectStage)
        {
            new SelectStageInterfaceView(this, selectStage);
            new BGM(this, selectStage).initialize("FunnyStory", true);
        }
    }
}
