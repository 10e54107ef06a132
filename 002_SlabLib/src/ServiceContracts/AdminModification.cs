namespace ServiceContracts
{
    using System;
    using System.Data.Linq;
    using System.Runtime.CompilerServices;
    using System.Xml.Serialization;

    /// <summary>
    /// [Serializable] and the [XmlAttribute] properties let one record be written out as a single
    /// XML element. XmlSerializer needs the public parameterless constructor below.
    /// </summary>
    [Serializable]
    public class AdminModification
    {
        private DateTime _LastModified;
        private string _UserName;
        private string _ComputerName;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AdminModification()
        {
        }

        /// <summary>
        /// Reads the modification record for the database behind db.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static AdminModification GetLastModification(GallevanDBDataContext db)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetMacAddress(GallevanDBDataContext db)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Serialize()
        {
            return null;
        }

        /// <summary>
        /// Written as an XML attribute, so it must stay a simple value and never a nested element.
        /// </summary>
        [XmlAttribute]
        public DateTime LastModified
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return default(DateTime);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
            }
        }

        [XmlAttribute]
        public string UserName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return null;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
            }
        }

        [XmlAttribute]
        public string ComputerName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return null;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
            }
        }
    }
}
