/*
 * A list of int callbacks: push registers one, and call invokes them all in order with the same
 * value.
 */
namespace misc
{
    using System;
    using System.Collections.Generic;

    public class ChangeNotifier
    {
        private List<Func> _funcs = new List<Func>();

        public void push(Func func)
        {
            this._funcs.Add(func);
        }

        public void clear()
        {
            this._funcs.Clear();
        }

        public void call(int value)
        {
            // The count is read once, so callbacks pushed during a call only run from the next
            // call on. A callback pushed twice runs twice.
            for (int count = this._funcs.Count, i = 0; i < count; i++)
            {
                this._funcs[i](value);
            }
        }

        public delegate void Func(int value);
    }
}
