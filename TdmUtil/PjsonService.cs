using System.Threading;

namespace TdmUtil
{
    /// <summary>
    /// Holds the head of one Pjson tree, guards it with a lock (wait, timedWait, release) and
    /// moves it to and from its store (syncOut, syncIn).
    /// </summary>
    public abstract class PjsonService
    {
        private PjsonObj head;
        private object guard = new object();

        public PjsonService()
        {
            head = new PjsonObj(this);
        }

        public PjsonObj getHead()
        {
            return head;
        }

        public abstract bool syncOut();

        public abstract bool syncIn();

        public bool wait()
        {
            Monitor.Enter(guard);
            return true;
        }

        public bool timedWait(int milliseconds)
        {
            return Monitor.TryEnter(guard, milliseconds);
        }

        /// <summary>
        /// The longest the sync methods wait for the tree, in milliseconds.
        /// </summary>
        public int maxWait()
        {
            return 5000;
        }

        public void release()
        {
            Monitor.Exit(guard);
        }

        /// <summary>
        /// Called after a node of the tree changed. The tree reaches its store on syncOut only.
        /// </summary>
        public virtual void notifyChange(Pjson source)
        {
        }
    }
}
