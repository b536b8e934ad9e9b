// Stand-in for the OneSignal SDK: the OneSignal component, which src only looks for (GetComponentInChildren<OneSignal>)
// on the objects it keeps over a restart. It does nothing.
using UnityEngine;

public class OneSignal : MonoBehaviour
{
}
