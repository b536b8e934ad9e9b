/*
 * Hero tab context with toggles for the party and inventory sub-tabs. Each toggle setter goes
 * through ContextUtility.OnToggleValueChanged and passes the matching sub-tab's OnSelected as the
 * callback for a change to true. HUDContext passes this class's OnSelected for its hero toggle,
 * and OnSelected sets IsParty, so selecting the hero tab also selects the party sub-tab.
 */
using Slash.Unity.DataBind.Core.Data;

namespace Ignite.DataBind.HUD
{
    public class HeroTabContext : Context
    {
        private readonly LanguageManager languageManager;
        
        #region Properties

        private readonly Property<bool> isPartyProperty = new Property<bool>();

        public bool IsParty
        {
            get { return this.isPartyProperty.Value; }
            private set
            {
                // Refers to the party field declared below. Field initializers run during
                // construction, before any setter call, so the sub-tab already exists here.
                ContextUtility.OnToggleValueChanged(isPartyProperty, value, onChangedToTrue: party.OnSelected);
            }
        }
        
        private readonly Property<bool> isInventoryProperty = new Property<bool>();
        public bool IsInventory
        {
            get { return this.isInventoryProperty.Value; }
            private set
            {
                ContextUtility.OnToggleValueChanged(isInventoryProperty, value, onChangedToTrue: inventory.OnSelected);
            }
        }
        
        private readonly PartySubTabContext party = new PartySubTabContext();

        public PartySubTabContext Party
        {
            get { return this.party; }
        }
        
        private readonly InventorySubTabContext inventory = new InventorySubTabContext();

        public InventorySubTabContext Inventory
        {
            get { return this.inventory; }
        }
		#endregion Properties
        
        public HeroTabContext()
        {
            // Cached from the singleton once, at construction.
            languageManager = LanguageManager.Instance;
        }

        #region Events
		
		/// <summary>
		/// Sets only IsParty and leaves IsInventory as it is.
		/// </summary>
		public void OnSelected()
        {
            IsParty = true;
        }
        
        #endregion
    }
}
