/*
 * Collects pages for output, either ready bitmaps or RenderHandler callbacks that draw a page on
 * demand, and sends them to image files or a printer. Bitmaps always come first and callbacks
 * follow in the order added, both in SavePagesTo's file numbering and in the sequence
 * PrintDocument_PrintPage walks with _pageCounter. PrintPages sets up a PrintDocument whose
 * PrintPage event draws one page per call. The setup dialog stores the chosen printer in
 * PrinterSettings for later use. This object owns the bitmaps, and DestroyPages or Dispose
 * releases them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing.Printing;
using Imaging;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace ZENTAREN
{
    public class HardcopyBase : IDisposable
    {
        protected List<EditableBitmap> pages;
        protected String JPGDirectory;
        protected List<RenderHandler> singlePageHandlers;

        /// <summary>
        /// Receives the width and height of the page being produced and a Graphics to draw on.
        /// </summary>
        public delegate void RenderHandler(int width, int height, Graphics graphics);

        int _pageCounter = 0;
        PrintDocument pd = null;
        bool _borderless = false;
        bool disposed = false;
        PrinterSettings _printerSettings;
        PageSettings _pageSettings;

        public void AddPage(EditableBitmap page)
        {
            if (pages == null)
                pages = new List<EditableBitmap>();
            pages.Add(page);
        }
        public void AddPage(RenderHandler singlePageHandler)
        {
            if (singlePageHandlers == null)
                singlePageHandlers = new List<RenderHandler>();
            singlePageHandlers.Add(singlePageHandler);
        }
        /// <summary>
        /// Returns null for a negative or too large index, or when no bitmap has been added. Only
        /// bitmap pages count here, never callbacks.
        /// </summary>
        public EditableBitmap GetPage(int index)
        {
            if (pages != null && index >= 0 && index < pages.Count)
                return pages[index];
            else
                return null;
        }
        public bool Borderless
        {
            get
            {
                return _borderless;
            }
            set
            {
                _borderless = value;
            }
        }
        /// <summary>
        /// Disposes bitmaps from last to first, then empties both lists so pages can be added
        /// again. Callbacks are simply dropped.
        /// </summary>
        protected void DestroyPages()
        {
            if (pages != null)
            {
                int i = pages.Count;
                while (--i >= 0)
                    pages[i].Dispose();
                pages.Clear();
            }
            if (singlePageHandlers != null)
            {
                singlePageHandlers.Clear();
            }
        }

        /// <summary>
        /// Each page goes to a name built from the target: "C:\out\scan.jpg" yields
        /// "C:\out\scanp0.jpg", then "scanp1.jpg", and so on. pageTargets is replaced by a new list
        /// holding every name written, in order.
        /// </summary>
        protected void SavePagesTo(String target, ref List<String> pageTargets)
        {
            pageTargets = new List<string>();
            for (int i = 0; pages != null && i < pages.Count; i++)
            {
                string pageTarget = String.Format("{0}p{1}{2}", 
                    System.IO.Path.GetDirectoryName(target) + '\\' + System.IO.Path.GetFileNameWithoutExtension(target),
                    i, System.IO.Path.GetExtension(target));
                pages[i].Save(pageTarget);
                pageTargets.Add(pageTarget);
            }
            // Callback pages are rendered onto a white bitmap the size of
            // PrinterSettings.DefaultPageSettings.Bounds, so PrinterSettings must be set first.
            // Their numbers continue after the bitmaps, so with 2 bitmaps the first callback
            // becomes p2.
            for (int i = 0; singlePageHandlers != null && i < singlePageHandlers.Count; i++)
            {
                EditableBitmap bmp = new EditableBitmap(PrinterSettings.DefaultPageSettings.Bounds.Width, PrinterSettings.DefaultPageSettings.Bounds.Height);
                bmp.WithGraphics(g =>
                {
                    g.Clear(Color.White);
                    singlePageHandlers[i](PrinterSettings.DefaultPageSettings.Bounds.Width, PrinterSettings.DefaultPageSettings.Bounds.Height, g);
                });
                string pageTarget = String.Format("{0}p{1}{2}", 
                    System.IO.Path.GetDirectoryName(target) + '\\' + System.IO.Path.GetFileNameWithoutExtension(target),
                    (pages == null ? 0 : pages.Count) + i, System.IO.Path.GetExtension(target));
                bmp.Save(pageTarget);
                pageTargets.Add(pageTarget);
            }
        }
        public void SavePages()
        {
            SavePages(JPGDirectory + "/0_json.jpg");
        }
        /// <summary>
        /// Nothing is written if the dialog is cancelled, and the list of written names is
        /// discarded.
        /// </summary>
        public void SavePages(String defaultRootName)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.OverwritePrompt = true;
            sfd.InitialDirectory = JPGDirectory;
            sfd.Filter = "picture (.jpg, .jpeg)|*.jpg;*.jpeg|compressed image (.png)|*.png|Tagged Image Format (.TIF)|*.tif|Windows Bitmap (.bmp)|*.bmp";
            sfd.SupportMultiDottedExtensions = true;
            sfd.FileName = defaultRootName;
            sfd.Title = "Choose Page Name";
            DialogResult result = sfd.ShowDialog();
            if (result == DialogResult.OK)
            {
                List<String> pageTargets = null;
                SavePagesTo(sfd.FileName, ref pageTargets);
            }
        }
        /// <summary>
        /// Gets or Sets the PrinterSettings that PrintPages should use.
        /// </summary>
        public PrinterSettings PrinterSettings
        {
            get { return _printerSettings; }
            set { _printerSettings = value; }
        }
        /// <summary>
        /// Gets or Sets the PageSettings.
        /// </summary>
        public PageSettings PageSettings
        {
            get { return (_pageSettings); }
            set { _pageSettings = value; }
        }
        /// <summary>
        /// Returns false when no pages are queued. With preview, the pages are shown and the result
        /// is true whatever the user does. Otherwise the setup dialog runs first, and printing
        /// happens only on OK, which is also the return value. _pageCounter is reset here so each
        /// run starts at page 0.
        /// </summary>
        public bool PrintPages(bool withPreview)
        {
            if ((singlePageHandlers == null || singlePageHandlers.Count == 0) && (pages == null || pages.Count == 0))
                return false;
            bool result = true;
            pd = new PrintDocument();
            pd.PrintPage += new PrintPageEventHandler(PrintDocument_PrintPage);
            pd.PrinterSettings = _printerSettings;
            pd.OriginAtMargins = true;
            _pageCounter = 0;
            if (withPreview)
            {
                PrintPreviewDialog ppd = new PrintPreviewDialog();
                ppd.Document = pd;
                ppd.ShowDialog();
            }
            else
            {
                result = SetupPrinter() == DialogResult.OK;
                if (result)
                    pd.Print();
            }
            return result;
        }
        public DialogResult SetupPrinter()
        {
            return ShowPrintSetupDialog();
        }
        /// <summary>
        /// Called once per printed page. With 2 bitmaps and 3 callbacks, counters 0 and 1 draw the
        /// bitmaps, counters 2 to 4 call callbacks 0 to 2, and after counter 5 HasMorePages becomes
        /// false. In borderless mode a bitmap is stretched over the whole page; otherwise it is
        /// drawn at its own size at the page's top left. Callbacks get the same arguments either
        /// way.
        /// </summary>
        void PrintDocument_PrintPage(object sender, PrintPageEventArgs ev)
        {
            int bitmapPages = pages == null ? 0 : pages.Count;
            if (pages != null && _pageCounter < pages.Count)
            {
                Image page = pages[_pageCounter];
                if (!_borderless)
                    ev.Graphics.DrawImage(page, new Point(ev.PageBounds.Left, ev.PageBounds.Top));
                else
                    ev.Graphics.DrawImage(page, ev.PageBounds);
            }
            else if (singlePageHandlers != null && _pageCounter - bitmapPages < singlePageHandlers.Count)
            {
                if (!_borderless)
                    singlePageHandlers[_pageCounter - bitmapPages](
                        ev.PageBounds.Width,
                        ev.PageBounds.Height,
                        ev.Graphics);
                else
                    singlePageHandlers[_pageCounter - bitmapPages](ev.PageBounds.Width, ev.PageBounds.Height, ev.Graphics);
            }
            _pageCounter++;
            ev.HasMorePages = (pages != null && _pageCounter < pages.Count) ||
                (singlePageHandlers != null && _pageCounter - bitmapPages < singlePageHandlers.Count);
        }
        /// <summary>
        /// The chosen settings are copied back to the field, and to any existing PrintDocument,
        /// even when the dialog is cancelled.
        /// </summary>
        DialogResult ShowPrintSetupDialog()
        {
            DialogResult result;
            PrintDialog dlg = new PrintDialog();
            dlg.PrintToFile = true;
            dlg.UseEXDialog = true;
            dlg.PrinterSettings = _printerSettings;
            dlg.ShowNetwork = true;
            dlg.ShowHelp = true;
            dlg.PrinterSettings = PrinterSettings;
            result = dlg.ShowDialog();
            if (pd != null)
                pd.PrinterSettings = dlg.PrinterSettings;
            _printerSettings = dlg.PrinterSettings;
            return (result);
        }

        public bool Disposed
        {
            get
            {
                return (disposed);
            }
        }
        public void Dispose()
        {
            Dispose(true);
        }
        /// <summary>
        /// Only the first call disposes the bitmaps; later calls just set the flag again. Disposed
        /// bitmaps stay in the list.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (!disposed)
            {
                // Dispose all managed and unmanaged resources. 
                if (pages != null)
                {
                    for (int i = 0; i < pages.Count; i++)
                        pages[i].Dispose();
                }

                if (disposing)
                {
                    GC.SuppressFinalize(this);
                }
            }
            disposed = true;
        }
    }
}
