/*
 * A Windows Forms control that stacks one filter control per slabtribute definition in a scrolling
 * flow panel and reports the enabled, non-trivial filters through OnSlabtributeChanged.
 * SetQueries, Reset and Clear change many filters under _globalLockout, so one notification
 * follows instead of one per filter. _queryControls holds the order both shown and reported; label
 * drags reorder it, and each change to it needs ShowQueryControls to refill the panel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace SlabLib.Slabtributes
{
	public class SlabtributeQueryControlManager : UserControl
	{
		public delegate void OnFilterChangedHandler(List<SlabtributeQuery> attributes);

		private OnFilterChangedHandler onFilterChanged;

		private int maxLabelWidth;

		/// <summary>
		/// Stored by SetQueryControls for SetUpControls, which skips internal-only definitions when
		/// it is true.
		/// </summary>
		private bool _visibilityCheck;

		/// <summary>
		/// Control the pointer was last over during a drag; the drop line is drawn above it.
		/// </summary>
		private SlabtributeQueryControl _lastHoverItem;

		/// <summary>
		/// Control whose label was pressed; null when no drag is in progress.
		/// </summary>
		private SlabtributeQueryControl _startDragItem;

		/// <summary>
		/// True while a batch update runs, so QueryControl_Changed stays silent and the batch
		/// raises a single change at its end.
		/// </summary>
		private bool _globalLockout;

		/// <summary>
		/// Display order and reporting order; the panel is refilled from it by ShowQueryControls.
		/// </summary>
		private List<SlabtributeQueryControl> _queryControls;

		private IContainer components;

		private FlowLayoutPanel flowLayoutPanel1;

		private int _insertIndex;

		public event OnFilterChangedHandler OnSlabtributeChanged
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			add
			{
				this.onFilterChanged += value;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			remove
			{
				this.onFilterChanged -= value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RaiseFilterChanged()
        {
			if (this.onFilterChanged != null)
				this.onFilterChanged(this.GetQuery());
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public SlabtributeQueryControlManager()
		{
			this._queryControls = new List<SlabtributeQueryControl>();
			this.InitializeComponent();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public SlabtributeQueryControlManager(List<SlabtributeDef> defs, bool visibilityCheck) : this()
		{
			this.SetQueryControls(defs, visibilityCheck);
		}

		/// <summary>
		/// Shows the queries, several on one slabtribute combined; badQueries receives those
		/// with no filter of their slabtribute and kind.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetQueries(List<SlabtributeQuery> queries, out List<SlabtributeQuery> badQueries)
		{
			badQueries = new List<SlabtributeQuery>();
			this._globalLockout = true;
			// Every filter is reset first, so one not named in queries is left as after Reset.
			foreach (SlabtributeQueryControl control in this._queryControls)
				control.Reset();
			// Controls that already took a query in this call; a later query with the same name is
			// merged into the control's current query instead of replacing it.
			HashSet<SlabtributeQueryControl> alreadySet = new HashSet<SlabtributeQueryControl>();
			foreach (SlabtributeQuery query in queries)
			{
				SlabtributeQueryControl control = this._queryControls.FirstOrDefault(c => c.Definition.Name == query.Name);
				SlabtributeQuery combined = control != null && alreadySet.Contains(control) ? new SlabtributeQuery(control.Query) : null;
				// For A1 then A2 on one name, A1 is set directly; A2 is combined into a new query
				// built from the control's and that is set. A false result or a missing control
				// sends the query to badQueries.
				bool applied = control != null && (combined == null ? control.SetQuery(query) : combined.Combine(query) && control.SetQuery(combined));
				if (applied)
					alreadySet.Add(control);
				else
					badQueries.Add(query);
			}
			this._globalLockout = false;
			this.RaiseFilterChanged();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetUpControls(List<SlabtributeDef> defs)
		{
			// Advanced by AddQueryControl only for controls it adds, so filters keep the order of
			// defs.
			int index = 0;
			foreach (SlabtributeDef def in defs)
				this.AddQueryControl(this._visibilityCheck, ref index, def);
			this.ShowQueryControls(this._queryControls);
			this.SetIdealWidth();
		}

		/// <summary>
		/// While a label is dragged, a line shows where it lands.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void flowLayoutPanel1_Paint(object sender, PaintEventArgs e)
		{
			if (this._startDragItem == null || this._lastHoverItem == null || this._lastHoverItem == this._startDragItem)
				return;
			int y = this._lastHoverItem.Top - 1;
			e.Graphics.DrawLine(SystemPens.Highlight, 0, y, this.flowLayoutPanel1.Width, y);
		}

		/// <summary>
		/// Dragging a label with the left button marks the filter it is over as the place to
		/// move to.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void QueryControl_LabelMouseMove(SlabtributeQueryControl sender, Point pt)
		{
			// Moves count only during a drag started on a label and while the left button is held.
			if (this._startDragItem == null || (Control.MouseButtons & MouseButtons.Left) == 0)
				return;
			// Going through screen coordinates maps the sender's point onto the panel, where
			// Bounds are measured.
			Point inPanel = this.flowLayoutPanel1.PointToClient(sender.PointToScreen(pt));
			// Only controls with QueryEnabled can be drop targets.
			SlabtributeQueryControl over = this._queryControls.FirstOrDefault(c => c.QueryEnabled && c.Bounds.Contains(inPanel));
			if (over != null && over != this._lastHoverItem)
			{
				this._lastHoverItem = over;
				this._insertIndex = this._queryControls.IndexOf(over);
				this.flowLayoutPanel1.Invalidate();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void QueryControl_LabelMouseDown(SlabtributeQueryControl sender, Point pt)
		{
			// The pressed control starts as its own target, so a press and release without moving
			// leaves the order as it is.
			this._startDragItem = sender;
			this._lastHoverItem = sender;
			this._insertIndex = this._queryControls.IndexOf(sender);
		}

		/// <summary>
		/// Releasing a dragged label moves its filter to the marked place.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void QueryControl_LabelClick(SlabtributeQueryControl sender, Point pt)
		{
			// Drag state is cleared before the checks so the next press starts fresh.
			SlabtributeQueryControl moved = this._startDragItem;
			this._startDragItem = null;
			this._lastHoverItem = null;
			if (moved == null || this._queryControls.IndexOf(moved) == this._insertIndex)
				return;
			this._queryControls.Remove(moved);
			// Moving up, e.g. C over A in [A, B, C]: _insertIndex is 0, removing C gives [A, B],
			// inserting gives [C, A, B].
			this._queryControls.Insert(this._insertIndex, moved);
			this.ShowQueryControls(this._queryControls);
		}

		/// <summary>
		/// Adds the filter of a definition at index; with visibilityCheck an internal-only
		/// definition gets none (null).
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private SlabtributeQueryControl AddQueryControl(bool visibilityCheck, ref int index, SlabtributeDef def)
		{
			if (visibilityCheck && def.OimInternal)
				return null;
			SlabtributeQueryControl control = new SlabtributeQueryControl(def);
			control.LabelMouseMove += this.QueryControl_LabelMouseMove;
			control.LabelMouseDown += this.QueryControl_LabelMouseDown;
			control.LabelClick += this.QueryControl_LabelClick;
			control.Changed += this.QueryControl_Changed;
			this._queryControls.Insert(index++, control);
			return control;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetQueryControls(List<SlabtributeDef> defs, bool visibilityCheck)
		{
			// Old filters are disposed before new ones are built; _visibilityCheck must be stored
			// before SetUpControls reads it.
			this.ClearControls();
			this._visibilityCheck = visibilityCheck;
			this.SetUpControls(defs);
		}

		public int MaxLabelWidth
		{
			get
			{
				return this.maxLabelWidth;
			}
			set
			{
				this.maxLabelWidth = value;
				foreach (SlabtributeQueryControl control in this._queryControls)
				{
					control.LabelViewWidth = this.maxLabelWidth;
				}
			}
		}

		public int OverallWidth
		{
			get
			{
				// At least 100; each control needs its best size plus the label width plus 10,
				// e.g. 150 + 80 + 10 = 240.
				int width = 100;
				foreach (SlabtributeQueryControl control in this._queryControls)
				{
					width = Math.Max(control.BestControlSizeRequested + this.MaxLabelWidth + 10, width);
				}
				return width;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ShowQueryControls(List<SlabtributeQueryControl> controls)
		{
			this.flowLayoutPanel1.SuspendLayout();
			this.flowLayoutPanel1.Controls.Clear();
			this.flowLayoutPanel1.Controls.AddRange(controls.ToArray());
			this.flowLayoutPanel1.ResumeLayout();
		}

		/// <summary>
		/// Labels as wide as the widest one, every filter as wide as the widest needs.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetIdealWidth()
		{
			// DefaultIfEmpty(0) keeps Max from throwing with no controls; the label width is set
			// first because OverallWidth reads it.
			this.MaxLabelWidth = this._queryControls.Select(c => c.LabelWidthRequested).DefaultIfEmpty(0).Max();
			foreach (SlabtributeQueryControl control in this._queryControls)
				control.Width = this.OverallWidth;
			// The vertical scroll bar's width is added so it fits beside the widest control.
			this.Width = this.OverallWidth + SystemInformation.VerticalScrollBarWidth;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<SlabtributeQuery> GetQuery()
		{
			// Enabled filters whose query does not match everything, in display order, each as a
			// new SlabtributeQuery built from the control's.
			return (from c in this._queryControls
					where c.QueryEnabled && !c.Query.AllMatch()
					select new SlabtributeQuery(c.Query)).ToList();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public SlabtributeQuery GetQuery(string singleID)
		{
			// Null when no control has that name; unlike GetQuery() it ignores QueryEnabled and
			// AllMatch.
			SlabtributeQueryControl control = this._queryControls.FirstOrDefault(c => c.Definition.Name == singleID);
			return control == null ? null : new SlabtributeQuery(control.Query);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<SlabtributeDef> GetEnabledQueries()
		{
			return (from c in this._queryControls where c.QueryEnabled select c.Definition).ToList();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetQueryOrder(List<SlabtributeDef> queryList, List<SlabtributeDef> disabledList)
		{
			List<SlabtributeQueryControl> ordered = new List<SlabtributeQueryControl>();
			// Enabled definitions first, then disabled ones; unknown names and repeats are
			// skipped, and a name in both lists keeps its queryList place but is disabled.
			foreach (SlabtributeDef def in queryList.Concat(disabledList))
			{
				SlabtributeQueryControl control = this._queryControls.FirstOrDefault(c => c.Definition.Name == def.Name);
				if (control != null && !ordered.Contains(control))
				{
					control.QueryEnabled = !disabledList.Any(d => d.Name == def.Name);
					ordered.Add(control);
				}
			}
			// Controls named in neither list follow in their old order with QueryEnabled left as
			// it was.
			this._queryControls = ordered.Concat(this._queryControls.Except(ordered)).ToList();
			this.ShowQueryControls(this._queryControls);
			this.RaiseFilterChanged();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetEnabledQueries(List<SlabtributeDef> enableList)
		{
			foreach (SlabtributeQueryControl control in this._queryControls)
				control.QueryEnabled = enableList.Any(d => d.Name == control.Definition.Name);
			this.RaiseFilterChanged();
		}

		/// <summary>
		/// Every filter shown again, matching everything.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Reset()
		{
			this._globalLockout = true;
			foreach (SlabtributeQueryControl control in this._queryControls)
			{
				control.Reset();
				control.QueryEnabled = true;
			}
			this._globalLockout = false;
			this.RaiseFilterChanged();
		}

		/// <summary>
		/// Every filter emptied; which are shown stays.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Clear()
		{
			this._globalLockout = true;
			foreach (SlabtributeQueryControl control in this._queryControls)
				control.Reset();
			this._globalLockout = false;
			this.RaiseFilterChanged();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ClearControls()
		{
			this.flowLayoutPanel1.Controls.Clear();
			foreach (SlabtributeQueryControl control in this._queryControls)
				control.Dispose();
			this._queryControls.Clear();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
				this.components.Dispose();
			base.Dispose(disposing);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeComponent()
		{
			this.flowLayoutPanel1 = new FlowLayoutPanel();
			this.SuspendLayout();
			this.flowLayoutPanel1.AutoScroll = true;
			this.flowLayoutPanel1.Dock = DockStyle.Fill;
			this.flowLayoutPanel1.FlowDirection = FlowDirection.TopDown;
			this.flowLayoutPanel1.WrapContents = false;
			this.flowLayoutPanel1.Name = "flowLayoutPanel1";
			this.flowLayoutPanel1.Paint += this.flowLayoutPanel1_Paint;
			this.Controls.Add(this.flowLayoutPanel1);
			this.Name = "SlabtributeQueryControlManager";
			this.Size = new Size(300, 400);
			this.ResumeLayout(false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void QueryControl_Changed(SlabtributeQueryControl control)
		{
			// A single control's change is reported only outside batch updates.
			if (!this._globalLockout)
				this.RaiseFilterChanged();
		}
	}
}
