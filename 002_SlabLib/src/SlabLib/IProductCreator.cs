/*
 * Declares the contract between a product module and its host: the host passes itself as
 * IProductCreatorManager with a Security object to get the module's UserControl, new or restored
 * from a file; the module can call back to close, reload or open preferences.
 */
using System.Windows.Forms;
using ElveMex;
using PelleVio;

namespace SlabLib
{
	#region enums

	public enum SelectedTab
	{
		General,
		Slab
	}

	#endregion

	#region interfaces

	public interface IProductCreatorManager
	{
		void CloseProduct();
		void ReloadProduct(string filename);
		void OpenPreferences(SelectedTab tab);
	}

	public interface IProductCreator
	{
		UserControl GetUserInterface(IProductCreatorManager manager, Security hasp);
		MenuStrip ProductMenu { get; }

		string Title { get; }

		string FileExtension { get; }

		UserControl RestoreModelState(string filename, IProductCreatorManager manager, Security hasp);

		string ButtonName { get; set; }

		void KeyCommand(Keys code);

        bool Shutdown();

	}

	#endregion

}
