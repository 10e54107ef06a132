/*
 * Holds an image together with a target file path. Saving writes the image to a free numbered
 * ".png" path beside the target and then moves that file onto the target. SaveImage returns false
 * until Image has been set. Disposing deletes the file at the target path. File errors are logged
 * and turned into a false result rather than thrown.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

using PelleVio;
using System.Drawing.Drawing2D;
using System.Diagnostics;

namespace Imaging
{
    public class SplitSaveImage : IDisposable
    {
        public SplitSaveImage(string location, FileHelper fileHelper = null)
        {
            // A new FileHelper is made when none is passed in.
            this.fileHelper = fileHelper == null ? new FileHelper() : fileHelper;
            this.location = location;
            this.isImageSet = false;
        }

        /// <summary>
        /// If !ok then preserve src image, else complete process of setting
        /// </summary>
        /// <returns></returns>
        private bool tryToEstablishFilesystemVersion()
        {   
#pragma warning disable 168
            try
            {
                string tempPath, newSaveLoc;
                GetNextFreeID(out tempPath, out newSaveLoc);

                // Writing to a side path first means an existing target is removed only after the
                // new image has been written.
                Image.Save(tempPath);
                // File.Move throws when the destination exists, so the old target is deleted
                // first.
                if (File.Exists(newSaveLoc)) File.Delete(newSaveLoc);
                File.Move(tempPath, newSaveLoc);
            }
            catch (Exception e)
            {
                Debug.Print("***ERROR: Couldn't Save Image. " + location);
                Logger.LogException(e);
                return false;
            }      
#pragma warning restore 168
            return true;
        }

        string location;
        bool isImageSet;

        EditableBitmap image;
        public EditableBitmap Image
        {
            get
            {
                return image;
            }
            set
            {
                image = value;
                // Any assignment, even null, marks the image as set.
                isImageSet = true;
            }
        }

        public bool DeleteSavedImage()
        {
#pragma warning disable 168
            try
            {
                // A null location, or one with no file, counts as success.
                if (location != null && File.Exists(location)) File.Delete(location);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                return false;
            }
#pragma warning restore 168

            return true;
        }

        protected FileHelper fileHelper;

        public bool SaveImage()
        {
            if (!isImageSet) return false;
            return tryToEstablishFilesystemVersion();
        }

        private void GetNextFreeID(out string tempPath, out string newSaveLoc)
        {
            int curID = 0;
            newSaveLoc = location;
            // Post-increment tries suffix 0 first. For location "a.bmp" the candidates are
            // "a.bmp.0.png", then "a.bmp.1.png", and so on, until the helper accepts one.
            // newSaveLoc is always location itself.
            tempPath = location + "." + curID++ + ".png";
            while (!fileHelper.FileProbablyCanBeCreatedAtLocation(tempPath))
            {
                tempPath = location + "." + curID++ + ".png";
            }
        }

        public bool Disposed { get { return disposed; } }
        protected bool disposed = false;
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Only the first call does any work, and it deletes the saved file whatever the value of
        /// disposing.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly")]
        protected void Dispose(bool disposing)
        {
            if (disposed) return; // don't dispose more than once

            // always get rid of unmanaged memory            
            DeleteSavedImage();

            disposed = true;
        }
    }
}
