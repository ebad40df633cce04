/*
 * Reports network reachability and, on request, confirms a working connection by pinging fixed
 * lists of local and global DNS addresses from a coroutine. Awake stores the most recently
 * awakened instance as the static Instance. CheckConnection starts _Ping, which calls the callback
 * with true as soon as any ping answers, or with false if the device is unreachable or the timeout
 * passes. OnConnectionRetry reruns the check with onRetryCallback and the default five-second
 * timeout.
 */
using UnityEngine;
using System.Collections;

public class NetworkManager : MonoBehaviour
{

    private static NetworkManager mInstance = null;

	void Start ()
    {
        
	}

    public bool IsConnect
    {
        get
        {
            // Reads only the platform's reachability flag, which says a network interface is
            // available, not that any host answers.
            return Application.internetReachability != NetworkReachability.NotReachable;
        }
    }

    public static NetworkManager Instance
    {
        get
        {
            return mInstance;
        }
    }

    private void Awake()
    {
        mInstance = this;
    }

    readonly string[] GLOBAL_DNS = { "8.8.8.8", "208.67.222.222", "8.26.56.26", "4.2.2.1" };
    readonly string[] LOCAL_DNS = { "203.162.4.191", "203.113.131.1", "210.245.24.20" };
    int mGlobalIndex = 0;
    int mLocalIndex = 0;
    bool mIsGlobalCheck = true;

	public void CheckConnection(System.Action<bool> action, float timeout = 5.0f)
    {
        // A null callback starts no coroutine, so nothing happens.
        if (action != null)
            StartCoroutine(_Ping(action, timeout));
    }

    public System.Action<bool> onRetryCallback = null;
    public void OnConnectionRetry(string data)
    {
        if (onRetryCallback != null)
            CheckConnection(onRetryCallback);
    }

    IEnumerator _PingLoop()
    {
        yield return null;
    }

    IEnumerator _Ping(System.Action<bool> action, float timeout = 5.0f)
    {
        bool isConnect = false;
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            Ping[] pings = new Ping[LOCAL_DNS.Length + GLOBAL_DNS.Length];
            for (int i = 0; i < LOCAL_DNS.Length; i++)
            {
                pings[i] = new Ping(LOCAL_DNS[i]);
            }
            for (int i = 0; i < GLOBAL_DNS.Length; i++)
            {
                pings[LOCAL_DNS.Length + i] = new Ping(GLOBAL_DNS[i]);
            }
            // Time.time is scaled game time, so the deadline moves with Time.timeScale.
            float deadline = Time.time + timeout;
            while (!isConnect && Time.time < deadline)
            {
                for (int i = 0; i < pings.Length; i++)
                {
                    if (pings[i].isDone)
                    {
                        // A finished ping with a negative time got no reply, so only a
                        // non-negative time counts as connected.
                        if (pings[i].time >= 0)
                        {
                            isConnect = true;
                            action(true);
                            break;
                        }
                    }
                }
                if (!isConnect)
                    yield return null;
            }
        }
        // Reached when the device is unreachable or the deadline passed without a reply, so the
        // callback gets exactly one call either way.
        if (!isConnect)
        {
            action(false);
        }
    }
}
