/*
 * Root HUD context holding the hero tab and a bound hero toggle. Changes to the toggle go through
 * ContextUtility, with the hero tab's OnSelected passed as the callback for a change to true.
 */
using Slash.Unity.DataBind.Core.Data;

namespace Ignite.DataBind.HUD
{
    public class HUDContext : Context
    {
        #region Properties

        private readonly Property<bool> isHeroProperty = new Property<bool>();

        public bool IsHero
        {
            get { return this.isHeroProperty.Value; }
            private set
            {
                ContextUtility.OnToggleValueChanged(isHeroProperty, value, onChangedToTrue: heroTab.OnSelected);
            }
        }
        
        private readonly HeroTabContext heroTab = new HeroTabContext();

        public HeroTabContext HeroTab
        {
            get { return this.heroTab; }
        }
        
        #endregion Properties
    }
}
