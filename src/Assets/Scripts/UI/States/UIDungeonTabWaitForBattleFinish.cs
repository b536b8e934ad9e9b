/*
 * Adds nothing, so turning auto-enter off returns to Normal through the base.
 */
using UnityEngine;

public class UIDungeonTabWaitForBattleFinish : UIDungeonTabState 
{
}
