using System;
using System.Xml.Serialization;
using GarviZo;
using GarviZo.Unit;
using ValtaVel;
using System.Drawing;
using PririRen;

namespace ObveRex
{
	/// <summary>
	/// Text note with an optional leader and arrow running from LeaderAnchor to the text.
	/// </summary>
	[Serializable()]
	public class Note
	{
		#region Constructors

		/// <summary>
		/// XmlSerializer needs this parameterless constructor.
		/// </summary>
		public Note()
		{
		}

		public Note(Note note)
		{
		}

		#endregion
		#region Attributes

		/// <summary>
		/// Not written to XML. The ImportedNote element comes from the string property
		/// XMLimportedNote.
		/// </summary>
		[XmlIgnore()]
		public object importedNote;

		private BasicPoint _LeaderAnchor;
		public BasicPoint LeaderAnchor 		{ 			get{return this._LeaderAnchor;} 			set{this._LeaderAnchor=value;} 		}

		private BasicPoint _TextAnchor;
		public BasicPoint TextAnchor { get { return this._TextAnchor; } set { this._TextAnchor = value; } }

		private string _Text;
		public string Text		{			get { return this._Text; }			set { this._Text = value; }		}

		private bool _Arrow;
		public bool Arrow		{			get { return this._Arrow; }			set { this._Arrow = value; }		}

		private bool _Leader;
		public bool Leader		{			get { return this._Leader; }			set { this._Leader = value; }		}

		private Degree _Rotation;
		public Degree Rotation		{			get { return this._Rotation; }			set { this._Rotation = value; }		}

		/// <summary>
		/// XmlSerializer skips Font and Color. The elements named Font and Color come from the
		/// string properties XMLFont and XMLColor.
		/// </summary>
		private Font _Font;
        [XmlIgnore()]
		public Font Font
		{
			get { return this._Font; }
			set { this._Font = value; }
		}

		private System.Drawing.Color _Color;
        [XmlIgnore()]
		public System.Drawing.Color Color
		{
			get { return this._Color; }
			set { this._Color = value; }
		}
		#endregion
		#region XML Serialization

		[XmlElement("ImportedNote")]
		public string XMLimportedNote
		{
			get;
			set;
		} 
       [XmlElement("Color")]		public string XMLColor 		{ 			get; 			set;		} 		[XmlElement("Font")]		public string XMLFont { get; set; }
		#endregion
		#region Methods

		protected BoundingBox GetTextBox()
		{
			return default(BoundingBox);
		}

		/// <summary>
		/// Derived notes can override where the leader meets the text.
		/// </summary>
		protected virtual BasicPoint TextLeaderPosition
		{
			get
			{
                return default(BasicPoint);
			}
		}

		#endregion
		#region Render

		protected void DrawLeaderLine(IGeometryRenderer device, BasicLine leaderLine)
		{
		}

		public virtual void Render(IGeometryRenderer device)
		{
		}

		#endregion
		#region Comparison Methods

		public virtual bool IsEqual(Note note)
		{
			return true;
		}

		#endregion
	}
}
