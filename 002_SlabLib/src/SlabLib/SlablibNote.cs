using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Drawing;
using System.Diagnostics;
using GarviZo;
using ObveRex;
using PririRen;
using ValtaVel;

namespace SlabLib
{
	/// <summary>
	/// The debugger shows the note text, then ", editing" only while Editing is true, then which
	/// part was last picked and both anchors.
	/// </summary>
	[DebuggerDisplay("{Text}{(Editing)?, editing:}, pick:{LastPicked}, txt:{TextAnchor}, lead:{LeaderAnchor}")]
	[Serializable]
	public class SlablibNote : Note
	{
		/// <summary>
		/// Marked XmlIgnore, so the working transform is not written with the note and must be set
		/// again after the note is read back.
		/// </summary>
		private BasicMatrix workingTransform;
		private bool editing;
		private SlablibNote.LastPickedType lastPicked;

		[XmlIgnore]
		public BasicMatrix WorkingTransform
		{
			get
			{
				return null;
			}
			set
			{
			}
		}

		/// <summary>
		/// Editing state belongs to the session only; XmlIgnore keeps it out of saved XML.
		/// </summary>
		[XmlIgnore]
		public bool Editing
		{
			get
			{
				return true;
			}
			set
			{
			}
		}

		/// <summary>
		/// XmlIgnore keeps the last pick out of saved XML, so it is not restored when a note is
		/// read back.
		/// </summary>
		[XmlIgnore]
		public SlablibNote.LastPickedType LastPicked
		{
			get
			{
				return default(SlablibNote.LastPickedType);
			}
			set
			{
			}
		}

		public SlablibNote()
		{
		}

		public SlablibNote(Note note)
		{
		}

		public SlablibNote(SlablibNote note)
		{
		}

		public void SetWorkingTransform(BasicMatrix transform)
		{
		}

		public static void DrawEditingAnchor(IGeometryRenderer device, BasicPoint anchor)
		{
		}

		private void RenderEditing(IGeometryRenderer device)
		{
		}

		private List<BasicPoint> GetRenderedRectangle(IGeometryRenderer device, System.Drawing.Rectangle rectangle)
		{
			return null;
		}

		/// <summary>
		/// Conditional("DEBUG") drops every call to this method from release builds, so nothing it
		/// draws may be relied on outside debug builds.
		/// </summary>
		[Conditional("DEBUG")]
		private static void DrawRenderedRectangle(IGeometryRenderer device, List<BasicPoint> renderedRect)
		{
		}

		private void RenderLeader(IGeometryRenderer device, Font font, ref BasicLine leader)
		{
		}

		public override void Render(IGeometryRenderer device)
		{
		}

		public bool Pick(ref double distance, BasicInfiniteLine pick)
		{
			return true;
		}

		public void MovePickedAnchor(BasicVector deltaVector)
		{
		}

		public override string ToString()
		{
			return null;
		}

		/// <summary>
		/// None is the first member, so default(LastPickedType) is None.
		/// </summary>
		public enum LastPickedType
		{
			None,
			Text,
			Leader
		}
	}
}
