/*
 * Builds the bound view of one hero row: portrait, profile icons, stats, soul stone progress, hire
 * state and up to two equipped items. UpdateData(int) fills all of it. It finds the player's hero
 * by table id or, if there is none, by the entry's character category, and uses table values when
 * the player has no such hero. The constructor sets the row margins and subscribes the
 * parameterless UpdateData to notifications, so later artifact changes, and hero changes for rows
 * outside the party, refill the row using the stored TableId. Hiring and icon or equipment clicks
 * go through services and open dialogs.
 */
using UnityEngine;
using System.Linq;
using Ignite.Core.UI;
using Slash.Unity.DataBind.Core.Data;
using Boomlagoon.JSON;

namespace Ignite.DataBind.Data
{
	public class HeroDataContext : Context
	{
		/// <summary>
		/// Soul stones needed for the next step; UpdateData stores it so the hire request sends the
		/// same amount the row displayed.
		/// </summary>
		int cost;
		/// <summary>
		/// UpdateData(int) has to be called after construction; until then TableId is 0 and the
		/// bound values keep their defaults.
		/// </summary>
		public HeroDataContext( LIST_ITEM_POSITION pos, bool isInParty )
		{
			SetMargin( pos );

			// HeroData 의 변화를 감지하는 옵저버 설정
			if ( !isInParty)
			{
				// Rows built for a party skip hero property notifications; the artifact
				// notification below is subscribed for every row.
				Singleton.Normal<NotificationCenter>.Instance.Observe( NotificationCenter.Subject.HeroProperty, UpdateData );
			}
			
			Singleton.Normal<NotificationCenter>.Instance.Observe( NotificationCenter.Subject.ArtifactPropertyChange, UpdateData );
		}
		#region Property
		private readonly Property<Sprite> iconProperty = new Property<Sprite>();
		private readonly Property<float> soulStoneRateProperty = new Property<float>();
		private readonly Property<string> soulStoneTextProperty = new Property<string>();
		private readonly Property<float> totalSoulStoneRateProperty = new Property<float>();
		private readonly Property<Color> totalSoulStoneColorProperty = new Property<Color>();
		private readonly Property<Sprite> classImgProperty = new Property<Sprite>();
		private readonly Property<Sprite> raceImgProperty = new Property<Sprite>();
		private readonly Property<Sprite> homeTownImgProperty = new Property<Sprite>();
		private readonly Property<Sprite> genderImgProperty = new Property<Sprite>();
		private readonly Property<string> gradeTextProperty = new Property<string>();
		private readonly Property<string> enchantTextProperty = new Property<string>();
		private readonly Property<string> nameProperty = new Property<string>();
		private readonly Property<string> hPTextProperty = new Property<string>();
		private readonly Property<Sprite> attackImgProperty = new Property<Sprite>();
		private readonly Property<string> attackTextProperty = new Property<string>();
		private readonly Property<string> pDefTextProperty = new Property<string>();
		private readonly Property<string> mDefTextProperty = new Property<string>();
		private readonly Property<bool> isHiredProperty = new Property<bool>();
		private readonly Property<bool> canHireProperty = new Property<bool>();
		private readonly Property<bool> cantHireProperty = new Property<bool>();
		private readonly Property<string> hireTextProperty = new Property<string>();
		private readonly Property<EquipmentItemContext> equipmentAProperty = new Property<EquipmentItemContext>();
		private readonly Property<EquipmentItemContext> equipmentBProperty = new Property<EquipmentItemContext>();
		private readonly Property<bool> isCoveredProperty = new Property<bool>();
		private readonly Property<Vector2> topMarginProperty = new Property<Vector2>();
		private readonly Property<Vector2> bottomMarginProperty = new Property<Vector2>();
		private readonly Property<bool> isNewProperty = new Property<bool>();
		
		public Sprite Icon
		{
			get { return this.iconProperty.Value; }
			private set { this.iconProperty.Value = value; }
		}
		
		public float SoulStoneRate
		{
			get { return this.soulStoneRateProperty.Value; }
			private set { this.soulStoneRateProperty.Value = value; }
		}
		
		public string SoulStoneText
		{
			get { return this.soulStoneTextProperty.Value; }
			private set { this.soulStoneTextProperty.Value = value; }
		}
		
		public float TotalSoulStoneRate
		{
			get { return this.totalSoulStoneRateProperty.Value; }
			private set { this.totalSoulStoneRateProperty.Value = value; }
		}
		
		public Color TotalSoulStoneColor
		{
			get { return this.totalSoulStoneColorProperty.Value; }
			private set { this.totalSoulStoneColorProperty.Value = value; }
		}
		
		public Sprite ClassImg
		{
			get { return this.classImgProperty.Value; }
			private set { this.classImgProperty.Value = value; }
		}
		
		public Sprite RaceImg
		{
			get { return this.raceImgProperty.Value; }
			private set { this.raceImgProperty.Value = value; }
		}
		
		public Sprite HomeTownImg
		{
			get { return this.homeTownImgProperty.Value; }
			private set { this.homeTownImgProperty.Value = value; }
		}
		
		public Sprite GenderImg
		{
			get { return this.genderImgProperty.Value; }
			private set { this.genderImgProperty.Value = value; }
		}
		
		public string GradeText
		{
			get { return this.gradeTextProperty.Value; }
			private set { this.gradeTextProperty.Value = value; }
		}
		
		public string EnchantText
		{
			get { return this.enchantTextProperty.Value; }
			private set { this.enchantTextProperty.Value = value; }
		}
		
		public string Name
		{
			get { return this.nameProperty.Value; }
			private set { this.nameProperty.Value = value; }
		}
		
		public string HPText
		{
			get { return this.hPTextProperty.Value; }
			private set { this.hPTextProperty.Value = value; }
		}
		
		public Sprite AttackImg
		{
			get { return this.attackImgProperty.Value; }
			private set { this.attackImgProperty.Value = value; }
		}
		
		public string AttackText
		{
			get { return this.attackTextProperty.Value; }
			private set { this.attackTextProperty.Value = value; }
		}
		
		public string PDefText
		{
			get { return this.pDefTextProperty.Value; }
			private set { this.pDefTextProperty.Value = value; }
		}
		
		public string MDefText
		{
			get { return this.mDefTextProperty.Value; }
			private set { this.mDefTextProperty.Value = value; }
		}
		
		public bool IsHired
		{
			get { return this.isHiredProperty.Value; }
			private set { this.isHiredProperty.Value = value; }
		}
		
		public bool CanHire
		{
			get { return this.canHireProperty.Value; }
			private set { this.canHireProperty.Value = value; }
		}
		
		public bool CantHire
		{
			get { return this.cantHireProperty.Value; }
			private set { this.cantHireProperty.Value = value; }
		}
		
		public string HireText
		{
			get { return this.hireTextProperty.Value; }
			private set { this.hireTextProperty.Value = value; }
		}
		
		public EquipmentItemContext EquipmentA
		{
			get { return this.equipmentAProperty.Value; }
			private set { this.equipmentAProperty.Value = value; }
		}
		
		public EquipmentItemContext EquipmentB
		{
			get { return this.equipmentBProperty.Value; }
			private set { this.equipmentBProperty.Value = value; }
		}
		
		public bool IsCovered
		{
			get { return this.isCoveredProperty.Value; }
			private set { this.isCoveredProperty.Value = value; }
		}
		
		public Vector2 TopMargin
		{
			get { return this.topMarginProperty.Value; }
			private set { this.topMarginProperty.Value = value; }
		}
		
		public Vector2 BottomMargin
		{
			get { return this.bottomMarginProperty.Value; }
			private set { this.bottomMarginProperty.Value = value; }
		}
		
		public bool IsNew
		{
			get { return this.isNewProperty.Value; }
			set { this.isNewProperty.Value = value; }
		}

		/// <summary>
		/// Set by UpdateData, possibly to the table id of another hero in the same character
		/// category; notification refreshes reuse it.
		/// </summary>
		public int TableId { get; private set;}
		#endregion
		#region Base
		
		/// <summary>
		/// TOP rows get 6 at the top and -34 at the bottom, BOTTOM rows the reverse, and MIDDLE
		/// rows -34 on both; any other position leaves both margins at zero vectors.
		/// </summary>
		private void SetMargin( LIST_ITEM_POSITION position )
		{
			switch( position )
			{
				case LIST_ITEM_POSITION.TOP :
					TopMargin = new Vector2( 6f, 2f );
					BottomMargin = new Vector2( -34f, 2f );
					break ;
				case LIST_ITEM_POSITION.MIDDLE :
					TopMargin = new Vector2( -34f, 2f );
					BottomMargin = new Vector2( -34f, 2f );
					break ;
				case LIST_ITEM_POSITION.BOTTOM :
					TopMargin = new Vector2( -34f, 2f );
					BottomMargin = new Vector2( 6f, 2f );
					break ;
			}
		}

		public void UpdateData( int id )
		{
			TableId = id;
			MainGameManager mainManager = Singleton.MonoBehaviour<MainGameManager>.Instance ;
			HirableHeroData heroDataByTableID = mainManager.PlayerData.GetHirableCharacterDataByTableID( id ) ;
			CharacterTableData tableData = Singleton.Normal<CharacterManager>.Instance.GetTableData( TableId );
			
			// The player owns no hero with this exact table id, so look for one in the same
			// character category; if one is found, switch TableId and the table data to that
			// hero's entry.
			if( heroDataByTableID == null)
			{
				heroDataByTableID = mainManager.PlayerData.FindCharacterByGroupName( tableData.CharacterCategory );
				if( heroDataByTableID != null)
				{
					TableId = heroDataByTableID.TableId ;
					tableData = Singleton.Normal<CharacterManager>.Instance.GetTableData( TableId );
				}
			}

			// Needs both an owned hero and its hired flag; a hero that is found but not hired
			// still supplies its own stones and stats below.
			IsHired = heroDataByTableID != null && heroDataByTableID.IsHired;
			Name = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage( tableData.Description.CharacterNameKey );
			Icon = Singleton.Normal<ResourceManager>.Instance.LoadSprite( "character_icon/" + tableData.CharacterIconResource );
			GradeText = tableData.Grade.ToString();
            
            AbilityStyleBase ability = ( heroDataByTableID == null )
				? tableData.TableAbilityValue.Clone() : heroDataByTableID.GetAbilityHeroTabStyle();
			
			HPText = ability[ AbilityEnums.ABILITY.HP ].ToBigNum();
			AttackText = ability[ AbilityEnums.ABILITY.ATK ].ToBigNum();
			PDefText = ability.ToDefencePct( AbilityEnums.ABILITY.P_DEF );
			MDefText = ability.ToDefencePct( AbilityEnums.ABILITY.M_DEF );
            
			// The enchant label is shown only for an owned hero above level 0; for example, level
			// 3 shows +3.
			if( heroDataByTableID != null && heroDataByTableID.EnchantLevel > 0 )
			{
				EnchantText = "+" + heroDataByTableID.EnchantLevel;
			}
			else
			{
				EnchantText = string.Empty;
			}
			
			ClassImg = Singleton.Normal<ResourceManager>.Instance.LoadSprite( "ui/icon_class_" + tableData.Profile.Class.ToString().ToLower() );
			RaceImg = Singleton.Normal<ResourceManager>.Instance.LoadSprite( "ui/icon_race_" + tableData.Profile.Race );
			HomeTownImg = Singleton.Normal<ResourceManager>.Instance.LoadSprite( "ui/icon_area_" + tableData.Profile.Area );
			GenderImg = Singleton.Normal<ResourceManager>.Instance.LoadSprite( "ui/icon_gender_" + tableData.Profile.Gender.ToString().ToLower() );
			// AttackType NONE shows no attack icon and loads no sprite.
			AttackImg = ( tableData.AttackType == AttackType.NONE ) ? null : Singleton.Normal<ResourceManager>.Instance.LoadSprite( "ui/icon_status_attack_" + tableData.AttackType.ToString().ToLower() ) ;

			// A hero the player does not own counts as holding 0 soul stones.
			double stoneAmount = ( heroDataByTableID == null ) ? 0 : heroDataByTableID.HeroStone.value;

            // GetCost reads the IsHired value just computed, so this line must come after IsHired
            // is set.
            cost = GetCost( IsHired, tableData );
            
            // 99%일때 인터랙션이 허접해서 100%로 변경
            int maxGrade = Singleton.Normal<CSVData>.Instance.GetConstantValue<int>( "hero_max_grade" );
            // At max grade the bar is full and the text reads MAX; otherwise, for example, 30
            // stones against a cost of 50 gives 0.6 and the text 30/50.
            SoulStoneRate = ( tableData.Grade == maxGrade ) ? 1f : (float)stoneAmount / (float)cost;
			SoulStoneText = ( tableData.Grade == maxGrade ) ? "MAX" : stoneAmount + "/" + cost;
			IsNew = false;
			
			if( IsHired )
			{
				IsNew = heroDataByTableID.IsNew;
				// Adds the group stones to the hero's own stones and caps the result at 1; for
				// example, (30 + 40) / 50 = 1.4 is shown as 1.
				TotalSoulStoneRate = Mathf.Min( 1f, (float)( stoneAmount + heroDataByTableID.GroupStone.value ) / (float)cost );
				TotalSoulStoneColor = heroDataByTableID.GroupStone.GetStoneColor();
				// Both slots are cleared first, so a slot with nothing equipped does not keep an
				// item context from an earlier refresh.
				EquipmentA = null;
				EquipmentB = null;
				if( heroDataByTableID.EquippedWeaponID.HasValue )
				{
					EquipmentData data = mainManager.PlayerData.GetEquipmentDataByID( heroDataByTableID.EquippedWeaponID.Value );
					EquipmentA = new EquipmentItemContext( data );
					// A click on either equipped item opens the hero detail on its equipment view.
					EquipmentA.Clicked += OnEquipmentsClicked;
				}
				if( heroDataByTableID.EquippedAccessoryID.HasValue )
				{
					EquipmentData data = mainManager.PlayerData.GetEquipmentDataByID( heroDataByTableID.EquippedAccessoryID.Value );
					EquipmentB = new EquipmentItemContext( data );
					EquipmentB.Clicked += OnEquipmentsClicked;
				}
			}
			else
			{
				// Hiring is possible once the stones reach the cost; for example, 50 of 50 is
				// enough.
				CanHire = stoneAmount >= cost;
				CantHire = !CanHire;
				TotalSoulStoneRate = 0f;
				HireText = ( CanHire ) ? Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage( "contract_hero" )
					: Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage( "contract_unavailable" );
			}
			// For a hired hero CanHire keeps its value from earlier refreshes, but IsHired alone
			// makes IsCovered false.
			IsCovered = !IsHired && !CanHire;
		}
		
		/// <summary>
		/// The parameterless overload registered as the notification handler; it refreshes with the
		/// stored TableId.
		/// </summary>
		private void UpdateData()
		{
			UpdateData( TableId );
		}


        /// <summary>
        /// A hired hero pays the promotion cost for its current grade; an unhired one pays the base
        /// hire cost plus every promotion step below its grade. For grade 3, unhired costs base +
        /// entry 0 + entry 1 and hired costs entry 2; unhired grade 1 costs only the base.
        /// </summary>
        private int GetCost(bool isHired, CharacterTableData tableData)
        {
            int cost = 0;

            if (isHired)
            {
                cost = ConstantValue.requiredSoulstoneForHeroPromotion[(tableData.Grade) - 1];
            }
            else
            {
                cost = ConstantValue.HeroHireBaseCost;

                for (int i = 1; i < tableData.Grade; i++)
                {
                    cost += ConstantValue.requiredSoulstoneForHeroPromotion[(i) - 1];
                }
            }
            return cost;
        }

		private void OpenHeroDetailPopup( DialogDataHeroDetail.DISPLAY_STATE mode )
		{
			// HeroService.SetOldTag receives this context and is called only for hired heroes.
			if( IsHired )
			{
				HeroService.SetOldTag( this );
			}

			// HeroTab 에서 새로 뽑기 안하면 new 아이콘 제거하고 창 염
			var dialog = new DialogDataHeroDetail( TableId, DialogDataHeroDetail.DISPLAY_FROM.HEROTAB, mode );
			Singleton.Normal<DialogManager>.Instance.PushFirst( 	dialog );
		}

		public void OnHireButtonClicked()
		{
			UISoundController.Play( UISoundType.Button );
			// Looks the hero up again by the current TableId, which may be the same-category hero
			// chosen in UpdateData.
			HirableHeroData data = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHirableCharacterDataByTableID( TableId );
			// Sends the cost stored at the last refresh; when the call succeeds, the response goes
			// to HeroService.Hire and the row is rebuilt from the stored TableId.
			APIHelper.HeroHire( data.Id, cost, ( JSONObject json ) =>
			{
				HeroService.Hire( json );
				UpdateData();
			}, null );
		}

		public void OnHireCautionButtonClicked()
		{
			UISoundController.Play( UISoundType.Button );
			// Shows the localized hire caution text in a fade alert and sends no request.
			var dialog = new DialogDataFadeAlert( Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage( "hero_hire_caution" ), null, 1.5f );
			Singleton.Normal<DialogManager>.Instance.PushFirst( 	dialog );
		}

		public void OnHeroIconClicked()
		{
			UISoundController.Play( UISoundType.Button );
			OpenHeroDetailPopup( DialogDataHeroDetail.DISPLAY_STATE.STATISTICS );
		}

		/// <summary>
		/// The clicked item is ignored, so both slots open the same equipment view.
		/// </summary>
		private void OnEquipmentsClicked( EquipmentItemContext context )
		{
			UISoundController.Play( UISoundType.Button );
			OpenHeroDetailPopup( DialogDataHeroDetail.DISPLAY_STATE.EQUIPMENTS );
		}

		#endregion
	}
}
