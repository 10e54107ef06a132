using System;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using System.ComponentModel;

namespace RenveNex
{
    /// <summary>
    /// Splash form shown on its own UI thread; all content comes from static settings that must be
    /// set before the thread starts.
    /// </summary>
    public class Splash : Form
    {
        private static Splash _splashSingleton;
        private double opacityValue;
        private double opacityStep;

        private static System.Threading.Thread thread1;
        /// <summary>
        /// Chooses the display mode; DisplayForever makes the splash topmost, every other mode
        /// leaves it non-topmost.
        /// </summary>
        public static ShowMainWindow parentShow;
        /// <summary>
        /// Main window the splash works against; OnMouseDown, LowerWindow and the FormClosed
        /// handler all dereference it, so it must be set before the splash is shown.
        /// </summary>
        public static System.Windows.Forms.Form parent;

        private Point initialMouseLocation;
        private Point parentOriginalLocation;

        public enum ShowMainWindow
        {
            MinimizeRestore, //hide/unhide splash
            FlashOnce, //flash once then close
            DisplayTwoSeconds,
            DisplayForever,
            Flash5//flash 5 times then close
        }

        private static string strTitle = "";
        private static string strMessage;
        private static bool boolShowAdmin;
        private static bool boolShowSS;
        private static string strVersion;
        private static string strCopyright;
        private static string strProduct;

        private IContainer components;
        private Label CopyrightBox;
        private Label ProductBox;
        private Panel panel1;
        private Panel image_panel;
        private System.Windows.Forms.Timer flasher;
        private Panel swLogoWhite;
        private Label versionBox;
        private Panel progressBar;
        private Label messageLabel;

        public static Splash SplashSingleton
        { get; private set; }

        #region Public functions

        public static void Shutdown()
        {
        }

        private static void ExecuteStartProgram()
        {
        }

        public static void CreateSplash()
        {
        }

        Splash()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Thread entry that also raises the parent before the splash runs and sends it back once
        /// the splash's message loop ends.
        /// </summary>
        private static void ThreadProcCurve()
        {

            _splashSingleton = new Splash();
            _splashSingleton.Name = "Splash";
            if (parentShow == ShowMainWindow.DisplayForever)
            {
                _splashSingleton.TopMost = true;
            }
            else
            {
                _splashSingleton.TopMost = false;
            }
            _splashSingleton.StartPosition = FormStartPosition.CenterScreen;
            parent.BringToFront();

            // Blocks this thread until the splash closes, so the splash owns its own message loop.
            Application.Run(_splashSingleton);
            // Runs on the splash thread, not the parent's UI thread.
            parent.SendToBack();
        }

        private static void ThreadProc()
        {
            _splashSingleton = new Splash();
            _splashSingleton.Name = "Splash";
            if (parentShow == ShowMainWindow.DisplayForever)
            {
                _splashSingleton.TopMost = true;
            }
            else
            {
                _splashSingleton.TopMost = false;
            }
            _splashSingleton.StartPosition = FormStartPosition.CenterScreen;

            Application.Run(_splashSingleton);
        }

        /// <summary>
        /// Lowers the splashscreen, putting it at the bottom of the stack
        /// </summary>
        public static void LowerWindow()
        {
            // Nothing to do when no splash has been created or it has already been disposed.
            if (_splashSingleton != null)
            {
                // The splash and parent live on different threads, so these cross-thread calls can
                // throw; any failure is swallowed.
                try
                {
                    // Reactivate the main window.
                    _splashSingleton.Activate();
                    parent.Activate();
                    _splashSingleton.SuspendLayout();
                    // Setting TopMost on and then off pulls the window out of the topmost band,
                    // leaving it as an ordinary window below the activated parent.
                    _splashSingleton.TopMost = true;
                    _splashSingleton.TopMost = false;
                    _splashSingleton.ResumeLayout();
                }
                catch { }
            }
        }
        #endregion
        #region Properties to fill-in splashscreen
        /// <summary>
        /// Displays the "Title" at the top of the splashscreen
        /// </summary>
        public static string Title
        {
            set { strTitle = value; }
        }
        /// <summary>
        /// Displays a "SplashMessage" at the bottom of the splashscreen
        /// </summary>
        public static string SplashMessage
        {
            set { strMessage = value; }
        }

        /// <summary>
        /// Turns on and off the "Administrator" text at the botton left of the splashscreen
        /// </summary>
        public static bool AdminTextVisibility
        {
            set { boolShowAdmin = value; }
        }

        /// <summary>
        /// Turns on and off the "Small Scale..." text at the botton left of the splashscreen
        /// </summary>
        public static bool SsTextVisibility
        {
            set { boolShowSS = value; }
        }

        /// <summary>
        /// Displays the "Version" on the botton right of the splashscreen
        /// </summary>
        public static string Version
        {
            set { strVersion = value; }
        }

        /// <summary>
        /// Displays a "Copyright" string on the bottom left of the splashscreen
        /// </summary>
        public static string Copyright
        {
            set { strCopyright = value; }
        }

        /// <summary>
        /// Displays a "Product" on the top right of the splashscreen
        /// </summary>
        public static string Product
        {
            set { strProduct = value; }
        }
        #endregion

        private void Form_Load(object sender, EventArgs e)
        {
        }

        private void Flasher_Tick(object sender, EventArgs e)
        {
        }

        private void OnMouseDown(object sender, MouseEventArgs e)
        {

            // Records screen mouse position and the parent's location as the origin for a later
            // drag.
            initialMouseLocation = MousePosition;
            parentOriginalLocation = parent.Location;
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
        }

        private void Form_Closing(object sender, FormClosedEventArgs e)
        {
            // Brings the main window forward once the splash is gone.
            parent.BringToFront();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                    // Clears the static singleton so LowerWindow stops using a disposed form; this
                    // only happens when components exists.
                    _splashSingleton = null;
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.CopyrightBox = new Label();
            this.ProductBox = new Label();
            this.panel1 = new Panel();
            this.image_panel = new Panel();
            this.flasher = new System.Windows.Forms.Timer(this.components);
            this.swLogoWhite = new Panel();
            this.versionBox = new Label();
            this.progressBar = new Panel();
            this.messageLabel = new Label();
            this.SuspendLayout();
            this.flasher.Tick += new EventHandler(this.Flasher_Tick);
            this.Controls.Add(this.CopyrightBox);
            this.Controls.Add(this.ProductBox);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.image_panel);
            this.Controls.Add(this.swLogoWhite);
            this.Controls.Add(this.versionBox);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.messageLabel);
            this.Load += new EventHandler(this.Form_Load);
            this.MouseDown += new MouseEventHandler(this.OnMouseDown);
            this.MouseMove += new MouseEventHandler(this.OnMouseMove);
            this.FormClosed += new FormClosedEventHandler(this.Form_Closing);
            this.ResumeLayout(false);
        }
    }
}
