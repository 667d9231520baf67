using ArtColoringBook.Assets;
using ArtColoringBook.Menu;
using ArtColoringBook.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Player.Scenes
{
    /// <summary>
    /// The prefabs of the project, built in code as prefab templates (Runtime.MakeTemplate): those
    /// that Stock hands out, and those a scene refers to directly (the More Games page dot).
    /// </summary>
    public static class Templates
    {
        /// <summary>Height of a category page (the racks strip of the menu).</summary>
        public const float PageHeight = 1140f;

        /// <summary>The page dot of the More Games pager (CPagesBehaviour.PageItemSample).</summary>
        public static CPageItem PageDot { get; private set; }

        /// <summary>Fills Stock's template fields for the menu; called while the Login scene is built.</summary>
        public static void BuildMenu(Stock stock)
        {
            stock.rackPrefab = RackTemplate();
            stock.category = CategoryTemplate();
            stock.label = LabelTemplate();
            stock.previewElement = PreviewTemplate();
            stock.menuElement = MenuElementTemplate();
            stock.adElement = AdTemplate("AdElement", 800, 400);
            stock.topAdElement = AdTemplate("TopAd", 1080, 360);
            PageDot = DotTemplate().GetComponent<CPageItem>();
        }

        // The coloring scene's prefabs are built by PaletteTemplates.

        private static GameObject RackTemplate()
        {
            GameObject go = Ui.Node("Rack", null, 0, 0, 0, 0);
            go.AddComponent<Rack>();
            return Runtime.MakeTemplate(go);
        }

        /// <summary>One category page: a vertical scroll whose Content stacks the menu elements.</summary>
        private static GameObject CategoryTemplate()
        {
            GameObject go = Ui.Node("Category", null, 0, 0, 1080, PageHeight);
            go.AddComponent<LayoutElement>();
            RectTransform content = Ui.ScrollColumn(go, "Content", PageHeight);
            go.AddComponent<Category>().Content = content;
            return Runtime.MakeTemplate(go);
        }

        /// <summary>A category's tab in the label strip: its title and the premium badge.</summary>
        private static GameObject LabelTemplate()
        {
            GameObject go = Ui.Node("Label", null, 0, 0, 250, 100);
            Ui.Image(go, "label_background", Color.white);
            Label label = go.AddComponent<Label>();
            label.label = Ui.Text("LabelText", go.transform, 0, 0, 200, 80, string.Empty);
            GameObject badge = Ui.Node("Premium", go.transform, 100, 30, 40, 40);
            label.premium = Ui.Image(badge, "premium_badge", Color.white);
            return Runtime.MakeTemplate(go);
        }

        private static GameObject PreviewTemplate()
        {
            GameObject go = Ui.Node("Preview", null, 0, 0, 500, 500);
            RawImage image = go.AddComponent<RawImage>();
            go.AddComponent<PreviewItem>().image = image;
            return Runtime.MakeTemplate(go);
        }

        /// <summary>A row of two cells for previews.</summary>
        private static GameObject MenuElementTemplate()
        {
            GameObject go = Ui.Node("MenuElement", null, 0, 0, 1080, 520);
            MenuElement element = go.AddComponent<MenuElement>();
            element.cells = new RectTransform[]
            {
                Ui.Rect(Ui.Node("Cell0", go.transform, -265, 0, 500, 500)),
                Ui.Rect(Ui.Node("Cell1", go.transform, 265, 0, 500, 500))
            };
            return Runtime.MakeTemplate(go);
        }

        /// <summary>An ad tile: the button over the whole tile and the ad's image in it.</summary>
        private static GameObject AdTemplate(string name, float w, float h)
        {
            GameObject go = Ui.Node(name, null, 0, 0, w, h);
            Image background = Ui.Image(go, "ad_background", Color.white);
            Button button = go.AddComponent<Button>();
            button.targetGraphic = background;
            AdElement element = go.AddComponent<AdElement>();
            element.adBtn = button;
            element.adImg = Ui.Node("AdImage", go.transform, 0, 0, w, h).AddComponent<RawImage>();
            return Runtime.MakeTemplate(go);
        }

        /// <summary>A page dot: a button with the glow image that marks the current page.</summary>
        private static GameObject DotTemplate()
        {
            GameObject go = Ui.Node("PageDot", null, 0, 0, 30, 30);
            Image background = Ui.Image(go, "dot", Color.white);
            CPageItem item = go.AddComponent<CPageItem>();
            item.Button = go.AddComponent<Button>();
            item.Button.targetGraphic = background;
            item.Image = Ui.Image(Ui.Node("Glow", go.transform, 0, 0, 30, 30), "dot_glow", Color.white);
            return Runtime.MakeTemplate(go);
        }
    }
}
