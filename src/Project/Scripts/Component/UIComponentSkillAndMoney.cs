/*
 * Screen component that adds nothing to the base class's enter and exit behavior.
 */
using UnityEngine;

public class UIComponentSkillAndMoney : UIComponent
{
  public override void OnEnter()
  {
    base.OnEnter();
  }

  public override void OnExit()
  {
    base.OnExit();
  }
}
