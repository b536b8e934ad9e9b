/*
 * Backs a bindable guild emblem built from an icon layer and a background layer, each picked by an
 * id from the guild mark table, plus icon and shadow tints, a selection flag and a ranking frame
 * sprite. Every constructor first calls Reset so both ids start at -1, then assigns ids and calls
 * the refresh methods, which turn each id into a sprite through the table and the resource
 * manager. The picker constructor fills only the id whose table part type matches and stores a
 * click callback, which OnGuildMarkClicked later invokes with this instance. ChangeImage swaps a
 * single layer after construction.
 */
using UnityEngine;
using Slash.Unity.DataBind.Core.Data;
using System;

/// <summary>
/// 길드 마크 컨텍스트
/// </summary>
namespace Ignite.DataBind.Data {
	public class GuildMarkContext : Context {
		#region Fields
		/// <summary>
		/// Set only by the picker constructor and null otherwise, so clicks on display-only marks
		/// do nothing.
		/// </summary>
		private Action<GuildMarkContext> clickCallback;
		
		private readonly Property<Sprite> iconProperty = new Property<Sprite>();
		private readonly Property<Sprite> backgroundProperty = new Property<Sprite>();
		private readonly Property<Color> iconColorProperty = new Property<Color>();
		private readonly Property<Color> shadowColorProperty = new Property<Color>();
		private readonly Property<bool> isSelectedProperty = new Property<bool>();
		private readonly Property<Sprite> frameProperty = new Property<Sprite>();
		#endregion Fields

		#region  프로퍼티
		public int IconId { get; private set; }
		public int BackgroundId { get; private set; }

		public Sprite Icon {
			get { return this.iconProperty.Value; }
			private set { this.iconProperty.Value = value; }
		}

		public Sprite Background {
			get { return this.backgroundProperty.Value; }
			private set { this.backgroundProperty.Value = value; }
		}

		public Color IconColor {
			get { return this.iconColorProperty.Value; }
			private set { this.iconColorProperty.Value = value; }
		}

		public Color ShadowColor {
			get { return this.shadowColorProperty.Value; }
			private set { this.shadowColorProperty.Value = value; }
		}
		public bool IsSelected {
			get { return this.isSelectedProperty.Value; }
			private set { this.isSelectedProperty.Value = value; }
		}

		public Sprite Frame {
			get { return this.frameProperty.Value; }
			private set { this.frameProperty.Value = value; }
		}
		#endregion 프로퍼티

		#region  생성자
		/// <summary> 비어있는 길드마크 생성용 </summary>
		public GuildMarkContext () {
			// Empty mark: both ids stay at -1, so the icon and background refreshes fall back to
			// the "empty" sprite, and ranking 0 selects the default frame.
			Reset();
			RefreshGuildIcon();
			RefreshGuildBackground();
			RefreshIconColor(Color.white, Color.gray);
			RefreshFrame(0);
		}

		/// <summary> 일반 길드마크 생성용 </summary>
		public GuildMarkContext (int iconId, int backgroundId, string iconColor, string shadowColor, int ranking = 0) {
			Reset();
			IconId = iconId;
			BackgroundId = backgroundId;
			RefreshGuildIcon();
			RefreshGuildBackground();
			// Colors arrive as hex strings and are converted here; the shadow tint is kept
			// separately from the icon tint.
			RefreshIconColor(ColorExtension.HexStringToColor(iconColor), ColorExtension.HexStringToColor(shadowColor));
			RefreshFrame(ranking);
		}

		/// <summary> 길드 마크 선택용 </summary>
		public GuildMarkContext(int id, Action<GuildMarkContext> clickCallback) {
			Reset();
			CSVData.GuildMarkData data = Singleton.Normal<CSVData>.Instance.GetGuildMarkDataById(id);
			this.clickCallback = clickCallback;
			// Only one layer is filled; the other id keeps the -1 from Reset and so shows the
			// "empty" sprite.
			if (data.PartType == CSVData.GuildMarkData.MarkType.ICON) {
				IconId = id;
			} else {
				BackgroundId = id;
			}
			RefreshGuildIcon();
			RefreshGuildBackground();
			RefreshIconColor(Color.white, Color.gray);
		}
	#endregion

	#region 퍼블릭 메서드	
		public void OnGuildMarkClicked() {
			if (this.clickCallback != null) {
				this.clickCallback(this);
			}
		}

		/// <summary>
		/// Replaces one layer by id; only the icon case can retint, and colors passed along with a
		/// background id are not applied.
		/// </summary>
		public void ChangeImage(int id, CSVData.GuildMarkData.MarkType type, string iconColor = null, string shadowColor = null) {
			CSVData.GuildMarkData data = Singleton.Normal<CSVData>.Instance.GetGuildMarkDataById(id);
			// A mismatch between the requested type and the table's part type is logged, but the
			// switch still follows the requested type.
			if (type != data.PartType) {
				Debug.LogError("Wrong GuildMark Id");
			}
			switch (type) {
			case CSVData.GuildMarkData.MarkType.ICON:
				IconId = id;
				RefreshGuildIcon();
				if (iconColor != null) IconColor = ColorExtension.HexStringToColor(iconColor);
				if (shadowColor != null) ShadowColor = ColorExtension.HexStringToColor(shadowColor);
				break;
			case CSVData.GuildMarkData.MarkType.BACKGROUND:
				BackgroundId = id;
				RefreshGuildBackground();
				break;
			}
		}
	#endregion

	#region  프라이빗 메서드
		/// <summary>
		/// Must run before any id is assigned, since -1 is the value the refresh methods treat as
		/// no selection.
		/// </summary>
		private void Reset(){
			this.Icon = null;
			this.Background = null;
			IconId = -1;
			BackgroundId = -1;
			ChangeSelectState(false);
		} 
		
		private void RefreshGuildIcon(){
			CSVData.GuildMarkData data = Singleton.Normal<CSVData>.Instance.GetGuildMarkDataById(IconId);

			// The entry's Icon name is loaded from the icon_guild folder; an id of -1, or one
			// without a table entry, yields the "empty" sprite.
			if (data != null && IconId != -1) {
				this.Icon = Singleton.Normal<ResourceManager>.Instance.LoadSprite("icon_guild/" + data.Icon);	
			} else {
				this.Icon = Singleton.Normal<ResourceManager>.Instance.LoadSprite("empty");
			}
		}
		
		private void RefreshGuildBackground(){
			CSVData.GuildMarkData data = Singleton.Normal<CSVData>.Instance.GetGuildMarkDataById(BackgroundId);
			
			if (data != null && BackgroundId != -1) {
				// Backgrounds come from the same table and folder and also use the entry's Icon
				// field.
				this.Background = Singleton.Normal<ResourceManager>.Instance.LoadSprite("icon_guild/" + data.Icon);		
			} else {
				this.Background = Singleton.Normal<ResourceManager>.Instance.LoadSprite("empty");
			}
		}

		public void RefreshIconColor(Color color, Color shadow){
			IconColor = color;
			ShadowColor = shadow;
		}

		/// <summary>
		/// Maps ranking to a frame: 1 gives item_rank6, 2 gives item_rank5, 3 gives item_rank4, 4
		/// to 10 give item_rank3, and anything else (0, negatives, 11 and above) gives item_rank1;
		/// for example, ranking 7 loads item_rank3.
		/// </summary>
		private void RefreshFrame(int ranking) {
			string path = "item_rank/";
			if (ranking == 1) Frame = Singleton.Normal<ResourceManager>.Instance.LoadSprite(path + "item_rank6");
			else if (ranking == 2) Frame = Singleton.Normal<ResourceManager>.Instance.LoadSprite(path + "item_rank5");
			else if (ranking == 3) Frame = Singleton.Normal<ResourceManager>.Instance.LoadSprite(path + "item_rank4");
			else if (ranking >= 4 && ranking <= 10) Frame = Singleton.Normal<ResourceManager>.Instance.LoadSprite(path + "item_rank3");
			else Frame = Singleton.Normal<ResourceManager>.Instance.LoadSprite(path + "item_rank1");
		}

		/// <summary>
		/// Public so list owners can toggle the highlight; Reset also calls it so every mark starts
		/// unselected.
		/// </summary>
		public void ChangeSelectState(bool state) {
			this.IsSelected = state;
		}
	#endregion
	}
}
