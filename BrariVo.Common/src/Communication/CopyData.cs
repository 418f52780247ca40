/*
 * Keeps named CopyDataChannel objects for one NativeWindow owner, keyed by channel name in the
 * DictionaryBase store, and carries the event data for a received message. Add builds each channel
 * with the shared owner. Removing a channel or clearing the collection disposes channels, and
 * OnHandleChange passes a window handle change on to every channel. DataReceivedEventArgs holds
 * the channel name, payload and send time, and stamps the local receive time when it is built.
 */
using System;
using System.Collections;
using System.Windows.Forms;
namespace BrariVo.Common.Communication
{
    public class CopyDataChannels : System.Collections.DictionaryBase
    {
        private NativeWindow owner = null;

        public IEnumerator GetEnumerator()
        {
            return this.Dictionary.Values.GetEnumerator();
        }

        /// <summary>
        /// Walks the values in enumeration order, which the underlying hashtable does not tie to
        /// insertion order, so an index is not stable across adds and removes; a negative index or
        /// one past the end returns null.
        /// </summary>
        public CopyDataChannel this[int index]
        {
            get
            {
                CopyDataChannel ch = null;
                int i = -1;
                foreach (CopyDataChannel chI in this.Dictionary.Values)
                {
                    i++;
                    if (i == index)
                    {
                        ch = chI;
                        break;
                    }
                }
                return ch;
            }
        }

        public CopyDataChannel this[string channelName]
        {
            get { return (CopyDataChannel)Dictionary[channelName]; }
        }

        public void Add(string channelName)
        {
            CopyDataChannel ch = new CopyDataChannel(owner, channelName);
            // A duplicate channel name throws and leaves the existing channel in place.
            Dictionary.Add(channelName, ch);
        }

        public void Remove(string channelName)
        {
            Dictionary.Remove(channelName);
        }

        public bool Contains(string channelName)
        {
            return Dictionary.Contains(channelName);
        }

        #region Virtual Functions

        /// <summary>
        /// Disposes every channel before the store is emptied, so clearing the collection releases
        /// them.
        /// </summary>
        protected override void OnClear()
        {
            foreach (CopyDataChannel cnl in Dictionary.Values)
            {
                cnl.Dispose();
            }
            base.OnClear();
        }

        protected override void OnRemoveComplete(object key, object data)
        {
            ((CopyDataChannel)data).Dispose();
            base.OnRemove(key, data);
        }

        #endregion Virtual Functions

        internal CopyDataChannels(NativeWindow owner)
        {
            this.owner = owner;
        }

        public void OnHandleChange()
        {
            foreach (CopyDataChannel ch in Dictionary.Values)
            {
                ch.OnHandleChange();
            }
        }
    }

    public class DataReceivedEventArgs
    {
        public string ChannelName
        {
            get { return channelName; }
        }

        public object Data
        {
            get { return data; }
        }

        public DateTime Sent
        {
            get { return sent; }
        }

        public DateTime Received
        {
            get { return received; }
        }

        private string channelName = "";
        private object data = null;
        private DateTime sent;
        private DateTime received;

        internal DataReceivedEventArgs(string channelName, object data, DateTime sent)
        {
            this.channelName = channelName;
            this.data = data;
            this.sent = sent;
            // Received is read from the local clock at the moment the args are built.
            received = DateTime.Now;
        }
    }
}
