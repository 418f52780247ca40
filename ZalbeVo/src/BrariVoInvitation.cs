/*
 * Invitation shapes: the request sends one email, and the response reads back email, type and
 * state and keeps error text that the payload never fills.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZalbeVo
{
    [DataContract]
    public class BrariVoInvitationRequest
    {
        [DataMember(Name = "email")]
        public string Email { get; set; }
    }

    [DataContract]
    public class BrariVoInvitationResponse
    {
        public BrariVoInvitationResponse()
        {
            ErrorMessages = new List<string>();
        }

        [DataMember(Name = "email")]
        public string Email { get; set; }

        [DataMember(Name = "type")]
        public string Type { get; set; }

        [DataMember(Name = "state")]
        public string State { get; set; }

        public List<string> ErrorMessages { get; set; }

        /// <summary>
        /// True exactly when ErrorMessages is empty, so a constructed response counts as a success
        /// until an error is added.
        /// </summary>
        public bool Success
        {
            get
            {
                return ErrorMessages.Count == 0;
            }
        }
    }
}
