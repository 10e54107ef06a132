using System;
using System.Runtime.InteropServices;

namespace SlabsmithAPI
{
    // defines an interface for outside classes to interact with a SlabModel instance.

    [Guid("8082D01B-0241-4F8F-874A-F2DBB78D8A5B"), ComVisible(true)]
    public interface IDatabaseUtilities
    {
        // Creates a named connection to a SlabModel instance
        // return: connection name.
        string RegisterConnection(string server, string catalog, string attachedFile, string username, string password, string slabDataDir, string dataDirUsername, string dataDirPassword);
        /// <summary>
        /// Overload that takes all connection details as one string; it also returns the connection
        /// name.
        /// </summary>
        string RegisterConnection(string connectionInfo);

        // Check if the connection is registered.
        bool ConnectionExists(string connectionName);

        // Ends the service.
        void Shutdown();

        /// <summary>
        /// Each operation below takes the connection name returned by RegisterConnection.
        /// </summary>
        bool BuildRemnants(string connectionName, Guid jobItemID, Guid slabID);

        bool DestroyRemnants(string connectionName, string view, Guid slabID);

        bool UpdatePresentation(string connectionName, Guid slabID);
                
        
        bool ImportSlab(string connectionName, string slabFile);
        


        bool ExportSlab(string connectionName, Guid slabID, string propertyView, string slabFile);
        

        bool PrintLabel(string connectionName, Guid slabID);

        bool UpdateMetrics(string connectionName, Guid jobItemID);
          

        /// <summary>
        /// The interface fixes neither the length nor the layout of region.
        /// </summary>
        Guid DefineRemnant(string connectionName, Guid slabID, float[] region);
    }

}
