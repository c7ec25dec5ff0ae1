/*
 * The up/down buttons of a screen where the hero walks between lanes: shows their sprites, which
 * OutOfStageStatus hides on the other screens; InputManager reads the buttons themselves.
 */
using logic;
using UnityEngine;

namespace view
{
    public class UpDownBtns
    {
        public UpDownBtns(Platform platform)
        {
            GameObject.Find("/Interface/UpBtnSpr").GetComponent<SpriteRenderer>().enabled = true;
            GameObject.Find("/Interface/DownBtnSpr").GetComponent<SpriteRenderer>().enabled = true;
        }

        public void releaseGameObjects()
        {
        }

        public void viewUpdate(float dt)
        {
        }
    }
}
