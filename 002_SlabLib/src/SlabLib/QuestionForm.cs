/*
 * Shows a modal dialog with one question and one text box. GetAnswer builds the form, shows it,
 * and reads Answer before the form is disposed; the button pressed decides between the reply and
 * null.
 */
using System.Windows.Forms;
using System.ComponentModel;
using System.Data.Linq;
using System.Xml.Serialization;
using NWDCADObjectDB;
using NWDCADCommandFunctions;
using SlabCommands.Serializable;
using SlabCommands.Serializable.SlabQueueCommands;
using SlabCommands.Serializable.SlabSpecificationCommands;
using SlabCommands.Serializable.Slabtributes;
using SlabLib.SlabProcessor;
using ServiceContracts;
using GarviZo;
using FenreLor;
using SlabLib.Slabtributes;
using ValtaVel;

namespace SlabLib
{
    #region QuestionForm

    public class QuestionForm : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Label label1;
        private TextBox answer;
        private Button cancelButton;
        private Button okayButton;

        /// <summary>
        /// Static helper that asks a question and returns the reply. answerText sets the starting
        /// text and defaults to an empty string.
        /// </summary>
        /// <returns>The text in the box when OK is pressed, null when the question is cancelled.</returns>
        public static string GetAnswer(string questionText, string answerText = "")
        {
            // The reply is read inside the using block, before disposal. Closing with the window's
            // close box also gives a result other than OK, so null.
            using (QuestionForm form = new QuestionForm(questionText, answerText))
                return form.ShowDialog() == DialogResult.OK ? form.Answer : null;
        }

        public QuestionForm(string questionText, string answerText = "")
        {
            // Must run first: label1 and answer are created here, so setting their text earlier
            // would throw.
            InitializeComponent();
            label1.Text = questionText;
            answer.Text = answerText;
        }

        public string Answer { get { return answer.Text; } }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Enter presses OK and Escape presses Cancel, and each button's DialogResult closes the
        /// dialog with that result.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.answer = new TextBox();
            this.okayButton = new Button();
            this.cancelButton = new Button();
            this.SuspendLayout();
            this.label1.Name = "label1";
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 12);
            this.answer.Name = "answer";
            this.answer.Location = new System.Drawing.Point(12, 36);
            this.answer.Size = new System.Drawing.Size(300, 20);
            this.okayButton.Name = "okayButton";
            this.okayButton.DialogResult = DialogResult.OK;
            this.okayButton.Location = new System.Drawing.Point(156, 66);
            this.okayButton.Text = "OK";
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(237, 66);
            this.cancelButton.Text = "Cancel";
            this.AcceptButton = this.okayButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(324, 101);
            this.Name = "QuestionForm";
            this.Controls.AddRange(new Control[] { this.label1, this.answer, this.okayButton, this.cancelButton });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
    #endregion
}
