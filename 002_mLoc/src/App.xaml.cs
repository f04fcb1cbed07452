using System.Windows;

namespace mLoc
{
	public partial class App : Application
	{
			
	}
}
