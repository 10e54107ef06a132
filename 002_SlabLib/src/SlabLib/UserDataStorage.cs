using System;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System.Xml.Serialization;
using ServiceContracts;
namespace SlabLib
{
    /// <summary>
    /// Stores each user's settings and data as named properties, read and written through the
    /// string, stream and typed accessors below.
    /// </summary>
    public class UserDataStorage
    {
        private PelleVio.FileHelper encodingHelper;
        private bool serializedPasswords;
        private string forcedUser;

        /// <summary>
        /// The getter always reports true and the setter discards its value, so callers cannot rely
        /// on this flag to detect missing user data.
        /// </summary>
        public bool UserDataAvailable
        {
            get { return true; }
            private set { }
        }

        public string ForcedUser
        {
            get
            {
                return forcedUser;
            }
            set
            {
                forcedUser = value;
            }
        }

        private ServiceContracts.SlabsmithDBDataContext database;

        /// <summary>
        /// The values belong to forcedUser when given, else to the user of the database
        /// connection. helper's Password, with the user name, keys the encoded values.
        /// </summary>
        public UserDataStorage(ServiceContracts.SlabsmithDBDataContext database, PelleVio.FileHelper helper = null, string forcedUser = null)
        {
            this.database = database;
            this.encodingHelper = helper;
            this.forcedUser = forcedUser;
        }

        /// <summary>
        /// The user the values belong to: the forced one, else the connection's login (with
        /// integrated security the Windows user).
        /// </summary>
        private string GetAutoName()
        {
            if (forcedUser != null)
                return forcedUser;
            System.Data.SqlClient.SqlConnectionStringBuilder connection = new System.Data.SqlClient.SqlConnectionStringBuilder(database.Connection.ConnectionString);
            return connection.IntegratedSecurity ? PelleVio.FileHelper.GetUser(true) : connection.UserID;
        }

        private ServiceContracts.UserData GetUserData(string property)
        {
            string user = GetAutoName();
            return database.GetChangeSet().Inserts.OfType<ServiceContracts.UserData>().FirstOrDefault(d => d.UserName == user && d.Name == property)
                ?? database.UserDatas.FirstOrDefault(d => d.UserName == user && d.Name == property);
        }

        /// <summary>
        /// False when nothing is stored under the property or it does not read as a T;
        /// userDataValue is then null.
        /// </summary>
        public bool GetUserDataValue<T>(string property, out T userDataValue, bool decode = false) where T : class, new ()
        {
                userDataValue = null;
                string text = GetUserDataString(property, decode);
                if (text == null)
                    return false;
                try
                {
                    userDataValue = (T)new XmlSerializer(typeof(T)).Deserialize(new StringReader(text));
                    return true;
                }
                catch (InvalidOperationException)
                {
                    return false;
                }
        }

        /// <summary>
        /// commitChanges defaults to false here but to true for the string and stream setters, so
        /// callers must pass it explicitly when relying on either.
        /// </summary>
        public bool SetUserDataValue<T>(string property, T userDataValue, bool encoded = false, bool commitChanges = false) where T : class, new ()
        {
                StringWriter writer = new StringWriter();
                new XmlSerializer(typeof(T)).Serialize(writer, userDataValue);
                return SetUserDataString(property, writer.ToString(), encoded, commitChanges);
        }

        public string GetUserDataString(string property, bool decode = false)
        {
            ServiceContracts.UserData data = GetUserData(property);
            if (data == null || data.Data == null)
                return null;
            return decode ? Encoding.UTF8.GetString(Code(Convert.FromBase64String(data.Data), false)) : data.Data;
        }

        public MemoryStream GetUserDataStream(string property, bool decode = false)
        {
            ServiceContracts.UserData data = GetUserData(property);
            if (data == null || data.Data == null)
                return null;
            byte[] bytes = Convert.FromBase64String(data.Data);
            return new MemoryStream(decode ? Code(bytes, false) : bytes);
        }

        /// <summary>
        /// The stream's bytes are stored as Base64 text.
        /// </summary>
        public bool SetUserDataStream(string property, MemoryStream value, bool encode = false, bool commitChanges = true)
        {
                byte[] bytes = value.ToArray();
                return Store(property, Convert.ToBase64String(encode ? Code(bytes, true) : bytes), commitChanges);
        }

        public bool SetUserDataString(string property, string value, bool encode = false, bool commitChanges = true)
        {
                return Store(property, encode ? Convert.ToBase64String(Code(Encoding.UTF8.GetBytes(value), true)) : value, commitChanges);
        }

        /// <summary>
        /// Sets the user's row of the property, adding it when missing; false when the database
        /// refused the change.
        /// </summary>
        bool Store(string property, string text, bool commitChanges)
        {
            ServiceContracts.UserData data = GetUserData(property);
            if (data == null)
            {
                data = new ServiceContracts.UserData { UserDataID = Guid.NewGuid(), UserName = GetAutoName(), Name = property };
                database.UserDatas.InsertOnSubmit(data);
            }
            data.Data = text;
            try
            {
                if (commitChanges)
                    database.SubmitChanges();
                return true;
            }
            catch (SqlException)
            {
                return false;
            }
        }

        /// <summary>
        /// AES with a key from the helper's password and the user name; the random IV leads the
        /// encoded bytes.
        /// </summary>
        byte[] Code(byte[] input, bool encode)
        {
            using (Aes aes = Aes.Create())
            using (SHA256 sha = SHA256.Create())
            {
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes((encodingHelper == null ? "" : encodingHelper.Password) + "\n" + GetAutoName()));
                if (!encode)
                {
                    aes.IV = input.Take(16).ToArray();
                    return aes.CreateDecryptor().TransformFinalBlock(input, 16, input.Length - 16);
                }
                byte[] output = aes.CreateEncryptor().TransformFinalBlock(input, 0, input.Length);
                return aes.IV.Concat(output).ToArray();
            }
        }
    }
}
