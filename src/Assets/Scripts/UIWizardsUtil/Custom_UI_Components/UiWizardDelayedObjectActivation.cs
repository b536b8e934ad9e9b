/*
 * At Start, sets each listed object to its default state and starts one coroutine per entry. Each
 * coroutine waits timeToWait, in scaled or real time according to isRealTime, then applies
 * targetState. The entries run independently, so their delays overlap rather than add up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UiWizardDelayedObjectActivation : MonoBehaviour
{
    [System.Serializable]
    public class Items
    {
        public bool defaultState;
        public float timeToWait;
        public bool targetState = true;
        public bool isRealTime;
        public GameObject objectsToActivate;
    }

    public List<Items> ItemsToControl = new List<Items>();


    // Use this for initialization
    void Start()
    {
        for (int i = 0; i < ItemsToControl.Count; i++)
        {
            Items item = ItemsToControl[i];

            item.objectsToActivate.SetActive(item.defaultState);

            StartCoroutine(ActivationSequence(ItemsToControl[i]));
        }
    }

    IEnumerator ActivationSequence(Items item)
    {
        // WaitForSeconds follows Time.timeScale, so a timeScale of 0 holds these entries.
        // WaitForSecondsRealtime ignores timeScale.
        if (!(item.isRealTime))
        {
            yield return new WaitForSeconds(item.timeToWait);
        }
        else
        {
            yield return new WaitForSecondsRealtime(item.timeToWait);
        }

        item.objectsToActivate.SetActive(item.targetState);
    }
}
