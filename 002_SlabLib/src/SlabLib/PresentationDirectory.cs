using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Imaging;
using ServiceContracts;

namespace SlabLib
{
    /// <summary>
    /// The database the presentation settings and slabs come from, and the helpers of the
    /// presentation images.
    /// </summary>
    public partial class PresentationDirectory
    {
        private SlabsmithDBDataContext database;

        private static string ViewName(string name, bool includeSchema)
        {
            if (string.IsNullOrEmpty(name) || name == MasterSlabViewSynonym)
                name = "MasterSlabView";
            return includeSchema ? "dbo." + name : name;
        }

        /// <summary>
        /// The stored slab of the view, restored; null when the database does not hold it.
        /// </summary>
        private DatabaseSlab OpenSlab(PresentationSlab slab, string view)
        {
            DatabaseSlab stored = new DatabaseSlab(database, view, slab.UniqueID, slabtributeDefinitions);
            if ((stored.Acknowledgement & AcknowledgementStatus.SlabtributesReadError) == 0 && stored.Restore())
                return stored;
            stored.Dispose();
            return null;
        }

        private string GetPresentationFileName(PresentationSlab slab, PresentationOptions po)
        {
            return System.IO.Path.Combine(GetWorkingFileName(po), slab.UniqueID.ToString("N") + ".png");
        }

        /// <summary>
        /// The slab image (consumed) on a canvas of the options' size: the background colour, the
        /// enhanced image fitted inside the margins with its drop shadow, and the overlay
        /// stretched over all.
        /// </summary>
        private static EditableBitmap Present(EditableBitmap slabImage, PresentationOptions options)
        {
            EditableBitmap canvas = new EditableBitmap(options.Width, options.Height);
            if (options.BackgroundEnabled)
                canvas.Fill(options.CurrentColor);
            if (options.EnhanceEnabled)
                slabImage = Filter.BuildEnhanced(slabImage, options.Sharpness, options.Contrast);

            int room = options.DropShadow ? options.Offset : 0;
            double scale = Math.Min((options.ImageWidth - room) / (double)slabImage.Width, (options.ImageHeight - room) / (double)slabImage.Height);
            int width = Math.Max(1, (int)(slabImage.Width * scale)), height = Math.Max(1, (int)(slabImage.Height * scale));
            EditableBitmap placed = new EditableBitmap(width + room, height + room);
            placed.WithGraphics(g =>
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.DrawImage(slabImage.Image, 0, 0, width, height);
            });
            slabImage.Dispose();
            if (options.DropShadow)
                placed = ShadowCreator.Create(placed, new Point(room, room), options.Blur, options.CurrentColor.A);

            EditableBitmap overlay = options.OverlayEnabled ? options.OverlayImage : null;
            if (options.OverlayEnabled && overlay == null && !string.IsNullOrEmpty(options.Overlay) && System.IO.File.Exists(options.Overlay))
                overlay = new EditableBitmap(options.Overlay);
            canvas.WithGraphics(g =>
            {
                g.DrawImage(placed.Image, options.MarginLeft + (options.ImageWidth - placed.Width) / 2, options.MarginTop + (options.ImageHeight - placed.Height) / 2, placed.Width, placed.Height);
                if (overlay != null)
                    g.DrawImage(overlay.Image, 0, 0, options.Width, options.Height);
            });
            placed.Dispose();
            return canvas;
        }
    }
}
