/*
 * Maps a source encoding to named property values, supplies inventory IDs, and receives each
 * finished bitmap with its ID.
 */
using System.Collections.Generic;
using System.Drawing;


namespace SlabsmithAPI
{
    public interface ISlabPropertyGenerator
    {
        Dictionary<string, object> BuildSlabProperties(string sourceEncoding);
        string GetInventoryID();
        bool ImageFinished(Bitmap image, string inventoryID);
        bool ConfigurationAvailable { get; }
        void Configure();
    }

}
