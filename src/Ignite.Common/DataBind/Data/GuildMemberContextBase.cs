/*
 * Abstract base for bindable guild member rows that fills the fields every member view shares from
 * a GuildMemberDataBase: nickname, accumulated rune stone text, and the lead hero's icon, grade
 * and enchant label. All of these values are computed once in the constructor, which runs before
 * any subclass constructor body.
 */
using UnityEngine;
using Slash.Unity.DataBind.Core.Data;

namespace Ignite.DataBind.Data {
	public abstract class GuildMemberContextBase : Context {
		#region Fields
		private readonly Property<Sprite> leadHeroIconProperty = new Property<Sprite>();
		private readonly Property<string> leadHeroEnchantLevelProperty = new Property<string>();
		private readonly Property<string> leadHeroGradeProperty = new Property<string>();
		private readonly Property<string> nickNameProperty = new Property<string>();
		private readonly Property<string> accrueRuneStoneProperty = new Property<string>();
		#endregion Fields

		public Sprite LeadHeroIcon {
			get { return this.leadHeroIconProperty.Value; }
			private set { this.leadHeroIconProperty.Value = value; }
		}
		
		public string LeadHeroEnchantLevel {
			get { return this.leadHeroEnchantLevelProperty.Value; }
			private set { this.leadHeroEnchantLevelProperty.Value = value; }
		}
		
		public string LeadHeroGrade {
			get { return this.leadHeroGradeProperty.Value; }
			private set { this.leadHeroGradeProperty.Value = value; }
		}
		
		public string NickName {
			get { return this.nickNameProperty.Value; }
			private set { this.nickNameProperty.Value = value; }
		}
		
		public string AccrueRuneStone {
			get { return this.accrueRuneStoneProperty.Value; }
			private set { this.accrueRuneStoneProperty.Value = value; }
		}

		public GuildMemberContextBase(GuildMemberDataBase data){
			NickName = data.NickName;
			// The localized template receives the rune stone total after it has been shortened by
			// ToBigNum.
			AccrueRuneStone = string.Format(LanguageManagerExtension.ToLocalized("format_accrue_rune_stone", string.Empty), data.AccrueRuneStone.ToBigNum());
			InitializeLeadHeroProperty(data);
		}

		private void InitializeLeadHeroProperty(GuildMemberDataBase data) {
			// Looks up the lead hero's character table entry by meta data id; the icon and the
			// grade both come from that entry.
			CharacterTableData leadHeroTableData	= Singleton.Normal<CharacterManager>.Instance.GetTableData(data.LeadHero.MetaDataId);
			LeadHeroIcon 							= leadHeroTableData.GetCharacterSlotIcon();
			LeadHeroGrade							= leadHeroTableData.Grade.ToString();
			
			// Enchant levels of zero or below show no label at all instead of a formatted number.
			if (data.LeadHero.EnchantLevel <= 0) {
				LeadHeroEnchantLevel = string.Empty;
			} else {
				LeadHeroEnchantLevel = StringFormatter.FormatPlus(data.LeadHero.EnchantLevel);
			}
		}

	}
}
