// Stand-in for AltaRa.Admin.Security.SecurityHelper of the outside licence library
// AltaRa.Admin.Security. It stands for a licence authority that always refuses: no activation
// code decrypts to a licence, and a record written by CreateActivityCode carries no grant.
using System;
using System.Security.Cryptography;
using System.Text;
using AltaRa.Admin.Security.Model;

namespace AltaRa.Admin.Security
{
    public static class SecurityHelper
    {
        /// <summary>No code is accepted: every activation code reads as no licence at all.</summary>
        public static ActivateInfoDto DecryptActivityCode(string code)
        {
            return null;
        }

        /// <summary>Writes a record that names no grant; it never decrypts to a licence.</summary>
        public static string CreateActivityCode(ActivateInfoDto info)
        {
            return "UNLICENSED";
        }

        /// <summary>A code for this machine, taken from its name and user domain (hashed, upper-case hex).</summary>
        public static string GetMachineCode()
        {
            using (var md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "|" + Environment.UserDomainName));
                var sb = new StringBuilder();
                for (int i = 0; i < 8; i++)
                {
                    sb.Append(hash[i].ToString("X2"));
                }
                return sb.ToString();
            }
        }
    }
}
