/*
 * Handles taps on the game area while the thunderbolt skill is activated. Each such tap notifies
 * listeners with the press position, spawns a tap effect at the matching world point and counts
 * the tap. The first counted tap starts a coroutine that polls the skill state every frame. Once
 * the state leaves ACTIVATED, the coroutine reports the tap count to analytics and resets the
 * counter.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;

public class TouchScreenGameArea : MonoBehaviour, IPointerClickHandler
{
    private int touchCount;

    void Awkae()
    {
        touchCount = 0;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        PlayerSkill.State state = Singleton.MonoBehaviour<BattleManager>.Instance.GetSkillState(PlayerSkill.TYPE.THUNDERBOLT);

        if (state == PlayerSkill.State.ACTIVATED)
        {
            Singleton.Normal<NotificationCenter>.Instance.NotifyingTouch(NotificationCenter.Subject.PlayerFirstSkillShot, eventData.pressPosition);

            Vector3 touchPos = Camera.main.ScreenToWorldPoint(eventData.pressPosition);
            // ScreenToWorldPoint on a two-dimensional press position returns the camera's depth,
            // so z is forced to 0 to put the effect on the z = 0 plane.
            touchPos.z = 0;

            // Only the first tap of an activation starts the watcher, so one coroutine reports the
            // total for the whole activation rather than one report per tap.
            if (touchCount == 0)
            {
                StartCoroutine(DeactiveSkill());
            }

            touchCount++;

            EffectManager.CreateEffect("fx_player_tap_4", touchPos);
        }
    }

    IEnumerator DeactiveSkill()
    {
        PlayerSkill.State curState = Singleton.MonoBehaviour<BattleManager>.Instance.GetSkillState(PlayerSkill.TYPE.THUNDERBOLT);

        while (curState == PlayerSkill.State.ACTIVATED)
        {
            yield return null;

            curState = Singleton.MonoBehaviour<BattleManager>.Instance.GetSkillState(PlayerSkill.TYPE.THUNDERBOLT);
        }

        // For example, three taps during one activation are reported as 3, and the next activation
        // starts counting from 0 again.
        Singleton.MonoBehaviour<Analytics>.Instance.UseSkill(touchCount);

        touchCount = 0;
    }
}
