/*
 * Lets instances discover each other on the local network by UDP broadcast. A session binds a
 * UdpClient to the configured port, or to the next port if that bind throws. An announcing
 * instance then repeatedly broadcasts strToSend as UTF-16 text. A searching instance keeps one
 * asynchronous receive running and queues each sender's address and message for Update to pass to
 * the join callback. Starting either mode first ends any active session, and StopBroadCasting
 * closes the socket and returns the state to NotActive.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Collections;

public class LanBroadcastService : UnityEngine.MonoBehaviour
{
    private string strMessage = string.Empty;
    /// <summary>
    /// Kept as a string and parsed with Convert.ToInt32 at each use, so a non-numeric value throws
    /// wherever it is parsed.
    /// </summary>
    public string port = "6767";
    public string broadcastAddress = "127.255.255.255";
    public string strToSend = "nomessagehere";
    private float intervalMessageSending = 0.2f;
    private string thisMachineIP = "0.0.0.0";
    public string Message
    {
        get { return strMessage; }
    }


    //State of this object with regard to UDP broadcasting...

    enum enuState
    {
        NotActive,
        Searching,
        Announcing,
    };
    enuState currentState;  //Current state...

    public delegate void delStartServer();
    UdpClient objUDPClient; //The UDP client that actually sends or receives data...
	
	public delegate void delJoinServer(String strIP,String strMessage);
	delJoinServer delWhenServerFound;
	
    private void Awake()
    {
    thisMachineIP = UnityEngine.Network.player.ipAddress;
    }
    //The receive callback runs on a thread-pool thread: what it found is handed on here, on the main thread
    private System.Collections.Generic.Queue<String[]> serversFound = new System.Collections.Generic.Queue<String[]>();
    private void Update()
    {
        lock (serversFound)
            while (serversFound.Count > 0)
            {
                String[] found = serversFound.Dequeue();
                // Queued results are dropped rather than delivered once the state has left
                // Searching, even if they arrived earlier.
                if (currentState == enuState.Searching) delWhenServerFound(found[0], found[1]);
            }
    }
    //Called when this object should announce itself,
    //Sends broadcasts every .2 seconds
    private IEnumerator SendMessagesCoroutine()
    {
        while (true)
        {
            if (currentState == enuState.Announcing)
            {
                try
                {
                    Byte[] objByteMessageToSend;
                     objByteMessageToSend = Encoding.Unicode.GetBytes(strToSend);
                    // The same packet also goes to port+1, so it reaches a listener that bound
                    // either the configured port or the fallback port chosen in
                    // StartBroadcastingSession.
                    objUDPClient.Send(objByteMessageToSend, objByteMessageToSend.Length, new IPEndPoint(IPAddress.Parse(broadcastAddress), Convert.ToInt32(port)));
                    objUDPClient.Send(objByteMessageToSend, objByteMessageToSend.Length, new IPEndPoint(IPAddress.Parse(broadcastAddress), Convert.ToInt32(port) + 1));
                }
                catch (System.Exception exc)
                {
					DebugMuffin.LogWarning("Send exception : " + exc.Message);
                }
            }
            // The wait runs even when not announcing, so the loop lives on until StopCoroutine
            // ends it.
            yield return new UnityEngine.WaitForSeconds(intervalMessageSending);
        }
    }
    //Called when this oject should search for any other instances
    private void BeginAsyncReceive()
    {
        objUDPClient.BeginReceive(new AsyncCallback(EndAsyncReceive), null);
    }

    //Called when a broadcast is received while searching
    private void EndAsyncReceive(IAsyncResult objResult)
    {
        try
        {
        IPEndPoint remoteEndPoint = null;
        remoteEndPoint = new IPEndPoint(IPAddress.Any, 0);

        Byte[] objByteMessageReceived;
        if (objUDPClient != null)
        {
            objByteMessageReceived = objUDPClient.EndReceive(objResult, ref remoteEndPoint);
            if (objByteMessageReceived.Length > 0)
            {
                String receivedMessage;
                // Packets from this machine's own address are skipped, so instances on the same
                // host never report each other.
                if (!remoteEndPoint.Address.ToString().Equals(thisMachineIP))
                {
                receivedMessage = Encoding.Unicode.GetString(objByteMessageReceived);
                DebugMuffin.Log("found server with message = " + receivedMessage);
                // Stored as address then message, the order Update passes them to the join
                // callback.
                lock (serversFound) serversFound.Enqueue(new String[] { remoteEndPoint.Address.ToString(), receivedMessage });
                }
            }
        }

        // Re-arms only while still Searching, so the receive chain ends after the first packet
        // that arrives once the state has changed.
        if (currentState == enuState.Searching)
        {
            BeginAsyncReceive();
        }
        }
        // StopBroadCasting closed the socket (and dropped it) before or while this ran
        catch (ObjectDisposedException) { }
        catch (NullReferenceException) { }
        catch (SocketException e) { if (e.SocketErrorCode != SocketError.OperationAborted) throw; }
    }
    void StartAnnouncing()
    {
        currentState = enuState.Announcing;
        StartCoroutine("SendMessagesCoroutine");
        strMessage = "Announcing we are a server, on port: " + port;            
    }
    void StopAnnouncing()
    {
        StopCoroutine("SendMessagesCoroutine");
        currentState = enuState.NotActive;
        strMessage = "Announcements stopped.";
    }
    void StartSearching()
    {
        currentState = enuState.Searching;
        BeginAsyncReceive();
        strMessage = "Searching for other players, on port: " + port;
    }
    void StopSearching()
    {
        // No pending receive is cancelled here; when it completes, EndAsyncReceive sees NotActive
        // and does not start another.
        currentState = enuState.NotActive;
        strMessage = "Search stopped.";
    }
    public void StartSearchBroadCasting(delJoinServer connectToServer)
    {
        // Must be set before searching starts, because Update calls it for every queued result
        // without a null check.
        delWhenServerFound = connectToServer;
        StartBroadcastingSession();
        StartSearching();
    }
    public void StartAnnounceBroadCasting()
    {
        StartBroadcastingSession();
        StartAnnouncing();
    }
    void StartBroadcastingSession()
    {
        // An active session is closed first so its socket frees the port before the new bind.
        if (currentState != enuState.NotActive)
        {
            StopBroadCasting();
        }
        try
        {
            objUDPClient = new UdpClient(Convert.ToInt32(port));
            objUDPClient.EnableBroadcast = true;
        }
        catch (System.Exception exc)
        {
            // If the configured port cannot be bound, the next port is tried; an exception from
            // this second bind reaches the caller.
            objUDPClient = new UdpClient(Convert.ToInt32(port) + 1);
            objUDPClient.EnableBroadcast = true;
            DebugMuffin.LogWarning("creating UDPClient exception : " + exc.Message);
        }
    }
    public void StopBroadCasting()
    {
        try
        {
            if (objUDPClient != null)
            {
                objUDPClient.Close();
                objUDPClient = null;
            }
        }
        catch (System.Exception exc)
        {
			DebugMuffin.LogWarning("Closing UDPClient exception : " + exc.Message);
        }

        if (currentState == enuState.Searching)
        {
            StopSearching();
        }
        else if (currentState == enuState.Announcing)
        {
            StopAnnouncing();
        }
    }
}
