/*
 * Shows Windows Forms open-file dialogs filtered to grid image extensions and returns the chosen
 * path or the loaded image. Cancelling gives an empty string from the GetImageFilename overloads
 * and null from LoadBitmap and LoadImage. The overloads taking a settings object or a ref string
 * pre-fill the dialog's file name with a stored value. On success they store the new choice and
 * set the process's current directory to the chosen file's folder, which changes how later
 * relative paths resolve.
 */
using System;
using System.Configuration;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Imaging;
using WW.Cad.IO;

namespace ValtaVel
{
    public class ImageLoader
    {
        public static string GetImageFilename()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            // Text before the bar is the label shown in the dialog; the semicolon-separated
            // patterns after it decide which files are listed.
            dialog.Filter = "FENDETO Grid Images|*.MDL;*.FENDETO;*.MDIF";
            dialog.Title = "Open an FENDETO MDIF or compatible grid image...";
            return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : "";
        }

        public static string GetImageFilename(ApplicationSettingsBase settings, string lastLoadDirectoryID)
        {
            // The saved setting holds the folder of the last chosen file, used to preset the
            // dialog's file name.
            string lastLoadDirectory = (string)settings[lastLoadDirectoryID];

            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "FENDETO Grid Images|*.MDL;*.FENDETO;*.MDIF";
            dialog.Title = "Open an FENDETO MDIF or compatible grid image...";
            if (lastLoadDirectory != "")
                dialog.FileName = lastLoadDirectory;

            if (dialog.ShowDialog() == DialogResult.OK)
                settings[lastLoadDirectoryID] = Environment.CurrentDirectory = System.IO.Path.GetDirectoryName(lastLoadDirectory = dialog.FileName);
            else
                return "";

            return lastLoadDirectory;
        }

        public static string GetImageFilename(ref string lastLoadDirectory)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "FENDETO Grid Images|*.MDL;*.FENDETO;*.MDIF";
            dialog.Title = "Open an FENDETO MDIF or compatible grid image...";
            if (lastLoadDirectory != "")
                dialog.FileName = lastLoadDirectory;

            // On success the ref variable receives the full file path, not a folder; on cancel it
            // is left unchanged.
            if (dialog.ShowDialog() == DialogResult.OK)
                Environment.CurrentDirectory = System.IO.Path.GetDirectoryName(lastLoadDirectory = dialog.FileName);
            else
                return "";

            return lastLoadDirectory;
        }

        /// <summary>
        /// Prompts the user for an MDIF.
        /// </summary>
        public static Bitmap LoadBitmap()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "FENDETO Grid Images|*.MDL;*.FENDETO;*.MDIF";
            dialog.Title = "Open an MDIF...";
            if (dialog.ShowDialog() != DialogResult.OK)
                return null;

            // A Bitmap built from a file path keeps that file open for as long as the Bitmap
            // lives.
            return new Bitmap(dialog.FileName);
        }

        /// <summary>
        /// Prompts the user for an MDIF and returns it as an EditableBitmap.
        /// </summary>
        public static EditableBitmap LoadImage()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "FENDETO Grid Image Files (*.FENDETO, *.MDL, *.MDIF)|*.FENDETO;*.MDL;*.MDIF|All Files (*.*)|*.*";
            dialog.Title = "FENDETO Pelvalia Open Grid Image... (you may need to restart if its in use)";
            if (dialog.ShowDialog() != DialogResult.OK)
                return null;

            return new EditableBitmap(dialog.FileName, PixelFormat.Format32bppArgb);
        }

        /// <summary>
        /// Prompts the user for an MDIF and returns it as an EditableBitmap.
        /// </summary>
        public static EditableBitmap LoadImage(ref string lastLoadDirectory, PixelFormat format = PixelFormat.Format32bppArgb)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "FENDETO Grid Image Files (*.FENDETO, *.MDL, *.MDIF)|*.FENDETO;*.MDL;*.MDIF|All Files (*.*)|*.*";
            dialog.Title = "FENDETO Pelvalia Open Grid Image... (you may need to restart if its in use)";
            if (lastLoadDirectory != "")
                dialog.FileName = lastLoadDirectory;

            if (dialog.ShowDialog() != DialogResult.OK)
                return null;

            // The ref variable gets the full path and the current directory its folder before the
            // image is loaded in the requested pixel format.
            Environment.CurrentDirectory = System.IO.Path.GetDirectoryName(lastLoadDirectory = dialog.FileName);
            return new EditableBitmap(dialog.FileName, format);
        }
    }
}
