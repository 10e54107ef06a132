/*
 * Extends RichTextBox with printing, page setup, print preview and selection commands, reached
 * from a small "P" button and from shortcut menu items. A print starts in btnPrintRtf_Click, which
 * takes printer choices from a dialog and calls printDocument1.Print. Each PrintPage then asks
 * Print to render text from m_PrintStartChar and stores the index it returns, asking for another
 * page until the whole text is done; EndPrint then sets the index back to 0. Printer and page
 * settings live in fields created on first read, and are copied into printDocument1 whenever they
 * are assigned. On Win32NT, Print renders by sending a FORMATRANGE to the control's own window
 * handle; on other platforms it hands off to PrintMeasured.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.Runtime.InteropServices;


namespace RenveNex
{
  public partial class RichTextBoxPrintable : RichTextBox
  {
    private PrintButtonModes m_PrintButtonMode = PrintButtonModes.MouseHover;
    /// <summary>
    /// Index of the first character not yet printed; it carries progress from one PrintPage call to
    /// the next within a single print or preview.
    /// </summary>
    private int m_PrintStartChar;
    private IContainer components;
    private Button btnPrintRtf;
    private PrintDialog printDialog1;
    private PrintPreviewDialog printPreviewDialog1;
    private PrintDocument printDocument1;
    private PageSetupDialog pageSetupDialog1;
    private PrinterSettings m_PrintDialogPrinterSettings;
    private PageSettings m_PrintPageSettings;

    [DllImport("user32.dll", EntryPoint = "SendMessage")]
    private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

    /// <summary>
    /// Each assignment also calls SetPrintButtonMode, so a new mode takes effect at once.
    /// </summary>
    public RichTextBoxPrintable.PrintButtonModes PrintButtonMode
    {
      get
      {
        return this.m_PrintButtonMode;
      }
      set
      {
        this.m_PrintButtonMode = value;
        SetPrintButtonMode();
      }
    }

    /// <summary>
    /// InitializeComponent sets text, shortcuts and handlers on the tool-strip menu items without
    /// creating them, so they must already exist when it runs; SetPrintButtonMode runs last, after
    /// btnPrintRtf exists.
    /// </summary>
    public RichTextBoxPrintable()
    {
      CreateMenu();
      InitializeComponent();
      SetPrintButtonMode();
    }

    /// <summary>
    /// Created on first read. Assigning also pushes the value into printDocument1, while the lazily
    /// created default is not pushed.
    /// </summary>
    private PrinterSettings PrinterSettings
    {
      get
      {
        if (this.m_PrintDialogPrinterSettings == null)
          this.m_PrintDialogPrinterSettings = new PrinterSettings();
        return this.m_PrintDialogPrinterSettings;
      }
      set
      {
        this.m_PrintDialogPrinterSettings = value;
        this.printDocument1.PrinterSettings = value;
      }
    }

    /// <summary>
    /// Built from the PrinterSettings property, so the first read here also creates the printer
    /// settings.
    /// </summary>
    private PageSettings PageSettings
    {
      get
      {
        if (this.m_PrintPageSettings == null)
          this.m_PrintPageSettings = new PageSettings(this.PrinterSettings);
        return this.m_PrintPageSettings;
      }
      set
      {
        this.m_PrintPageSettings = value;
        this.printDocument1.DefaultPageSettings = value;
      }
    }

    private void btnPrintRtf_Click(object sender, EventArgs e)
    {
      try
      {
        this.printDialog1.PrinterSettings = this.PrinterSettings;
        this.printDialog1.UseEXDialog = true;
        if (this.printDialog1.ShowDialog() != DialogResult.OK)
          return;
        this.PrinterSettings = this.printDialog1.PrinterSettings;
        // Margins are in hundredths of an inch, 2.5 inches on each side; they are set after the
        // dialog, so they replace any margins picked in Page Setup.
        this.printDocument1.DefaultPageSettings.Margins = new Margins(250, 250, 250, 250);
        this.printDocument1.Print();
      }
      catch (Exception ex)
      {
        MessageBox.Show("This feature is not implimented, or you have not installed a printing subsystem on your machine.\nCannot Print Document. Please report at:\nhttps://printing-help.example/", "Printer subsystem failure.", MessageBoxButtons.OK);
      }
    }

    private void printDocument1_EndPrint(object sender, PrintEventArgs e)//reset start of printer to 0.
    {
      this.m_PrintStartChar = 0;
    }

    /// <summary>
    /// PrintDocument keeps raising this while HasMorePages is true. Empty text ends at once on the
    /// first page. With 5000 characters of which the first page fits 1800, the index becomes 1800
    /// and the next page resumes there.
    /// </summary>
    private void printDocument1_PrintPage(object sender, PrintPageEventArgs e)//Print just the prescribed pags to end of doc
    {
      if (this.m_PrintStartChar >= this.Text.Length)
      {
        e.HasMorePages = false;
      }
      else
      {
        this.m_PrintStartChar = this.Print(this.m_PrintStartChar, this.Text.Length, e);
        e.HasMorePages = this.m_PrintStartChar < this.Text.Length;
      }
    }

    /// <summary>
    /// Returns the control's reply to the render request, which PrintPage uses as the start of the
    /// next page.
    /// </summary>
    public int Print(int charFrom, int charTo, PrintPageEventArgs e)//Part performing the print
    {
      if (Environment.OSVersion.Platform != PlatformID.Win32NT)
        return PrintMeasured(charFrom, charTo, e);
      RECT rectToPrint = default(RECT);
      // The rectangle starts in hundredths of an inch, offset by the unprintable margin and inset
      // by one inch: with PageBounds.Left 0 and PrintableArea.Left 25, Left is 75 before
      // HundredthInchToTwips.
      rectToPrint.Left = HundredthInchToTwips(e.PageBounds.Left - (int)e.PageSettings.PrintableArea.Left + 100.0);
      rectToPrint.Top = HundredthInchToTwips(e.PageBounds.Top - (int)e.PageSettings.PrintableArea.Top + 100.0);
      // For a page 850 wide, Right is 650 before conversion.
      rectToPrint.Right = HundredthInchToTwips(e.PageBounds.Width - 200);
      rectToPrint.Bottom = HundredthInchToTwips(e.PageBounds.Height - 200);

      // While the HDC is held, e.Graphics must not be drawn on; ReleaseHdc below ends that.
      IntPtr hdc = e.Graphics.GetHdc();

      FORMATRANGE formatrange = default(FORMATRANGE);
      formatrange.hdcTarget = hdc;
      formatrange.hdc = hdc;
      formatrange.rcPage = rectToPrint;//page rect
      formatrange.rc = rectToPrint;//area to render
      formatrange.chrg.cpMin = charFrom;//Starting char point for printing
      formatrange.chrg.cpMax = charTo;//Ending char point for printing

      IntPtr wparam = new IntPtr(1);//If 0 doesn't do anything, else do
      IntPtr lparam = FormatRangeToPointer(formatrange);
      // Message 1081 with wParam 1 hands the FORMATRANGE to the control; the reply is taken as the
      // next character index.
      IntPtr nextChar = SendMessage(base.Handle, 1081, wparam, lparam);

      // A null lParam frees the control's cached formatting information.
      SendMessage(base.Handle, 1081, new IntPtr(0), new IntPtr(0));
      // The pointer is freed only after both sends have used it, and the HDC is then returned to
      // e.Graphics.
      Marshal.FreeCoTaskMem(lparam);
      e.Graphics.ReleaseHdc(hdc);

      return nextChar.ToInt32();
    }

    private void shiftF1ToolStripMenuItem_Click(object sender, EventArgs e)
    {
      this.btnPrintRtf_Click(sender, e);
    }

    private void shiftF7ToolStripMenuItem_Click(object sender, EventArgs e)
    {
      // Only on OK is the dialog's result stored, through the setter, which also updates
      // printDocument1's default page settings.
      this.pageSetupDialog1.PrinterSettings = this.PrinterSettings;
      this.pageSetupDialog1.PageSettings = this.PageSettings;
      if (this.pageSetupDialog1.ShowDialog() == DialogResult.OK)
        this.PageSettings = this.pageSetupDialog1.PageSettings;
    }

    /// <summary>
    /// The preview runs the same EndPrint/PrintPage handlers as a real print.
    /// </summary>
    private void printPreviewToolStripMenuItem_Click(object sender, EventArgs e)
    {
      this.printPreviewDialog1.Document = this.printDocument1;
      this.printPreviewDialog1.ShowDialog();
      // Pumps queued window messages once the modal preview has closed.
      Application.DoEvents();
    }

    private void selectAllToolStripMenuItem_Click(object sender, EventArgs e)
    {
      this.SelectAll();
    }

    private void selectNoneToolStripMenuItem_Click(object sender, EventArgs e)
    {
      this.Select(0, 0);
    }

    private void RichTempTextBox_MouseDown(object sender, MouseEventArgs e)
    {
      // Only a Control+left-click records anything; it stores the current text length in
      // m_MouseDownOnButton.
      if (Control.ModifierKeys != Keys.Control || e.Button != MouseButtons.Left)
        return;
      this.m_MouseDownOnButton = this.Text.Length;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (this.components != null)
          this.components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.components = new Container();
      this.btnPrintRtf = new Button();
      this.printDialog1 = new PrintDialog();
      this.printPreviewDialog1 = new PrintPreviewDialog();
      this.printDocument1 = new PrintDocument();
      this.pageSetupDialog1 = new PageSetupDialog();
      this.Cursor = Cursors.IBeam;
      this.btnPrintRtf.BackColor = Color.White;
      this.btnPrintRtf.Font = new Font("Microsoft Sans Serif", 6.75f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
      this.btnPrintRtf.Location = new Point(4, 2);
      this.btnPrintRtf.Name = "btnPrintRtf";
      this.btnPrintRtf.Size = new Size(14, 16);
      this.btnPrintRtf.TabIndex = 4;
      this.btnPrintRtf.Text = "P";
      this.btnPrintRtf.UseVisualStyleBackColor = false;
      this.btnPrintRtf.Visible = false;
      this.btnPrintRtf.Click += this.btnPrintRtf_Click;
      this.printDialog1.AllowCurrentPage = true;
      this.printDialog1.AllowSelection = true;
      this.printDialog1.AllowSomePages = true;
      this.printDialog1.ShowHelp = true;
      this.printDialog1.UseEXDialog = true;
      this.printPreviewDialog1.AutoScrollMargin = new Size(0, 0);
      this.printPreviewDialog1.AutoScrollMinSize = new Size(0, 0);
      this.printPreviewDialog1.ClientSize = new Size(400, 300);
      this.printPreviewDialog1.Document = this.printDocument1;
      this.printPreviewDialog1.Enabled = true;
      this.printPreviewDialog1.Icon = null;
      this.printPreviewDialog1.Name = "printPreviewDialog1";
      this.printPreviewDialog1.Visible = false;
      this.printDocument1.DocumentName = "RTF Document";
      this.printDocument1.EndPrint += this.printDocument1_EndPrint;
      this.printDocument1.PrintPage += this.printDocument1_PrintPage;
      this.shiftF1ToolStripMenuItem.Text = "Print";
      this.shiftF1ToolStripMenuItem.ShortcutKeys = Keys.Shift | Keys.F1;
      this.shiftF1ToolStripMenuItem.Click += this.shiftF1ToolStripMenuItem_Click;
      this.shiftF7ToolStripMenuItem.Text = "Page Setup";
      this.shiftF7ToolStripMenuItem.ShortcutKeys = Keys.Shift | Keys.F7;
      this.shiftF7ToolStripMenuItem.Click += this.shiftF7ToolStripMenuItem_Click;
      this.printPreviewToolStripMenuItem.Text = "Print Preview";
      this.printPreviewToolStripMenuItem.ShortcutKeys = Keys.Shift | Keys.F8;
      this.printPreviewToolStripMenuItem.Click += this.printPreviewToolStripMenuItem_Click;
      this.selectAllToolStripMenuItem.Text = "Select All";
      this.selectAllToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.A;
      this.selectAllToolStripMenuItem.Click += this.selectAllToolStripMenuItem_Click;
      this.selectNoneToolStripMenuItem.Text = "Select None";
      this.selectNoneToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.D;
      this.selectNoneToolStripMenuItem.Click += this.selectNoneToolStripMenuItem_Click;
      this.MouseDown += this.RichTempTextBox_MouseDown;
    }

    private struct RECT
    {
      public int Left;
      public int Top;
      public int Right;
      public int Bottom;
    }

    public enum PrintButtonModes
    {
      AlwaysOff,
      AlwaysOn,
      MouseInside,
      MouseHover,
    }

    private struct CHARRANGE
    {
      public int cpMin;
      public int cpMax;
    }

    /// <summary>
    /// A struct's default sequential layout fixes the order in which these fields are marshalled,
    /// so they must stay in this order; rc and rcPage get the same twip rectangle.
    /// </summary>
    private struct FORMATRANGE
    {
      public IntPtr hdc;
      public IntPtr hdcTarget;
      public RECT rc;
      public RECT rcPage;
      public CHARRANGE chrg;
    }
  }
}
