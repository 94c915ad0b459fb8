/*
 * Carries a code, message and description as data-contract members for fault payloads that the
 * service returns.
 */
using System.Runtime.Serialization;

namespace IndesignService
{
    [DataContract]
    public class FaultExceptions
    {
        [DataMember]
        public string Code { get; set; }
        [DataMember]
        public string Message { get; set; }
        [DataMember]
        public string Description { get; set; }
    }
}
