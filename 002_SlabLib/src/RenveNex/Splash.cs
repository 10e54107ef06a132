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

        private static System.Threading.Thread splashThread;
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
        { get { return _splashSingleton; } }

        private int flashes;
        private DateTime shownAt;

        #region Public functions

        /// <summary>
        /// Closes the splash on its own thread and waits for that thread to end.
        /// </summary>
        public static void Shutdown()
        {
            if (splashThread == null)
                return;
            for (int i = 0; i < 500 && splashThread.IsAlive && (_splashSingleton == null || !_splashSingleton.IsHandleCreated); i++)
                Thread.Sleep(10);
            Splash splash = _splashSingleton;
            if (splash != null && splash.IsHandleCreated)
            {
                try { splash.Invoke(new MethodInvoker(splash.Close)); }
                catch (ObjectDisposedException) { }
                catch (InvalidOperationException) { }
            }
            splashThread.Join();
            splashThread = null;
        }

        private static void ExecuteStartProgram()
        {
        }

        /// <summary>
        /// Shows the splash on its own UI thread, raising the parent first when there is one.
        /// </summary>
        public static void CreateSplash()
        {
            if (splashThread != null)
                return;
            splashThread = new Thread(parent != null ? new ThreadStart(ThreadProcWithParent) : new ThreadStart(ThreadProc));
            splashThread.IsBackground = true;
            splashThread.SetApartmentState(ApartmentState.STA);
            splashThread.Start();
        }

        Splash()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Thread entry that also raises the parent before the splash runs and sends it back once
        /// the splash's message loop ends.
        /// </summary>
        private static void ThreadProcWithParent()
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
            // The parent belongs to the application's UI thread, so it is raised and lowered there.
            if (parent.IsHandleCreated)
                parent.BeginInvoke(new MethodInvoker(parent.BringToFront));

            // Blocks this thread until the splash closes, so the splash owns its own message loop.
            Application.Run(_splashSingleton);
            if (parent.IsHandleCreated)
                parent.BeginInvoke(new MethodInvoker(parent.SendToBack));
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
            this.Text = strTitle;
            this.ProductBox.Text = strProduct;
            this.versionBox.Text = strVersion;
            this.CopyrightBox.Text = strCopyright;
            this.messageLabel.Text = strMessage;
            this.panel1.Visible = boolShowAdmin || boolShowSS;
            opacityValue = 0;
            opacityStep = 0.1;
            this.Opacity = opacityValue;
            shownAt = DateTime.Now;
            this.flasher.Start();
        }

        /// <summary>
        /// Fades the splash in; then, by the display mode, keeps it, closes it after two seconds or
        /// flashes it (fade out and in) once or five times before closing.
        /// </summary>
        private void Flasher_Tick(object sender, EventArgs e)
        {
            opacityValue = System.Math.Max(0, System.Math.Min(1, opacityValue + opacityStep));
            this.Opacity = opacityValue;
            this.progressBar.Width = (int)(this.ClientSize.Width * System.Math.Min(1, (DateTime.Now - shownAt).TotalSeconds / 2));
            bool flashing = parentShow == ShowMainWindow.FlashOnce || parentShow == ShowMainWindow.Flash5;
            if (opacityValue >= 1 && flashing)
                opacityStep = -opacityStep;
            else if (opacityValue <= 0 && opacityStep < 0)
            {
                flashes++;
                opacityStep = -opacityStep;
                if (parentShow == ShowMainWindow.FlashOnce || flashes >= 5)
                    Close();
            }
            else if (parentShow == ShowMainWindow.DisplayTwoSeconds && (DateTime.Now - shownAt).TotalSeconds >= 2)
                Close();
        }

        private void OnMouseDown(object sender, MouseEventArgs e)
        {

            // Records screen mouse position and the parent's location as the origin for a later
            // drag.
            initialMouseLocation = MousePosition;
            if (parent != null)
                parentOriginalLocation = parent.Location;
        }

        /// <summary>
        /// Dragging the splash drags the parent window with it.
        /// </summary>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (parent == null || e.Button != MouseButtons.Left)
                return;
            Point mouse = MousePosition;
            Point location = new Point(parentOriginalLocation.X + mouse.X - initialMouseLocation.X, parentOriginalLocation.Y + mouse.Y - initialMouseLocation.Y);
            // The parent is moved on its own UI thread.
            if (parent.IsHandleCreated)
                parent.BeginInvoke(new MethodInvoker(() => parent.Location = location));
        }

        private void Form_Closing(object sender, FormClosedEventArgs e)
        {
            // Brings the main window forward once the splash is gone, on the main window's thread.
            if (parent != null && parent.IsHandleCreated)
                parent.BeginInvoke(new MethodInvoker(parent.BringToFront));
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
            this.flasher.Interval = 50;
            this.flasher.Tick += new EventHandler(this.Flasher_Tick);
            this.ProductBox.SetBounds(240, 12, 228, 24);
            this.ProductBox.TextAlign = ContentAlignment.TopRight;
            this.ProductBox.Font = new Font(this.Font.FontFamily, 12, FontStyle.Bold);
            this.image_panel.SetBounds(12, 48, 456, 170);
            this.swLogoWhite.SetBounds(12, 12, 120, 30);
            this.messageLabel.SetBounds(12, 226, 456, 20);
            this.progressBar.SetBounds(0, 250, 0, 4);
            this.progressBar.BackColor = Color.SteelBlue;
            this.panel1.SetBounds(12, 256, 200, 14);
            this.CopyrightBox.SetBounds(12, 272, 300, 16);
            this.versionBox.SetBounds(320, 272, 148, 16);
            this.versionBox.TextAlign = ContentAlignment.TopRight;
            this.BackColor = Color.White;
            this.ForeColor = Color.Black;
            this.ClientSize = new Size(480, 300);
            this.FormBorderStyle = FormBorderStyle.None;
            this.ShowInTaskbar = false;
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
