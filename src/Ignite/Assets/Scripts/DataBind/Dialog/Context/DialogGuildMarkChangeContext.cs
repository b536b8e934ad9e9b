/*
 * Backs the guild mark editor. On first build it lists every icon and background mark from CSV
 * data, each with a click callback into SelectGuildMarkCallback. Picking an icon or background
 * updates a shared PreviewMark and keeps one entry of each kind selected. Picking a background
 * also resets the colors from that background's color codes and rebuilds the color picker list.
 * ConfirmButtonCallback hands the preview's ids and colors to the callback from the dialog data
 * and closes the dialog.
 */
namespace Ignite.DataBind.Dialog
{
    using System;
    using System.Linq;
    using Data;
    using Singleton;
    using Slash.Unity.DataBind.Core.Data;
    using Data = Slash.Unity.DataBind.Core.Data;

    public class DialogGuildMarkChangeContext : DialogContext<DialogDataGuildMarkChange>
    {
        private readonly Property<GuildMarkContext> previewMarkProperty = new Property<GuildMarkContext>();

        public GuildMarkContext PreviewMark
        {
            get { return this.previewMarkProperty.Value; }
            private set { this.previewMarkProperty.Value = value; }
        }

        private readonly Collection<GuildMarkContext> icons = new Collection<GuildMarkContext>();

        public Collection<GuildMarkContext> Icons
        {
            get { return this.icons; }
        }

        private readonly Collection<GuildMarkContext> backgrounds = new Collection<GuildMarkContext>();

        public Collection<GuildMarkContext> Backgrounds
        {
            get { return this.backgrounds; }
        }

        private readonly Collection<GuildMarkColorContext> iconColor = new Collection<GuildMarkColorContext>();

        public Collection<GuildMarkColorContext> IconColor
        {
            get { return this.iconColor; }
        }

        /// <summary>
        /// The color entry currently highlighted. It is compared by reference to detect a repeated
        /// click on the same picker.
        /// </summary>
        private GuildMarkColorContext selectedColorPicker;

        private GuildMarkContext selectedIcon;

        private GuildMarkContext background;

        /// <summary>
        /// Hex color strings: selectedIconColor is the picked color entry and selectedShadowColor
        /// is its paired shadow color.
        /// </summary>
        private string selectedIconColor;

        private string selectedShadowColor;

        private bool backgroundIsSelected;

        private Action<int, int, string, string> callback;
        
        public override void UpdateData(DialogDataGuildMarkChange data)
        {
            // Later UpdateData calls keep the existing lists, selections and callback.
            if (this.IsAreadyBuild)
            {
                return;
            }

            this.callback = data.Callback;
            this.selectedIcon = null;
            this.background = null;

            this.PreviewMark = new GuildMarkContext();

            var iconData = Singleton.Normal<CSVData>.Instance.GetAllGuildMarkDataByType(CSVData.GuildMarkData.MarkType.ICON);
            var backgroundData = Singleton.Normal<CSVData>.Instance.GetAllGuildMarkDataByType(CSVData.GuildMarkData.MarkType.BACKGROUND);

            this.Icons.Clear();
            this.Backgrounds.Clear();

            foreach (var elem in iconData)
            {
                // Copying the loop variable gives each lambda its own entry, because under pre-C#
                // 5 rules a foreach variable is shared by all closures of the loop.
                var current = elem;
                this.Icons.Add(new GuildMarkContext(current.Key, (context) => 
                { 
                    this.SelectGuildMarkCallback(context, current.Value, CSVData.GuildMarkData.MarkType.ICON); 
                }));
            }

            foreach (var elem in backgroundData)
            {
                var current = elem;
                this.Backgrounds.Add(new GuildMarkContext(current.Key, (context) => 
                { 
                    this.SelectGuildMarkCallback(context, current.Value, CSVData.GuildMarkData.MarkType.BACKGROUND); 
                }));
            }
        }

        private void SelectGuildMarkCallback(GuildMarkContext mark, CSVData.GuildMarkData data, CSVData.GuildMarkData.MarkType type)
        {
            switch (type)
            {
                case CSVData.GuildMarkData.MarkType.ICON:
                    // Only one icon stays selected: the previous one is deselected before the new
                    // mark is highlighted.
                    if (this.selectedIcon != null)
                    {
                        this.selectedIcon.ChangeSelectState(false);
                    }

                    this.selectedIcon = mark;
                    this.selectedIcon.ChangeSelectState(true);
                    this.PreviewMark.ChangeImage(this.selectedIcon.IconId, CSVData.GuildMarkData.MarkType.ICON);
                    break;
                case CSVData.GuildMarkData.MarkType.BACKGROUND:
                    if (this.background != null)
                    {
                        this.background.ChangeSelectState(false);
                    }
                    
                    this.background = mark;
                    this.background.ChangeSelectState(true);
                    this.PreviewMark.ChangeImage(background.BackgroundId, CSVData.GuildMarkData.MarkType.BACKGROUND);

                    // A new background sets the default pairing: its first color code is the icon
                    // color and its last is the shadow color, so a single code gives both the same
                    // value. First and Last need at least one code.
                    this.selectedIconColor = data.ColorCode.First();
                    this.selectedShadowColor = data.ColorCode.Last();
                    this.PreviewMark.RefreshIconColor(this.selectedIconColor.HexStringToColor(), this.selectedShadowColor.HexStringToColor());

                    // The picker list is rebuilt on each background pick, replacing the previous
                    // entries.
                    this.DisplayColorPicker(this.backgroundIsSelected, data);
                    break;
            }
        }

        private void DisplayColorPicker(bool isDeselected, CSVData.GuildMarkData data)
        {
            this.IconColor.Clear();

            var count = data.ColorCode.Length;
            for (var i = 0; i < count; i++)
            {
                var element = data.ColorCode[i];
                // idx is declared inside the loop, so each picker's closure keeps its own counter,
                // starting one before the picker's own index.
                var idx = i - 1;

                this.IconColor.Add(
                    new GuildMarkColorContext(
                        element, 
                        (curPicker) =>
                        {
                            // Clicking the already selected picker advances idx, so repeated
                            // clicks cycle the shadow color through the codes. The counter
                            // persists in the closure between clicks.
                            if (this.selectedColorPicker == curPicker)
                            {
                                idx++;
                            }
                            else if (this.selectedColorPicker != null)
                            {
                                this.selectedColorPicker.ChangeSelectState(false);
                            }

                            this.selectedColorPicker = curPicker;
                            this.selectedColorPicker.ChangeSelectState(true);

                            this.selectedIconColor = element;
                            // Adding count before the modulo keeps the index non-negative. With 3
                            // codes, the first click on picker 0 uses idx -1, giving (-1+3)%3 = 2,
                            // the last code. Further clicks on it give 0, then 1, then 2, then
                            // (3+3)%3 = 0. A first click on picker 1 uses idx 0, the code before
                            // it.
                            this.selectedShadowColor = data.ColorCode[((idx + count) % count)];
                            this.PreviewMark.RefreshIconColor(this.selectedIconColor.HexStringToColor(), this.selectedShadowColor.HexStringToColor());
                        }));
            }
        }

        public void ConfirmButtonCallback()
        {
            // An icon and a background must both have been picked. Otherwise a fade alert with the
            // guild_mark_not_select text is shown and the dialog stays open.
            if (this.selectedIcon == null || this.background == null)
            {
                var message = LanguageManagerExtension.ToLocalized("guild_mark_not_select", string.Empty);
                var dialogData = new DialogDataFadeAlert(message);
                Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
                
                return;
            }

            // Ids and colors are read from PreviewMark and converted to HTML color strings, rather
            // than taken from the stored hex strings.
            this.callback(
                this.PreviewMark.IconId, 
                this.PreviewMark.BackgroundId, 
                this.PreviewMark.IconColor.ToHtmlCol(), 
                this.PreviewMark.ShadowColor.ToHtmlCol());

            Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.GuildMarkChange);
        }

        public void CloseButtonCallback()
        {
            Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.GuildMarkChange);
        }
    }
}
