// Stand-in for the AMG Windows Store plug-in: only the listing type the code names.
namespace AMG.MetroStore
{
	public class AMGListingInformation
	{
	}
}
