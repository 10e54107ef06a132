// Stand-in for the WW.Cad DXF writer and reader: ASCII DXF (group code and value on alternate
// lines) with a HEADER ($ACADVER), the LAYER table and the ENTITIES section. Entities of kinds
// this stand-in does not model are skipped when reading.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using WW.Cad.Model;
using WW.Cad.Model.Entities;
using WW.Cad.Model.Tables;
using WW.Math;

namespace WW.Cad.Model.Entities
{
	/// <summary>Writes one group: the code, right-aligned in three places, then the value.</summary>
	internal class DxfGroupWriter
	{
		readonly TextWriter writer;

		public DxfGroupWriter(TextWriter writer)
		{
			this.writer = writer;
		}

		public void Put(int code, object value)
		{
			writer.WriteLine(code.ToString(CultureInfo.InvariantCulture).PadLeft(3));
			writer.WriteLine(value is double ? ((double)value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture));
		}

		/// <summary>A point as its X, Y and Z groups (code, code + 10, code + 20).</summary>
		public void Put(int code, Point2D p)
		{
			Put(code, p.X);
			Put(code + 10, p.Y);
			Put(code + 20, 0.0);
		}
	}
}

namespace WW.Cad.IO
{
	public static class DxfWriter
	{
		static readonly Dictionary<DxfVersion, string> AcadVersions = new Dictionary<DxfVersion, string>
		{
			{ DxfVersion.Dxf12, "AC1009" }, { DxfVersion.Dxf13, "AC1012" }, { DxfVersion.Dxf14, "AC1014" }
		};

		public static void Write(string path, DxfModel model, bool binary)
		{
			// In this stub, binary output throws, whereas the WW.Cad writer produces binary DXF
			// when binary is true.
			if (binary)
				throw new NotSupportedException("This DXF stand-in writes ASCII DXF only.");
			using (var text = new StreamWriter(path, false, new UTF8Encoding(false)))
			{
				var w = new DxfGroupWriter(text);
				w.Put(0, "SECTION");
				w.Put(2, "HEADER");
				w.Put(9, "$ACADVER");
				w.Put(1, AcadVersions[model.Header.AcadVersion]);
				w.Put(0, "ENDSEC");
				w.Put(0, "SECTION");
				w.Put(2, "TABLES");
				w.Put(0, "TABLE");
				w.Put(2, "LAYER");
				w.Put(100, "AcDbSymbolTable");
				var layers = new List<DxfLayer>(model.Layers);
				w.Put(70, layers.Count);
				foreach (DxfLayer layer in layers)
				{
					w.Put(0, "LAYER");
					w.Put(100, "AcDbSymbolTableRecord");
					w.Put(100, "AcDbLayerTableRecord");
					w.Put(2, layer.Name);
					w.Put(70, 0);
					w.Put(layer.Color.GroupCode, layer.Color.Value);
					// Every layer is written with flags 0 and linetype CONTINUOUS, whatever the
					// layer holds, unlike WW.Cad, which writes the layer's own linetype.
					w.Put(6, "CONTINUOUS");
				}
				w.Put(0, "ENDTAB");
				w.Put(0, "ENDSEC");
				w.Put(0, "SECTION");
				w.Put(2, "ENTITIES");
				model.Entities.ForEach(e => e.Write(w));
				w.Put(0, "ENDSEC");
				w.Put(0, "EOF");
			}
		}
	}

	public static class DxfReader
	{
		static DxfEntity Create(string kind)
		{
			switch (kind)
			{
				case "LINE": return new DxfLine();
				case "ARC": return new DxfArc();
				case "CIRCLE": return new DxfCircle();
				case "MTEXT": return new DxfMText();
				case "LWPOLYLINE": return new DxfLwPolyline();
			}
			return null;
		}

		public static DxfModel Read(string path)
		{
			var model = new DxfModel();
			// The HEADER groups are read past and ignored, so the model's AcadVersion keeps its
			// default, unlike WW.Cad, which takes it from $ACADVER.
			string[] lines = File.ReadAllLines(path);
			string section = null;
			bool sectionStart = false;
			DxfLayer layer = null;
			DxfEntity entity = null;
			for (int i = 0; i + 1 < lines.Length; i += 2)
			{
				int code = int.Parse(lines[i].Trim(), CultureInfo.InvariantCulture);
				string value = lines[i + 1];
				if (code == 0)
				{
					value = value.Trim();
					if (layer != null)
						model.Layers.Add(layer);
					layer = null;
					sectionStart = value == "SECTION";
					if (value == "ENDSEC")
						section = null;
					if (section == "TABLES" && value == "LAYER")
						layer = new DxfLayer("");
					entity = section == "ENTITIES" ? Create(value) : null;
					if (entity != null)
						model.Entities.Add(entity);
				}
				else if (sectionStart && code == 2)
				{
					section = value.Trim();
					sectionStart = false;
				}
				else if (layer != null)
				{
					if (code == 2)
						layer.Name = value;
					else if (code == 62 || code == 420)
						layer.Color = EntityColor.FromGroup(code, value);
				}
				else if (entity != null)
					ReadEntityGroup(model, entity, code, value);
			}
			return model;
		}

		/// <summary>The groups every entity has (layer, colour, extrusion), else the entity's own.</summary>
		static void ReadEntityGroup(DxfModel model, DxfEntity entity, int code, string value)
		{
			if (code == 8)
			{
				if (!model.Layers.Contains(value))
					model.Layers.Add(new DxfLayer(value));
				entity.Layer = model.Layers[value];
			}
			else if (code == 62 || code == 420)
				entity.Color = EntityColor.FromGroup(code, value);
			else if (code >= 210 && code <= 230 && code % 10 == 0)
			{
				Vector3D z = entity.ZAxis;
				double v = DxfEntity.Number(value);
				if (code == 210) z.X = v; else if (code == 220) z.Y = v; else z.Z = v;
				entity.ZAxis = z;
			}
			else
				entity.ReadGroup(code, value);
		}
	}
}
