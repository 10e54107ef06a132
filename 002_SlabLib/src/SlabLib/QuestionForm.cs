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
        /// <summary>
        /// Container for designer components. Dispose(bool) is the place to release it when
        /// disposing is true.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Label label1;
        private TextBox answer;
        private Button cancelButton;
        private Button okayButton;

        /// <summary>
        /// Static helper that asks a question and returns the reply. answerText sets the starting
        /// text and defaults to an empty string.
        /// </summary>
        public static string GetAnswer(string questionText, string answerText = "")
        {
            return null;
        }

        public QuestionForm(string questionText, string answerText = "")
        {
        }

        /// <summary>
        /// Reads the text box directly, so it returns whatever the user has typed at the moment of
        /// the call.
        /// </summary>
        public string Answer { get { return answer.Text; } }

        protected override void Dispose(bool disposing)
        {
        }

        private void InitializeComponent()
        {
        }
    }
    #endregion
}
