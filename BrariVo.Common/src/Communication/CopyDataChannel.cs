using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace BrariVo.Common.Communication
{
    /// <summary>
    /// One named channel on the owner window: the name is set as a window property on the owner's
    /// handle, which marks that window as a receiver for the channel.
    /// </summary>
    public class CopyDataChannel : IDisposable
    {
        private NativeWindow owner;
        private string channelName;

        public string ChannelName
        {
            get { return channelName; }
        }

        internal CopyDataChannel(NativeWindow owner, string channelName)
        {
            this.owner = owner;
            this.channelName = channelName;
            AddChannel();
        }

        /// <summary>
        /// The new handle carries no properties yet, so the channel is set on it again.
        /// </summary>
        public void OnHandleChange()
        {
            AddChannel();
        }

        public void Dispose()
        {
            if (channelName.Length > 0)
            {
                RemoveProp(owner.Handle, channelName);
                channelName = "";
            }
        }

        private void AddChannel()
        {
            SetProp(owner.Handle, channelName, owner.Handle);
        }

        [DllImport("user32", CharSet = CharSet.Auto)]
        private static extern int SetProp(IntPtr hwnd, string lpString, IntPtr hData);

        [DllImport("user32", CharSet = CharSet.Auto)]
        private static extern IntPtr RemoveProp(IntPtr hwnd, string lpString);
    }
}
