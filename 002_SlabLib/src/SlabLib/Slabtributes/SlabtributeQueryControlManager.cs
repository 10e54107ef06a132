using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace SlabLib.Slabtributes
{
	/// <summary>
	/// Holds one query control per slab attribute, keeps their order and enabled state, and raises
	/// OnSlabtributeChanged when the filter changes.
	/// </summary>
	public class SlabtributeQueryControlManager : UserControl
	{
		public delegate void OnFilterChangedHandler(List<SlabtributeQuery> attributes);

		private OnFilterChangedHandler onFilterChanged;

		private int maxLabelWidth;

		private bool _visibilityCheck;

		private SlabtributeQueryControl _lastHoverItem;

		private SlabtributeQueryControl _startDragItem;

		private bool _globalLockout;

		private List<SlabtributeQueryControl> _queryControls;

		private IContainer components;

		private FlowLayoutPanel flowLayoutPanel1;

		private int _insertIndex;

		/// <summary>
		/// Subscribers receive the full list of attribute queries each time the filter changes.
		/// </summary>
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
		private void OnSlabtributeChanged_Click()
        {
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public SlabtributeQueryControlManager()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public SlabtributeQueryControlManager(List<SlabtributeDef> defs, bool visibilityCheck)
		{
		}

		/// <summary>
		/// badQueries receives the queries that could not be applied, and is null when this
		/// returns.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetQueries(List<SlabtributeQuery> queries, out List<SlabtributeQuery> badQueries)
		{
			badQueries = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void _setUpControls(List<SlabtributeDef> defs)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void flowLayoutPanel1_Paint(object sender, PaintEventArgs e)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void _addControl_MouseMove(SlabtributeQueryControl sender, Point pt)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void _addControl_MouseDown(SlabtributeQueryControl sender, Point pt)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void _addControl_LabelClick(SlabtributeQueryControl sender, Point pt)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private SlabtributeQueryControl _bin_add_control(bool visibilityCheck, ref int index, SlabtributeDef def)
		{
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetQueryControls(List<SlabtributeDef> defs, bool visibilityCheck)
		{
		}

		public int MaxLabelWidth
		{
			get
			{
				return this.maxLabelWidth;
			}
			// The new width is pushed to every existing control so labels stay aligned.
			// _queryControls must already be set, or this loop throws.
			set
			{
				this.maxLabelWidth = value;
				foreach (SlabtributeQueryControl _queryControl in this._queryControls)
				{
					_queryControl.LabelViewWidth = this.maxLabelWidth;
				}
			}
		}

		/// <summary>
		/// Width needed to show the widest control in full, never less than 100.
		/// </summary>
		public int OverallWidth
		{
			get
			{
				int num = 100;
				foreach (SlabtributeQueryControl _queryControl in this._queryControls)
				{
					// Each candidate is control width plus the shared label width plus a 10-pixel
					// margin. For example, a control requesting 150 with labels of 80 needs 240.
					num = Math.Max(_queryControl.BestControlSizeRequested + this.MaxLabelWidth + 10, num);
				}
				return num;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void _vc_BinSlabCategories(List<SlabtributeQueryControl> controls)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetIdealWidth()
		{
		}

		/// <summary>
		/// Reads the whole filter back as queries; the overload below looks up one attribute by its
		/// ID.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<SlabtributeQuery> GetQuery()
		{
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public SlabtributeQuery GetQuery(string singleID)
		{
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<SlabtributeDef> GetEnabledQueries()
		{
			return null;
		}

		/// <summary>
		/// disabledList names the attributes that are placed in order but not enabled.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetQueryOrder(List<SlabtributeDef> queryList, List<SlabtributeDef> disabledList)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetEnabledQueries(List<SlabtributeDef> enableList)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Reset()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Clear()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ClearControls()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Dispose(bool disposing)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeComponent()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void _queryControl_Changed(SlabtributeQueryControl control)
		{
		}
	}
}
