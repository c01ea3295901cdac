/*
 * Keeps the user-defined profiles and the manual-override flag. When Persistence is set, each
 * change writes the whole object with BinaryFormatter to the user-specific file. Adding replaces a
 * profile by name and inserts at the front, while modifying and deleting match by ID. Lookups
 * return the stored instances, except GetProfile, which returns a copy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace F3507gAPI
{
    [System.Serializable]
    internal class CustomizedProfilesData
    {
        /// <summary>
        /// NonSerialized, so it reads back as false and the loader must set it after deserializing.
        /// </summary>
        [System.NonSerialized]
        private bool myPersistence;
        private bool myProfileManualOverride;
        private List<ConnectionProfile> myProfileList;

        internal bool Persistence
        {
            get { return this.myPersistence; }
            set { this.myPersistence = value; }
        }

        internal bool ProfileManualOverride
        {
            get { return this.myProfileManualOverride; }
            // Each change is written to disk at once through MakePersistent.
            set 
            { 
                this.myProfileManualOverride = value;
                this.MakePersistent();
            }
        }

        internal int ProfileCount
        {
            get { return myProfileList.Count; }
        }

        internal List<ConnectionProfile> ProfileList
        {
            get { return this.myProfileList; }
        }

        public CustomizedProfilesData()
        {
            myProfileList = new List<ConnectionProfile>();
        }

        internal void Start()
        {
        }

        internal ConnectionProfile GetProfile(int index)
        {
            if (index < myProfileList.Count)
            {
                // A copy, so callers can change it without altering the stored profile.
                return new ConnectionProfile(myProfileList[index]);
            }
            return null;
        }

        internal ConnectionProfile GetProfileByID(int id)
        {
            foreach (ConnectionProfile connProfile in myProfileList)
            {
                if (connProfile.ID == id)
                {
                    return connProfile;
                }
            }
            return null;
        }

        internal ConnectionProfile GetProfileByName(string name)
        {
            foreach (ConnectionProfile connProfile in myProfileList)
            {
                // String.Equals compares ordinally and case-sensitively, so "Home" and "home" are
                // different profiles.
                if (connProfile.Name.Equals(name))
                {
                    return connProfile;
                }
            }
            return null;
        }

        internal void AddProfile(ConnectionProfile profile)
        {
            // cannot have two entries with same name, if name exists, remove it and add new
            ConnectionProfile existingProfile = null;
            foreach (ConnectionProfile connProfile in this.myProfileList)
            {
                if (connProfile.Name.Equals(profile.Name))
                {
                    existingProfile = connProfile;
                    break;
                }
            }

            // remove the old one with same name
            if (existingProfile != null)
            {
                this.myProfileList.Remove(existingProfile);
            }

            // insert the new (pos 0, order doesn't really matter)
            this.myProfileList.Insert(0, profile);

            MakePersistent();
        }

        internal void ModifyProfile(ConnectionProfile profile)
        {
            foreach (ConnectionProfile connProfile in this.myProfileList)
            {
                if (connProfile.ID == profile.ID)
                {
                    // Returning right after changing the list is required, since continuing the
                    // foreach over a modified list throws InvalidOperationException. An ID that is
                    // not found leaves the list unchanged and nothing is written.
                    myProfileList.Remove(connProfile);
                    myProfileList.Insert(0, profile);
                    MakePersistent();
                    return;
                }
            }
        }

        internal void DeleteProfile(int id)
        {
            ConnectionProfile deleteProfile = null;
            for (int i = 0; i < this.myProfileList.Count; i++)
            {
                deleteProfile = this.myProfileList[i];
                // Only the first profile with this ID is removed.
                if (deleteProfile.ID == id)
                {
                    myProfileList.Remove(deleteProfile);
                    MakePersistent();
                    return;
                }
            }
        }

        internal static string GetProfilesDataFilePath(bool isUserSpecific)
        {
            string path = ConnectionProfileManager.GetFilePath(isUserSpecific);
            return path + "\\CustomizedProfilesData.bin";
        }

        internal void MakePersistent()
        {
            if (this.myPersistence)
            {
                IFormatter formatter = new BinaryFormatter();
                try
                {
                    // Always writes the user-specific path, and FileMode.Create replaces the old
                    // file; write failures are swallowed, so the in-memory change stands either
                    // way.
                    Stream stream = new FileStream(GetProfilesDataFilePath(true), FileMode.Create, FileAccess.Write, FileShare.None);
                    formatter.Serialize(stream, this);
                    stream.Close();
                }
                catch (SystemException)
                {
                }
            }
        }

        /// <summary>
        /// Deletes both the user-specific and the all-users file, so the next load starts with an
        /// empty list.
        /// </summary>
        internal static void RemovePersistence()
        {
            string path = GetProfilesDataFilePath(true);
            if (File.Exists(path))
            {
                File.Delete(path);
            }

            path = GetProfilesDataFilePath(false);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
    }
}
