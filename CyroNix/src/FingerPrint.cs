/*
 * Derives a device id from the machine name, processor count, OS version string and user name,
 * hashes them with SHA-256 and returns 64 uppercase hex characters; the id changes whenever any of
 * those inputs change.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace CyroNix
{
    class FingerPrint
    {
        public static string Value()
        {
            string machine = Environment.MachineName + Environment.ProcessorCount + Environment.OSVersion + Environment.UserName;
            using (SHA256 sha = SHA256.Create())
            {
                return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(machine))).Replace("-", "");
            }
        }
    }
}
