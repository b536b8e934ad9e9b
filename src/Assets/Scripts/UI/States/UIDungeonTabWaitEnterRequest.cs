/*
 * Uses only the base behavior: turning auto-enter off returns to Normal.
 */
using UnityEngine;

public class UIDungeonTabWaitEnterRequest : UIDungeonTabState 
{
}
