/*
 * Base of every view a ViewParent holds; building one registers it with its parent.
 */
namespace view
{
    public class View
    {
        public View(ViewParent parent, object logic)
        {
            parent.addView(this);
        }

        public virtual void releaseGameObjects()
        {
        }

        public virtual void viewUpdate(float dt)
        {
        }

        public virtual void pause()
        {
        }

        public virtual void resume()
        {
        }
    }
}
