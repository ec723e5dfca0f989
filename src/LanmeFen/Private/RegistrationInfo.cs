/*
 * Defines the data shapes exchanged with the registration service through XmlSerializer.
 * RegisterInfo is filled and serialized for upload, and RegisterCheck is deserialized from the
 * reply to an account check.
 */
using System;

namespace LanmeFen.Private
{
    public class RegisterInfo
    {
        public string UserID;
        public string ProductName;
        public string ProductVersion;
        public string CPUName;
        public uint CPUSpeedInMHZ;
        public ulong RAMInMB;
        public string OSName;
        public string OSVersion;
        public string OSLanguage;
        public string DotNETVersion;
    }

    public class RegisterCheck
    {
        public string AccessKey;
        public string Authenticated;
        public string UserID;

        public RegisterCheck()
        {
            // Empty defaults mean a reply without these elements fails both checks below; UserID
            // stays null.
            AccessKey = "";
            Authenticated = "";
        }

        public bool IsAccessKeyAccepted
        {
            // Compared without regard to case, so "accepted" also passes.
            get { return (string.Compare(AccessKey, "Accepted", StringComparison.OrdinalIgnoreCase) == 0); }
        }

        public bool IsAuthenticated
        {
            get { return (string.Compare(Authenticated, "YES", StringComparison.OrdinalIgnoreCase) == 0); }
        }
    }
}
