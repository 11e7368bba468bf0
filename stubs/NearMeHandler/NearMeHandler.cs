// Stand-in for the NearMe social plug-in: nothing to start.
public class NearMeHandler
{
	static NearMeHandler instance;
	public static NearMeHandler Instance { get { return instance ?? (instance = new NearMeHandler()); } }

	public void Initialize() { }
}
