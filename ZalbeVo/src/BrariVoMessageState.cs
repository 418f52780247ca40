/*
 * Holds one "state" value; the only constructor takes it, so code must supply the state up front.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace ZalbeVo
{
    [DataContract]
    public class BrariVoMessageState
    {
        public BrariVoMessageState(string state)
        {
            State = state;
        }

        [DataMember(Name = "state")]
        public string State { get; set; }
    }
}
