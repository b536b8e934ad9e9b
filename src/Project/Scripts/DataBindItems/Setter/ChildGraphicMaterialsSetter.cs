/*
 * Applies one bound material to every Graphic found under this object, using a list cached once at
 * Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using Slash.Unity.DataBind.Foundation.Setters;

namespace Slash.Unity.DataBind.UI.Unity.Setters
{
    /// <summary>
    /// Sets the material of all child graphics.
    /// </summary>
    [AddComponentMenu("Data Bind/UnityUI/Setters/[DB] Child Image Materials Setter (Unity)")]
    public class ChildGraphicMaterialsSetter : ComponentSingleSetter<Transform, Material>
    {
        private Graphic[] graphics;

        #region Methods

        protected override void Awake()
        {
            base.Awake();
            // GetComponentsInChildren includes this object's own Graphic and, by default, only
            // active ones. Graphics added or activated after Awake are not updated.
            this.graphics = GetComponentsInChildren<Graphic>();
        }

        protected override void OnValueChanged(Material newValue)
        {
            foreach (Graphic graphic in this.graphics)
            {
                graphic.material = newValue;
            }
        }

        #endregion
    }
}
