/*
 * Dialog that picks a label template for one slab, shows it filled with the slab's data, and
 * prints it or stores it as the user's default. The constructor fills the combo box from the label
 * files the database lists and picks the slab's own label, else the default. Choosing an entry
 * opens that file in the preview control and fills it through TagObjectData. Print saves a changed
 * choice into the slab's Label slabtribute, can store it as the default, and sends the preview's
 * rendering to the default printer. Other buttons rename, copy or delete the chosen label's file
 * and reload the list. With changeDefaultLabel set, the form only records the default.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ValtaVel;
using ServiceContracts;
using FENDETOData;
using LabelMakerDrawing;
using FENDETOLog;
using FENDETOMessageBox;
using FENDETOStats;
using SlabLib.Slabtributes;
using PelleVio;

namespace SlabLib
{
	public class SlabLabelForm : System.Windows.Forms.Form
	{
		Slab SlabEntity;
		/// <summary>
		/// When true, the form edits the default label only: the slab's own label is ignored, and
		/// nothing is saved to the slab or printed.
		/// </summary>
		bool _ChangeDefaultLabel = false;
		/// <summary>
		/// The label chosen when the form opened. Print writes the slab's slabtribute only when the
		/// choice differs from it.
		/// </summary>
		string OriginalLabel;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ComboBox cboLabel;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Label lblLabel;
		private ValtaVel.CustomFormControl customFormControl;
		private System.Windows.Forms.Button btnPreview;
		private System.Windows.Forms.Button btnChooseAdditionalImageFile;
		private System.Windows.Forms.CheckBox chkUseAsDefault;
		private System.Windows.Forms.CheckBox chkIncludeImage;
		private System.Windows.Forms.GroupBox grpLabel;
		private System.Windows.Forms.GroupBox grpPreview;
		private System.Windows.Forms.Button RenameComboboxItems;
		private System.Windows.Forms.Button btnDuplicateComboboxItem;
		private System.Windows.Forms.Button btnDeleteComboboxItem;

		/// <summary>
		/// The connection the labels and the default label are read from.
		/// </summary>
		SlabsmithDBDataContext.ConnectionParameters connection;
		/// <summary>
		/// The picture file chosen to add to the label, or null.
		/// </summary>
		string additionalImageFile;

		/// <summary>
		/// Label form for the slab
		/// </summary>
		/// <param name="connParams">Connection string parameters</param>
		/// <param name="slab">Slab record</param>
		/// <param name="changeDefaultLabel">Don't save the label to the slab, instead set the default label</param>
		public SlabLabelForm(SlabsmithDBDataContext.ConnectionParameters connParams, Slab slab, bool changeDefaultLabel = false)
		{
			// The controls must exist before the lines below reach them.
			InitializeComponent();
			connection = connParams;
			SlabEntity = slab;
			_ChangeDefaultLabel = changeDefaultLabel;
			customFormControl.FileHelper = connParams.FileHelper;
			chkUseAsDefault.Checked = changeDefaultLabel;
			// The list must be filled before SelectedLabel can select an entry.
			LoadComboboxLabelSelections();
			LoadSlabLabel();
			// Selecting fires SelectedIndexChanged, which loads the preview. When OriginalLabel
			// matches no entry, the first entry is chosen.
			SelectedLabel = OriginalLabel;
			UpdateControlStates();
		}

		SlabsmithDBDataContext OpenDatabase()
		{
			// A new context on each call, disposed by each caller.
			return new SlabsmithDBDataContext(connection.Connection.ConnectionString);
		}

		/// <summary>
		/// One entry per label file in the database's label directory.
		/// </summary>
		private void LoadComboboxLabelSelections()
		{
			cboLabel.Items.Clear();
			List<string> files;
			using (SlabsmithDBDataContext db = OpenDatabase())
				files = db.GetLabelFileNames();
			// Names are shown without their extension and sorted without regard to case.
			foreach (string name in files.Select(Path.GetFileNameWithoutExtension).OrderBy(n => n, StringComparer.OrdinalIgnoreCase))
				cboLabel.Items.Add(new AdhocLabelItem(name));
		}

		/// <summary>
		/// The slab's own label (its slabtribute of the Label type) when it has one, else the
		/// user's default label.
		/// </summary>
		private void LoadSlabLabel()
		{
			object label = null;
			using (SlabsmithDBDataContext db = OpenDatabase())
				label = new UserDataStorage(db, connection.FileHelper).GetUserDataString(UserDataID.DefaultLabel);
			if (!_ChangeDefaultLabel)
				LoadIfExists(ref label, LabelSlabtribute);
			OriginalLabel = label as string;
		}

		/// <summary>
		/// The slab's slabtribute of the Label type, or null.
		/// </summary>
		SlabtributeData LabelSlabtribute
		{
			get { return SlabEntity.SlabtributeList.FirstOrDefault(s => s.FieldType == SlabLib.Slabtributes.Slabtribute.FieldTypes.Label); }
		}

		private static void LoadIfExists(ref object att, SlabtributeData tribute)
		{
			// Null, or a value whose text is empty, leaves att as it is.
			object value = tribute == null ? null : tribute.GetData();
			if (value != null && value.ToString() != "")
				att = value;
		}

		/// <summary>
		/// Builds the named values a label template draws from, keyed by tag name: each
		/// slabtribute by its name, the slab's Title, and its picture as Image when it is to be
		/// included; a chosen picture file as AdditionalImage.
		/// </summary>
		private Dictionary<string, object> TagObjectData()
		{
			Dictionary<string, object> data = new Dictionary<string, object>();
			// Slabtributes go in first, so a slabtribute named Title is replaced by the slab's
			// title.
			foreach (KeyValuePair<string, object> slabtribute in SlabEntity.SlabtributesDictionary)
				data[slabtribute.Key] = slabtribute.Value;
			data["Title"] = SlabEntity.Title;
			if (chkIncludeImage.Checked && SlabEntity.Thumbnail != null)
				data["Image"] = SlabEntity.Thumbnail;
			if (additionalImageFile != null)
				data["AdditionalImage"] = new System.Drawing.Bitmap(additionalImageFile);
			return data;
		}

		/// <summary>
		/// Opens the label file (a name in the label directory, or a path) filled with the slab.
		/// </summary>
		public void LoadSlabData(string slabLabelFile)
		{
			// The template is opened first and then filled with this slab's values.
			customFormControl.OpenFile(slabLabelFile);
			customFormControl.SetData(TagObjectData());
		}

		private void cmdChooseAdditionalImageFile_Click(object sender, EventArgs e)
		{
			using (OpenFileDialog dialog = new OpenFileDialog { Filter = "Pictures|*.png;*.jpg;*.jpeg;*.bmp;*.gif|All files|*.*" })
			{
				if (dialog.ShowDialog(this) != DialogResult.OK)
					return;
				additionalImageFile = dialog.FileName;
			}
			// Refills the preview so the new picture shows at once.
			AddImageFromFile(sender, e);
		}

		/// <summary>
		/// Fills the label again, now with the chosen picture file.
		/// </summary>
		private void AddImageFromFile(object sender, System.EventArgs e)
		{
			if (SelectedLabel != null)
				LoadSlabData(SelectedLabel + "." + FileHelper.LabelExtension);
		}

		/// <summary>
		/// The name of the chosen label (its file name without the extension), or null.
		/// </summary>
		public string SelectedLabel
		{
			get
			{
				AdhocLabelItem item = cboLabel.SelectedItem as AdhocLabelItem;
				return item == null ? null : item.RealName;
			}
			set
			{
				// Matching ignores case. Null or an unknown name falls back to the first entry,
				// and an empty list leaves nothing chosen.
				cboLabel.SelectedItem = cboLabel.Items.Cast<AdhocLabelItem>().FirstOrDefault(i => string.Equals(i.RealName, value, StringComparison.OrdinalIgnoreCase));
				if (cboLabel.SelectedItem == null && cboLabel.Items.Count > 0)
					cboLabel.SelectedIndex = 0;
			}
		}

		private void cboLabel_SelectedIndexChanged(object sender, EventArgs e)
		{
			AddImageFromFile(sender, e);
			UpdateControlStates();
		}

		/// <summary>
		/// Keeps the choice (on the slab, or as the user's default) and prints the label on the
		/// default printer.
		/// </summary>
		private void btnOK_Click(object sender, EventArgs e)
		{
			string label = SelectedLabel;
			SlabtributeData tribute = LabelSlabtribute;
			// The slab is saved only when the form edits the slab's own label, the slab has a
			// Label slabtribute, and the choice changed. A slab without that slabtribute keeps no
			// label.
			if (!_ChangeDefaultLabel && tribute != null && label != OriginalLabel)
			{
				SlabEntity.SetSlabtributeAsText(tribute.Name, label, tribute.Custom);
				SlabEntity.Save(true, null);
			}
			if (_ChangeDefaultLabel || chkUseAsDefault.Checked)
				using (SlabsmithDBDataContext db = OpenDatabase())
					new UserDataStorage(db, connection.FileHelper).SetUserDataString(UserDataID.DefaultLabel, label);
			// Printing goes to the default printer without a print dialog.
			if (!_ChangeDefaultLabel)
				using (PrintDocument document = LabelDocument())
					document.Print();
			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// One page: the filled label at its natural size (pixels at 96 an inch).
		/// </summary>
		PrintDocument LabelDocument()
		{
			PrintDocument document = new PrintDocument { DocumentName = SelectedLabel };
			document.PrintPage += (s, e) =>
			{
				// On a printer the Display unit is a hundredth of an inch, so scaling by 100/96
				// makes 96 rendered pixels span 100 units, one inch.
				e.Graphics.PageUnit = System.Drawing.GraphicsUnit.Display;
				e.Graphics.ScaleTransform(100f / 96f, 100f / 96f);
				customFormControl.Render(e.Graphics);
			};
			return document;
		}

		private void Preview_Click(object sender, EventArgs e)
		{
			using (PrintDocument document = LabelDocument())
			using (PrintPreviewDialog preview = new PrintPreviewDialog { Document = document })
				preview.ShowDialog(this);
		}

		/// <summary>
		/// Combo entry holding a label name, whose ToString gives the text the combo shows.
		/// </summary>
		private class AdhocLabelItem
		{
			private string _name;

			public string RealName
			{
				get { return _name; }
				set { _name = value; }
			}

			public AdhocLabelItem(string name)
			{
				_name = name;
			}

			public override string ToString()
			{
				return _name;
			}
		}

		/// <summary>
		/// Proposes a file name for a label from its name: in the label directory, characters a
		/// file name cannot hold made '_'.
		/// </summary>
		private string SuggestFilename(string labelName)
		{
			// Each character not allowed in a file name becomes '_', so "A/B" gives "A_B".
			foreach (char c in Path.GetInvalidFileNameChars())
				labelName = labelName.Replace(c, '_');
			return Path.Combine(connection.FileHelper.GetLabelDirectory(), labelName + "." + FileHelper.LabelExtension);
		}

		/// <summary>
		/// Asks for a new name of the chosen label and renames its file.
		/// </summary>
		private void RenameComboboxItems_Click(object sender, EventArgs e)
		{
			// An empty or null answer leaves the file as it is.
			string name = QuestionForm.GetAnswer("New name of the label:", SelectedLabel);
			if (string.IsNullOrEmpty(name))
				return;
			// ReloadLabels selects by the typed name. If characters were replaced in the file
			// name, no entry matches and the first is chosen.
			File.Move(SuggestFilename(SelectedLabel), SuggestFilename(name));
			ReloadLabels(name);
		}

		private void btnDuplicateComboboxItem_Click(object sender, System.EventArgs e)
		{
			string name = QuestionForm.GetAnswer("Name of the copy:", SelectedLabel);
			if (string.IsNullOrEmpty(name))
				return;
			File.Copy(SuggestFilename(SelectedLabel), SuggestFilename(name));
			ReloadLabels(name);
		}

		private void btnDeleteComboboxItem_Click(object sender, System.EventArgs e)
		{
			// The file is deleted without asking, and the list then falls back to its first entry.
			File.Delete(SuggestFilename(SelectedLabel));
			ReloadLabels(null);
		}

		void ReloadLabels(string selected)
		{
			LoadComboboxLabelSelections();
			SelectedLabel = selected;
			UpdateControlStates();
		}

		private void UpdateControlStates()
		{
			// Every label action needs a chosen label. The default checkbox stays off when the
			// form edits only the default.
			bool chosen = SelectedLabel != null;
			btnOK.Enabled = chosen;
			btnPreview.Enabled = chosen;
			RenameComboboxItems.Enabled = chosen;
			btnDuplicateComboboxItem.Enabled = chosen;
			btnDeleteComboboxItem.Enabled = chosen;
			chkUseAsDefault.Enabled = chosen && !_ChangeDefaultLabel;
			// The slab's picture can only be included when the slab has one.
			chkIncludeImage.Enabled = SlabEntity.Thumbnail != null;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.grpLabel = new GroupBox();
			this.lblLabel = new Label();
			this.cboLabel = new ComboBox();
			this.chkUseAsDefault = new CheckBox();
			this.chkIncludeImage = new CheckBox();
			this.btnChooseAdditionalImageFile = new Button();
			this.grpPreview = new GroupBox();
			this.customFormControl = new ValtaVel.CustomFormControl();
			this.btnPreview = new Button();
			this.btnOK = new Button();
			this.RenameComboboxItems = new Button();
			this.btnDuplicateComboboxItem = new Button();
			this.btnDeleteComboboxItem = new Button();
			this.grpLabel.SuspendLayout();
			this.grpPreview.SuspendLayout();
			this.SuspendLayout();
			this.lblLabel.Location = new System.Drawing.Point(8, 22);
			this.lblLabel.Size = new System.Drawing.Size(40, 20);
			this.lblLabel.Text = "Label";
			this.cboLabel.Name = "cboLabel";
			this.cboLabel.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cboLabel.Location = new System.Drawing.Point(52, 19);
			this.cboLabel.Size = new System.Drawing.Size(200, 21);
			this.cboLabel.SelectedIndexChanged += new EventHandler(this.cboLabel_SelectedIndexChanged);
			this.RenameComboboxItems.Name = "RenameComboboxItems";
			this.RenameComboboxItems.Location = new System.Drawing.Point(52, 45);
			this.RenameComboboxItems.Size = new System.Drawing.Size(64, 23);
			this.RenameComboboxItems.Text = "Rename...";
			this.RenameComboboxItems.Click += new EventHandler(this.RenameComboboxItems_Click);
			this.btnDuplicateComboboxItem.Name = "btnDuplicateComboboxItem";
			this.btnDuplicateComboboxItem.Location = new System.Drawing.Point(120, 45);
			this.btnDuplicateComboboxItem.Size = new System.Drawing.Size(72, 23);
			this.btnDuplicateComboboxItem.Text = "Duplicate...";
			this.btnDuplicateComboboxItem.Click += new EventHandler(this.btnDuplicateComboboxItem_Click);
			this.btnDeleteComboboxItem.Name = "btnDeleteComboboxItem";
			this.btnDeleteComboboxItem.Location = new System.Drawing.Point(196, 45);
			this.btnDeleteComboboxItem.Size = new System.Drawing.Size(56, 23);
			this.btnDeleteComboboxItem.Text = "Delete";
			this.btnDeleteComboboxItem.Click += new EventHandler(this.btnDeleteComboboxItem_Click);
			this.chkUseAsDefault.Name = "chkUseAsDefault";
			this.chkUseAsDefault.Location = new System.Drawing.Point(52, 73);
			this.chkUseAsDefault.Size = new System.Drawing.Size(200, 20);
			this.chkUseAsDefault.Text = "Use as the default label";
			this.chkIncludeImage.Name = "chkIncludeImage";
			this.chkIncludeImage.Location = new System.Drawing.Point(52, 95);
			this.chkIncludeImage.Size = new System.Drawing.Size(200, 20);
			this.chkIncludeImage.Text = "Include the slab's picture";
			this.chkIncludeImage.CheckedChanged += new EventHandler(this.AddImageFromFile);
			this.btnChooseAdditionalImageFile.Name = "btnChooseAdditionalImageFile";
			this.btnChooseAdditionalImageFile.Location = new System.Drawing.Point(52, 119);
			this.btnChooseAdditionalImageFile.Size = new System.Drawing.Size(200, 23);
			this.btnChooseAdditionalImageFile.Text = "Add a picture...";
			this.btnChooseAdditionalImageFile.Click += new EventHandler(this.cmdChooseAdditionalImageFile_Click);
			this.grpLabel.Text = "Label";
			this.grpLabel.Location = new System.Drawing.Point(8, 8);
			this.grpLabel.Size = new System.Drawing.Size(264, 151);
			this.grpLabel.Controls.AddRange(new Control[] { this.lblLabel, this.cboLabel, this.RenameComboboxItems, this.btnDuplicateComboboxItem, this.btnDeleteComboboxItem, this.chkUseAsDefault, this.chkIncludeImage, this.btnChooseAdditionalImageFile });
			this.customFormControl.Name = "customFormControl";
			this.customFormControl.Dock = DockStyle.Fill;
			this.grpPreview.Text = "Preview";
			this.grpPreview.Location = new System.Drawing.Point(8, 165);
			this.grpPreview.Size = new System.Drawing.Size(264, 160);
			this.grpPreview.Controls.Add(this.customFormControl);
			this.btnPreview.Name = "btnPreview";
			this.btnPreview.Location = new System.Drawing.Point(116, 333);
			this.btnPreview.Text = "Preview...";
			this.btnPreview.Click += new EventHandler(this.Preview_Click);
			this.btnOK.Name = "btnOK";
			this.btnOK.Location = new System.Drawing.Point(197, 333);
			this.btnOK.Text = "Print";
			this.btnOK.Click += new EventHandler(this.btnOK_Click);
			this.AcceptButton = this.btnOK;
			this.ClientSize = new System.Drawing.Size(280, 365);
			this.Controls.AddRange(new Control[] { this.grpLabel, this.grpPreview, this.btnPreview, this.btnOK });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.Name = "SlabLabelForm";
			this.Text = "Slab label";
			this.grpLabel.ResumeLayout(false);
			this.grpPreview.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
