using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace SlabLib.Slabtributes
{
	/// <summary>
	/// The filter of one slabtribute in the filter builder: its name as a label, then the inputs
	/// its kind takes (a text or choice, a number range, a date range, a three-state box for a
	/// boolean, "A,B,C,D" for an L). It holds the query last set or entered.
	/// </summary>
	public class SlabtributeQueryControl : UserControl
	{
		public delegate void PointHandler(SlabtributeQueryControl sender, Point pt);
		public delegate void ChangedHandler(SlabtributeQueryControl control);

		/// <summary>
		/// The pointer moved over the label, was pressed on it, or clicked it.
		/// </summary>
		public event PointHandler LabelMouseMove;
		public event PointHandler LabelMouseDown;
		public event PointHandler LabelClick;
		/// <summary>
		/// The user changed the filter.
		/// </summary>
		public event ChangedHandler Changed;

		readonly Label label = new Label { AutoSize = false, TextAlign = ContentAlignment.MiddleLeft };
		readonly Control[] inputs;
		SlabtributeQuery query;
		bool setting;
		bool queryEnabled = true;

		public SlabtributeQueryControl(SlabtributeDef def)
		{
			Definition = def;
			Height = 24;
			label.Text = def.DisplayName ?? def.Name;
			label.Height = Height;
			label.MouseMove += (s, e) => LabelMouseMove?.Invoke(this, e.Location);
			label.MouseDown += (s, e) => LabelMouseDown?.Invoke(this, e.Location);
			label.MouseUp += (s, e) => LabelClick?.Invoke(this, e.Location);
			Controls.Add(label);
			query = new SlabtributeQuery(def);
			switch (query.Type)
			{
				case SlabtributeQuery.QueryType.Numeric:
					inputs = new Control[] { new TextBox(), new TextBox() };
					break;
				case SlabtributeQuery.QueryType.Date:
					inputs = new Control[] { new DateTimePicker { ShowCheckBox = true, Checked = false, Format = DateTimePickerFormat.Short }, new DateTimePicker { ShowCheckBox = true, Checked = false, Format = DateTimePickerFormat.Short } };
					break;
				case SlabtributeQuery.QueryType.Boolean:
					inputs = new Control[] { new CheckBox { ThreeState = true, CheckState = CheckState.Indeterminate } };
					break;
				case SlabtributeQuery.QueryType.L:
					inputs = new Control[] { new TextBox() };
					break;
				default:
					ComboBox box = new ComboBox();
					box.Items.AddRange(def.Choices.Select(c => (object)c.Choice).ToArray());
					inputs = new Control[] { box };
					break;
			}
			foreach (Control input in inputs)
			{
				input.Width = query.Type == SlabtributeQuery.QueryType.Text ? 150 : query.Type == SlabtributeQuery.QueryType.Date ? 110 : 75;
				input.TextChanged += Input_Changed;
				if (input is CheckBox)
					((CheckBox)input).CheckStateChanged += Input_Changed;
				if (input is DateTimePicker)
					((DateTimePicker)input).ValueChanged += Input_Changed;
				Controls.Add(input);
			}
			LabelViewWidth = label.PreferredWidth;
		}

		public SlabtributeDef Definition { get; private set; }

		/// <summary>
		/// Whether the filter is shown and applied.
		/// </summary>
		public bool QueryEnabled
		{
			get { return queryEnabled; }
			set { queryEnabled = value; Visible = value; }
		}

		/// <summary>
		/// The width of the label; the inputs follow it.
		/// </summary>
		public int LabelViewWidth
		{
			get { return label.Width; }
			set
			{
				label.Width = value;
				int x = value + 2;
				foreach (Control input in inputs)
				{
					input.Location = new Point(x, 0);
					x += input.Width + 2;
				}
			}
		}

		public int LabelWidthRequested
		{
			get { return label.PreferredWidth; }
		}

		/// <summary>
		/// The width the inputs need.
		/// </summary>
		public int BestControlSizeRequested
		{
			get { return inputs.Sum(i => i.Width + 2); }
		}

		public SlabtributeQuery Query
		{
			get { return query; }
		}

		/// <summary>
		/// Shows a query on this slabtribute; false, and nothing changed, when it is on another
		/// slabtribute or of a kind this one does not take.
		/// </summary>
		public bool SetQuery(SlabtributeQuery newQuery)
		{
			if (newQuery.Name != Definition.Name || (newQuery.Type != query.Type && newQuery.Type != SlabtributeQuery.QueryType.Explicit && query.Type != SlabtributeQuery.QueryType.Explicit))
				return false;
			query = new SlabtributeQuery(newQuery);
			setting = true;
			SlabtributeQuery first = query.Decompose()[0];
			switch (query.Type)
			{
				case SlabtributeQuery.QueryType.Numeric:
					inputs[0].Text = first.NumberRanges.Select(r => Number(r.min)).FirstOrDefault() ?? "";
					inputs[1].Text = first.NumberRanges.Select(r => Number(r.max)).FirstOrDefault() ?? "";
					break;
				case SlabtributeQuery.QueryType.Date:
					ShowDate((DateTimePicker)inputs[0], first.DateRanges.Select(r => (DateTime?)r.start).FirstOrDefault());
					ShowDate((DateTimePicker)inputs[1], first.DateRanges.Select(r => (DateTime?)r.end).FirstOrDefault());
					break;
				case SlabtributeQuery.QueryType.Boolean:
					((CheckBox)inputs[0]).CheckState = first.BoolTrues.Count == 0 ? CheckState.Indeterminate : first.BoolTrues[0] ? CheckState.Checked : CheckState.Unchecked;
					break;
				case SlabtributeQuery.QueryType.L:
					inputs[0].Text = first.L == null ? "" : string.Join(",", new[] { first.L.A, first.L.B, first.L.C, first.L.D }.Select(Number));
					break;
				case SlabtributeQuery.QueryType.Text:
					inputs[0].Text = first.Texts.FirstOrDefault() ?? "";
					break;
				default:
					inputs[0].Text = first.ExplicitQuery ?? "";
					break;
			}
			setting = false;
			return true;
		}

		/// <summary>
		/// Empties the inputs: the filter then matches everything.
		/// </summary>
		public void Reset()
		{
			SetQuery(new SlabtributeQuery(Definition));
		}

		static string Number(double value)
		{
			return double.IsInfinity(value) ? "" : value.ToString(CultureInfo.InvariantCulture);
		}

		static void ShowDate(DateTimePicker picker, DateTime? date)
		{
			picker.Checked = date.HasValue && date.Value > DateTime.MinValue && date.Value < DateTime.MaxValue;
			if (picker.Checked)
				picker.Value = date.Value;
		}

		static double Bound(Control box, double empty)
		{
			double value;
			return double.TryParse(box.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : empty;
		}

		/// <summary>
		/// The inputs as the query, when the user changes one.
		/// </summary>
		void Input_Changed(object sender, EventArgs e)
		{
			if (setting)
				return;
			string id = Definition.Name;
			bool custom = Definition.Custom;
			switch (query.Type)
			{
				case SlabtributeQuery.QueryType.Numeric:
					query = inputs.All(i => i.Text.Trim() == "") ? new SlabtributeQuery(Definition)
						: new SlabtributeQuery(id, custom, new SlabtributeQuery.NumericRange(Bound(inputs[0], double.NegativeInfinity), Bound(inputs[1], double.PositiveInfinity)));
					break;
				case SlabtributeQuery.QueryType.Date:
					DateTimePicker from = (DateTimePicker)inputs[0], to = (DateTimePicker)inputs[1];
					query = !from.Checked && !to.Checked ? new SlabtributeQuery(Definition)
						: new SlabtributeQuery(id, custom, new SlabtributeQuery.DateRange(from.Checked ? from.Value : DateTime.MinValue, to.Checked ? to.Value : DateTime.MaxValue));
					break;
				case SlabtributeQuery.QueryType.Boolean:
					CheckState state = ((CheckBox)inputs[0]).CheckState;
					query = new SlabtributeQuery(id, custom, state == CheckState.Checked, state != CheckState.Indeterminate);
					break;
				case SlabtributeQuery.QueryType.L:
					SlabtributeL shape = new SlabtributeL();
					try
					{
						shape.SetData(inputs[0].Text + ",0,0,0");
						query = new SlabtributeQuery(id, custom, shape.Data);
					}
					catch (SlabtributeFormatException)
					{
						query = new SlabtributeQuery(Definition);
					}
					break;
				case SlabtributeQuery.QueryType.Text:
					query = new SlabtributeQuery(id, custom, inputs[0].Text);
					break;
				default:
					query.ExplicitQuery = inputs[0].Text;
					break;
			}
			Changed?.Invoke(this);
		}
	}
}
