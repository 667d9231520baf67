/*
 * Builds the AdmobTest scene: a root holding a CAdmobTest component whose four button fields are
 * filled with buttons created here.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Player.Scenes
{
    /// <summary>The AdmobTest scene: CAdmobTest with its request, show, hide and destroy buttons.</summary>
    public static class AdmobTestScene
    {
        public static void Build()
        {
            GameObject root = Ui.SceneRoot("AdmobTestScene", null).gameObject;
            CAdmobTest test = root.AddComponent<CAdmobTest>();
            // The buttons are stacked 300 units apart down the centre and get no click action
            // here.
            test.requestButton = Ui.Button("RequestButton", root.transform, 0, 450, 700, 150, "Request", null);
            test.showButton = Ui.Button("ShowButton", root.transform, 0, 150, 700, 150, "Show", null);
            test.hideButton = Ui.Button("HideButton", root.transform, 0, -150, 700, 150, "Hide", null);
            test.destroyButton = Ui.Button("DestroyButton", root.transform, 0, -450, 700, 150, "Destroy", null);
        }
    }
}
