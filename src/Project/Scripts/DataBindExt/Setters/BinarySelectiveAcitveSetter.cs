using UnityEngine;
using Slash.Unity.DataBind.Foundation.Setters;

namespace Slash.Unity.DataBind.Foundation.Setters
{
    /// <summary>
    /// Sets the bound boolean value as the active state of a game object.
    /// </summary>
    [AddComponentMenu("Data Bind/Foundation/Setters/[DB] Binary Selective Active Setter")]
    public class BinarySelectiveAcitveSetter : SingleSetter<bool>
    {
        public GameObject TrueTarget;

        public GameObject FalseTarget;

        #region Methods

        /// <summary>
        /// The two targets always get opposite active states. Either one may be left unassigned,
        /// and it is then skipped.
        /// </summary>
        protected override void OnValueChanged(bool newValue)
        {
            if (TrueTarget != null)
                TrueTarget.SetActive(newValue);

            if (FalseTarget != null)
                FalseTarget.SetActive(!newValue);

        }

        #endregion
    }
}
