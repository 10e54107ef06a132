using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace RenveNex
{
  /// <summary>
  /// The context menu, the print button's modes and the page measuring helpers.
  /// </summary>
  public partial class RichTextBoxPrintable
  {
    private int m_MouseDownOnButton;
    private ContextMenuStrip contextMenuStrip1;
    private ToolStripMenuItem shiftF1ToolStripMenuItem;
    private ToolStripMenuItem shiftF7ToolStripMenuItem;
    private ToolStripMenuItem printPreviewToolStripMenuItem;
    private ToolStripMenuItem selectAllToolStripMenuItem;
    private ToolStripMenuItem selectNoneToolStripMenuItem;

    /// <summary>
    /// Creates the menu items and the context menu before InitializeComponent sets them up.
    /// </summary>
    private void CreateMenu()
    {
      this.shiftF1ToolStripMenuItem = new ToolStripMenuItem();
      this.shiftF7ToolStripMenuItem = new ToolStripMenuItem();
      this.printPreviewToolStripMenuItem = new ToolStripMenuItem();
      this.selectAllToolStripMenuItem = new ToolStripMenuItem();
      this.selectNoneToolStripMenuItem = new ToolStripMenuItem();
      this.contextMenuStrip1 = new ContextMenuStrip();
      this.contextMenuStrip1.Items.AddRange(new ToolStripItem[] { shiftF1ToolStripMenuItem, shiftF7ToolStripMenuItem, printPreviewToolStripMenuItem, selectAllToolStripMenuItem, selectNoneToolStripMenuItem });
      this.ContextMenuStrip = this.contextMenuStrip1;
      this.MouseEnter += (s, e) => { if (this.m_PrintButtonMode == PrintButtonModes.MouseInside) this.btnPrintRtf.Visible = true; };
      this.MouseHover += (s, e) => { if (this.m_PrintButtonMode == PrintButtonModes.MouseHover) this.btnPrintRtf.Visible = true; };
      this.MouseLeave += (s, e) =>
      {
        if (this.m_PrintButtonMode >= PrintButtonModes.MouseInside && !this.btnPrintRtf.Bounds.Contains(this.PointToClient(Control.MousePosition)))
          this.btnPrintRtf.Visible = false;
      };
    }

    /// <summary>
    /// Shows the print button always, never, or when the mouse is inside or hovers.
    /// </summary>
    private void SetPrintButtonMode()
    {
      if (!this.Controls.Contains(this.btnPrintRtf))
        this.Controls.Add(this.btnPrintRtf);
      this.btnPrintRtf.Visible = this.m_PrintButtonMode == PrintButtonModes.AlwaysOn;
    }

    private static int HundredthInchToTwips(double n)
    {
      return (int)(n * 14.4);
    }

    /// <summary>
    /// The range copied to unmanaged memory; the caller frees it.
    /// </summary>
    private IntPtr FormatRangeToPointer(FORMATRANGE formatRange)
    {
      IntPtr pointer = Marshal.AllocCoTaskMem(Marshal.SizeOf(formatRange));
      Marshal.StructureToPtr(formatRange, pointer, false);
      return pointer;
    }

    /// <summary>
    /// Where the rich edit window cannot format for a printer (Mono): draws as much of the plain
    /// text as fits in the page margins and returns the index of the first character left over.
    /// </summary>
    private int PrintMeasured(int charFrom, int charTo, PrintPageEventArgs e)
    {
      string text = this.Text.Substring(charFrom, charTo - charFrom);
      RectangleF area = e.MarginBounds;
      using (StringFormat format = new StringFormat(StringFormat.GenericTypographic))
      {
        format.Trimming = StringTrimming.Word;
        format.FormatFlags |= StringFormatFlags.LineLimit;
        int chars, lines;
        e.Graphics.MeasureString(text, this.Font, area.Size, format, out chars, out lines);
        if (chars <= 0)
          return charTo;
        e.Graphics.DrawString(text.Substring(0, chars), this.Font, Brushes.Black, area, format);
        return charFrom + chars;
      }
    }
  }
}
