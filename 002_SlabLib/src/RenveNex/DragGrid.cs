using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

namespace RenveNex
{
	/// <summary>
	/// A cool hack that allows you to drag and drop rows in a DataGridView control...
	/// </summary>
	public class DragGrid : System.Windows.Forms.DataGridView
	{
		//holds the row to be dragged
		Rectangle dragRowRect = Rectangle.Empty;
		/// <summary>
		/// -1 means no row; HitTest returns -1 when the point is not over a row.
		/// </summary>
		int beginDragRowIdx = -1;
		int endDragRowIdx = -1;
		/// <summary>
		/// Last client Y seen during a drag; -1 means no insert line is shown.
		/// </summary>
		int lastY = -1;
		int lastRowIdx;
        DataGridViewColumn dragColumn;
		/// <summary>
		/// Cell values of the dragged row, copied so they can be re-added after the old row is
		/// removed.
		/// </summary>
		object [] dragRow = null;
		
        //the IContainer...
		private System.ComponentModel.IContainer components;

		public DragGrid()
		{
			//the box for edit text in a cell - hide it and use
			//the grid's row highlighting instead.
			this.EditMode = DataGridViewEditMode.EditProgrammatically;
			this.AllowDrop = true;
		}

        /// <summary>
        /// Column headers sort only through OnColumnHeaderMouseClick below, so automatic sorting is
        /// turned off for every column as it is added.
        /// </summary>
        protected override void OnColumnAdded(DataGridViewColumnEventArgs e)
        {
            base.OnColumnAdded(e);
            // We need to set every column we add to NotSortable so no extraneous sortglyphs will
            // be drawn on the headers. We will want one and just one sort glyph when we want one
            // this will be accomplished in OnColumnHeaderMouseClick (below)
            e.Column.SortMode = DataGridViewColumnSortMode.NotSortable;
        }

        protected override void OnColumnHeaderMouseClick(DataGridViewCellMouseEventArgs e)
        {
            base.OnColumnHeaderMouseClick(e);
            // Sorts ascending when the header already shows descending, otherwise descending, so
            // repeated clicks toggle the order.
            Sort(Columns[e.ColumnIndex], SortOrder.Descending == Columns[e.ColumnIndex].HeaderCell.SortGlyphDirection ?
                ListSortDirection.Ascending : ListSortDirection.Descending);
        }

        protected override void OnRowHeaderMouseClick(DataGridViewCellMouseEventArgs e)
        {
            base.OnRowHeaderMouseClick(e);

            // Holding Alt skips moving the current cell; header hits with a negative index are
            // ignored.
            if (MultiSelect && ModifierKeys != Keys.Alt && e.ColumnIndex >= 0 && e.RowIndex >= 0)
            {
                CurrentCell = this[e.ColumnIndex, e.RowIndex];
            }
        }

        protected override void OnCellMouseClick(DataGridViewCellMouseEventArgs e)
        {
            base.OnCellMouseClick(e);

            if (MultiSelect && ModifierKeys != Keys.Alt && e.RowIndex >=0 && e.ColumnIndex >= 0)
            {
                CurrentCell = this[e.ColumnIndex, e.RowIndex];
            }
        }

		protected override void OnMouseDown(MouseEventArgs e)
		{
            base.OnMouseDown(e);
			//Get the index of the item the mouse is below.
			beginDragRowIdx = HitTest(e.X, e.Y).RowIndex;
			
			// A press off any row clears the rectangle, so no drag can start from it.
			if(beginDragRowIdx != -1)
			{
				//remember the point where the mouse down occurred. 
				//The DragSize indicates the size that the mouse can move 
				//before a drag event should be started.                
				Size dragSize = SystemInformation.DragSize;
				
				//Create a rectangle using the DragSize, with the mouse position being
				//at the center of the rectangle.
				dragRowRect = new Rectangle(
                    new Point(e.X - dragSize.Width / 2, e.Y - dragSize.Height / 2), 
                    dragSize);
			}
			else
				//Reset the rectangle if the mouse is not over an item in the ListBox.
				dragRowRect = Rectangle.Empty;
		}

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if((e.Button & MouseButtons.Left) == MouseButtons.Left)
			{
                // Keeps the current cell on the pressed row on every left-button move, when a row
                // was pressed.
                if (beginDragRowIdx != -1)
                    CurrentCell = this[0, beginDragRowIdx];
				// If the mouse moves outside the rectangle, start the drag.
				if (dragRowRect != Rectangle.Empty && 
					!dragRowRect.Contains(e.X, e.Y))
				{
					//Set dragRow to the row which is being dragged
                    DataGridViewRow dgvRow = Rows[beginDragRowIdx];
                    // Buffer size equals the row's cell count, so the copy loop below fills it
                    // exactly.
                    dragRow = new object[dgvRow.Cells.Count];

                    // copy each cell manually
                    int i = 0;
                    foreach (DataGridViewCell cell in dgvRow.Cells)
                    {
                        dragRow[i] = cell.Value;
                        i++;
                    }
					
					// Blocks until the drop ends; OnDragDrop runs inside this call.
					DoDragDrop(dragRow, DragDropEffects.Move);
					
					//Reset endDragRowIdx, since we are starting a new dragdrop
					endDragRowIdx = -1;

					//Force a paint if required (so that the image of a previous
					//drag operation is cleared properly.
					if (lastY != -1)
						PaintInsertPoint();
				}
			}
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);

            // Only object arrays, the format this grid starts drags with, are accepted; anything
            // else is refused.
            if (e.Data.GetDataPresent(typeof(object[])))
            {
                e.Effect = DragDropEffects.Move;
                System.Drawing.Point p = PointToClient(new Point(e.X, e.Y));

                //Get the index of the item the mouse is currently over.
                endDragRowIdx = HitTest(p.X, p.Y).RowIndex;

                //If the mouse position has not changed, do not bother painting the
                //drag arrow.
                if (lastY != p.Y)
                {
                    // Repaints only when the Y position changes, to keep repaints down while the
                    // mouse rests.
                    lastY = p.Y;
                    PaintInsertPoint();
                }
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            base.OnDragDrop(drgevent);
            //Convert the mouse location into a point that references the DragSource.
            System.Drawing.Point p = PointToClient(new Point(drgevent.X, drgevent.Y));

            //Get the index of the item the mouse is currently over.
            endDragRowIdx = HitTest(p.X, p.Y).RowIndex;

            //Get the object being dropped
            object dragObject = drgevent.Data.GetData(typeof(object[]));

            // A drop off the rows or on the last row appends a copy and removes the original; the
            // original index is still correct because the new row goes after it.
            if (endDragRowIdx == -1 || endDragRowIdx == (Rows.Count -1))
            {
                Rows.Add(dragObject as object[]);
                Rows.RemoveAt(beginDragRowIdx);
            }
            else if (endDragRowIdx != beginDragRowIdx)
            {
                //If the item is being moved DOWN in the order, remove the old copy first, so the
                //rows below it move up by one.
                if (beginDragRowIdx < endDragRowIdx)
                    Rows.RemoveAt(beginDragRowIdx);

                // Worked example: moving row 2 down to row 5 inserts at 4; moving row 5 up to 2
                // inserts at 2 and the original shifts to 6.
                Rows.Insert(
                    //If the beginDrag and endDrag are the same, ignore the request.
                    //If beginDrag is < than endDrag then lower the endDrag by one
                    //because of how Insert works (which is a Remove then an Insert)
                    (endDragRowIdx == beginDragRowIdx) ? endDragRowIdx :
                        ((beginDragRowIdx < endDragRowIdx) ? endDragRowIdx-1 : endDragRowIdx),
                    //insert the object
                    dragObject as object[]);
				
                //If the item is moved up, the old copy got pushed down one: remove it there.
                if (beginDragRowIdx > endDragRowIdx )
                    Rows.RemoveAt(beginDragRowIdx + 1);
            }

            //clear the row tracker
            endDragRowIdx = -1;

            //Call PaintInsertPoint to clear the drop insert position.
            lastY = -1;
            // lastY is reset first so the next drag repaints.
            PaintInsertPoint();
        }

        protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
        {
            // A new brush is made on every cell paint and not disposed.
            Brush selectionBrush = new SolidBrush(DefaultCellStyle.SelectionBackColor);

            base.OnCellPainting(e);

            //If the current row index equals the lastIndex of the drag/drop,
            //draw the drop insert point(line between the rows)
            if (e.RowIndex == endDragRowIdx && endDragRowIdx != -1)
            {
                // The cell is painted first, so that the line drawn over it stays.
                e.Paint(e.ClipBounds, DataGridViewPaintParts.All);
                e.Handled = true;
                // Draws a 2-pixel line along the top edge of each cell in the target row to mark
                // the insert position.
                e.Graphics.FillRectangle(selectionBrush,
                    new Rectangle(e.CellBounds.Left, e.CellBounds.Top,
                        e.CellBounds.Width-1, 2));
            }
        }

        protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Invalidating the whole grid raises cell painting again, where the insert line is drawn
		/// or cleared.
		/// </summary>
		private void PaintInsertPoint()
		{
			//Force a grid paint event so that the Cell's Paint event
			//will be raised.  This event is where the current drop
			//insert point is drawn.
			Invalidate();
		}
	}
}
