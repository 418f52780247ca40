/*
 * Wraps an object sent on a named channel together with its local send time. The constructor
 * rejects any data whose runtime type is not marked serializable, after storing it.
 */
using System;

namespace BrariVo.Common.Communication
{
    [Serializable]
    internal class CopyDataObjectData
    {
        public object Data;
        public DateTime Sent;
        public string Channel;

        public CopyDataObjectData(object data, string channel)
        {
            Data = data;

            if (!data.GetType().IsSerializable)
            {
                throw new ArgumentException("Data object must be serializable.", "data");
            }

            Channel = channel;
            Sent = DateTime.Now;
        }
    }
}
