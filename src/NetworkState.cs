using UnityEngine;

/// <summary>
/// Each property reads Application.internetReachability afresh, and at most one of them is true at
/// a time. Reachability reports the available route, not a confirmed connection.
/// </summary>
public class NetworkState
{
    /// <summary>
    /// Gets a value indicating whether the internet is not reachable.
    /// </summary>
    /// <value><c>true</c> if internet no reachability; otherwise, <c>false</c>.</value>
    public static bool NotReachability
    {
        get
        {
            return Application.internetReachability == NetworkReachability.NotReachable;
        }
    }

    /// <summary>
    /// Gets a value indicating whether the internet reachable via carrier data network.
    /// </summary>
    /// <value><c>true</c> if internet reachable via carrier data network; otherwise, <c>false</c>.</value>
    public static bool ReachableViaCarrierDataNetwork
    {
        get
        {
            return Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork;
        }
    }

    /// <summary>
    /// Gets a value indicating whether the internet reachable via the local area network, exp: wifi.
    /// </summary>
    /// <value><c>true</c> if internet reachable via local area network; otherwise, <c>false</c>.</value>
    public static bool ReachableViaLocalAreaNetwork
    {
        get
        {
            return Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork;
        }
    }
}
