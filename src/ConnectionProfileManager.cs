/*
 * Combines the operator profile table read by CsvReader with the user's stored profiles in
 * CustomizedProfilesData and decides which profile is active. The constructor reads the table.
 * Start then loads the stored profiles, clears the manual override and subscribes to SIM events.
 * On each SIM event the handler works out the network code length, looks up a matching operator
 * row and keeps it as the provider profile. ActiveProfile returns that row unless a user profile
 * was chosen with SetCurrentProfile, and changes raise ProfileEventHandler through Notify.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;
namespace F3507gAPI
{
    internal class ConnectionProfileManager
    {
        private CsvReader myCsvReader;
        Core_CalvalinWirelessDevice myDevice;
        private EventHandler myEventHandler;
        private CustomizedProfilesData myCustomizedProfileData;
        /// <summary>
        /// The operator row matched to the current SIM, or null when nothing matched; it is the
        /// CsvReader's own instance, not a copy.
        /// </summary>
        private ConnectionProfile myProviderProfile;
        /// <summary>
        /// The instance held in the customized profile list, set by SetCurrentProfile or the
        /// property.
        /// </summary>
        private ConnectionProfile myPrimaryUserProfile;

        internal event EventHandler ProfileEventHandler
        {
            add { myEventHandler += value; }
            remove { myEventHandler -= value; }
        }

        internal CsvReader Reader
        {
            get { return myCsvReader; }
            set { myCsvReader = value; }
        }

        internal ConnectionProfile ProviderProfile
        {
            get { return myProviderProfile; }
            set { myProviderProfile = value; }
        }

        internal ConnectionProfile PrimaryUserProfile
        {
            get { return myPrimaryUserProfile; }
            set { myPrimaryUserProfile = value; }
        }

        internal CustomizedProfilesData CustomizedProfilesData
        {
            get { return myCustomizedProfileData; }
            set { myCustomizedProfileData = value; }
        }

        /// <summary>
        /// Reads and writes through myCustomizedProfileData, so it is usable only after
        /// StartCustomizedProfilesData has created that object; setting it also writes the profile
        /// file when persistence is on and raises the change event.
        /// </summary>
        internal bool ProfileManualOverride
        {
            get { return myCustomizedProfileData.ProfileManualOverride; }
            set
            {
                myCustomizedProfileData.ProfileManualOverride = value;
                Notify();
            }
        }

        /// <summary>
        /// With override off, the provider profile wins and the user profile is the fallback; with
        /// override on, the user profile is returned even when null. Example: override off and no
        /// SIM match leaves the provider null, so PrimaryUserProfile is returned.
        /// </summary>
        internal ConnectionProfile ActiveProfile
        {
            get
            {
                if (!ProfileManualOverride)
                {
                    //providers profile
                    if (ProviderProfile != null)
                        return ProviderProfile;
                    else
                        return PrimaryUserProfile;    // nothing if we have no provider, default to user

                }
                else
                {
                    return PrimaryUserProfile;
                }
            }
        }

        internal bool HasActiveProfile
        {
            // A profile with an empty or null Name counts as no profile.
            get { return (ActiveProfile != null && !String.IsNullOrEmpty(ActiveProfile.Name)); }
        }

        /// <summary>
        /// The operator table is read here, before Start, so it is filled when the first SIM event
        /// is handled.
        /// </summary>
        internal ConnectionProfileManager(Core_CalvalinWirelessDevice dev)
        {
            myDevice = dev;
            myCsvReader = new CsvReader();
            myCsvReader.Start();
        }

        internal void Start()
        {
            // This must come before the next line, whose setter dereferences the customized data;
            // setting false replaces any stored override and writes that back.
            StartCustomizedProfilesData();
            ProfileManualOverride = false;

            myDevice.CardCore.Subscriber.Sim.Subscribe(OnCardSimEvent);

            // When the card reports its lock as Opened, the handler runs once directly instead of
            // waiting for the first SIM event.
            if (myDevice.CardCore.Hardware.Lock.Lock == Semc.MobileComputing.Pcsw.Card.LockType.Opened)
            {
                OnCardSimEvent(this, null);
            }
        }

        #region Customized profile data manipulation

        internal bool DeleteUserProfile(int id)
        {
            // ID 0 is reserved for automatic selection and is never deleted; an unknown ID returns
            // false without raising the event.
            if (id > 0 && ProfileExists(id))
            {
                myCustomizedProfileData.DeleteProfile(id);
                Notify();
                return true;
            }
            return false;
        }

        internal int AddUserProfile(Profile profileStruct)
        {
            // GetNextAvailableID gives -1 when no ID is free. AddProfile removes any stored
            // profile with the same Name, so adding replaces an entry of that name.
            profileStruct.id = GetNextAvailableID();
            ConnectionProfile profile = new ConnectionProfile(profileStruct);
            this.myCustomizedProfileData.AddProfile(profile);
            Notify();
            return profileStruct.id;
        }

        internal void ModifyUserProfile(Profile profileStruct)
        {
            // Matched by ID; when no stored profile has this ID the list is unchanged, but the
            // event is still raised.
            ConnectionProfile profile = new ConnectionProfile(profileStruct);
            this.myCustomizedProfileData.ModifyProfile(profile);
            Notify();
        }

        internal bool ProfileExists(int id)
        {
            return (this.myCustomizedProfileData.GetProfileByID(id) != null);
        }

        internal bool ProfileExists(string name)
        {
            return (this.myCustomizedProfileData.GetProfileByName(name) != null);
        }

        internal bool IsActiveProfile(int id)
        {
            // With override on, the selected user profile's ID decides; with it off, only ID 0,
            // the automatic selection, counts as active.
            if (ProfileManualOverride)
                return (this.myPrimaryUserProfile.ID == id);
            else
                return (id == 0);

        }

        internal bool SetCurrentProfile(int id)
        {
            if (this.ProfileExists(id))
            {
                // Stores the list's own instance; a later ModifyUserProfile puts a new object into
                // the list, but this field keeps the old one.
                myPrimaryUserProfile = this.myCustomizedProfileData.GetProfileByID(id);
                ProfileManualOverride = true;
                return true;
            }
            return false;
        }

        private int GetNextAvailableID()
        {
            // Id's below 0 is not valid, 0 is used if Auto Profile Selection is on
            int id = 1;
            bool availableID = false;
            // Scans upward from 1 for the first unused ID. Example: with IDs 1 and 2 stored the
            // result is 3; with IDs 2 and 3 stored it is 1.
            while (id < Int32.MaxValue && !availableID)
            {
                availableID = true;
                if (ProfileExists(id))
                {
                    availableID = false;
                    id++;
                }
            }
            if (id < Int32.MaxValue)
                return id;
            else
                return -1;
        }

        private void Notify()
        {
            if (myEventHandler != null)
            {
                myEventHandler(this, new EventArgs());
            }
        }

        #endregion

        internal void OnCardSimEvent(object sender, EventArgs e)
        {
            // Values are read before the validity check so the IMSI is logged for every event.
            string imsi = myDevice.CardCore.Subscriber.Sim.Imsi;

            int mcc = myDevice.CardCore.Subscriber.Sim.MobileCountryCode;
            int mnc2 = myDevice.CardCore.Subscriber.Sim.MobileNetworkCode2Digit;
            int mnc3 = myDevice.CardCore.Subscriber.Sim.MobileNetworkCode3Digit;
            Semc.MobileComputing.Pcsw.Card.MncLengthType lengthDesc = myDevice.CardCore.Subscriber.Sim.MncLengthEfad;

            Log.API("ConnectionProfileManager OnCardSimEvent IMSI = " + imsi);

            // An invalid SIM, a zero country code or an undefined length field each end the
            // handler without changing the provider profile or raising the event.
            if (!myDevice.CardCore.Subscriber.Sim.IsValid)
                return;

            if (mcc == 0)
            {
                return;
            }

            if (lengthDesc == Semc.MobileComputing.Pcsw.Card.MncLengthType.Undefined)
            {
                return;
            }

            // The table gives 2, 3, or 0 when the country has no row, which maps to
            // InvalidChecksum below and so to no provider profile.
            int operatorMncLengthForCountry = this.GetMncLengthForMcc(mcc);

            if (operatorMncLengthForCountry == 2)
            {
                // Only 2 digits allowed for the mobile network code
                myDevice.CardCore.Subscriber.Sim.MncLengthOperator = Semc.MobileComputing.Pcsw.Card.MncLengthType.Mnc2Digit;
            }
            else if (operatorMncLengthForCountry == 3)
            {
                // Only 3 digits allowed for the mobile network code
                myDevice.CardCore.Subscriber.Sim.MncLengthOperator = Semc.MobileComputing.Pcsw.Card.MncLengthType.Mnc3Digit;
            }
            else
            {
                // Entry in table not present
                myDevice.CardCore.Subscriber.Sim.MncLengthOperator = Semc.MobileComputing.Pcsw.Card.MncLengthType.InvalidChecksum;
            }

            // When the SIM leaves the length to the operator, the table-derived length is used.
            // Example: the SIM says Operator and the country's row has "F", so the two-digit code
            // is matched.
            if (lengthDesc == Semc.MobileComputing.Pcsw.Card.MncLengthType.Operator)
                lengthDesc = myDevice.CardCore.Subscriber.Sim.MncLengthOperator;

            switch (lengthDesc)
            {
                case Semc.MobileComputing.Pcsw.Card.MncLengthType.InvalidChecksum:
                    {
                        //no match
                        myProviderProfile = null;
                        break;
                    }
                case Semc.MobileComputing.Pcsw.Card.MncLengthType.Mnc2Digit:
                    {
                        myProviderProfile = PopulateProviderProfile(mcc, mnc2);
                        break;
                    }
                // Any length value not handled above falls through to the three-digit code.
                case Semc.MobileComputing.Pcsw.Card.MncLengthType.Mnc3Digit:
                default:
                    {
                        myProviderProfile = PopulateProviderProfile(mcc, mnc3);
                        break;
                    }
            }

            if (myProviderProfile == null)
            {
                Log.API("ConnectionProfileManager OnCardSimEvent No IMSI match in our lists!");
            }

            Notify();
        }

        /// <summary>
        /// Makes two passes over the table, first over rows with AutoLoad set and then over all
        /// rows. Each pass returns the first row whose country matches and whose code list contains
        /// the network code. Codes are compared after CSV parsing, so a three-digit row written
        /// "01" matches network code 10.
        /// </summary>
        internal virtual ConnectionProfile PopulateProviderProfile(int countryCode, int networkCode)
        {
            Log.API(string.Format("PopulateProviderProfile MCC {0}, MNC {1}", countryCode, networkCode));
            // first look for a match that is autoLoad
            foreach (ConnectionProfile profile in this.myCsvReader.Profiles)
            {
                if (profile.AutoLoad)
                {
                    if (profile.MobileCountryCode == countryCode)
                    {
                        foreach (int mnc in profile.MobileNetworkCodes)
                        {
                            if (mnc == networkCode)
                            {
                                Log.API(string.Format("Found MCC {0} MNC {1} match : Operator {2}", countryCode, networkCode, profile.Name));
                                Log.API(string.Format("APN: {0}, username: {1}", profile.Apn, profile.UserName));
                                return profile;
                            }
                        }
                    }
                }
            }
            // if no autoLoad match is found try without checking autoLoad
            foreach (ConnectionProfile profile in this.myCsvReader.Profiles)
            {
                if (profile.MobileCountryCode == countryCode)
                {
                    foreach (int mnc in profile.MobileNetworkCodes)
                    {
                        if (mnc == networkCode)
                        {
                            Log.API(string.Format("Found MCC {0} MNC {1} match : Operator {2}", countryCode, networkCode, profile.Name));
                            Log.API(string.Format("APN: {0}, username: {1}", profile.Apn, profile.UserName));
                            return profile;
                        }
                    }
                }
            }
            Log.API(string.Format("No known connection settings for MCC {0} MNC {1} pair", countryCode, networkCode));
            return null;
        }

        internal virtual int GetMncLengthForMcc(int countryCode)
        {
            foreach (ConnectionProfile profile in this.myCsvReader.Profiles)
            {
                if (profile.MobileCountryCode == countryCode)
                {
                    return profile.ThreeDigitMnc ? 3 : 2;
                }
            }

            return 0;
        }

        /// <summary>
        /// Creates the folder when it is missing, so callers can build file paths under it
        /// directly; user-specific paths sit under the roaming application data folder, the others
        /// under the all-users one.
        /// </summary>
        internal static string GetFilePath(bool isUserSpecific)
        {
            string path;
            if (isUserSpecific)
            {
                path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            }
            else // System wide settings
            {
                path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
            }
            path += "\\Calvalin\\WirelessModule";

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            return path;
        }

        /// <summary>
        /// Returns 2 when the user-specific file exists, 1 when only the all-users file exists, and
        /// 0 when persistence is off or neither file exists; the level follows which file was found
        /// even if reading it then fails.
        /// </summary>
        internal int StartCustomizedProfilesData()
        {
            int persistenceLevel = 0;
            bool loadCustomizedProfilesData = false;
            IFormatter formatter = new BinaryFormatter();
            // The binder limits which types the stream may name; any other type raises a
            // SerializationException, which is caught and logged below.
            formatter.Binder = new ProfilesDataBinder();

            if (myDevice.Persistence)
            {
                string path = ConnectionProfileManager.GetFilePath(true) + "\\CustomizedProfilesData.bin";

                if (File.Exists(path))
                {
                    loadCustomizedProfilesData = true;
                    persistenceLevel = 2;
                }
                else
                {
                    path = ConnectionProfileManager.GetFilePath(false) + "\\CustomizedProfilesData.bin";
                    if (File.Exists(path))
                    {
                        loadCustomizedProfilesData = true;
                        persistenceLevel = 1;
                    }
                }

                if (loadCustomizedProfilesData)
                {
                    try
                    {
                        using (Stream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                        {
                            // An empty file is skipped, leaving the data null so a fresh object is
                            // created below.
                            if (stream.Length > 0)
                            {
                                //user or all user
                                Log.API("ProfileManager loading customized data from disk");
                                myCustomizedProfileData = (CustomizedProfilesData)formatter.Deserialize(stream);
                            }
                        }
                    }
                    catch (SystemException e)
                    {
                        Log.API("Exception generated when trying to open Profile stream: " + e.ToString());
                    }

                    // A deserialized object without a list is discarded like a failed read.
                    if (myCustomizedProfileData == null || myCustomizedProfileData.ProfileList == null)
                    {
                        myCustomizedProfileData = null;
                    }
                }
            }
            if (myCustomizedProfileData == null)
            {
                Log.API("Profile manager starting empty CustomizedProfilesData");
                myCustomizedProfileData = new CustomizedProfilesData();
            }

            // Persistence is NonSerialized, so a loaded object has it false until set here; later
            // saves always target the user-specific file, even when the all-users file was loaded.
            myCustomizedProfileData.Persistence = myDevice.Persistence;
            myCustomizedProfileData.Start();

            return persistenceLevel;
        }

        // Only the types of the stored profile data may be read back from disk
        private sealed class ProfilesDataBinder : SerializationBinder
        {
            /// <summary>
            /// Type.GetType returns null for names it cannot resolve, which matches none of the
            /// allowed types and so throws.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                // The array type covers the array a List stores internally, and int[] covers the
                // network code lists.
                if (type == typeof(CustomizedProfilesData) ||
                    type == typeof(ConnectionProfile) ||
                    type == typeof(ConnectionProfile[]) ||
                    type == typeof(List<ConnectionProfile>) ||
                    type == typeof(int[]))
                {
                    return type;
                }
                throw new SerializationException("Unexpected type in profile data: " + typeName);
            }
        }
    }
}
