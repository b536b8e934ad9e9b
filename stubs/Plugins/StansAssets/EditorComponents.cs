// Stand-in for Stan's Assets components that src only looks for (GetComponentInChildren<T>) on the objects it keeps
// over a restart: AN_InApp_EditorClient, GoogleCloudMessageService and SA_EditorAd. They do nothing.
using UnityEngine;

public class AN_InApp_EditorClient : MonoBehaviour
{
}

public class GoogleCloudMessageService : MonoBehaviour
{
}

public class SA_EditorAd : MonoBehaviour
{
}
