using System;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// A friend type a user created (t_rs_friendtype); CanEditAndDelete is false for the built-in ones.
    /// </summary>
    [DataContract]
    public class FriendTypeDto
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string FromUserId { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public DateTime Createtime { get; set; }

        [DataMember]
        public bool CanEditAndDelete { get; set; }
    }
}
