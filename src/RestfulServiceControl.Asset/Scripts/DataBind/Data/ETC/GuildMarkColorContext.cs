/*
 * Binds one selectable color swatch for the guild mark editor. The hex string passed in becomes
 * PickedColor, a click hands this context to the owner's callback, and the owner marks the
 * selection through ChangeSelectState.
 */
using Slash.Unity.DataBind.Core.Data;
using UnityEngine;
using UnityEngine.UI;

namespace Ignite.DataBind.Data
{
    using System;

    public class GuildMarkColorContext : Context
    {
        private Action<GuildMarkColorContext> clickCallback;

        private readonly Property<Sprite> iconProperty = new Property<Sprite>();
        private readonly Property<Color> pickedColorProperty = new Property<Color>();
        private readonly Property<bool> isMainColorProperty = new Property<bool>();

        public Color PickedColor
        {
            get { return pickedColorProperty.Value; }
            private set { pickedColorProperty.Value = value; }
        }

        public bool IsMainColor
        {
            get { return isMainColorProperty.Value; }
            private set { isMainColorProperty.Value = value; }
        }

        /// <summary>
        /// Leaves clickCallback null, so clicks on a swatch built this way do nothing.
        /// </summary>
        public GuildMarkColorContext()
        {
            this.Reset();
        }

        public GuildMarkColorContext(string hexColor, Action<GuildMarkColorContext> clickCallback)
        {
            this.Reset();
            this.clickCallback = clickCallback;
            PickedColor = ColorExtension.HexStringToColor(hexColor);
        }

        public void OnGuildMarkClicked()
        {
            if (this.clickCallback != null)
            {
                this.clickCallback(this);
            }
        }

        private void Reset()
        {
        }

        /// <summary>
        /// Sets the bound IsMainColor flag; the owner calls it to mark or unmark this swatch.
        /// </summary>
        internal void ChangeSelectState(bool v)
        {
            IsMainColor = v;
        }
    }
}
