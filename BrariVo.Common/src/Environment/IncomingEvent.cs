/*
 * Models an incoming event with an event name, a channel and a raw data string, mapped to the
 * member names event, channel and data. The generic subclass keeps Data and a typed DataObject in
 * sync through Json.NET, so setting either one serializes or deserializes the other.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace BrariVo.Common.Environment
{
    [DataContract]
    public class IncomingEvent<T> : IncomingEvent, IIncomingEvent<T>, IIncomingEvent
    {
        private T _dataObject;
        private string _data;


        public T DataObject
        {
            get { return _dataObject; }
            set
            {
                _dataObject = value;
                _data = JsonConvert.SerializeObject(value);
            }
        }

        public override string Data
        {
            get { return _data; }
            set
            {
                _data = value;
                _dataObject = JsonConvert.DeserializeObject<T>(value);
            }
        }

        internal override void FromEvent(IncomingEvent evt)
        {
            Channel = evt.Channel;
            EventName = evt.EventName;
            Data = evt.Data;
            // The Data setter has already deserialized. This assignment deserializes again and
            // re-serializes, so Data ends as Json.NET's serialization of the object rather than
            // the incoming text.
            DataObject = JsonConvert.DeserializeObject<T>(evt.Data);
        }

        public override Type GetDataType()
        {
            return typeof(T);
        }
    }

    [DataContract]
    public class IncomingEvent : IIncomingEvent
    {
        

        [DataMember(Name = "event")]
        public string EventName { get; set; }

        [DataMember(Name = "channel", EmitDefaultValue = false, IsRequired = false)]
        public string Channel { get; set; }

        [DataMember(Name = "data")]
        public virtual string Data { get; set; }

        internal virtual void FromEvent(IncomingEvent evt)
        {
        }

        public virtual Type GetDataType()
        {
            return typeof(string);
        }
    }
}
