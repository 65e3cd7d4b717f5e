/*
 * A thread-safe FIFO queue whose Dequeue blocks until an element arrives or the queue is stopped.
 * Every member locks on the inner queue, which also serves as the monitor for Wait and Pulse.
 */
using System.Collections.Generic;
using System.Threading;

namespace torneTec.BusNavigator.DataStructures.Common
{
    public class BlockingQueue<T>
    {
        private Queue<T> q = new Queue<T>();
        
        //wird in q geaendert, lock auf q schuetzt auch stopped-variable
        private bool stopped = false;
        
        public int Count
        {
            get
            {
                lock (q)
                {
                    return q.Count;
                }
            }
        }
        
        public void Enqueue(T element)
        {
            lock (q)
            {
                q.Enqueue(element);
                // Wakes one consumer waiting in Dequeue, since each element can satisfy only one.
                Monitor.Pulse(q);
            }
        }
        
        public bool Dequeue(out T t)
        {
           lock (q)
            {
                // A loop rather than an if, because a woken thread must recheck the count after it
                // reacquires the lock.
                while (q.Count == 0)
                {
                    // Stopping only ends the wait on an empty queue, so elements still queued
                    // after Stop are handed out first.
                    if (stopped)
                    {
                        t = default(T);
                        return false;
                    }

                    Monitor.Wait(q);
                }

                
                t = q.Dequeue();

                return true;
            }
        }

        public void Start()
        {
            lock (q)
            {
                // Clears the flag so that Dequeue blocks again on an empty queue.
                stopped = false;
            }
        }
        
        public void Stop()
        {
            lock (q)
            {
                stopped = true;

                // PulseAll so that every waiting consumer wakes, sees stopped and returns false.
                Monitor.PulseAll(q);
            }
        }

        public void Dispose()
        {
            Stop();
        }
        
    }
}
