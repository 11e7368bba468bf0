using UnityEngine;


[RequireComponent(typeof(NetworkView))]
public class TestGCWithRPC : MonoBehaviour {
	
	
	// ++++++ SINGLETON PATTERN ++++++
	
	
	private static TestGCWithRPC singleInstance;
	
	// Call this property to gain access to the currently 
	// registered TestGCWithRPC instance from any class
	/// <summary>
	/// Gets the controller instance.
	/// </summary>
	/// <value>
	/// The instance.
	/// </value>
	public static TestGCWithRPC Instance { 
		get {
			// since this time, this singleton instance is gettable from 
			// editor mode, then it is also possible that singleton instance
			// may lost when application goes to deep link
			if (singleInstance == null)
			{
                DebugMuffin.LogWarning("this call should be made only from editor mode");
				singleInstance = FindObjectOfType(typeof(TestGCWithRPC)) as TestGCWithRPC;
			}

			return singleInstance;
		}
	}
		
	
	// Commence suicide immediately upon non-singleton detection.  
	void Awake() {

        // we used to accept last instance assumption.

        // but since controller could be reloaded from deep link, it should be the first instance
        // new instance of the controller that comes later from scene loading or whatever should 
        // commit suicide.
		if (singleInstance != null) {
            DebugMuffin.Log("Found existing TestGCWithRPC.  Commiting suicide to avoid multiple instances.");
			Destroy(this.gameObject);
			return;
		}

		singleInstance = this;

	    DontDestroyOnLoad(gameObject);
	}
	
	
	// ================================
	
	
	
	[RPC]
	public void GCSendStringRPC(string targetGameObjectName, string methodToCall, string parameters)
	{
        GameObject gameObjectDestination = GameObject.Find(targetGameObjectName);

        if (gameObjectDestination)
        {           
            gameObjectDestination.SendMessage(methodToCall, 
				parameters,
				SendMessageOptions.DontRequireReceiver);
		}
		else
		{
		}        
	}
	
	[RPC]
	public void GCSendByteRPC(string targetGameObjectName, string methodToCall, byte[] parameters)
	{
        GameObject gameObjectDestination = GameObject.Find(targetGameObjectName);

        if (gameObjectDestination)
        {           
            gameObjectDestination.SendMessage(methodToCall, 
				parameters,
				SendMessageOptions.DontRequireReceiver);
		}
		else
		{
		}        
	}

    public void SendMessageToAllPeersWithString(string targetGameObjectName, string methodToCall, string parameters, bool reliability)
    {
        if (Network.isServer)
        {
			networkView.RPC("GCSendStringRPC", RPCMode.Others, 
				targetGameObjectName, 
				methodToCall, 
				parameters);
		}
        else
		{
			networkView.RPC("GCSendStringRPC", RPCMode.Server, 
				targetGameObjectName, 
				methodToCall, 
				parameters);
        }
    }
	public void SendMessageToAllPeersWithBytes(string targetGameObjectName, string methodToCall, byte[] parameters, bool reliability)
	{
		if (Network.isServer)
        {
			networkView.RPC("GCSendByteRPC", RPCMode.Others, 
				targetGameObjectName, 
				methodToCall, 
				parameters);
		}
        else
		{
			networkView.RPC("GCSendByteRPC", RPCMode.Server, 
				targetGameObjectName, 
				methodToCall, 
				parameters);
        }
	}
    public void SendMessageToAllPeersWithString(string methodToCall, string parameters, bool reliability)
    {
        if (Network.isServer)
        {
			networkView.RPC("GCSendStringRPC", RPCMode.Others, 
				"GamePlayController", 
				methodToCall, 
				parameters);
		}
        else
		{
			networkView.RPC("GCSendStringRPC", RPCMode.Server, 
				"GamePlayController", 
				methodToCall, 
				parameters);
        }
    }
	public void SendMessageToAllPeersWithBytes(string methodToCall, byte[] parameters, bool reliability)
	{
		if (Network.isServer)
        {
			networkView.RPC("GCSendByteRPC", RPCMode.Others, 
				"GamePlayController", 
				methodToCall, 
				parameters);
		}
        else
		{
			networkView.RPC("GCSendByteRPC", RPCMode.Server, 
				"GamePlayController", 
				methodToCall, 
				parameters);
        }
	}
}
