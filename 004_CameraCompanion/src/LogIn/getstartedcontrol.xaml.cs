/*
 * Code-behind for the get-started view that only loads its markup.
 */
namespace CameraCompanion.LogIn
{
	public partial class GetStartedControl
	{
		public GetStartedControl()
		{
			InitializeComponent();
		}
	}
}
