using System;
using System.Drawing.Imaging;
using Imaging;

using ValtaVel;

using WW.Math;

namespace ValtaVel
{
    public abstract partial class GenericLargeTexture : IDisposable
    {
        //declarations
        public event ProgressUpdatedHandler OnProgressUpdated; //used to handle uploading multi-block rendering progress
        /// <summary>
        /// Only when this is true does Dispose release sourceBitmap. Load sets it to true only for
        /// the bitmap it reads from a file.
        /// </summary>
        protected bool ownsSourceBitmap;                       //True-owns the bitmap and will dispose the bitmap... False-doesn't own bitmap and will not dispose

        protected EditableBitmap sourceBitmap;                 //image that is loaded and is the source of the textures... IT IS NOT ROTATED OR MODIFIED
        protected float texelSize;                             //Pixel size of all texels

        protected int xCount;                                  //X texture count
        protected int yCount;                                  //Y texture count
        protected int textureSize;

        protected int progressValue;

        //Properties
        public float TexelSize { get { return texelSize; } }
        public EditableBitmap SourceBitmap { get { return sourceBitmap; } }
        public int ProgressValue { 
            get { 
                return progressValue; 
            } 
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot leave a null delegate. Every assignment raises the event, even when
            // the value is unchanged.
            set {
                progressValue = value;
                ProgressUpdatedHandler handler = OnProgressUpdated;
                if (handler != null) handler.Invoke(value);
            } 
        }

        //Methods
        protected int GetTextureIndex(int x, int y) { return (y * xCount) + x; }
        public int TextureCount { get { return xCount * yCount; } }

        public void Load(string imageSource, float imagePixelSize) { Load(new EditableBitmap(imageSource), imagePixelSize); ownsSourceBitmap = true; }
        /// <summary>
        /// Ownership is cleared after Dispose(true), so releasing the previous state disposes the
        /// outgoing source bitmap only when this class made it; the texture is live again after.
        /// </summary>
        public void Load(EditableBitmap imageSource, float imagePixelSize) {
            //unload
            Dispose(true);
            ownsSourceBitmap = false;
            disposed = false;
            texelSize = imagePixelSize;
            sourceBitmap = imageSource;
            CreateTexture(sourceBitmap); //create textures
        }
        /// <summary>
        /// Load calls this after sourceBitmap and texelSize are set. The base version does nothing.
        /// </summary>
        protected virtual void CreateTexture(EditableBitmap target) { }

        public virtual void ModifyTexture(EditableBitmap target) { }

        // Pubically-visible Finalizable Objects

        // Do not make this method virtual.
        // A derived class should not be allowed
        // to override this method.
        public void Dispose()
        {
            // Call Dispose(bool disposing) to do cleanup
            // with a disposing indication of true
            Dispose(true);
            // Add this object to the list of objects
            // that do not require finalization
            GC.SuppressFinalize(this);
        }

        bool disposed = false;
        public bool Disposed { get { return disposed; } }

        protected virtual void Dispose(bool disposing)
        {
            // After the first call, later calls return here and do nothing.
            if (this.disposed) return;
            // if this object is being disposed, not finalized
            if (disposing)
            {
                //release all source textures      
                if (ownsSourceBitmap) sourceBitmap.Dispose();
            }
            //mark as unmanaged memory being released
            this.disposed = true;
        }
    }
}
