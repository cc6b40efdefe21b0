using System.Windows.Forms;

namespace DalleRex.DataBaseLibrary
{
	/// <summary>The database's property page (File › Properties, always the first page).</summary>
	public class DatabasePropertiesControl : UserControl
	{
	}
}
