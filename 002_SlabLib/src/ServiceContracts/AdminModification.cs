/*
 * Records who last changed the administrative data, when, and from which machine, and stores that
 * record as XML in a table property. The internal constructor fills it from the current time, the
 * database login and a local network address. Serialize turns it into an XML string, and
 * GetLastModification reads the stored string back, returning null when none is stored. The three
 * values are written as XML attributes.
 */
namespace ServiceContracts
{
    using System;
    using System.Data.Linq;
    using System.IO;
    using System.Linq;
    using System.Net.NetworkInformation;
    using System.Runtime.CompilerServices;
    using System.Xml.Serialization;

    [Serializable]
    public class AdminModification
    {
        private DateTime _LastModified;
        private string _UserName;
        private string _ComputerName;

        /// <summary>
        /// Where the record is kept: a property of the System table.
        /// </summary>
        internal const string PropertyTable = "System";
        internal const string PropertyName = "LastAdminModification";

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to build the object when
        /// deserializing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AdminModification()
        {
        }

        /// <summary>
        /// A modification made now, by the login of db, from this machine.
        /// </summary>
        internal AdminModification(GallevanDBDataContext db)
        {
            // Local time, not UTC, is stored.
            _LastModified = DateTime.Now;
            // SUSER_NAME() gives the login name of this connection as the server sees it.
            _UserName = db.ExecuteQuery<string>("SELECT SUSER_NAME()").Single();
            _ComputerName = GetMacAddress(db);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static AdminModification GetLastModification(GallevanDBDataContext db)
        {
            string record = db.GetTableProperty(PropertyTable, PropertyName);
            // A missing or empty stored value gives null rather than a deserialization error.
            if (string.IsNullOrEmpty(record))
                return null;
            using (StringReader reader = new StringReader(record))
                return (AdminModification)new XmlSerializer(typeof(AdminModification)).Deserialize(reader);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetMacAddress(GallevanDBDataContext db)
        {
            // Picks the first interface that is up, is not loopback and has a non-empty physical
            // address; if none qualifies, the machine name is used instead.
            NetworkInterface nic = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .FirstOrDefault(n => n.GetPhysicalAddress().GetAddressBytes().Length > 0);
            // PhysicalAddress.ToString writes the bytes as hex digits without separators.
            return nic == null ? Environment.MachineName : nic.GetPhysicalAddress().ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Serialize()
        {
            using (StringWriter writer = new StringWriter())
            {
                // AdminMutex compares records by this string, so two records match only when every
                // attribute serializes identically.
                new XmlSerializer(typeof(AdminModification)).Serialize(writer, this);
                return writer.ToString();
            }
        }

        [XmlAttribute]
        public DateTime LastModified
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _LastModified;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _LastModified = value;
            }
        }

        [XmlAttribute]
        public string UserName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _UserName;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _UserName = value;
            }
        }

        [XmlAttribute]
        public string ComputerName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _ComputerName;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _ComputerName = value;
            }
        }
    }
}
