/*
 * Holds the views of one scene. Each View registers itself here when it is built; the parent
 * updates, pauses, resumes and releases them together and finds one by its type.
 */
using System.Collections.Generic;

namespace view
{
    public class ViewParent
    {
        private List<View> _views = new List<View>();
        private int _pauseCount;

        public bool IsPaused
        {
            get { return _pauseCount > 0; }
        }

        internal void addView(View view)
        {
            _views.Add(view);
        }

        public T GetView<T>() where T : View
        {
            foreach (View view in _views)
            {
                T found = view as T;
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public virtual void updateChildren(float dt)
        {
            foreach (View view in _views)
            {
                view.viewUpdate(dt);
            }
        }

        // Pauses nest like Platform.pause: the views pause on the first call and resume on the last.
        public void pause()
        {
            _pauseCount++;
            if (_pauseCount > 1)
            {
                return;
            }
            foreach (View view in _views)
            {
                view.pause();
            }
        }

        public void resume()
        {
            if (_pauseCount == 0)
            {
                return;
            }
            _pauseCount--;
            if (_pauseCount > 0)
            {
                return;
            }
            foreach (View view in _views)
            {
                view.resume();
            }
        }

        public virtual void releaseGameObjects()
        {
            foreach (View view in _views)
            {
                view.releaseGameObjects();
            }
            _views.Clear();
        }
    }
}
