/*
 * Holds one connection profile. A profile can be an operator entry read from the encrypted CSV
 * table, with country code, network code list, APN, credentials, DNS and auto-load flag. It can
 * also be a user-entered profile built from a Profile value. It carries extra GSM-only and
 * QMI-only settings as well. The three constructors fill the fields from defaults, from another
 * profile or from a Profile, and each property is a plain accessor over its field. Instances are
 * serialized inside CustomizedProfilesData and matched against SIM codes by
 * ConnectionProfileManager.
 */
using System;

namespace F3507gAPI
{
    /// <summary>
    /// BinaryFormatter writes every field below by name, so renaming, removing or retyping a field
    /// affects reading profile files already on disk.
    /// </summary>
    [Serializable]
    internal class ConnectionProfile
    {
        private bool myUserDefined;
        private string myName;
        private string myApn;
        private string myUsername;
        private string myPassword;
        private string myDnsAddress;
        private string myAlternateDnsAddress;
        /// <summary>
        /// Profiles with this set are searched first by PopulateProviderProfile; CsvReader sets it
        /// from a "1" in the auto-load column.
        /// </summary>
        private bool myAutoLoad;
        private int myMcc;
        /// <summary>
        /// Read by GetMncLengthForMcc: the first table row for a country decides whether that
        /// country's network codes count as two or three digits.
        /// </summary>
        private bool myThreeDigitMnc;
        /// <summary>
        /// Network codes as parsed from the CSV; in three-digit rows an entry written with fewer
        /// than three characters is multiplied by ten, so "01" is stored as 10.
        /// </summary>
        private int[] myMncList;

        /// <summary>
        /// Starts true in the default constructor; the Profile constructor leaves it false.
        /// </summary>
        private bool savePassword;

        //For QMI only

        private int myId;
        /// <summary>
        /// Five characters of '0' or '1', built by CsvReader in the order MSCHAPv2, MSCHAP, CHAP,
        /// PAP, None; for example "00110" enables CHAP and PAP only.
        /// </summary>
        private string myAuthenticationProtocols;
        private bool myAskForPwd;

        internal int MobileCountryCode
        {
            get { return this.myMcc; }
            set { this.myMcc = value; }
        }

        internal bool ThreeDigitMnc
        {
            get { return this.myThreeDigitMnc; }
            set { this.myThreeDigitMnc = value; }
        }

        internal int[] MobileNetworkCodes
        {
            get { return this.myMncList; }
            set { this.myMncList = value; }
        }

        internal string Name
        {
            get { return this.myName; }
            set { this.myName = value; }
        }

        internal string Apn
        {
            get { return this.myApn; }
            set { this.myApn = value; }
        }

        internal string UserName
        {
            get { return this.myUsername; }
            set { this.myUsername = value; }
        }

        internal string Password
        {
            get { return this.myPassword; }
            set { this.myPassword = value; }
        }

        internal bool UserDefined
        {
            get { return this.myUserDefined; }
            set { this.myUserDefined = value; }
        }

        internal string DnsAddress
        {
            get { return this.myDnsAddress; }
            set { this.myDnsAddress = value; }
        }

        internal string AlternateDnsAddress
        {
            get { return this.myAlternateDnsAddress; }
            set { this.myAlternateDnsAddress = value; }
        }

        internal bool AutoLoad
        {
            get { return this.myAutoLoad; }
            set { this.myAutoLoad = value; }
        }

        internal bool SavePassword
        {
            get { return this.savePassword; }
            set { this.savePassword = value; }
        }

        // GSM only

        private string myIpAddress;
        private string myPreferredConnectionSpeed;
        private bool myObtainDnsAutomatically;
        private bool myObtainIpAddressAutomatically;
        private bool myEnableHeaderCompression;
        private bool myEnableDataCompression;

        internal string IpAddress
        {
            get { return myIpAddress; }
            set { myIpAddress = value; }
        }

        internal string PreferredConnectionSpeed
        {
            get { return myPreferredConnectionSpeed; }
            set { myPreferredConnectionSpeed = value; }
        }

        internal bool ObtainDnsAutomatically
        {
            get { return myObtainDnsAutomatically; }
            set { myObtainDnsAutomatically = value; }
        }

        internal bool ObtainIpAddressAutomatically
        {
            get { return myObtainIpAddressAutomatically; }
            set { myObtainIpAddressAutomatically = value; }
        }

        internal bool EnableHeaderCompression
        {
            get { return myEnableHeaderCompression; }
            set { myEnableHeaderCompression = value; }
        }

        internal bool EnableDataCompression
        {
            get { return myEnableDataCompression; }
            set { myEnableDataCompression = value; }
        }
        //For QMI only
        internal int ID
        {
            get { return myId; }
            set { myId = value; }
        }

        internal string AuthenticationProtocols
        {
            get { return myAuthenticationProtocols; }
            set { myAuthenticationProtocols = value; }
        }

        internal bool AskForPwd
        {
            get { return myAskForPwd; }
            set { myAskForPwd = value; }
        }

        internal ConnectionProfile()
        {
            myName = String.Empty;
            myUsername = String.Empty;
            myPassword = String.Empty;
            myApn = String.Empty;
            myDnsAddress = String.Empty;
            myAlternateDnsAddress = String.Empty;
            // A one-element array holding 0, so the network code list has at least one entry after
            // default construction.
            myMncList = new int[1];
            savePassword = true;

            IpAddress = String.Empty;
            PreferredConnectionSpeed = String.Empty;
            ObtainDnsAutomatically = true;
            ObtainIpAddressAutomatically = true;
            EnableHeaderCompression = false;
            EnableDataCompression = false;

            myIpAddress = String.Empty;
            myPreferredConnectionSpeed = String.Empty;
            myObtainDnsAutomatically = true;
            myObtainIpAddressAutomatically = true;
            myEnableHeaderCompression = false;
            myEnableDataCompression = false;

            // ID 0 stands for automatic provider selection; ConnectionProfileManager hands out
            // user profile IDs from 1 upward.
            myId = 0;
            myAuthenticationProtocols = String.Empty;
            myAskForPwd = false;
        }

        /// <summary>
        /// Used by CustomizedProfilesData.GetProfile to hand out copies; strings are shared since
        /// they are immutable, but the network code array is rebuilt below so changing one
        /// profile's codes does not reach the other.
        /// </summary>
        internal ConnectionProfile(ConnectionProfile profile)
        {
            myMcc = profile.MobileCountryCode;
            myThreeDigitMnc = profile.ThreeDigitMnc;
            myName = profile.Name;
            myUsername = profile.UserName;
            myPassword = profile.Password;
            myApn = profile.Apn;
            myDnsAddress = profile.DnsAddress;
            myAutoLoad = profile.AutoLoad;
            myUserDefined = profile.UserDefined;
            myDnsAddress = profile.DnsAddress;
            myAlternateDnsAddress = profile.AlternateDnsAddress;
            savePassword = profile.SavePassword;

            //For GSM only
            IpAddress = profile.IpAddress;
            PreferredConnectionSpeed = profile.PreferredConnectionSpeed;
            ObtainDnsAutomatically = profile.ObtainDnsAutomatically;
            ObtainIpAddressAutomatically = profile.ObtainIpAddressAutomatically;
            EnableHeaderCompression = profile.EnableHeaderCompression;
            EnableDataCompression = profile.EnableDataCompression;

            // A source with no code list gets the same single-zero array as the default
            // constructor.
            if (profile.MobileNetworkCodes != null)
            {
                myMncList = new int[profile.MobileNetworkCodes.Length];
                for (int i = 0; i < myMncList.Length; i++)
                {
                    myMncList[i] = profile.MobileNetworkCodes[i];
                }
            }
            else
            {
                myMncList = new int[1];
            }

            //For QMI only
            myId = profile.ID;
            myAuthenticationProtocols = profile.AuthenticationProtocols;
            myAskForPwd = profile.AskForPwd;
        }

        /// <summary>
        /// Builds a user-entered profile: profileName becomes Name and name becomes UserName.
        /// Fields not set here, such as SavePassword, AutoLoad and the GSM-only settings, keep the
        /// runtime defaults of false or null.
        /// </summary>
        internal ConnectionProfile(Profile profile)
        {
            myName = profile.profileName;
            myUsername = profile.name;
            myPassword = profile.password;
            myApn = profile.apn;
            myDnsAddress = String.Empty;
            myAlternateDnsAddress = String.Empty;
            myMncList = new int[1];
            myId = profile.id;
            myAuthenticationProtocols = profile.authenticationProtocols;
            myAskForPwd = profile.askForPwd;
        }
    }
}
