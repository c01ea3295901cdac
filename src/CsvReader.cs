/*
 * Builds the operator profile table. ReadCsv decrypts a TripleDES-encrypted file of
 * comma-separated rows, ParseConnectionProfileList turns each usable row into a ConnectionProfile,
 * and Start runs both and records whether they succeeded. The constructor adjusts the key array
 * before any read. The parsed list is exposed read-only through Profiles for
 * ConnectionProfileManager's lookups.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using Semc.MobileComputing.Pcsw.Card.Resources;

namespace F3507gAPI
{
    internal class CsvReader
    {
        const string strInitVector = "mIckemIa";
        /// <summary>
        /// Only the array as changed by the constructor is used as the key; its 24 bytes form the
        /// TripleDES key.
        /// </summary>
        private byte[] aKey = new byte[]{
            0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0A, 0x0B, 0x0C, 0x0D, 0x0E, 0x0F, 0x10,
            0x11, 0x12, 0x13, 0x14, 0x15, 0x16, 0x17, 0x18};

        List<ConnectionProfile> myProfiles;
        bool myProfilesReady;

        internal System.Collections.ObjectModel.ReadOnlyCollection<ConnectionProfile> Profiles
        {
            // Wraps the live list without copying, so callers see rows added later but cannot
            // change the list.
            get { return new System.Collections.ObjectModel.ReadOnlyCollection<ConnectionProfile>(myProfiles); }
        }

        internal bool ProfilesReady
        {
            get { return myProfilesReady; }
        }

        internal CsvReader()
        {
            // These in-place changes must run before ReadCsv, which passes aKey straight to the
            // decryptor; altering any of them changes the key and the file no longer decrypts.
            aKey[2] = 0x6b;
            aKey[5] += 0x07;
            aKey[12] |= 0x17;
            aKey[17] -= 0x03;
            aKey[18] += 0x13;
            myProfiles = new List<ConnectionProfile>();
        }

        internal void Start()
        {
            Log.API("Start reading CSV files");

            string csvFile = "ConnectionData.bin";
            // A SystemException anywhere leaves ProfilesReady false; rows parsed before it stay in
            // the list and are still counted in the log line below.
            try
            {
                System.Collections.ObjectModel.ReadOnlyCollection<string[]> csvConnectionList = this.ReadCsv(csvFile);
                this.ParseConnectionProfileList(csvConnectionList);

                this.myProfilesReady = true;

            }
            catch (SystemException e)
            {
                Log.API("Exception reading the ProfileList: " + e.ToString());
                this.myProfilesReady = false;
            }

            Log.API(String.Format("CsvReader Read {0} Networks from {1}", myProfiles.Count, csvFile));

        }
        /// <summary>
        /// Splits a semicolon list of network codes. In a three-digit row, an entry shorter than
        /// three characters is multiplied by ten, so "01;5;150" gives 10, 50, 150; with threeDigit
        /// false it gives 1, 5, 150. An entry that does not parse stays 0.
        /// </summary>
        private int[] ParseMobileNetworkCodeString(string mncString, bool threeDigit)
        {
            string[] strParts = mncString.Split(';');
            int[] intParts = new int[strParts.Length];
            for (int i = 0; i < strParts.Length; i++)
            {
                int result = 0;
                if (Int32.TryParse(strParts[i], out result))
                {
                    intParts[i] = result;
                    if (threeDigit && strParts[i].Length < 3)
                    {
                        intParts[i] *= 10;
                    }
                }
            }
            return intParts;
        }

        internal void ParseConnectionProfileList(System.Collections.ObjectModel.ReadOnlyCollection<string[]> csvList)
        {

            if (csvList.Count > 0)
            {
                foreach (string[] stringConnectionList in csvList)
                {
                    // A row needs at least six fields, and a first field starting with ';' marks a
                    // comment row; a row whose country code does not parse is skipped without
                    // logging.
                    if (stringConnectionList.Length >= 6 && ! stringConnectionList[0].StartsWith(";"))
                    {
                        ConnectionProfile profile = new ConnectionProfile();
                        int theMCC;

                        if (int.TryParse(stringConnectionList[0], out theMCC))
                        {
                            profile.MobileCountryCode = theMCC;
                            int index;
                            string logInfo;
                            // An optional "T" or "F" in the second field sets the code length and
                            // shifts every later column by one; without it, codes are two-digit.
                            // The columns after that are codes, name, APN and user name, then
                            // optional password, DNS and auto-load, with authentication protocols
                            // three columns after auto-load.
                            if (stringConnectionList[1] == "T")
                            {
                                index = 1;
                                profile.ThreeDigitMnc = true;
                                logInfo = "3 digit MNC";
                            }
                            else if (stringConnectionList[1] == "F")
                            {
                                index = 1;
                                profile.ThreeDigitMnc = false;
                                logInfo = "2 digit MNC";
                            }
                            else
                            {
                                index = 0;
                                profile.ThreeDigitMnc = false;
                                logInfo = "2 digit MNC";
                            }

                            profile.MobileNetworkCodes = ParseMobileNetworkCodeString(stringConnectionList[index + 1], profile.ThreeDigitMnc);
                            profile.Name = stringConnectionList[index + 2];
                            profile.Apn = stringConnectionList[index + 3];
                            profile.UserName = stringConnectionList[index + 4];
                            if (stringConnectionList.Length > index + 5)
                                profile.Password = stringConnectionList[index + 5];
                            if (stringConnectionList.Length > index + 6)
                                profile.DnsAddress = stringConnectionList[index + 6];

                            if (stringConnectionList.Length > index + 7)
                                profile.AutoLoad = (stringConnectionList[index + 7] == "1");

                            bool setNone = false;
                            bool setPAP = false;
                            bool setCHAP = false;
                            bool setMSCHAP = false;
                            bool setMSCHAPv2 = false;

                            // Protocol names are matched case-insensitively against the resource
                            // strings and the literal NONE; unknown names are ignored.
                            if (stringConnectionList.Length > (index + 10))//auth protocols
                            {
                                string[] auths = stringConnectionList[index + 10].Split(';');
                                for (int n = 0; n < auths.Length; n++)
                                {
                                    if (auths[n].ToUpper() == "NONE")
                                    {
                                        setNone = true;
                                    }
                                    if (auths[n].ToUpper() == (MiscStrings.AuthenticationProtocol_PAP).ToUpper())
                                    {
                                        setPAP = true;
                                    }
                                    if (auths[n].ToUpper() == (MiscStrings.AuthenticationProtocol_CHAP).ToUpper())
                                    {
                                        setCHAP = true;
                                    }
                                    if (auths[n].ToUpper() == (MiscStrings.AuthenticationProtocol_MSCHAP).ToUpper())
                                    {

                                        setMSCHAP = true;
                                    }
                                    if (auths[n].ToUpper() == (MiscStrings.AuthenticationProtocol_MSCHAPv2).ToUpper())
                                    {

                                        setMSCHAPv2 = true;
                                    }

                                }

                            }
                            // When nothing was recognized, including a missing column, None, PAP
                            // and CHAP are all enabled.
                            if (!setCHAP && !setNone && !setMSCHAP && !setMSCHAPv2 && !setPAP)
                            {
                                setNone = true;
                                setPAP = true;
                                setCHAP = true;
                            }


                            // The string starts empty from the constructor and gets five digits in
                            // this order: MSCHAPv2, MSCHAP, CHAP, PAP, None. Example: "PAP;CHAP"
                            // gives "00110"; an empty column gives "00111".
                            if (setMSCHAPv2)
                            {
                                profile.AuthenticationProtocols += "1";
                            }
                            else
                                profile.AuthenticationProtocols += "0";

                            if (setMSCHAP)
                            {
                                profile.AuthenticationProtocols += "1";
                            }
                            else
                                profile.AuthenticationProtocols += "0";

                            if (setCHAP)
                            {
                                profile.AuthenticationProtocols += "1";
                            }
                            else
                                profile.AuthenticationProtocols += "0";

                            if (setPAP)
                            {
                                profile.AuthenticationProtocols += "1";
                            }
                            else
                                profile.AuthenticationProtocols += "0";

                            if (setNone)
                            {
                                profile.AuthenticationProtocols += "1";
                            }
                            else
                                profile.AuthenticationProtocols += "0";

                            // MobileNetworkCodes[0] exists because Split always yields at least
                            // one part.
                            Log.API(String.Format("CsvReader Add Profile {0} {1} {2} " + logInfo, profile.MobileNetworkCodes[0], profile.MobileCountryCode, profile.Name));
                            myProfiles.Add(profile);
                        }
                    }
                }
            }
            else
            {
                Log.Error("GetConnections has empty list!");
            }
        }

        /// <summary>
        /// A missing file is logged and gives an empty collection, which Start accepts as ready
        /// with no rows; the name resolves against the process's current directory.
        /// </summary>
        internal virtual System.Collections.ObjectModel.ReadOnlyCollection<string[]> ReadCsv(string fileName)
        {
            List<string[]> toReturn = new List<string[]>();

            File.Create("test.txt").Close();

            if (File.Exists(fileName))
            {
                TripleDESCryptoServiceProvider tdsProvider = new TripleDESCryptoServiceProvider();
                tdsProvider.Key = aKey;
                // The IV is the ASCII bytes of strInitVector.
                tdsProvider.IV = System.Text.Encoding.ASCII.GetBytes(strInitVector);

                // Open the file containing the Encrypted Text.
                FileStream fsIn = new FileStream(fileName, FileMode.Open, FileAccess.Read);

                // Finally we can decrypt the file text.
                ICryptoTransform cryptoTransform = tdsProvider.CreateDecryptor();
                CryptoStream cs = new CryptoStream(fsIn, cryptoTransform, CryptoStreamMode.Read);
                // Use a streamreader to complete the decrypt
                StreamReader strIn = new StreamReader(cs);

                string tempRow;
                while ((tempRow = strIn.ReadLine()) != null)
                {
                    // Splits on plain commas and trims each field; quoting is not handled, so a
                    // comma inside a value starts a new field.
                    string[] newRow = tempRow.Split(',');
                    for (int i = 0; i < newRow.Length; i++)
                    {
                        newRow[i] = newRow[i].Trim();
                    }
                    toReturn.Add(newRow);
                }

                // Close the pointers.
                // Note: It is important to close the cryptostream pointer or else the file will be
                // left open till the end of your application preventing deletion (for example).
                strIn.Close();
            }
            else
            {
                Log.Error("ReadCsv cannot open " + fileName);
            }

            return new System.Collections.ObjectModel.ReadOnlyCollection<string[]>(toReturn);
        }
    }
}
