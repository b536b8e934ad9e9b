/*
 * A MonoBehaviour with an empty constructor and empty Start and Update methods.
 */
using UnityEngine;

public class ItemInfoContext : MonoBehaviour
{
    #region Constructors
    public ItemInfoContext() : base()
    {
    }
    #endregion

    #region Unity Callbacks
    private void Start()
    {
    }

    private void Update()
    {
    }
    #endregion
}
