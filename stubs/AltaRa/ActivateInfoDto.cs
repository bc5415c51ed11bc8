// Stand-in for AltaRa.Admin.Security.Model.ActivateInfoDto of the outside licence library
// AltaRa.Admin.Security: the licence record, with the members the program reads and writes.
using System;

namespace AltaRa.Admin.Security.Model
{
    public class ActivateInfoDto
    {
        public string MachineCode { get; set; }

        public string GrantSource { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime? EndDate { get; set; }
    }
}
