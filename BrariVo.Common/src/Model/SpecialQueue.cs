/*
 * First-in, first-out queue over a linked list that also lets any queued item be removed by value;
 * Remove drops the first equal item and returns false when none matches.
 */
using System;
using System.Collections.Generic;

namespace BrariVo.Common.Model
{
    public class SpecialQueue<T>
    {
        private LinkedList<T> list = new LinkedList<T>();

        public void Enqueue(T t)
        {
            list.AddLast(t);
        }

        public T Dequeue()
        {
            // On an empty queue First is null, so Dequeue and Peek throw NullReferenceException.
            T result = list.First.Value;
            list.RemoveFirst();
            return result;
        }

        public T Peek()
        {
            return list.First.Value;
        }

        public Boolean Remove(T t)
        {
            return list.Remove(t);
        }

        public int Count
        {
            get { return list.Count; }
        }
    }
}
