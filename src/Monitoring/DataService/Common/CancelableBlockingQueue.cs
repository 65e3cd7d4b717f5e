using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace torneTec.BusNavigator.Monitoring.DataService.Common
{
    /// <summary>
    /// This is a <paramref name="Queue"/> which blocks when empty and can be activated and deactivated.
    /// It is used to block a thread which does things not only when new things have arrived but 
    /// also when the thread should be stopped.
    /// 
    /// <para>The <paramref name="Deactivate"/> and <paramref name="Active"/> methods are MT-safe under the following
    /// assumptions:
    /// <list type="bullet">
    /// <item><description><paramref name="Activate"/> and <paramref name="Deactivate"/> are only called from within one thread (not the Dequeue thread)
    /// at any given time.</description></item>
    /// </list>
    /// </para>
    /// 
    /// <para>All other methods are MT-safe under the following assumptions:
    /// <list type="bullet">
    /// <item><description>The queue is inactive during concurrent method calls.</description></item>
    /// </list>
    /// </para>
    /// </summary>
    /// <typeparam name="T">Type of elements queued</typeparam>
    public class CancelableBlockingQueue<T> : IDisposable
    {
        /// <summary>
        /// This queue can be cancelable.
        /// </summary>
        private Queue<T> q = new Queue<T>();
        /// <summary>
        /// True if this queue is currently active.
        /// </summary>
        private Boolean active = true;

        /// <value>
        /// Gives the amount of elements currently queued.
        /// </value>
        /// <remarks>Is MT-safe</remarks>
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

        /// <summary>
        /// Enqueues a new element.
        /// </summary>
        /// <param name="element">Element to enqueue. MUST NOT be null.</param>
        /// <remarks>Is MT-safe</remarks>
        public void Enqueue(T element)
        {
            lock (q)
            {
                q.Enqueue(element);
                // Pulse wakes only one waiting Dequeue, which matches the single element just
                // added.
                Monitor.Pulse(q);
            }
        }

        /// <summary>
        /// Tries to dequeue an element using a blocking call.
        /// The call only returns when (a) an element was successfully dequeued
        /// or (b) queue was deactivated.
        /// </summary>
        /// <param name="t">Retrieves dequeued element upon successful return</param>
        /// <returns>True if an element was dequeued successfully, false otherwise.</returns>
        /// <remarks>Is MT-safe</remarks>
        public bool Dequeue(out T t)
        {
            lock (q)
            {
                while (active && q.Count == 0)
                {
                    // Wait releases the lock, so Enqueue and DeActivate can acquire it; the loop
                    // re-checks the condition after every wake-up.
                    Monitor.Wait(q);
                }

                // Waking here can be caused by an element or by deactivation; an inactive queue
                // returns false even when elements are still queued.
                if (!active)
                {
                    t = default(T); // avoid compiler errors.
                    return false;
                }

                t = q.Dequeue();
                return true;
            }
        }

        /// <summary>
        /// Activates the queue.
        /// </summary>
        /// <remarks>Is MT-safe</remarks>
        public void Activate()
        {
            // Reactivating does not wake threads, and a thread that already returned false does
            // not retry on its own.
            active = true;
        }

        /// <summary>
        /// Deactivates the queue and wakes up waiting <see cref="Dequeue"/> calls.
        /// </summary>
        /// <remarks>Is MT-safe</remarks>
        public void DeActivate()
        {
            // The flag is written outside the lock, but a waiter re-reads it under the lock after
            // the pulse below.
            active = false;
            lock (q)
            {
                // Every waiter is woken, so each thread blocked in Dequeue returns false.
                Monitor.PulseAll(q);
            }
        }

        /// <summary>
        /// Disposes the queue.
        /// Same as the deactivate method.
        /// </summary>
        public void Dispose()
        {
            // This has the same effect as DeActivate; queued elements stay in the queue but can no
            // longer be dequeued.
            active = false;
            lock (q)
            {
                Monitor.PulseAll(q);
            }
        }

    }
}
